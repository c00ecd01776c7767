namespace DallaVo.Io.Path
{
    /// <summary>
    /// A file system path.
    /// </summary>
    public class SystemPath
    {
        private readonly string path;

        public SystemPath(string path)
        {
            this.path = path ?? string.Empty;
        }

        /// <summary>
        /// The path's segments between separators ('/' or '\'); empty segments are kept.
        /// </summary>
        public string[] Split()
        {
            return path.Split('/', '\\');
        }
    }
}
