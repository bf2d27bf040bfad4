/*
 * Handles mouse presses in the report's rich text box by clearing the previous selection and then
 * working out which table, data grid, image or chart sits at the selection start, making that the
 * active object. A table counts as a data grid when its Tag starts with "DataGrid". Grids are
 * looked up by name in the report document and created and registered if missing, while plain
 * tables get a new RTable wrapper on every click. The chosen table object is passed to
 * mouseClickHandler, its alignment combo is synced from the enclosing figure's anchor, and change
 * notifications are wired up. Validators reject missing or non-positive sizes, and
 * UpdateTableDictionary rebuilds the document's table lookups from the figures in every paragraph.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Editors;
using Editors.PropertyObjects;
using ReportEditor.Objects;
using System.Linq;
using ConfigSuite.Internationalization;

namespace ReportEditor
{
    public partial class ReportView: IView, INotifyPropertyChanged
    {
        /// <summary>
        /// Selects the table, data grid, image or chart the user clicked on in the report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnReportMouseDown(object sender, MouseButtonEventArgs e)
        {
            // This runs before the sender check, so it happens on every mouse down, even one that
            // does not come from a RichTextBox.
            CheckDropContainer();

            if (!(sender is RichTextBox))
                return;

            // reset the previous selection
            _selectedChart = null;
            _selectedImage = null;
            _selectedTable = null;
            _selectedDataGrid = null;
            // All four selection fields are already null here, so this call sees no selected
            // object.
            UpdateResizingAdorners();

            // The figure is passed by ref so GetTable can hand back the figure enclosing the
            // table. If it is left as this placeholder, _figure is still non-null and the anchor
            // mapping below still runs.
            var figure = new Figure();
            Table table = GetTable(rtbReport.Selection.Start, ref figure); // Check if a table is the selected container

            if (table != null)
            {
                if (IsDataGridTable(table))
                {
                    // Uses a case-sensitive name match on the Tag text. FirstOrDefault yields null
                    // when no grid matches, which falls through to creating one.
                    if (table.Tag != null && !string.IsNullOrEmpty(table.Tag.ToString()))
                        _selectedDataGrid = reportDocument.DataGrids.FirstOrDefault(d => d.Name.Equals(table.Tag.ToString())); // for existing datagrid, just load it

                    if (_selectedDataGrid == null)
                    {
                        // Reached when the Tag is empty or names no known grid, so the new wrapper
                        // is added to the document's DataGrids.
                        _selectedDataGrid = new RDataGrid(table); // create the RDataGrid
                        reportDocument.DataGrids.Add(_selectedDataGrid); // Add it to the document
                    }

                    // Set before mouseClickHandler so the handler receives the grid together with
                    // its figure.
                    _selectedDataGrid._figure = figure;
                    mouseClickHandler(_selectedDataGrid, e); // send the info to the DocGen

                    if (_selectedDataGrid._figure != null)
                    {
                        // Maps PageLeft to 0, PageCenter to 1 and PageRight to 2. Any other anchor
                        // leaves the current SelectedIndex unchanged.
                        if (_selectedDataGrid._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageLeft)
                            _selectedDataGrid.DataGridAlignment.SelectedIndex = 0;
                        else if (_selectedDataGrid._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageRight)
                            _selectedDataGrid.DataGridAlignment.SelectedIndex = 2;
                        else if (_selectedDataGrid._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageCenter)
                            _selectedDataGrid.DataGridAlignment.SelectedIndex = 1;
                    }

                    SetNotificationChangesForDataGrid(_selectedDataGrid); // set up notification mechanism
                }
                else
                {
                    // Unlike data grids, plain tables are not cached, so each click builds a fresh
                    // wrapper around the same Table.
                    _selectedTable = new RTable(table);
                    _selectedTable._figure = figure;
                    mouseClickHandler(_selectedTable, e); // notify AddInLoader and DocGen

                    if (_selectedTable._figure != null)
                    {
                        // Uses the same anchor-to-index mapping as for data grids: PageLeft 0,
                        // PageCenter 1, PageRight 2.
                        if (_selectedTable._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageLeft)
                            _selectedTable.TableAlignment.SelectedIndex = 0;
                        else if (_selectedTable._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageRight)
                            _selectedTable.TableAlignment.SelectedIndex = 2;
                        else if (_selectedTable._figure.HorizontalAnchor == System.Windows.FigureHorizontalAnchor.PageCenter)
                            _selectedTable.TableAlignment.SelectedIndex = 1;
                    }

                    SetNotificationChangesForTable(_selectedTable);
                }
            }

            // cachedText is replaced only when a tag pointer is found. Otherwise it keeps the
            // value from an earlier click.
            TextPointer tp = FindTagPointer(rtbReport.CaretPosition);
            if (tp != null)
                cachedText = new TextRange(tp, rtbReport.Document.ContentEnd).Text;

            ResizingAdorner _adorner = null;
            // The element right after the selection start decides whether an image or a chart was
            // hit.
            var nextInline = rtbReport.Selection.Start.GetAdjacentElement(LogicalDirection.Forward);
            InlineUIContainer containerRun;
            if (nextInline is Run)
            {
                var run = nextInline as Run;
                // The 'as' cast gives null when the inline after the run is not an
                // InlineUIContainer, which skips the chart and image branches.
                containerRun = run.NextInline as InlineUIContainer;
            }
            else if (nextInline is System.Windows.Controls.Image)
            {
                // This path returns early, so the activeChart and previewImage reset at the end of
                // the method is skipped.
                var clickedImage = nextInline as System.Windows.Controls.Image;
                Clicked_Image(clickedImage, e);
                UpdateImagePreview(nextInline as System.Windows.Controls.Image);
                return;
            }
            else
            {
                // When the adjacent element is neither a Run nor an Image, it must itself be the
                // container.
                containerRun = rtbReport.Selection.Start.GetAdjacentElement(LogicalDirection.Forward) as InlineUIContainer;
            }

            // chart selected
            if (containerRun != null && containerRun.Child is MyChart)
            {
                var chart = containerRun.Child as MyChart;
                activeChart = chart;
                _adorner = new ResizingAdorner(chart);
                // If the chart has no adorner layer, the method returns with activeChart set but
                // no adorner added.
                adornerLayer = AdornerLayer.GetAdornerLayer(chart);
                if (adornerLayer == null)
                    return;

                // check if an adorner is already shown, if so don't add another one
                var adorners = adornerLayer.GetAdorners(chart);
                var addAdorner = true;
                // Repeated clicks on the same chart would otherwise stack one ResizingAdorner per
                // click.
                if (adorners != null && adorners.Where(a => a is ResizingAdorner).Count() > 0)
                    addAdorner = false;

                if (addAdorner)
                    adornerLayer.Add(_adorner);
                return;
            }

            // Image selected
            if (containerRun != null && containerRun.Child is System.Windows.Controls.Image)
            {
                // Here the preview is updated before Clicked_Image, the reverse of the order used
                // for a directly adjacent Image.
                UpdateImagePreview(containerRun.Child as System.Windows.Controls.Image);
                Clicked_Image(containerRun.Child as System.Windows.Controls.Image, e);
                return;
            }

            // nothing selectable was clicked
            UpdateResizingAdorners();
            // Reached only when no chart or image was found. Any table or grid selected above
            // stays selected.
            activeChart = null;
            previewImage = null;
        }

        /// <summary>
        /// Check whether a table belongs to a DataGrid
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private bool IsDataGridTable(Table table)
        {
            // Returns false for a null table or a null Tag. Otherwise it does a case-sensitive
            // prefix test on the Tag's text, so "DataGrid1" matches and "datagrid1" does not.
            if (table != null)
            {
                if (table.Tag != null)
                    return table.Tag.ToString().StartsWith("DataGrid");

                return false;
            }
            return false;
        }

        private bool ValidateColumnWidth(ValidatedPropEditDouble editor, double? value, ref string errorMessage)
        {
            // A null value reports the invalid-number message. Otherwise 0 or a negative width is
            // rejected, and for example 2.5 passes with errorMessage cleared.
            if (value == null)
            {
                errorMessage = string.Format(StringTable.DoubleValidationRules_InvalidDouble, 1);
                return false;
            }
            else
            {
                var columnWidth = _selectedTable.ColumnWidth;

                if (value <= 0)
                {
                    errorMessage = string.Format(StringTable.Error_ValueLessThanMinValue, 1);
                    return false;
                }

                errorMessage = null;
                return true;
            }
        }

        private bool ValidateColumnCount(ValidatedPropEditInt editor, int value, ref string errorMessage)
        {
            var columns = _selectedTable.NumberOfColumns;
            var rows = _selectedTable.NumberOfRows;

            // The editor is compared by reference to decide whether columns or rows are being
            // edited. Both branches apply the same rule: 0 is rejected and 1 is accepted.
            if (editor == columns)
            {
                if (value > 0)
                {
                    errorMessage = null;
                    return true;
                }
                else
                {
                    errorMessage = string.Format(StringTable.Error_ValueLessThanMinValue, 1);
                    return false;
                }
            }
            else
            {
                if (value > 0)
                {
                    errorMessage = null;
                    return true;
                }
                else
                {
                    errorMessage = string.Format(StringTable.Error_ValueLessThanMinValue, 1);
                    return false;
                }
            }

        }

        /// <summary>
        /// Update the dictionary which is used to search up a table by it's guid
        /// </summary>
        public void UpdateTableDictionary()
        {
            // Both maps are emptied so that entries for tables deleted from the document do not
            // survive the rebuild.
            reportDocument.TableDictionary.Clear();
            reportDocument.TableIDToTableVisual.Clear(); // first, reset the dictionary to not have invalid entries

            // Declared outside the loops and passed by ref, so UpdateFigures can carry one running
            // index across all paragraphs.
            int figureIndex = -1;
            for (int p = 0; p < reportDocument.DocumentTextBox.Document.Blocks.Count; p++) // search all paragraphs for tables
            {
                // Only Paragraph blocks are searched, and blocks of other types are skipped.
                if (reportDocument.DocumentTextBox.Document.Blocks.ElementAt(p) is Paragraph para)
                {
                    for (int i = 0; i < para.Inlines.Count; i++) // search all paragraphs for figures
                    {
                        // Inlines that are not figures are passed as null by the 'as' cast.
                        UpdateFigures(para.Inlines.ElementAt(i) as Figure, ref figureIndex);
                    }
                }
            }
        }
    }
}
