/*
 * Shows the alarms of one ADocument in a list box inside a scroll viewer and keeps the view and
 * the document in step. The document constructor hooks the document's property-changing,
 * property-changed and fill-view callbacks and wires the list box's mouse, key and selection
 * events. The parameterless constructor only builds the visuals, so a view made that way has no
 * document. Delete removes the selected alarm unless one of its text boxes has focus, and a press
 * in the list activates the hosting dock and asks for the document's properties.
 */
using System.Collections.Generic;
using System;
using System.Windows.Controls;
using System.Linq;
using Editors;
using System.Windows.Input;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using Kernel.Messages;
using AlarmsEditor.Objects.Properties;
using WPFHelpers;
using Memento;
using System.Xml.Linq;

namespace AlarmsEditor
{
    /// <summary>
    /// Interaction logic for AlarmView.xaml
    /// </summary>
    public partial class AlarmView : ScrollViewer, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Null when the parameterless constructor is used; the Document setter casts with "as", so
        /// a non-ADocument value also leaves it null.
        /// </summary>
        private ADocument document;
        private List<object> alarmItems;
        /// <summary>
        /// The comparer makes names that differ only in case, such as "Alarm1" and "ALARM1", count
        /// as one entry under the current culture.
        /// </summary>
        private HashSet<string> caseInsensitiveNames;

        private UndoRedoHistory<ArrayList> undoHistory;
        private ArrayList alarmRecords;
        private List<IndexAlarmWrapper> indexWrappers;

        public delegate void SelectDocPropertiesHandler();
        public event SelectDocPropertiesHandler SelectDocPropertiesEvent;

        private List<string> connectionItemsCache;
        public static bool toOverWrite = false;
        private EditorReference editorReference;
        private EventHandler modifiedHandler;
        private AlarmDocProperty docProperty;
        private MouseButtonEventHandler previewMouseDownHandler;
        private bool isDisposed = false;

        public AlarmView()
        {
            caseInsensitiveNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            InitializeComponent();

            // A ResourceDictionary throws on Add of a key it already holds, hence the
            // remove-then-add branch. With both brush keys transparent, a selected item draws no
            // system highlight, whether the list has focus or not.
            if (!AlarmsListBox.Resources.Contains(SystemColors.HighlightBrushKey))
            {
                AlarmsListBox.Resources.Add(SystemColors.HighlightBrushKey, Brushes.Transparent);
            }
            else
            {
                AlarmsListBox.Resources.Remove(SystemColors.HighlightBrushKey);
                AlarmsListBox.Resources.Add(SystemColors.HighlightBrushKey, Brushes.Transparent);
            }
            if (!AlarmsListBox.Resources.Contains(SystemColors.ControlBrushKey))
            {
                AlarmsListBox.Resources.Add(SystemColors.ControlBrushKey, Brushes.Transparent);
            }
            else
            {
                AlarmsListBox.Resources.Remove(SystemColors.ControlBrushKey);
                AlarmsListBox.Resources.Add(SystemColors.ControlBrushKey, Brushes.Transparent);
            }
        }

        /// <summary>
        /// Chaining to this() builds the list box and sets its brushes before any event is wired to
        /// it.
        /// </summary>
        public AlarmView(ADocument document) : this()
        {
            this.document = document;

            this.document.RegisterOnPropertyChanging(PropertyChangedHandler);
            this.document.RegisterOnPropertyChanged(OnDocumentPropertyChanged);
            this.document.RegisterFillViewEvent(OnFillView);

            AlarmsListBox.PreviewMouseDown += AlarmsListBoxPreviewMouseDown;
            AlarmsListBox.PreviewKeyDown += AlarmsListBoxPreviewKeyDown;
            AlarmsListBox.SelectionChanged += OnAlarmSelectionChanged;

            // The stored AlarmType is used directly as the combo index. Index 0 hides both the
            // connection combo and its label.
            cbAlarmType.SelectedIndex = this.document.AlarmType;
            // The list is filled before the saved connection is selected in it, as
            // UpdateConnectionItems does: a selection made in an empty list does not take.
            cbConnItem.ItemsSource = this.document.ConnectionItems;
            cbConnItem.SelectedItem = this.document.DatabaseConnection;
            this.document.AlarmTypeSaved = this.document.AlarmType;
            // Hidden keeps the space reserved, so the layout does not shift when the type changes.
            cbConnItem.Visibility = cbAlarmType.SelectedIndex == 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
            this.lbConnItem.Visibility = cbAlarmType.SelectedIndex == 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        public int SaveType
        {
            // Only the getter guards against a missing document; the setter throws when document
            // is null.
            get { return document == null ? 0 : document.AlarmType; }
            set { document.AlarmType = value; }
        }

        /// <summary>
        /// list of database connection items
        /// </summary>
        public List<string> ConnectionItems
        {
            get
            {
                // The cache is used only when it is non-empty. Otherwise a new list is built from
                // the project's connection keys on every call and is not stored, so assigning an
                // empty list still yields the settings' names.
                if (connectionItemsCache == null || connectionItemsCache.Count == 0)
                {
                    List<string> _values = new List<string>();
                    foreach (var item in ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataBaseConnections.Keys)
                    {
                        _values.Add(item);
                    }
                    return _values;
                }
                else
                {
                    return connectionItemsCache;
                }
            }
            set
            {
                connectionItemsCache = value;
            }
        }

        public string DatabaseConnection
        {
            get
            {
                if (document != null)
                {
                    return document.DatabaseConnection;
                }
                // Without a document the connection reads as an empty string, while the setter
                // would throw.
                return "";
            }
            set
            {
                // An equal value leaves the document's property unassigned.
                if (document.DatabaseConnection != value)
                {
                    document.DatabaseConnection = value;
                }
            }
        }

        #region Keyboard catch events

        private void AlarmsListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // No container is found when nothing is selected, so Delete does nothing then.
            ListBoxItem item = AlarmsListBox.ItemContainerGenerator.ContainerFromItem(AlarmsListBox.SelectedItem) as ListBoxItem;
            if (item != null)
            {
                var controls = WPFHelper.FindAllVisualChildFromTypes<UIElement>(item, new List<Type>() { typeof(TextBox) });

                // The exact-type test keeps only TextBox itself and drops derived types.
                List<UIElement> queryControls = controls
                    .Where(c => c.GetType() == typeof(TextBox))
                    .ToList();

                if (e.Key == Key.Delete)
                {
                    bool hasFocus = false;

                    // Once any text box reports focus, the flag stays true, so Delete while
                    // editing text removes characters rather than the alarm.
                    for (int i = 0; i < queryControls.Count; i++)
                    {
                        hasFocus = hasFocus ? hasFocus : queryControls[i].IsFocused;
                    }

                    if (!hasFocus)
                    {
                        RemoveAlarm();
                    }
                }
            }
            // Runs after every key press, not only after Delete.
            NotifyViewChanged();
        }

        private void AlarmsListBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The dock is either the direct parent or the parent of an intervening Grid. Any other
            // host leaves this null, and the click activates nothing.
            AlarmsEditor.DockableWindows.AlarmsDock parentTabItem = Parent as AlarmsEditor.DockableWindows.AlarmsDock;

            if (Parent is Grid)
            {
                parentTabItem = (((Grid)Parent).Parent) as AlarmsEditor.DockableWindows.AlarmsDock;
            }

            if (parentTabItem != null)
            {
                parentTabItem.Activate();
                parentTabItem.Manager.SelectDocument(parentTabItem);

                // The properties request is raised only after a dock was found and activated.
                if (SelectDocPropertiesEvent != null)
                {
                    this.SelectDocPropertiesEvent();
                }
            }
        }

        #endregion

        public IDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value as ADocument;
            }
        }

        public void UpdateData()
        {
            // Focusing the list box lets later key presses reach the preview key handler.
            Keyboard.Focus(AlarmsListBox);
        }

        /// <summary>
        /// Get data from Document to view
        /// </summary>
        private void OnFillView(ADocument doc)
        {
            // Registered with the document in the constructor; it forwards the document to
            // FillView.
            FillView(doc);
        }
    }
}
