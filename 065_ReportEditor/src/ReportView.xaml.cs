/*
 * Declares the state and events of a report view, a ScrollViewer that also implements the view,
 * selectable, property-change and disposable interfaces. Four mouse-button selection events and a
 * document-properties event use explicit add and remove accessors. These accessors combine
 * subscribers into private delegate fields, so the class raises an event by invoking that field.
 * The remaining fields track the selected chart, data grid, table and image, editing flags, caret
 * and text pointers, the undo history and the named child controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using ReportEditor.Objects;
using System.Runtime.InteropServices;
using Editors;
using Editors.Controls;
using Kernel.Messages;
using System.Windows.Threading;
using System.Printing;
using System.Windows.Xps.Serialization;
using System.Xml.Serialization;
using ColorConverter = System.Windows.Media.ColorConverter;
using ReportEditor.Objects.Properties;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using WpfPoint = System.Windows.Point;
using Collections;

using WPFHelpers.Controls;


namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView :ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {

        /// <summary>
        /// Imports the user32 mouse_event function, which injects synthetic mouse motion and button
        /// input into the system input stream; all four arguments are passed as 32-bit unsigned
        /// values using the standard Windows calling convention.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 cButtons, UInt32 dwExtraInfo);

        #region Fields
        private ReportDocument reportDocument;

        /// <summary>
        /// Each of these four delegate fields holds the combined subscriber list of one selection
        /// event below; it stays null until a handler is added.
        /// </summary>
        private MouseButtonEventHandler chartMouseDown;
        private MouseButtonEventHandler mouseClickHandler;
        private MouseButtonEventHandler imageSelectedHandler;
        private MouseButtonEventHandler selectionHandler;
        /// <summary>
        /// The selected-item fields are public, so other classes can read or overwrite the current
        /// chart, data grid, table and image selection directly.
        /// </summary>
        public RChart _selectedChart;
        public RDataGrid _selectedDataGrid;
        public RTable _selectedTable;
        public RImage _selectedImage;
        private MyChart activeChart;
        Image previewImage;

        private AdornerLayer adornerLayer;
        private RChart _selectedChartInEditor;
        private DragSource dragSource;

        private bool _isChanged;

        /// <summary>
        /// Starts null, so code reading it must allow for no insertion point having been recorded
        /// yet.
        /// </summary>
        public TextPointer _insertPointer = null;
        public bool firstKeyDown = true;

        private int caretOffset = 0;
        private int previousRowCount = 0;
        public object ObjToFocus;
        private AutoCompleteBox autoCompleteBox;
        #endregion

        #region Variables
        private bool isFiltering = false;
        private Paragraph currentParagraph;
        private Inline currentInline;
        private bool isDirty = false;
        private string currentWord;
        private char[] separators;
        private ObjectsList chartList;
        private string lastText;
        private string memberSeparator;
        private bool isLoaded;
        private bool hasIndexedMembers;
        private TextPointer _pPointerToSelect;
        private string cachedText;
        private string highlightText;
        /// <summary>
        /// charts and imageList are created with each instance, so they start empty rather than
        /// null, unlike undoManager and controlList, which have no initializer.
        /// </summary>
        private List<MyChart> charts = new List<MyChart>();
        private ReportView.SelectDocPropertiesHandler docPropertiesHandler;
        private CompoundUndoHistory<ArrayList> undoManager;
        private ArrayList controlList;
        public bool EnableMementoDuringHighlight = false;
        private bool isRestoring = false;
        private TextPointer caretAnchor;
        private bool isHighlighting = false;
        private List<Image> imageList = new List<Image>();
        private int blockIndex=0;
        private bool isBusy;
        private bool fontSizeChanged;
        private PropertyChangedEventHandler propertyChanged;
        private ReportDocProperty docProperty;
        private int pendingColumnCount;
        private int columnIndex;
        private bool isFocusHandled;
        private FlowDocument documentCopy;
        private bool isResizing;
        private bool contentChanged;
        private bool inUndoRedo;
        private EditorReference editorReference;
        private bool disposed;
        private bool initialized;
        /// <summary>
        /// Static, so one value is shared by every ReportView in the process rather than held per
        /// view.
        /// </summary>
        private static ReportView instance;
        #endregion

        #region Controls
        internal Grid Grid;
        internal TagPicker m_oTagPickerTrigger;
        internal ComboBox m_oComboBoxOutput;
        internal PhiTextBox m_oPhiTextBoxFilePath;
        internal Button m_oButtonBrowser;
        internal CheckBox m_oRelative;
        internal ComboBox m_oComboBoxPageSize;
        internal ComboBox m_oComboBoxOrientation;
        internal BoolControl BControl;
        internal RichTextBox rtbReport;
        #endregion

        #region Events

        /// <summary>
        /// Adding a handler combines it into chartMouseDown. Removing a handler that was never
        /// added leaves the list unchanged rather than throwing.
        /// </summary>
        public event MouseButtonEventHandler ChartSelected
        {
            add { chartMouseDown += value; }
            remove { chartMouseDown -= value; }
        }

        /// <summary>
        /// Subscribers to TableSelected are kept in mouseClickHandler, so that field is the one to
        /// invoke to raise this event.
        /// </summary>
        public event MouseButtonEventHandler TableSelected
        {
            add { mouseClickHandler += value; }
            remove { mouseClickHandler -= value; }
        }

        public event MouseButtonEventHandler ImageSelected
        {
            add { imageSelectedHandler += value; }
            remove { imageSelectedHandler -= value; }
        }

        /// <summary>
        /// Selected is backed by its own field, so a subscriber here is not notified through
        /// ChartSelected, TableSelected or ImageSelected, and the reverse also holds.
        /// </summary>
        public event MouseButtonEventHandler Selected
        {
            add { selectionHandler += value; }
            remove { selectionHandler -= value; }
        }

        private void HandleDocPropertyAdded(DirtyCallback value)
        {
        }

        private void HandleDocPropertyRemoved(DirtyCallback value)
        {
        }

        /// <summary>
        /// Identifies an event handler for selecting document properties
        /// </summary>
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            // Handlers are stored in docPropertiesHandler, whose delegate type is nested in
            // ReportView, as its field declaration shows.
            add { docPropertiesHandler += value; }
            remove { docPropertiesHandler -= value; }
        }

        #endregion
    }
}
