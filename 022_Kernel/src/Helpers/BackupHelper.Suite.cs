using System;
using System.IO;
using System.IO.Compression;

namespace Kernel.Helpers
{
    /// <summary>
    /// The studio's project backup (005 Main.SettingsDialogs.cs BackupProject2) and the cleaning of the backup files when the
    /// project closes (Main.DocksAndCommands.cs CloseProject).
    /// </summary>
    public static partial class BackupHelper
    {
        /// <summary>Asked before a backup already in the chosen folder is replaced; true replaces it.</summary>
        public delegate bool ConfirmBackupHandler();

        public static event ConfirmBackupHandler ConfirmBackupEvent;

        /// <summary>
        /// Zips the project's folder into folder\&lt;project&gt;.zip, its entries named as GetEntryNames names them (the
        /// project folder's name in front). A backup already there is replaced only when confirmed (always when
        /// replaceExisting is set). False when nothing was written.
        /// </summary>
        public static bool BeginProjectBackup(string folder, bool replaceExisting)
        {
            string root = Paths.ProjectPath.TrimEnd('\\', '/');
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root) || string.IsNullOrEmpty(folder))
                return false;
            string target = Path.Combine(folder, Path.GetFileNameWithoutExtension(Paths.ProjectFile) + ".zip");
            if (File.Exists(target))
            {
                if (!replaceExisting && (ConfirmBackupEvent == null || !ConfirmBackupEvent()))
                    return false;
                File.Delete(target);
            }

            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            string[] names = GetEntryNames(files, root, true);
            try
            {
                using (ZipArchive zip = ZipFile.Open(target, ZipArchiveMode.Create))
                    for (int i = 0; i < files.Length; i++)
                        if (!string.Equals(Path.GetFullPath(files[i]), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                            zip.CreateEntryFromFile(files[i], names[i]);
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(e, "BackupHelper.BeginProjectBackup");
                return false;
            }
        }

        /// <summary>The backup files (.bkp) left in the project's folder are deleted.</summary>
        public static void CleanProjectBackups()
        {
            string root = Paths.ProjectPath;
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return;
            foreach (string file in Directory.GetFiles(root, "*.bkp", SearchOption.AllDirectories))
            {
                try { File.Delete(file); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}
