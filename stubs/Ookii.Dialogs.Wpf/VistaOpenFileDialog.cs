// Stands in for Ookii.Dialogs.Wpf: the open-file dialog, shown through WPF's own
// Microsoft.Win32.OpenFileDialog.
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    public class VistaOpenFileDialog : VistaFileDialog
    {
        /// <summary>
        /// Whether more than one file can be chosen.
        /// </summary>
        public bool Multiselect { get; set; }

        internal override FileDialog CreateDialog()
        {
            return new OpenFileDialog { Multiselect = Multiselect, CheckFileExists = true };
        }
    }
}
