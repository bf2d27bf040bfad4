/*
 * Builds the per-column header, cell and row styles of a WPF DataGrid from the configured column
 * widths and a cell-spacing setting, and reacts when the tag named as the data source changes.
 * Both tag handlers compare names with '#' removed, in upper case, using only the DataSource part
 * before the first dot. On a match, one handler detaches every row and cell subscription and
 * clears the rows, and the other rebuilds the context menu. A helper resolves a dotted member path
 * when the tag is a TagManager.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using SYROZA.SymbolFactory;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Create column, cell and row styles
        /// </summary>
        private void BuildColumnStyles()
        {
            try
            {
                if (dataGrid == null)
                    return;

                int columnIndex = 0;

                // A negative spacing value is treated as zero.
                double cellSpacing = 0;

                if (!(spaceBetweenCells.Value < 0))
                    cellSpacing = spaceBetweenCells.Value;

                // This only turns grid lines on; when the setting is false, the grid's current
                // setting is left unchanged.
                if (showGridLines.Value)
                    dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.All;

                foreach (DataGridColumn element in dataGrid.Columns)
                {
                    MultiTagViewerItem column = null;

                    // Grid columns beyond the configured fields get a null item, so their width is
                    // grown from their current width.
                    if (Config.ColumnsFields.Count > columnIndex)
                        column = Config.ColumnsFields[columnIndex];

                    Style styleHeader = CreateHeaderStyle(column, null);

                    Style styleCell = new Style(typeof(DataGridCell));
                    ControlTemplate template = new ControlTemplate(typeof(DataGridCell));
                    FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                    FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
                    border.SetValue(Border.BorderBrushProperty, Brushes.Black);
                    border.SetValue(Border.BorderThicknessProperty, new Thickness(1));

                    // Zero spacing uses a -1 right margin so the 1px borders of neighbouring cells
                    // overlap into one line. With a spacing of 4 the margin is (0,0,4,0), and the
                    // column width below becomes 100+4=104, so the gap fits inside the column.
                    border.SetValue(FrameworkElement.MarginProperty, cellSpacing == 0 ? new Thickness(0, 0, -1, 0) : new Thickness(0, 0, cellSpacing, 0));
                    FrameworkElementFactory text = new FrameworkElementFactory(typeof(ContentPresenter));
                    // The border is added before the ContentPresenter, so the content is drawn
                    // over it in the Grid.
                    grid.AppendChild(border);

                    // Binds the grid's background to the cell's own Background, so cell background
                    // setters still show through the replaced template.
                    grid.SetValue(Control.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
                    grid.AppendChild(text);

                    template.VisualTree = grid;

                    styleCell.Setters.Add(new Setter(Control.TemplateProperty, template));

                    styleHeader.Setters.Add(new Setter(FrameworkElement.MarginProperty, cellSpacing == 0 ? new Thickness(0, 0, -1, 0) : new Thickness(0, 0, cellSpacing, 0)));//Space beteween cells can have only one value
                    if (column == null)
                        element.Width = new DataGridLength(element.Width.Value + cellSpacing);
                    else
                        element.Width = new DataGridLength(column.Width + cellSpacing);

                    element.HeaderStyle = styleHeader;
                    element.CellStyle = styleCell;

                    columnIndex++;
                }

                Style styleRow = new Style(typeof(DataGridRow));

                // Rows use the same rule vertically: -1 bottom margin overlaps horizontal borders,
                // otherwise a cellSpacing gap.
                styleRow.Setters.Add(new Setter(FrameworkElement.MarginProperty, cellSpacing == 0 ? new Thickness(0, 0, 0, -1) : new Thickness(0, 0, 0, cellSpacing))); //Space beteween cells can have only one value
                dataGrid.RowStyle = styleRow;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the styles may be only partly
                // applied.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.MultiTagViewerFrameworkElement, ex);
            }
        }

        /// <summary>
        /// Unhook onpropertychange of rows to this control and unhook tag events(dataSource change)
        /// </summary>
        /// <param name="tagName"></param>
        private void UnhookRowsForTag(string tagName)
        {
            // Set even when the tag does not match the data source.
            isFiltered = true;

            // For example, "#Motor.Speed" becomes "MOTOR" and matches a tagName of "#motor".
            string aString = config.DataSource.Replace("#", "").ToUpper();
            if (aString.Contains("."))
                aString = aString.Split('.')[0];

            if (!aString.Equals(tagName.Replace("#", "").ToUpper()))
                return;

            if (rows != null)
            {
                // Rows are locked so the loop and the final clear see a consistent collection.
                lock (rows)
                {
                    int rowCount = rows.Count;
                    for (int i = 0; i < rowCount; i++)
                    {
                        var rowItem = rows[i];

                        // The row is unsubscribed from the engine before its cells are walked.
                        rowItem.subscribe(_engine, false);

                        // The row is reset before MoveNext, so every cell is visited from the
                        // first.
                        rowItem.Reset();

                        while (rowItem.MoveNext())
                        {
                            var cellItem = rowItem.Current;

                            cellItem.Value.unhookOnPropertyChanged();
                            cellItem.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                            cellItem.Value.UnregisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                            cellItem.Value.UnregisterOnGetGridCellEvent(GetWrapperCell);

                            // The column id is the cell item's index in ColumnsFields as text, and
                            // the row number is offset by StartIndex.
                            SubscribeTag(_engine, false, cellItem.Value.MultiTagItem, this, config.ColumnsFields.IndexOf(cellItem.Value.MultiTagItem).ToString(), i + Config.StartIndex);
                        }
                    }
                    // Clears only after every row and cell has been unsubscribed.
                    rows.UnhookAndClear();
                }
            }

            if (tagProperty != null)
            {
                if (tagEvent != null)
                {
                    // The tag event is unsubscribed and then nulled, so a later call skips this
                    // step.
                    tagProperty.Subscribe(tagEvent, false, false);
                    tagEvent = null;
                }
            }

            colVisOnOpenValues = null;
        }

        #region Notify Tag Evento e Tag Event

        /// <summary>
        /// Rebuild the content when the changed tag is the DataSource
        /// </summary>
        /// <param name="tagName"></param>
        private void RefreshRowForTag(string tagName)
        {
            isFiltered = true;

            string aString = "";
            aString = config.DataSource.Replace("#", "").ToUpper();
            if (aString.Contains("."))
                aString = aString.Split('.')[0];

            if (aString.Equals(tagName.Replace("#", "").ToUpper()))
            {
                // Runs BuildContextMenu synchronously at Send priority before returning.
                Dispatcher.CurrentDispatcher.Invoke(delegate ()
                {
                    BuildContextMenu();
                }, System.Windows.Threading.DispatcherPriority.Send);
                return;
            }
        }

        /// <summary>
        /// Find Tag<br></br>
        /// Resolve member of the path split by dots
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private ITypeString ResolveTypeString(ITypeString tag, string[] path)
        {
            // The path is searched from index 1, which skips the first segment. A single-segment
            // path, or a tag that is not a TagManager, returns the tag unchanged.
            if (path.Length > 1 && tag is TagManager)
                tag = ScreenTagEnumerator.FindMember(tag, path, 1);
            return tag;
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion
    }

}
