/*
 * Declares the driver editing view: a ScrollViewer that is also an IView, selectable, disposable,
 * a communication view, and a source of property-change notifications. Its fields hold the driver
 * document, an undo/redo history typed over ArrayList, the item lists shown in the tag grid,
 * caches of tag and combo-box options, and the named layout controls. Construction loads the
 * layout first and then registers RemoveItemsByTag with ViewUpdater. Selection subscribers attach
 * per instance through SelectDocPropertiesEvent, while RefreshEvent is static and shared by every
 * instance.
 */
using DriverEditor.Helpers;
using DriverEditor.Objects.Properties;
using Editors;
using Editors.Controls;
using Editors.Controls.Validation;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace DriverEditor
{
    /// <summary>
    /// Interaction logic for DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region Vars

        /// <summary>
        /// Backing delegate for SelectDocPropertiesEvent, so the class can invoke the subscribers
        /// directly.
        /// </summary>
        private SelectDocPropertiesHandler selectDocPropertiesHandler;

        public DriverDocument m_oDocument;
        /// <summary>
        /// Created with the view, so the history is never null when the first edit is recorded.
        /// </summary>
        UndoRedoHistory<ArrayList> undoHistory = new UndoRedoHistory<ArrayList>();

        /// <summary>
        /// The list of <see cref="IDriverItem"/>s that are in this driver (collection)
        /// </summary>
        private PHIObservableCollectionWpf<IDriverItem> driverItems2 = new PHIObservableCollectionWpf<IDriverItem>();

        /// <summary>
        /// A plain List, unlike driverItems2, so changes made here raise no collection-change
        /// notifications.
        /// </summary>
        List<IDriverItem> driverItems = new List<IDriverItem>();

        private List<int> addedIndices = new List<int>();

        List<IDriverItem> addedItems = new List<IDriverItem>();

        List<IDriverItem> removedItems = new List<IDriverItem>();

        /// <summary>
        /// Dictionary keys are unique, so each string key maps to one TagManager, and adding an
        /// existing key with Add throws.
        /// </summary>
        public Dictionary<string, TagManager> managersToSave = new Dictionary<string, TagManager>();

        /// <summary>
        /// Represents all elements added to the list, and the associated passwordbox items created
        /// for their modification.
        /// </summary>
        Dictionary<DriverDocumentProperty, List<PasswordBox>> passwordBoxesByProperty = new Dictionary<DriverDocumentProperty, List<PasswordBox>>();

        /// <summary>
        /// The list of <see cref="ITypeString"/>s that have been altered and need
        /// to have their <see cref="TagGridItem"/> updated.
        /// </summary>
        public List<ITypeString> tagsToUpdateView = new List<ITypeString>();

        /// <summary>
        /// The list of <see cref="TagsGridColumnDisabledValues"/>s that are currently
        /// applied to this view.
        /// </summary>
        List<TagsGridColumnDisabledValues> disabledColumnValues;

        /// <summary>
        /// Panels keyed by an integer id; a lookup for an id that is not present throws unless
        /// TryGetValue is used.
        /// </summary>
        Dictionary<int, StackPanel> statusREpanels = new Dictionary<int, StackPanel>();

        Dictionary<int, StackPanel> stackPanelsById = new Dictionary<int, StackPanel>();

        IDriverItem selectedItem;

        int currentIndex;

        private ArrayList arrayListCache;

        private bool isEditingCell;

        private string defaultItemName = string.Empty;

        /// <summary>
        /// Fires when a new selection has occured in the grid
        /// </summary>
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent
        {
            // Delegate combination on a null field yields the new handler alone, and removing a
            // handler that was never added leaves the field unchanged.
            add { selectDocPropertiesHandler += value; }
            remove { selectDocPropertiesHandler -= value; }
        }

        private SelectionChangedEventHandler selectionChangedHandler;

        private List<string> tagNames;

        private bool isReadWriteGrouped;
        private bool hasTagIntegration;
        private bool isReadOnly;
        private bool hasStructureTags;
        TagsValidationRules tagsValidationRules = null;

        /// <summary>
        /// Static, so one invocation list is shared by all DriverView instances, and a subscriber
        /// stays referenced here until it is removed through RefreshEvent.
        /// </summary>
        private static Refresh refreshDelegate;

        public static event Refresh RefreshEvent
        {
            add { refreshDelegate += value; }
            remove { refreshDelegate -= value; }
        }

        private bool IsComboboxLocked;

        Dictionary<string, Dictionary<string, List<string>>> tagOptions;

        Dictionary<string, List<string>> virtualCollectionContents;

        Dictionary<IDriverItem, Dictionary<string, List<string>>> comboBoxesItemsSource;

        private EventHandler loadedHandler = null;

        /// <summary>
        /// The reference to the dialog we are creating when editing.
        /// </summary>
        EditorReference editorReference = null;

        /// <summary>
        /// Starts as null, like editorReference and tagsValidationRules, so code reading it must
        /// handle the unset case.
        /// </summary>
        DriverDocProperty documentProperty = null;

        MouseButtonEventHandler mouseButtonHandler = null;

        private PropertyChangedEventHandler propertyChangedHandler;

        private bool isDisposed;

        private int lastScrollOffset;

        private ListCollectionView tagsView;

        /// <summary>
        /// Fields for the named layout elements, which InitializeComponent assigns; they are null
        /// until the constructor has run it.
        /// </summary>
        internal Grid gridDriver;
        internal BoolControl BControl;
        internal TextBlock tbStatusRead;
        internal TagPicker tpStatusRead;
        internal TextBlock tbStatusWrite;
        internal TagPicker tpStatusWrite;
        internal TextBlock tbIp;
        internal Button btnHelp;
        internal GroupBox gbInfo;
        internal TextBlock tbStatus;
        internal TagPicker tpStatus;
        internal StackPanel gInfo;
        internal GroupBox gbInfoWorkshet;
        internal StackPanel gInfoWorksheet;
        internal GroupBox gbRead;
        internal Grid gridRead;
        internal TagPicker TagPickerTriggerRead;
        internal CheckBox ckReadOnlyOnScreen;
        internal CheckBox ckbRefreshTime;
        internal CheckBox ckbDelayTime;
        internal GroupBox gbWrite;
        internal TagPicker TagPickerTriggerWrite;
        internal CheckBox ckbTagChanged;
        internal StackPanel spStructureTagChanged;
        internal GroupBox gbGrid;
        internal TextBox tbFilter;
        internal DataGridFix gridTags;

        #endregion

        /// <summary>
        /// Win32 GetKeyState. ExactSpelling makes the runtime bind to the name exactly as given,
        /// with no A or W suffix. A negative result, meaning the high bit is set, means the key is
        /// down, and the low bit reports the toggle state.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyState", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern short GetKeyState(int keyCode);

        public DriverView()
        {
            // Must come before anything touches the named controls, since they are null until this
            // call assigns them.
            InitializeComponent();
            // Each new view registers its own delegate, so every opened view receives the
            // grid-update callback through RemoveItemsByTag.
            ViewUpdater.RegisterUpdateOpenedViewGridEvent(new ViewUpdater.UpdateOpenedViewGrid(RemoveItemsByTag));
        }
    }
}
