/*
 * Manages the report view's focus, selection notification, teardown and control layout. setFocus
 * routes keyboard focus by the runtime type of ObjToFocus, and OnSelected passes the document's
 * property object to the registered selection handler. Dispose detaches the event handlers wired
 * in InitializeComponent, unregisters from the report document and releases selected tables,
 * charts and images. InitializeComponent builds the editing controls once and stacks them in a
 * single-column grid that becomes the view's content.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using Editors;
using Editors.Controls;
using ReportEditor.Objects;
using System.Windows.Documents.Serialization;
using System.Printing;
using Memento;
using WPFHelpers;
using WPFHelpers.Controls;
namespace ReportEditor
{
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Checks the types in order: BoolControl, then PhiTextBox, then RichTextBox. A null or
        /// other ObjToFocus falls through to focusing the view itself.
        /// </summary>
        public void setFocus()
        {
            if (ObjToFocus is BoolControl)
                (ObjToFocus as BoolControl).FocusTagExpression();
            else
            {
                if (ObjToFocus is PhiTextBox)
                {
                    (ObjToFocus as PhiTextBox).Focus();
                    (ObjToFocus as PhiTextBox).SelectAll();
                }
                else
                {
                    if (ObjToFocus is RichTextBox)
                    {
                        (ObjToFocus as RichTextBox).Focus();
                        // Only when the view sits in a Grid hosted by a ReportDock, the
                        // RichTextBox is also recorded as the dock's FocusManager.FocusedElement,
                        // so that focus scope restores it.
                        if (this.Parent is Grid)
                            if ((this.Parent as Grid).Parent is DockableWindows.ReportDock)
                                (this.Parent as Grid).Parent.SetValue(FocusManager.FocusedElementProperty, ObjToFocus);
                    }
                    else
                        this.Focus();
                }

            }
        }
        /// <summary>
        /// Does nothing when no handler is registered; otherwise the handler receives
        /// getPropertyForDoc()'s result as sender and null args.
        /// </summary>
        public void OnSelected()
        {
            if (selectionHandler != null)
                selectionHandler(getPropertyForDoc(), null);
        }

        public void OnSelected(BoolEventArgs e)
        {

        }

        #region IDisposable Members
        /// <summary>
        /// Both accessors are empty, so handlers added or removed here are not stored.
        /// </summary>
        public event EventHandler Saved
        {
            add
            {
            }
            remove
            {
            }
        }

        public event EventHandler Loaded
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Suppressing finalization follows the standard dispose pattern, since the managed cleanup
        /// has already run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleanup runs only on the first call with disposing true. A call with disposing false
        /// just marks the view disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
                if (disposing)
                {
                    ReleaseHandlers();
                    // Removing a freshly created delegate works because delegates compare equal by
                    // target and method.
                    rtbReport.TextChanged -= new TextChangedEventHandler(OnReportTextChanged);
                    rtbReport.PreviewTextInput -= new System.Windows.Input.TextCompositionEventHandler(OnTextInput);
                    this.Loaded -= new EventHandler(ReportView_Loaded);
                    this.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(ReportView_PreviewMouseDown);
                    rtbReport.PreviewMouseLeftButtonUp -= OnReportMouseDown;
                    if (undoManager != null)
                    {
                        undoManager.Clear();
                        undoManager = null;
                    }
                    if (controlList != null)
                    {
                        controlList.Clear();
                        controlList = null;
                    }
                    if (reportDocument != null)
                    {
                        // Callbacks are unregistered before the document is disposed, so its
                        // notifications no longer reach this view.
                        reportDocument.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        reportDocument.UnregisterOnPropertyChanging(OnPropertyChanging);
                        reportDocument.UnregisterSaved(FocusEditorOnLoaded);
                        reportDocument.Dispose();
                        reportDocument = null;
                    }

                    if (_selectedTable != null)
                    {
                        // Table change notifications are detached before the table is disposed.
                        UnsetNotificationChangesForTable(_selectedTable);
                        _selectedTable.Dispose();
                        _selectedTable = null;
                    }
                    if (_selectedChart != null)
                    {
                        _selectedChart.Dispose();
                        _selectedChart = null;
                    }
                    if (_selectedImage != null)
                    {
                        _selectedImage.Dispose();
                        _selectedImage = null;
                    }

                    if (charts != null)
                    {
                        // Each slot is nulled before Clear, dropping every chart reference.
                        for (int i = 0; i < charts.Count; i++)
                            charts[i] = null;
                        charts.Clear();
                        charts = null;
                    }

                    _insertPointer = null;
                    activeChart = null;
                    autoCompleteBox = null;
                    cachedText = null;
                    highlightText = null;
                    lastText = null;
                    _CurrAttributPropCol_1 = null;
                    separators = null;
                }
            // Set whether or not disposing was true, so any later call skips cleanup.
            disposed = true;
        }
        #endregion IDisposable

        private void OnFilePathTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// The initialized flag makes repeat calls return at once. Ten controls each get their own
        /// row. Every row is Auto height except the last, rtbReport, which takes the remaining
        /// space as a star row.
        /// </summary>
        public void InitializeComponent()
        {
            if (initialized)
                return;
            initialized = true;

            Grid = new Grid();
            m_oTagPickerTrigger = new TagPicker();
            m_oComboBoxOutput = new ComboBox();
            m_oPhiTextBoxFilePath = new PhiTextBox();
            m_oPhiTextBoxFilePath.tbTextChanged += new TextChangedEventHandler(OnFilePathTextChanged);
            m_oButtonBrowser = new Button();
            m_oButtonBrowser.Click += new RoutedEventHandler(OnBrowseClick);
            m_oRelative = new CheckBox();
            m_oRelative.PreviewMouseDown += new MouseButtonEventHandler(OnSelectionStarted);
            m_oRelative.Checked += new RoutedEventHandler(OnSelectionEnded);
            m_oRelative.Unchecked += new RoutedEventHandler(OnSelectionEnded);
            m_oComboBoxPageSize = new ComboBox();
            m_oComboBoxOrientation = new ComboBox();
            Button printSetupButton = new Button();
            printSetupButton.Click += new RoutedEventHandler(OnPrintSetupClicked);
            BControl = new BoolControl();
            rtbReport = new RichTextBox();
            rtbReport.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(OnReportMouseDown);
            rtbReport.PreviewKeyDown += new KeyEventHandler(OnReportKeyDown);
            rtbReport.PreviewKeyUp += new KeyEventHandler(HandleKeyDown);
            rtbReport.LostFocus += new RoutedEventHandler(OnClearSelection);

            UIElement[] children =
            {
                m_oTagPickerTrigger, m_oComboBoxOutput, m_oPhiTextBoxFilePath, m_oButtonBrowser, m_oRelative,
                m_oComboBoxPageSize, m_oComboBoxOrientation, printSetupButton, BControl, rtbReport
            };
            for (int row = 0; row < children.Length; row++)
            {
                Grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = row == children.Length - 1 ? new GridLength(1, GridUnitType.Star) : GridLength.Auto
                });
                Grid.SetRow(children[row], row);
                Grid.Children.Add(children[row]);
            }
            this.Content = Grid;
        }

        /// <summary>
        /// Matches only by Name, so any grid sharing the selected grid's name counts as selected.
        /// _selectedDataGrid must be set.
        /// </summary>
        private bool IsSelectedDataGridName(RDataGrid dataGrid)
        {
            return dataGrid.Name == _selectedDataGrid.Name;
        }
    }
}
