using ConfigSuite.AttributeHelper;
using Graphics.Win;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using Graphics.Utils.Expressions;
using Kernel.Tag;
using System.Windows.Media;
using Graphics.Objects.ScriptObjects;
using static Graphics.Objects.ScriptObjects.IMultitagViewer;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region Public methods

#if false // repeat of MultiTagViewer.12.2.cs
        public bool Contains(object de)
        {
            MultiTagViewerRow multiTagViewerRow = de as MultiTagViewerRow;
            List<bool> results = new List<bool>();

            foreach (KeyValuePair<string, object> kp in filterProperties)
            {
                foreach (var rowItem in multiTagViewerRow)
                {
                    if (rowItem.Value.MultiTagItem.InternalPath != kp.Key)
                        continue;

                    // Values are compared as upper-cased strings, so matching ignores case.
                    if (!(rowItem.Value.Prop.Value).ToString().ToUpper().Equals(kp.Value.ToString().ToUpper()))
                        results.Add(false);
                    else
                        results.Add(true);
                    // Only the first item with the filter's path is checked.
                    break;
                }
            }

            // A row passes only if every filter it has an item for matches; filters with no
            // matching item are ignored, and an empty filter set passes every row.
            if(results.Contains(false))
                return false;

            return true;
        }

        public void RefreshIndex()
        {
            if (rows == null)
                return;

            bool lockTaken = false;
            try
            {
                // Holding the lock keeps the list from changing mid-renumbering for code that
                // locks on rows too.
                Monitor.Enter(rows, ref lockTaken);
                var index = 0;
                while (index < rows.Count)
                {
                    this.rows[index].RefreshIndex(index);
                    index++;
                }
            }
            catch (Exception e)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.System, e);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(rows);
            }
        }

        public void UpdateSelectedIndex(int index)
        {
            if (dataGrid == null)
                return;
            try
            {
                // Indexes outside the item range leave the selection unchanged.
                if (index > -1)
                {
                    if (index < dataGrid.Items.Count)
                    {
                        dataGrid.SelectedIndex = index;
                        // Layout is updated first so the selected row exists before it is scrolled
                        // to.
                        dataGrid.UpdateLayout();
                        dataGrid.ScrollIntoView(dataGrid.Items[dataGrid.SelectedIndex], null);
                    }
                }

            }
            catch (Exception)
            {
                dataGrid.SelectedIndex = -1;
            }
        }

        public void SetLineBackgroundColor(Brush oBrush)
        {
            dataGrid.RowBackground = oBrush;
        }
#endif

        #endregion

        #region Overrides

#if false // repeat of MultiTagViewer.12.2.cs
        public override Size getDefaultSize()
        {
            return new Size(250, 250);
        }
#endif

        #endregion

        public override Type getScriptWrapper()
        {
            return typeof(IMultitagViewer);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new MultiTagViewerScripts.MultiTagViewerScript(this);
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Unless subscribed, wheel events are swallowed.
            if (IsSubscribed)
                return;
            e.Handled = true;
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Delete is swallowed in cells so the grid cannot act on it.
            if (Keyboard.FocusedElement is DataGridCell && e.Key == Key.Delete)
            {
                e.Handled = true;
                return;
            }


            if (e.Key != Key.Tab)
                return;

            DataGrid dataGrid2 = (e.Source as DataGrid);
            if (dataGrid2 == null)
                return;

            DataGridCellInfo selectedCell = dataGrid2.CurrentCell;
            // Index holds the displayed number, so subtracting Config.StartIndex gives the
            // zero-based row position; with StartIndex 1, a row showing 3 is position 2.
            int rowIndex = (selectedCell.Item as MultiTagViewerRow).Index - Config.StartIndex;
            int selectedColumnIndex = selectedCell.Column.DisplayIndex;

            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Shift+Tab on the first column wraps to the last column of the previous row; on
                // the very first cell it stays put.
                if (selectedColumnIndex == 0 && rowIndex > 0)
                {
                    selectedColumnIndex = dataGrid2.Columns.Count - 1;
                    rowIndex--;
                }
                else if (selectedColumnIndex > 0)
                {
                    selectedColumnIndex--;
                }
            }
            else if (selectedColumnIndex == dataGrid2.Columns.Count - 1 && rowIndex < dataGrid2.Items.Count - 1)
            {
                selectedColumnIndex = 0;
                rowIndex++;
            }
            else if (selectedColumnIndex < dataGrid2.Columns.Count - 1)
            {
                selectedColumnIndex++;
            }

            FocusCellForEdit(dataGrid2, rowIndex, selectedColumnIndex);
            e.Handled = true;
        }
    }
}
