using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using DynamicExpresso;
using Graphics.Controls.Impl;
using Graphics.Helpers;
using Graphics.Logic;
using Graphics.Objects.Helpers;
using Graphics.Objects.Impl;
using Graphics.Objects.Properties;
using Graphics.Serializations;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Threading;
using System.Web;
using System.Windows.Controls;
using Tags.Connectors;
using Tags.Converters;
using Tags.Groups;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Privates

        private void FocusCellForEdit(DataGrid dataGrid, int row, int column)
        {
            if (dataGrid == null)
                return;

            // A row or column at or beyond the end leaves the grid untouched.
            if (dataGrid.Items.Count > row)
            {
                if (dataGrid.Columns.Count > column)
                {
                    // The selection unit is cell-level only while the current cell is set; the
                    // grid always ends in full-row mode.
                    dataGrid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
                    dataGrid.SelectedCells.Clear();

                    dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[row], dataGrid.Columns[column]);
                    dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;

                    dataGrid.BeginEdit();

                    // Edition
                    DataGridCellInfo itc = dataGrid.CurrentCell;
                    // Every item in the grid must be a MultiTagViewerRow, or this cast throws.
                    var rowContent = ((MultiTagViewerRow)itc.Item).Current;

                    if (rowContent.Value != null && rowContent.Value.MultiTagItem != null)
                    {
                        if (rowContent.Value.MultiTagItem.SelectTextOnFocus)
                        {
                            var cel1 = WPFHelpers.DataGridHelper.GetCell(this.dataGrid, row, column);

                            if (cel1 != null)
                            {   
                                // Cell content must be a ContentPresenter. If no TextBox is found
                                // in it, editing has begun but focus and selection are left
                                // unchanged.
                                var tb = WPFHelpers.WPFHelper.FindVisualChild<TextBox>((ContentPresenter)cel1.Content);

                                if (tb != null)
                                {
                                    tb.Focus();
                                    tb.SelectAll();
                                }
                            }
                        }

                    }
                }
            }
        }

        #endregion

        #region ILinkable

#if false // repeat of MultiTagViewer.13.2.cs
        public override void LoadContainer()
        {
            // Nothing is linked when this runs on the thread named SaveHTMLThread.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            selectedGridIndex.Container = this;
            selectedArrayIndex.Container = this;
            background.Expression.Container = this;
            borderColor.Expression.Container = this;
            headerBackground.Expression.Container = this;
            headerForeground.Expression.Container = this;
            lineStyle.Expression.Container = this;
            alternatedLineStyle.Expression.Container = this;
            selectedLineStyle.Expression.Container = this;

            // Column data loads only after the grid's own expressions have their container set.
            LoadColumnComponents();
        }
#endif

        private void LoadColumnComponents()
        {
            foreach (var item in Config.ColumnsFields)
                item.LoadComponentData(this);
        }

#if false // repeat of MultiTagViewer.13.2.cs
        /// <summary>
        /// An exception at any step skips all later unlinking and is swallowed. It is logged only
        /// at runtime.
        /// </summary>
        public override void CleanContainer()
        {
            try
            {
                base.CleanContainer();

                // Base and column links are released before the grid's own expressions are
                // unlinked.
                foreach (var item in Config.ColumnsFields)
                    item.CleanContainer();

                selectedGridIndex.Container = null;
                selectedArrayIndex.Container = null;
                background.Expression.Container = null;
                borderColor.Expression.Container = null;
                headerBackground.Expression.Container = null;
                headerForeground.Expression.Container = null;
                lineStyle.Expression.Container = null;
                alternatedLineStyle.Expression.Container = null;
                selectedLineStyle.Expression.Container = null;
            }
            catch (Exception e)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RuntimeFileException, e);
            }
        }
#endif

        #endregion
    }
}
