using System.Collections.Generic;
using System.Printing;
using System.Windows;
using Microsoft.Data.ConnectionUI;
using WPFHelpers.Dialogs;

namespace WPFHelpers.MockHelper
{
    /// <summary>
    /// The dialogs of the program, shown through one object (Mock.notification): the caller puts
    /// the dialog it made here, has it shown here, and reads the answer (file name, name, chosen
    /// item, data source) from here.
    /// </summary>
    public partial class Notification
    {
        // Message boxes

        public MessageBoxResult Show(string message) => CustomMessageBox.Show(message);

        public MessageBoxResult Show(string message, string title) => CustomMessageBox.Show(message, title);

        public MessageBoxResult Show(Window owner, string message) => CustomMessageBox.Show(owner, message);

        public MessageBoxResult Show(string message, string title, MessageBoxButton buttons) => CustomMessageBox.Show(message, title, buttons);

        public MessageBoxResult Show(Window owner, string message, string title) => CustomMessageBox.Show(owner, message, title);

        public MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxImage image) => CustomMessageBox.Show(message, title, buttons, image);

        public MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons) => CustomMessageBox.Show(owner, message, title, buttons);

        public MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image) => CustomMessageBox.Show(owner, message, title, buttons, image);

        public MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult) => CustomMessageBox.Show(owner, message, title, buttons, image, defaultResult);

        // Any window shown modally

        public Window genericWindow;
        public Window genericWOwner;
        public bool? genericDialogResult;

        /// <summary>The name a NameDialog shown by GenericShowDialog returned.</summary>
        public string nameDlgReturnedName;

        /// <summary>The tag the tag browser chose.</summary>
        public string tagSelected;

        /// <summary>The item a browser dialog chose (it keeps this up to date itself).</summary>
        public string Item;

        /// <summary>
        /// Shows genericWindow modally, over genericWOwner when one is given (used once), and
        /// keeps its result in genericDialogResult.
        /// </summary>
        public bool? GenericShowDialog()
        {
            if (genericWindow == null)
                return genericDialogResult = null;
            if (genericWOwner != null && genericWOwner != genericWindow && genericWOwner.IsLoaded)
                genericWindow.Owner = genericWOwner;
            genericWOwner = null;
            genericDialogResult = genericWindow.ShowDialog();
            GenericDialogClosed(genericWindow);
            return genericDialogResult;
        }

        /// <summary>Takes the answer of the dialogs that give one (NameDialog.cs of this class).</summary>
        partial void GenericDialogClosed(Window window);

        // File dialogs (WPF)

        public Microsoft.Win32.FileDialog fileDlg;
        public string fileDlgFileName;
        public Microsoft.Win32.OpenFileDialog openFileDlg;
        public string openFileDlgFileName;
        public Microsoft.Win32.SaveFileDialog saveFileDlg;
        public string saveFileDlgFileName;

        public bool? FileShowDialog()
        {
            bool? result = fileDlg.ShowDialog();
            fileDlgFileName = result == true ? fileDlg.FileName : null;
            return result;
        }

        public bool? OpenFileShowDialog()
        {
            bool? result = openFileDlg.ShowDialog();
            openFileDlgFileName = result == true ? openFileDlg.FileName : null;
            return result;
        }

        public bool? SaveFileShowDialog()
        {
            bool? result = saveFileDlg.ShowDialog();
            saveFileDlgFileName = result == true ? saveFileDlg.FileName : null;
            return result;
        }

        // Windows Forms dialogs

        public System.Windows.Forms.FileDialog fileDlgWF;
        public string fileDlgWFFileName;
        public string saveFileDlgWFFileName;
        public System.Windows.Forms.ColorDialog colorDlgWF;

        public System.Windows.Forms.DialogResult FileWFShowDialog()
        {
            System.Windows.Forms.DialogResult result = fileDlgWF.ShowDialog();
            fileDlgWFFileName = result == System.Windows.Forms.DialogResult.OK ? fileDlgWF.FileName : null;
            return result;
        }

        public System.Windows.Forms.DialogResult ColorWFShowDialog()
        {
            return colorDlgWF.ShowDialog();
        }

        // Data connection dialog

        public DataSource dcdSelectedDataSource;
        public DataProvider dcdSelectedDataProvider;

        public System.Windows.Forms.DialogResult DataConnectionDialogShow(DataConnectionDialog dialog)
        {
            System.Windows.Forms.DialogResult result = DataConnectionDialog.Show(dialog);
            dcdSelectedDataSource = dialog.SelectedDataSource;
            dcdSelectedDataProvider = dialog.SelectedDataProvider;
            return result;
        }

        // Printing

        public string printerName;
        public PrintTicket ValidatedPrintTicket;

        /// <summary>
        /// Merges the ticket into the printer's own ticket and keeps what the printer accepts.
        /// </summary>
        public void MergeAndValidatePrintTicket(PrintQueue printer, PrintTicket printTicket)
        {
            ValidatedPrintTicket = printer.MergeAndValidatePrintTicket(printer.UserPrintTicket ?? printer.DefaultPrintTicket, printTicket).ValidatedPrintTicket;
        }

        // Items the tag lists changed and still have to update
        public List<object> updateCommItems;
    }
}
