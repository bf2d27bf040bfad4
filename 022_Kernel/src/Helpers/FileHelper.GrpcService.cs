using System.IO;

namespace Kernel.Helpers
{
    /// <summary>Written from its caller, the files service's CSV check (033 FileService).</summary>
    public static partial class FileHelper
    {
        /// <summary>Whether another process holds the file open so that it cannot be read.</summary>
        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
