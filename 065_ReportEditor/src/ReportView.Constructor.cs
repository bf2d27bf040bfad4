using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Collections;
using ConfigSuite.Internationalization;
using Editors.Controls;
using Microsoft.Win32;
using ReportEditor.Objects;

namespace ReportEditor
{
    // Members of the view that its pieces use and none declares, written from those calls: the
    // constructor the dock calls (ReportDock.CreateView), the fields and handlers the pieces name, and
    // the registrations whose handlers the pieces hold (the table and grid editors, the tag list).
    public partial class ReportView : ScrollViewer, IComponentConnector
    {
        /// <summary>
        /// Characters that end a tag in the text (an "@" right after one starts a tag).
        /// </summary>
        private static readonly char[] TagSeparators = { ' ', '\t', '\r', '\n', ',', ';', ':', '(', ')', '+', '-', '*', '/', '=', '<', '>', '!', '&', '|', '{', '}', '"', '\'' };

        /// <summary>The chart being inserted or whose type is recorded (InsertChart, PushChartMemento).</summary>
        private RChart currentChart;

        /// <summary>The chart the Delete key removes.</summary>
        private RChart ItemForRemoveChart;

        /// <summary>The end of the text the tag list was built from (CollectTagNames).</summary>
        private TextPointer tagListEnd;

        /// <summary>The pattern of one separator, which ends a tag (FindTagPointer, FindBracketIndex).</summary>
        private string separatorPattern;

        /// <summary>Set while a drop is pending (CheckDropContainer clears it).</summary>
        private bool isDropPending;

        /// <summary>Set while the dropped text is inserted, whose change comes back to OnReportTextChanged.</summary>
        private bool isProcessingDrop;

        /// <summary>Released with the view (Dispose).</summary>
        private object _CurrAttributPropCol_1;

        /// <summary>The report, under the name ParseContent and GetTables give it.</summary>
        private ReportDocument m_Vorlage => reportDocument;

        /// <summary>
        /// The handler of SelectDocPropertiesEvent (ReportDock shows the document's properties).
        /// </summary>
        public delegate void SelectDocPropertiesHandler();

        private sealed partial class AdornerPredicates
        {
            internal static readonly AdornerPredicates Default;
        }

        /// <summary>
        /// The view of a report (ReportDock.CreateView): the report's settings above its text, which the
        /// document's text box shows (reportDocument.DocumentTextBox is the view's), with its tables,
        /// grids, images and charts, and the undo history over the view's controls and lists.
        /// </summary>
        public ReportView(ReportDocument document)
        {
            instance = this;
            separators = TagSeparators;
            memberSeparator = ".";
            separatorPattern = "[" + string.Concat(TagSeparators.Select(c => "\\u" + ((int)c).ToString("X4"))) + "]";
            InitializeComponent();

            reportDocument = document;
            reportDocument.DocumentTextBox = rtbReport;
            reportDocument.LoadFlowDocumentContent();
            ParseContent();
            UpdateTableDictionary();
            LoadObjects();
            foreach (RChart chart in reportDocument.Charts)
                SubscribeEvents(chart);
            foreach (RImage image in reportDocument.Images)
                SubscribeEvents(image);
            BindSettings();

            controlList = new ArrayList
            {
                m_oTagPickerTrigger, m_oComboBoxOutput, m_oPhiTextBoxFilePath, BControl, rtbReport,
                reportDocument.DataGrids, reportDocument.Charts, reportDocument.Images, reportDocument.TableDictionary
            };
            undoManager = new CompoundUndoHistory<ArrayList>(controlList);

            rtbReport.TextChanged += new TextChangedEventHandler(OnReportTextChanged);
            rtbReport.PreviewTextInput += new TextCompositionEventHandler(OnTextInput);
            rtbReport.Drop += new DragEventHandler(OnReportDrop);
            this.PreviewMouseDown += new MouseButtonEventHandler(ReportView_PreviewMouseDown);
            reportDocument.Charts.CollectionChanged += OnChartsChanged;
            reportDocument.RegisterOnPropertyChanged(ProcessPropertyChanged);
            reportDocument.RegisterOnPropertyChanging(OnPropertyChanging);
            reportDocument.RegisterSaved(FocusEditorOnLoaded);

            ApplyPageSetup();
        }

        /// <summary>
        /// The settings above the text shown from the report and written back to it: the trigger, the
        /// output (the file settings shown for File, the print setup for Printer), the file name and
        /// whether it is relative to the project, the page size, the orientation and the enable expression.
        /// </summary>
        private void BindSettings()
        {
            m_oComboBoxOutput.ItemsSource = new[] { eReportOutput.Screen, eReportOutput.Printer, eReportOutput.File };
            m_oComboBoxPageSize.ItemsSource = new[] { eReportPageSize.A4, eReportPageSize.Letter };
            m_oComboBoxOrientation.ItemsSource = new[] { eReportOrientation.Portrait, eReportOrientation.Landscape };
            m_oButtonBrowser.Content = StringTable.Browse;

            Bind(m_oTagPickerTrigger, TagPicker.TagPickerProperty, "Trigger", null);
            Bind(m_oComboBoxOutput, Selector.SelectedIndexProperty, "Output", new OutputToIndexConverter());
            Bind(m_oPhiTextBoxFilePath, WPFHelpers.Controls.PhiTextBox.ValorProperty, "FileName", null);
            Bind(m_oRelative, ToggleButton.IsCheckedProperty, "IsRelativePath", null);
            Bind(m_oComboBoxPageSize, Selector.SelectedIndexProperty, "PageSize", new PageSizeToIndexConverter());
            Bind(m_oComboBoxOrientation, Selector.SelectedIndexProperty, "Orientation", new OrientationToIndexConverter());
            Bind(BControl, Editors.Controls.BoolControl.BCExpressionProperty, "Enable", null);

            foreach (FrameworkElement fileSetting in new FrameworkElement[] { m_oPhiTextBoxFilePath, m_oButtonBrowser, m_oRelative })
                fileSetting.SetBinding(VisibilityProperty, new Binding("Output") { Source = reportDocument, Converter = new OutputToFileConverter() });
            foreach (UIElement child in Grid.Children)
            {
                if (child is Button button && button != m_oButtonBrowser)
                {
                    button.Content = StringTable.ReportView_PrintSetup;
                    button.SetBinding(VisibilityProperty, new Binding("Output") { Source = reportDocument, Converter = new OutputToPrinterConverter() });
                }
            }
        }

        private void Bind(FrameworkElement target, DependencyProperty property, string path, IValueConverter converter)
        {
            target.SetBinding(property, new Binding(path)
            {
                Source = reportDocument,
                Mode = BindingMode.TwoWay,
                Converter = converter,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        /// <summary>
        /// The text's page width for the report's output, size and orientation (ReportView_Loaded).
        /// </summary>
        private void ApplyPageSetup()
        {
            ReportView_Loaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// A click on the view ends a pending drop, as a click in the text does.
        /// </summary>
        private void ReportView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CheckDropContainer();
        }

        /// <summary>
        /// The relative-path check box is about to change: a pending drop ends first.
        /// </summary>
        private void OnSelectionStarted(object sender, MouseButtonEventArgs e)
        {
            CheckDropContainer();
        }

        /// <summary>
        /// The relative-path check box changed: the report takes its state.
        /// </summary>
        private void OnSelectionEnded(object sender, RoutedEventArgs e)
        {
            reportDocument.IsRelativePath = m_oRelative.IsChecked == true;
        }

        /// <summary>
        /// Chooses the file the report is written to; its extension gives the format. A relative
        /// report keeps the path from the project's folder.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf|RTF (*.rtf)|*.rtf|HTML (*.html)|*.html|XPS (*.xps)|*.xps|TXT (*.txt)|*.txt|CSV (*.csv)|*.csv",
                FileName = reportDocument.FileName
            };
            if (dialog.ShowDialog() != true)
                return;
            string fileName = dialog.FileName;
            if (reportDocument.IsRelativePath && !string.IsNullOrEmpty(reportDocument.Folder))
            {
                Uri folder = new Uri(reportDocument.Folder.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar);
                fileName = Uri.UnescapeDataString(folder.MakeRelativeUri(new Uri(fileName)).ToString()).Replace('/', System.IO.Path.DirectorySeparatorChar);
            }
            RecordFilePathChange();
            m_oPhiTextBoxFilePath.Valor = fileName;
            reportDocument.FileName = fileName;
        }

        /// <summary>
        /// Events of a chart: its changes mark the report changed and record undo steps (the mirror of
        /// UnsubscribeEvents(RChart)).
        /// </summary>
        public void SubscribeEvents(RChart rChart)
        {
            UnsubscribeEvents(rChart);
            rChart.SetNotificationChanges();
            rChart.RegisterOnPropertyChanging(OnPropertyChanging);
            rChart.RegisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// The editors of a selected table: alignment, grid lines, columns and their width, rows; each
        /// change records an undo step first and is applied to the table in the text.
        /// </summary>
        public void SetNotificationChangesForTable(RTable rTable)
        {
            UnsetNotificationChangesForTable(rTable);
            rTable.TableAlignment.RegisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.TableAlignment.RegisterOnPropertyChanged(OnTableAlignmentChanged);
            rTable.GridLines.RegisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.GridLines.RegisterOnPropertyChanged(ApplyTableGridLines);
            rTable.NumberOfColumns.RegisteAcceptValueIntEvent(ValidateColumnCount);
            rTable.NumberOfColumns.RegisterOnPropertyChanging(OnColumnCountChanging);
            rTable.NumberOfColumns.RegisterOnPropertyChanged(RebuildColumns);
            rTable.ColumnName.RegisterOnPropertyChanging(IgnoreChanging);
            rTable.ColumnName.RegisterOnPropertyChanged(OnColumnSelectionChanged);
            rTable.ColumnWidth.RegisteAcceptValueDoubleEvent(ValidateColumnWidth);
            rTable.ColumnWidth.RegisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.ColumnWidth.RegisterOnPropertyChanged(OnColumnWidthChanged);
            rTable.NumberOfRows.RegisteAcceptValueIntEvent(ValidateColumnCount);
            rTable.NumberOfRows.RegisterOnPropertyChanging(OnRowCountChanging);
            rTable.NumberOfRows.RegisterOnPropertyChanged(RebuildRows);
        }

        public void UnsetNotificationChangesForTable(RTable rTable)
        {
            rTable.TableAlignment.UnregisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.TableAlignment.UnregisterOnPropertyChanged(OnTableAlignmentChanged);
            rTable.GridLines.UnregisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.GridLines.UnregisterOnPropertyChanged(ApplyTableGridLines);
            rTable.NumberOfColumns.UnregisterAcceptValueIntEvent(ValidateColumnCount);
            rTable.NumberOfColumns.UnregisterOnPropertyChanging(OnColumnCountChanging);
            rTable.NumberOfColumns.UnregisterOnPropertyChanged(RebuildColumns);
            rTable.ColumnName.UnregisterOnPropertyChanging(IgnoreChanging);
            rTable.ColumnName.UnregisterOnPropertyChanged(OnColumnSelectionChanged);
            rTable.ColumnWidth.UnregisterAcceptValueDoubleEvent(ValidateColumnWidth);
            rTable.ColumnWidth.UnregisterOnPropertyChanging(SaveMementoBeforeChange);
            rTable.ColumnWidth.UnregisterOnPropertyChanged(OnColumnWidthChanged);
            rTable.NumberOfRows.UnregisterAcceptValueIntEvent(ValidateColumnCount);
            rTable.NumberOfRows.UnregisterOnPropertyChanging(OnRowCountChanging);
            rTable.NumberOfRows.UnregisterOnPropertyChanged(RebuildRows);
        }

        /// <summary>
        /// The editors of a selected grid: fonts, alignments, heights and its configuration record their
        /// undo steps first and rebuild the grid's table; its own changes (alignment, width) apply to its
        /// figure.
        /// </summary>
        private void SetNotificationChangesForDataGrid(RDataGrid dataGrid)
        {
            dataGrid.SetNotificationChanges(false);
            dataGrid.SetNotificationChanges(true);
            foreach (Editors.AbstractPropertyContainer editor in new Editors.AbstractPropertyContainer[]
            {
                dataGrid.HeaderFormat, dataGrid.CellFormat, dataGrid.HeaderTextAlignment, dataGrid.CellTextAlignment,
                dataGrid.HeaderHeight, dataGrid.CellHeight, dataGrid.Config
            })
            {
                editor.UnregisterOnPropertyChanging(OnDataGridPropertyChanging);
                editor.UnregisterOnPropertyChanged(OnEditorPropertyChanged);
                editor.RegisterOnPropertyChanging(OnDataGridPropertyChanging);
                editor.RegisterOnPropertyChanged(OnEditorPropertyChanged);
            }
            dataGrid.UnregisterOnPropertyChanged(OnEditorPropertyChanged);
            dataGrid.RegisterOnPropertyChanged(OnEditorPropertyChanged);
        }

        /// <summary>
        /// Inserts a new table (two columns, two rows) in a figure at the position, or the given table,
        /// and registers it under the next free table number.
        /// </summary>
        private void InsertTable(TextPointer insertPointer, Table table)
        {
            PushReportMemento(null);
            if (table == null)
            {
                table = new Table { CellSpacing = 0, BorderBrush = Brushes.Black, BorderThickness = new Thickness(1) };
                for (int column = 0; column < 2; column++)
                    table.Columns.Add(new TableColumn { Width = new GridLength(100) });
                table.RowGroups.Add(new TableRowGroup());
                for (int row = 0; row < 2; row++)
                {
                    TableRow tableRow = new TableRow();
                    for (int column = 0; column < 2; column++)
                        tableRow.Cells.Add(new TableCell(new Paragraph()) { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1) });
                    table.RowGroups[0].Rows.Add(tableRow);
                }
            }
            int tid = GetSortIndex();
            table.Name = "Table" + tid;
            table.Tag = table.Name;
            Figure figure = new Figure(table)
            {
                HorizontalAnchor = FigureHorizontalAnchor.PageLeft,
                WrapDirection = WrapDirection.None,
                Width = new FigureLength(table.Columns.Sum(c => c.Width.Value) + table.BorderThickness.Left + table.BorderThickness.Right)
            };
            reportDocument.InsertElement(figure, insertPointer ?? rtbReport.CaretPosition, rtbReport.Document, rtbReport, false);
            reportDocument.TableDictionary[tid] = table;
            reportDocument.TableIDToTableVisual[tid] = figure;
        }

        /// <summary>
        /// Inserts a new grid (the audit table of the project's database), or the given one, in a figure
        /// at the position; the grid joins the report's grids.
        /// </summary>
        private void InsertDataGrid(TextPointer insertPointer, RDataGrid dataGrid, bool memento)
        {
            if (memento)
                PushReportMemento(null);
            if (dataGrid == null)
                dataGrid = new RDataGrid("DataGrid" + DataGridSortIndex());
            Table table = dataGrid.GetTable(false);
            Figure figure = new Figure(table) { WrapDirection = WrapDirection.None };
            dataGrid._figure = figure;
            dataGrid.SetAlign(figure);
            reportDocument.InsertElement(figure, insertPointer ?? rtbReport.CaretPosition, rtbReport.Document, rtbReport, false);
            if (!reportDocument.DataGrids.Contains(dataGrid))
                reportDocument.DataGrids.Add(dataGrid);
            reportDocument.DicDataGrids[dataGrid.Name] = table;
        }

        /// <summary>
        /// Removes the selected grid's figure from the text and the grid from the report.
        /// </summary>
        private void RemoveDataGrid()
        {
            RDataGrid dataGrid = _selectedDataGrid;
            PushReportMemento(null);
            Figure figure = dataGrid._figure;
            if (figure == null || !(figure.Parent is Paragraph || figure.Parent is Span))
            {
                Table table = reportDocument.GetTableByName(dataGrid.Name);
                figure = table?.Parent as Figure;
            }
            if (figure?.Parent is Paragraph paragraph)
                paragraph.Inlines.Remove(figure);
            else if (figure?.Parent is Span span)
                span.Inlines.Remove(figure);
            dataGrid.SetNotificationChanges(false);
            reportDocument.DicDataGrids.Remove(dataGrid.Name);
            reportDocument.DataGrids.Remove(dataGrid);
            _selectedDataGrid = null;
            selectionHandler?.Invoke(getPropertyForDoc(), null);
        }

        /// <summary>
        /// Inserts an image at the selection's end and selects it, so its file is chosen in its
        /// properties (the image shows the program's icon until then).
        /// </summary>
        private void InsertImage()
        {
            PushReportMemento(null);
            string name = reportDocument.GetNewImageName();
            Image image = new Image { Name = name, Tag = name, Width = 200, Height = 200, Stretch = Stretch.Uniform };
            reportDocument.InsertElement(image, rtbReport.Selection.End, rtbReport.Document, rtbReport, false);
            RImage rImage = new RImage(image);
            reportDocument.Images.Add(rImage);
            SubscribeEvents(rImage);
            reportDocument.IsDirty = true;
            _selectedImage = rImage;
            imageSelectedHandler?.Invoke(rImage, null);
        }

        /// <summary>
        /// A picture of the text was clicked: a chart's picture selects the chart, any other its image.
        /// </summary>
        private void Clicked_Image(Image image, MouseButtonEventArgs e)
        {
            if (image == null)
                return;
            RChart chart = reportDocument.GetChartByName(image.Name);
            if (chart != null)
            {
                _selectedChart = chart;
                chartMouseDown?.Invoke(chart, e);
                return;
            }
            _selectedImage = reportDocument.GetRImageByName(image.Name);
            if (_selectedImage != null)
                imageSelectedHandler?.Invoke(_selectedImage, e);
        }

        /// <summary>
        /// The clicked picture gets the resizing handles (one set at a time).
        /// </summary>
        private void UpdateImagePreview(Image image)
        {
            if (image == null)
                return;
            UpdateResizingAdorners();
            previewImage = image;
            adornerLayer = AdornerLayer.GetAdornerLayer(image);
            if (adornerLayer == null)
                return;
            Adorner[] adorners = adornerLayer.GetAdorners(image);
            if (adorners == null || !adorners.Any(a => a is ResizingAdorner))
                adornerLayer.Add(new ResizingAdorner(image));
        }

        /// <summary>
        /// After an undo or redo the text is another document: the selection is dropped and the report's
        /// own properties are shown.
        /// </summary>
        private void ReSelectAfterMementoAction()
        {
            UpdateResizingAdorners();
            _selectedChart = null;
            _selectedImage = null;
            _selectedTable = null;
            _selectedDataGrid = null;
            activeChart = null;
            previewImage = null;
            UpdateTableDictionary();
            selectionHandler?.Invoke(getPropertyForDoc(), null);
        }

        /// <summary>
        /// Registers the table a figure holds (not a grid's) under the number its name carries
        /// ("Table3"), else under the next number of the walk.
        /// </summary>
        private void UpdateFigures(Figure figure, ref int figureIndex)
        {
            if (figure == null || !(figure.Blocks.FirstBlock is Table table) || IsDataGridTable(table))
                return;
            figureIndex++;
            int tid = figureIndex;
            if (table.Name != null && table.Name.StartsWith("Table") && int.TryParse(table.Name.Substring(5), out int named))
                tid = named;
            while (reportDocument.TableDictionary.ContainsKey(tid))
                tid++;
            figureIndex = Math.Max(figureIndex, tid);
            reportDocument.TableDictionary[tid] = table;
            reportDocument.TableIDToTableVisual[tid] = figure;
        }

        /// <summary>The next free table number.</summary>
        private int GetSortIndex()
        {
            return reportDocument.TableDictionary.Count == 0 ? 0 : reportDocument.TableDictionary.Keys.Max() + 1;
        }

        /// <summary>The first grid number no grid of the report uses ("DataGrid" + number).</summary>
        private int DataGridSortIndex()
        {
            int index = 0;
            while (reportDocument.DataGrids.Any(g => g.Name == "DataGrid" + index))
                index++;
            return index;
        }

        /// <summary>
        /// The text of a block inside a figure or cell, appended to the text read so far; a section's
        /// blocks are read in turn.
        /// </summary>
        private string SearchInMyTable(Block block, string text)
        {
            if (block is List || block is Paragraph || block is Table)
                return text + SearchInBlocks(block);
            if (block is Section section)
            {
                foreach (Block inner in section.Blocks.ToList())
                    text = SearchInMyTable(inner, text);
            }
            return text;
        }

        /// <summary>
        /// Numbered lists that follow each other from the given block on continue one numbering: each
        /// starts after the last number of the list before it.
        /// </summary>
        private void RenumberLists(int fromBlock)
        {
            List<Block> blocks = rtbReport.Document.Blocks.ToList();
            for (int i = Math.Max(fromBlock, 1); i < blocks.Count; i++)
            {
                if (blocks[i] is List list && list.MarkerStyle == TextMarkerStyle.Decimal
                    && blocks[i - 1] is List previous && previous.MarkerStyle == TextMarkerStyle.Decimal)
                {
                    list.StartIndex = previous.StartIndex + previous.ListItems.Count;
                }
            }
        }

        /// <summary>
        /// The position of the character at the index of the text that follows the start (the index a
        /// search of that text gave); the end of the text when it is shorter.
        /// </summary>
        private TextPointer FindPosition(int index, TextPointer start)
        {
            TextPointer pointer = start;
            int remaining = Math.Max(index, 0);
            while (true)
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int length = pointer.GetTextRunLength(LogicalDirection.Forward);
                    if (remaining <= length)
                        return pointer.GetPositionAtOffset(remaining);
                    remaining -= length;
                }
                TextPointer next = pointer.GetNextContextPosition(LogicalDirection.Forward);
                if (next == null)
                    return pointer;
                pointer = next;
            }
        }

        /// <summary>
        /// Opens the tag list at the tag that starts at the position: a list box in the text, before the
        /// tag, whose entries CollectTagNames gives.
        /// </summary>
        private void OpenAutoComplete(TextPointer tagStart)
        {
            autoCompleteBox = new AutoCompleteBox { MinWidth = 120 };
            autoCompleteBox.Populating += OnChartNamePopulating;
            autoCompleteBox.SelectionChanged += HandleSelectionChanged;
            autoCompleteBox.LostFocus += HandleDropDownClosed;
            autoCompleteBox.PreviewMouseUp += HandleMouseUp;
            autoCompleteBox.PreviewMouseDown += HandleMouseDown;
            currentParagraph = tagStart.Paragraph;
            currentInline = reportDocument.InsertElement(autoCompleteBox, tagStart, rtbReport.Document, null, false);
        }

        /// <summary>
        /// Closes the tag list: its handlers are removed and its box leaves the text.
        /// </summary>
        private void ReleaseHandlers()
        {
            if (autoCompleteBox != null)
            {
                autoCompleteBox.Populating -= OnChartNamePopulating;
                autoCompleteBox.SelectionChanged -= HandleSelectionChanged;
                autoCompleteBox.LostFocus -= HandleDropDownClosed;
                autoCompleteBox.PreviewMouseUp -= HandleMouseUp;
                autoCompleteBox.PreviewMouseDown -= HandleMouseDown;
                autoCompleteBox.IsDropDownOpen = false;
            }
            AutoCompleteBox box = autoCompleteBox;
            autoCompleteBox = null;
            if (currentInline is InlineUIContainer container && container.Child == box)
            {
                if (container.Parent is Paragraph paragraph)
                    paragraph.Inlines.Remove(container);
                else if (container.Parent is Span span)
                    span.Inlines.Remove(container);
            }
            currentInline = null;
            currentParagraph = null;
        }

        /// <summary>
        /// The view is built in code (InitializeComponent), so no markup has elements to connect.
        /// </summary>
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }
    }

    /// <summary>
    /// What is being dropped on the report: its items (a tag's name is inserted as text) and its parts
    /// (XAML streams loaded with the drop).
    /// </summary>
    public class DragSource
    {
        private readonly List<object> items = new List<object>();
        private readonly List<object> parts = new List<object>();

        public List<object> GetItems()
        {
            return items;
        }

        public List<object> GetParts()
        {
            return parts;
        }
    }

    /// <summary>
    /// The colour dialog of the report's SetColor command, shown through Mock.notification.
    /// </summary>
    public class CustomColorDialog : System.Windows.Forms.ColorDialog
    {
        public CustomColorDialog()
        {
            FullOpen = true;
        }
    }

    /// <summary>
    /// The handle that resizes a chart's or image's picture in the text: dragging the square at its
    /// lower right corner sets the picture's width and height (20 at least).
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private readonly Thumb corner;
        private readonly VisualCollection visuals;

        public ResizingAdorner(UIElement adornedElement) : base(adornedElement)
        {
            visuals = new VisualCollection(this);
            corner = new Thumb { Width = 8, Height = 8, Cursor = Cursors.SizeNWSE, Background = Brushes.Black };
            corner.DragDelta += OnCornerDragDelta;
            visuals.Add(corner);
        }

        private void OnCornerDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!(AdornedElement is FrameworkElement element))
                return;
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;
            element.Width = Math.Max(20, width + e.HorizontalChange);
            element.Height = Math.Max(20, height + e.VerticalChange);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = AdornedElement.RenderSize;
            corner.Arrange(new Rect(size.Width - corner.Width / 2, size.Height - corner.Height / 2, corner.Width, corner.Height));
            return finalSize;
        }

        protected override int VisualChildrenCount => visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
    }
}
