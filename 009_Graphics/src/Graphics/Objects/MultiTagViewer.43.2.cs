using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Controls;
using System.Linq;
using DynamicExpresso;

namespace Graphics.Objects
{
    public partial class MultiTagViewer: AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
#if false // repeat of MultiTagViewer.44.cs
        public void ChangeBackground(int line, string key, string color)
        {
            // Valid lines are 0 to Items.Count - 1; anything else is logged as an invalid index.
            if (line >= 0 && line <= dataGrid.Items.Count - 1)
            {
                var row = dataGrid.Items[line] as MultiTagViewerRow;
                var rowObject = dataGrid.ItemContainerGenerator.ContainerFromItem(row) as DataGridRow;
                // A row that is not realised, for example scrolled out of a virtualised grid, has
                // no container and is skipped silently.
                if (rowObject == null)
                    return;

                var cellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowObject);
                if (cellsPresenter == null)
                {
                    // The row container can exist before its template is applied; forcing a layout
                    // pass builds the visual tree so the cells presenter can be found.
                    dataGrid.UpdateLayout();
                    cellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowObject);
                }

                // An unknown key gives index -1, so no cell container is found and the method
                // returns without logging.
                var index = Config.ColumnsFields.IndexOf(Config.ColumnsFields.FirstOrDefault(c => c.Name == key));

                //We search the cell at the exist index column
                var cell = MockHelper.Mock.ContainerFromIndex(cellsPresenter.ItemContainerGenerator, index, true) as DataGridCell;
                if (cell == null)
                    return;

                Color clr;
                try
                {
                    clr = (Color)ColorConverter.ConvertFromString(color);
                }
                catch
                {
                    // Retry with a leading "#" so bare hex values such as "FF0000" are accepted;
                    // only when both parses fail is the error logged and nothing recoloured.
                    try
                    {
                        clr = (Color)ColorConverter.ConvertFromString("#" + color);
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, ex.Message, ex);
                        return;
                    }
                }

                SolidColorBrush newValue = new SolidColorBrush(clr);

                cell.Background = newValue;

                var ctrl = FindInteractiveChild(cell);
                if (ctrl == null)
                    return;

                var ck = ctrl as CheckBox;
                if (ck != null)
                {
                    // A checkbox sits inside a Grid, so the Grid's background is recoloured rather
                    // than the checkbox itself.
                    var panel = ck.Parent as Grid;
                    if (panel != null)
                    {
                        // Brushes are compared by their string form so an unchanged colour does
                        // not assign a new brush.
                        if (panel.Background?.ToString() != newValue.ToString())
                        {
                            panel.Background = newValue;
                        }
                    }
                }
                else if (ctrl.Background.ToString() != newValue.ToString())
                {
                    ctrl.Background = newValue;
                }
                // The row is marked only after an interactive control was found; a cell without
                // one is recoloured but leaves the flag unset.
                row.HasItemChangedByScript = true;
            }
            else
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, StringTable.MTVItemInvalidIndex);
            }
        }
#endif

        /// <summary>
        /// Depth-first search along the first child only, returning the first Button, CheckBox or
        /// TextBox met, or null when the chain ends.
        /// </summary>
        private static Control FindInteractiveChild(object parent)
        {
            if (parent == null)
                return null;

            if (VisualTreeHelper.GetChildrenCount((DependencyObject)parent) > 0)
            {
                DependencyObject ch = VisualTreeHelper.GetChild((DependencyObject)parent, 0);

                Control ctrl = null;

                Button button = ch as Button;
                if (button != null)
                {
                    ctrl = button;
                }
                else
                {
                    CheckBox check = ch as CheckBox;
                    if (check != null)
                    {
                        ctrl = check;
                    }
                    else
                    {
                        TextBox tx = ch as TextBox;
                        if (tx != null)
                        {
                            ctrl = tx;
                        }
                    }
                }
                if (ctrl != null)
                    return ctrl;

                return FindInteractiveChild(ch);
            }
            else
            {
                return null;
            }
        }

#if false // repeat of MultiTagViewer.44.cs
        public override string getIndex()
        {
            return "multitagviewer";
        }

        public DataGrid GetPreviewObject()
        {   
            // Reading Component is done for its side effect before the grid is handed out.
            _ = Component;
            return dataGrid;
        }

        public bool HasEsign()
        {
            if (esignConfig != null)
            {
                return esignConfig.HasEsign;
            }
            return false;
        }
#endif

        public override string GetAuditMessage()
        {
            if (esignConfig != null)
            {
                return esignConfig.GetMessage();
            }
            return "";
        }
    }
}
