// Stands in for Ookii.Dialogs.Wpf: the base of the file dialogs, shown through WPF's own
// Microsoft.Win32 file dialogs.
using System;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public abstract class VistaFileDialog
    {
        /// <summary>
        /// The common item dialogs exist from Windows Vista on.
        /// </summary>
        public static bool IsVistaFileDialogSupported
        {
            get { return OperatingSystem.IsWindowsVersionAtLeast(6); }
        }

        private string[] fileNames = new string[0];

        public string InitialDirectory { get; set; } = string.Empty;

        /// <summary>
        /// The files chosen in the last accepted dialog.
        /// </summary>
        public string[] FileNames
        {
            get { return (string[])fileNames.Clone(); }
        }

        /// <summary>
        /// Makes the WPF dialog that this dialog shows, with its own options set.
        /// </summary>
        internal abstract FileDialog CreateDialog();

        public bool? ShowDialog()
        {
            FileDialog dialog = CreateDialog();
            if (!string.IsNullOrEmpty(InitialDirectory))
                dialog.InitialDirectory = InitialDirectory;

            bool? result = dialog.ShowDialog();
            if (result == true)
                fileNames = dialog.FileNames;
            return result;
        }
    }
}
