// Stand-in for the in-app web view: it keeps the page it was asked to open.
namespace DallaVo
{
    public static class WebView
    {
        public enum Orientation
        {
            Unspecified,
        }

        /// <summary>
        /// The last page opened (null before any) and its close button's label.
        /// </summary>
        public static string Url { get; private set; }
        public static string Title { get; private set; }
        public static string CloseLabel { get; private set; }

        public static void OpenWebView(string url, string title, string closeLabel, bool arg3, bool arg4, Orientation orientation = Orientation.Unspecified)
        {
            Url = url;
            Title = title;
            CloseLabel = closeLabel;
        }
    }
}
