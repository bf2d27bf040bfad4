namespace Kernel.Helpers
{
    /// <summary>
    /// Path and platform questions the code asks the same way on Windows and Linux.
    /// </summary>
    public static partial class CrossPlataformHelper
    {
        /// <summary>
        /// A path written the Unix way: it starts with '/' (an absolute Linux path) or holds '/'
        /// and no '\'. "C:\Project" and "Project\Tags" are not; "/home/p" and "p/Tags" are.
        /// </summary>
        public static bool IsUnixTypeOSPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            return path.StartsWith("/") || (path.Contains('/') && !path.Contains('\\'));
        }
    }
}
