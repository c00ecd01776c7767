// Stand-in for the Unity engine: the Android Java bridge (only reached on Android, so calls give defaults) and
// WWW.EscapeURL.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public T Call<T>(string methodName, params object[] args) => default;

        public T GetStatic<T>(string fieldName) => default;

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }

    public sealed class WWW
    {
        /// <summary>
        /// Percent-escapes for a URL, spaces as "+".
        /// </summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
    }
}
