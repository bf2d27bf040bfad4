using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using WPFHelpers;
using WPFHelpers.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagsGridErrors.xaml
    /// </summary>
    public partial class TagsGridErrors : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("User32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("User32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Initializes a new instance of the <see cref="TagsGridErrors"/> class.
        /// </summary>
        /// <param name="conflictList"></param>
        public TagsGridErrors(List<TagsListErrorItem> conflictList)
        {
            InitializeComponent();
            // Each row binds to one conflict item; the grid edits these objects in place.
            CGrid.DataContext = conflictList;

            ConfigurationHelper.SetWindowImage(this, @"Suite");

            // Prepara la lista in cui inserire i dati ottenuti dalla gui
            WPFHelpers.MockHelper.Mock.notification.updateCommItems = new List<object>();
        }

        /// <summary>
        /// Clears WS_SYSMENU once the window handle exists, so the title bar shows no system menu
        /// and no close button; the dialog is meant to be closed through OK.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // GetWindowLong returns the current style bits; clearing only WS_SYSMENU with & ~
            // keeps every other style bit unchanged.
            int style = GetWindowLong(helper.Handle, GWL_STYLE);
            SetWindowLong(helper.Handle, GWL_STYLE, style & ~WS_SYSMENU);
        }

        /// <summary>
        /// Prende i tag selezionati e restituisce la lista con le azioni da eseguire per ciascuno di essi
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            foreach (TagsListErrorItem item in CGrid.Items)
            {
                // Checked rows are marked Replaced and queued for the communication update; every
                // unchecked row is marked Deleted, so each tag always leaves with one action.
                if (item.ReplaceComm)
                {
                    item.Tag.Action = TGAction.Replaced;
                    MockHelper.Mock.notification.updateCommItems.Add(item.Tag);
                }
                else
                {
                    item.Tag.Action = TGAction.Deleted;
                }
            }
            Close();
        }

        private void DataGridCell_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridCell cell)
            {
                // Toggles the value on the first click of a cell that is not yet selected, so a
                // single click flips the checkbox without first having to select the row.
                if (!cell.IsSelected)
                {
                    ((TagsListErrorItem)cell.DataContext).ReplaceComm = !((TagsListErrorItem)cell.DataContext).ReplaceComm;
                }
            }
        }
    }
}
