/*
 * When the closed generic dialog is a NameDialog, keeps its ReturnedName for the code that opened
 * it to read afterwards.
 */
using System.Windows;
using WPFHelpers.Dialogs;

namespace WPFHelpers.MockHelper
{
    public partial class Notification
    {
        partial void GenericDialogClosed(Window window)
        {
            if (window is NameDialog nameDialog)
                nameDlgReturnedName = nameDialog.ReturnedName;
        }
    }
}
