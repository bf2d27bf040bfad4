using System;

namespace Kernel.Helpers
{
    public abstract partial class Paths
    {
        /// <summary>
        /// Whether path lies inside the project's system images folder (SystemImagesPath): the studio's project tree
        /// (005 StudioController) marks the folders there as system folders and shows no document node for its files.
        /// </summary>
        public static bool IsSystemImagesChildPath(string path)
        {
            string folder = SystemImagesPath;
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(path))
                return false;
            return path.StartsWith(folder.TrimEnd('\\', '/') + "\\", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(folder.TrimEnd('\\', '/') + "/", StringComparison.OrdinalIgnoreCase);
        }
    }
}
