using System.Windows;
using ConfigSuite.Internationalization;
using Editors.Dialogs;
using Graphics.Objects;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class MenuConfig
    {
        /// <summary>
        /// Opens the script dialog on the logic of the selected menu entry (written from its callers: the
        /// expression box's click, the Edit menu, FocusTag); LogicDlg_Closed stores the code when accepted.
        /// Returns false when no entry is selected.
        /// </summary>
        private bool OpenLogicDialog()
        {
            if (oComboBox.SelectedItem is not GTreeItem item || item.Logic == null)
                return false;

            LogicDlg dlg = new LogicDlg((item.Value ?? "") + "_" + StringTable.Expression, "", false, false)
            {
                SourceCode = item.Logic.Code,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dlg.Closed += LogicDlg_Closed;
            dlg.ShowDialog();
            return true;
        }
    }
}
