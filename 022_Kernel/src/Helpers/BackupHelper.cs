using System.IO;

namespace Kernel.Helpers
{
    /// <summary>
    /// Project backups and transfers in zip archives.
    /// </summary>
    public static partial class BackupHelper
    {
        /// <summary>
        /// The zip entry name of each file, index for index: its path relative to the root folder,
        /// with the root folder's own name in front when includeRootFolder is set
        /// ("Project/Screens/Main.xml" or "Screens/Main.xml").
        /// </summary>
        public static string[] GetEntryNames(string[] filesPath, string rootPath, bool includeRootFolder)
        {
            string root = rootPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string rootName = new DirectoryInfo(root).Name;
            string[] names = new string[filesPath.Length];

            for (int i = 0; i < filesPath.Length; i++)
            {
                string relative = Path.GetRelativePath(root, filesPath[i]);
                names[i] = includeRootFolder ? Path.Combine(rootName, relative) : relative;
            }

            return names;
        }
    }
}
