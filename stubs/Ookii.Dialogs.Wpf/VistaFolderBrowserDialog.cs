// Stands in for Ookii.Dialogs.Wpf: the folder browser dialog, shown through WPF's own
// Microsoft.Win32.OpenFolderDialog.
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        /// <summary>
        /// The common item dialog that picks folders exists from Windows Vista on, which every
        /// system that runs WPF on .NET has.
        /// </summary>
        public static bool IsVistaFolderDialogSupported
        {
            get { return OperatingSystem.IsWindowsVersionAtLeast(6); }
        }

        /// <summary>
        /// The folder the dialog opens in, and after an accepted dialog the folder chosen.
        /// </summary>
        public string SelectedPath { get; set; } = string.Empty;

        public bool? ShowDialog()
        {
            return ShowDialog(null);
        }

        public bool? ShowDialog(Window owner)
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            if (!string.IsNullOrEmpty(SelectedPath))
            {
                // An existing folder opens selected in its parent; otherwise the dialog starts in
                // the nearest folder of the path that exists.
                string path = SelectedPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (Directory.Exists(path))
                {
                    dialog.FolderName = path;
                }
                else
                {
                    string parent = Path.GetDirectoryName(path);
                    while (!string.IsNullOrEmpty(parent) && !Directory.Exists(parent))
                        parent = Path.GetDirectoryName(parent);
                    if (!string.IsNullOrEmpty(parent))
                        dialog.InitialDirectory = parent;
                }
            }

            bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (result == true)
                SelectedPath = dialog.FolderName;
            return result;
        }
    }
}
