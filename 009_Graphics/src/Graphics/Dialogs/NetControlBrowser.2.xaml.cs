/*
 * Shows a dialog that lists, by reflection, the public methods, properties and events of a given
 * control type so the user can choose which of them to keep for a GControlGAC. The constructor
 * first adds the content's earlier selections as cloned entries marked selected. It then adds each
 * reflected member not already in a list, binds the three lists to their grids and sorts checked
 * rows to the top. Cell handlers put a cell into edit mode on a single click or keystroke and
 * focus the TagPicker inside it. Accept compares the selections with the content's lists to set
 * HasChanged before closing, and callers then read the choices through the GetSelected methods.
 */
using Editors;
using Editors.Controls;
using Editors.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;


namespace Graphics.Dialogs
{
    /// <summary>
    /// Interaction logic for NetControlBrowser.xaml
    /// </summary>
    [DataContract(Name = "NetControlBrowser", Namespace = "Graphics.Dialogs")]
    public partial class NetControlBrowser : Window, INotifyPropertyChanged
    {
        #region Interface Implementations INotifyPropertyChanged

        /// <summary>
        /// Holds the property value for NameControl
        /// </summary>
        private string _NameControl;

        /// <summary>
        /// Holds the property value for Namespace
        /// </summary>
        private string _Namespace;

        /// <summary>
        /// Holds the property value for Info
        /// </summary>
        private string _Info;

        /// <summary>
        /// Holds the property value for PublicKeyToken
        /// </summary>
        private string _PublicKeyToken;

        /// <summary>
        /// Holds the property value for Culture
        /// </summary>
        private string _Culture;

        /// <summary>
        /// Holds the property value for Version
        /// </summary>
        private string _Version;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Variables

        /// <summary>
        /// Backing lists for the three grids; each holds both checked and unchecked entries, and
        /// the choice is kept in each entry's IsSelected flag.
        /// </summary>
        private ObservableCollection<MethodsConfiguration> _MethodsData;
        private ObservableCollection<PropertiesConfiguration> _PropertiesData;
        private ObservableCollection<EventsConfiguration> _EventsData;
        private Type _Type;
        /// <summary>
        /// The content passed in; its lists are read for the starting selection and for the change
        /// check in Accept, and this window does not assign to them.
        /// </summary>
        private GControlGAC _ControlGAC;

        #endregion Variables

        #region Public Properties

        /// <summary>
        /// The getter returns the stored name with a "Name=" prefix for display, while the setter
        /// stores the value as given, so assigning the getter's result back would show the prefix
        /// twice on the next read.
        /// </summary>
        public string NameControl
        {
            get { return "Name=" + _NameControl; }
            set
            {
                _NameControl = value;
                OnPropertyChanged("NameControl");
            }
        }

        public string Namespace
        {
            get { return "Namespace=" + _Namespace; }
            set
            {
                _Namespace = value;
                OnPropertyChanged("Namespace");
            }
        }

        public string Info
        {
            get { return _Info; }
            set
            {
                _Info = value;
                OnPropertyChanged("Info");
            }
        }

        public string PublicKeyToken
        {
            get { return _PublicKeyToken; }
            set
            {
                _PublicKeyToken = value;
                OnPropertyChanged("PublicKeyToken");
            }
        }

        public string Culture
        {
            get { return _Culture; }
            set
            {
                _Culture = value;
                OnPropertyChanged("Culture");
            }
        }

        public string Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                OnPropertyChanged("Version");
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// controlType is the type reflected over; content supplies the earlier selections plus the
        /// IsBrowseable and AssemblyPath values passed to every new entry. Earlier selections are
        /// added before the reflection loops so that the duplicate checks in those loops can see
        /// them.
        /// </summary>
        public NetControlBrowser(Type controlType, GControlGAC content)
        {
            InitializeComponent();

            //Specific for NET Control Browser
            _ControlGAC = content;
            _Type = controlType;

            _MethodsData = new ObservableCollection<MethodsConfiguration>();
            _PropertiesData = new ObservableCollection<PropertiesConfiguration>();
            _EventsData = new ObservableCollection<EventsConfiguration>();

            #region Previously Selected Items

            // Each earlier entry goes through Clone and is flagged selected, so these rows start
            // checked and sit ahead of the reflected ones in list order.
            if (_ControlGAC.ControlMethods.Count() > 0)
                _ControlGAC.ControlMethods.ForEach(AddSelectedMethod);

            if (_ControlGAC.ControlProperties.Count() > 0)
                _ControlGAC.ControlProperties.ForEach(AddSelectedProperty);

            if (_ControlGAC.ControlEvents.Count() > 0)
                _ControlGAC.ControlEvents.ForEach(AddSelectedEvent);

            #endregion

            #region Initiate Methods Data

            // GetMethods with no binding flags returns public instance and static methods,
            // inherited ones included; the IsSpecialName test below drops methods such as property
            // getters and setters and event add and remove accessors.
            MethodInfo[] aMI = controlType.GetMethods();

            for (int i = 0; i < aMI.Length; i++)
            {
                // A method is added only when no entry already holds an equal MethodInfo, so a
                // member brought in from the earlier selection is not listed a second time.
                if (aMI[i].IsPublic && !aMI[i].IsSpecialName && !aMI[i].IsConstructor && Enumerable.Count(_MethodsData, obj => obj.MethodInfo == aMI[i]) <= 0)
                    _MethodsData.Add(new MethodsConfiguration(controlType, aMI[i], content.IsBrowseable, content.AssemblyPath));
            }

            #endregion

            #region Initiate Properties Data

            // Properties have no filter beyond the duplicate check, so every public property the
            // type exposes becomes a row.
            PropertyInfo[] aPI = controlType.GetProperties();

            for (int i = 0; i < aPI.Length; i++)
            {
                if (Enumerable.Count(_PropertiesData, obj => obj.PropertyInfo == aPI[i]) <= 0)
                    _PropertiesData.Add(new PropertiesConfiguration(controlType, aPI[i], content.IsBrowseable, content.AssemblyPath));
            }

            #endregion

            #region Initiate Events Data

            // Events are checked for duplicates the same way, by EventInfo equality.
            EventInfo[] aEI = controlType.GetEvents();

            for (int i = 0; i < aEI.Length; i++)
            {
                if (Enumerable.Count(_EventsData, obj => obj.EventInfo == aEI[i]) <= 0)
                    _EventsData.Add(new EventsConfiguration(controlType, aEI[i], content.IsBrowseable, content.AssemblyPath));
            }

            #endregion

            NameControl = _Type.Name;
            Namespace = _Type.Namespace;

            if (_Type.Assembly.FullName.Split(',').Length > 3)
            {
                Info = _Type.Assembly.FullName.Split(',')[0];
                Version = _Type.Assembly.FullName.Split(',')[1];
                Culture = _Type.Assembly.FullName.Split(',')[2];
                PublicKeyToken = _Type.Assembly.FullName.Split(',')[3];
            }

            // After binding, each grid's view is sorted by IsSelected descending, so checked rows
            // come first, then by member name ascending. The sort applies to the view only, not to
            // the lists. The edit-ending, beginning-edit and key handlers are attached to the
            // methods and properties grids only, so the events grid has no keyboard editing.
            MethodsGrid.ItemsSource = _MethodsData;
            PropertiesGrid.ItemsSource = _PropertiesData;
            EventsGrid.ItemsSource = _EventsData;

            ConfigurationHelper.SetWindowImage(this, "Suite");

            #region Sort Selected Items First

            ((DataGrid)MethodsGrid).CellEditEnding += HandleCellEditEnding;
            ((DataGrid)PropertiesGrid).CellEditEnding += HandleCellEditEnding;

            ((CollectionView)MethodsGrid.Items).SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
            ((CollectionView)PropertiesGrid.Items).SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
            ((CollectionView)EventsGrid.Items).SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));

            ((CollectionView)MethodsGrid.Items).SortDescriptions.Add(new SortDescription("MethodName", ListSortDirection.Ascending));
            ((CollectionView)PropertiesGrid.Items).SortDescriptions.Add(new SortDescription("PropertyName", ListSortDirection.Ascending));
            ((CollectionView)EventsGrid.Items).SortDescriptions.Add(new SortDescription("EventName", ListSortDirection.Ascending));

            #endregion

            ((DataGrid)MethodsGrid).BeginningEdit += OnBeginningEdit;
            ((DataGrid)PropertiesGrid).BeginningEdit += OnBeginningEdit;

            #region Setup Datagrids for keyboard editing

            ((UIElement)MethodsGrid).PreviewKeyDown += OnControlC;
            ((UIElement)PropertiesGrid).PreviewKeyDown += OnControlC;

            #endregion
        }

        /// <summary>
        /// Used for the content's existing method entries; the copy is flagged selected whatever
        /// its own flag was, so every entry from the content shows as chosen.
        /// </summary>
        private void AddSelectedMethod(MethodsConfiguration config)
        {
            MethodsConfiguration copy = config.Clone() as MethodsConfiguration;

            copy.IsSelected = true;
            _MethodsData.Add(copy);
        }

        private void AddSelectedProperty(PropertiesConfiguration config)
        {
            PropertiesConfiguration copy = config.Clone() as PropertiesConfiguration;

            copy.IsSelected = true;
            _PropertiesData.Add(copy);
        }

        private void AddSelectedEvent(EventsConfiguration config)
        {
            EventsConfiguration copy = config.Clone() as EventsConfiguration;

            copy.IsSelected = true;
            _EventsData.Add(copy);
        }

        #endregion

        #region Private Cell Editing Event Handlers

        /// <summary>
        /// Keeps a cell in edit mode while its TagPicker reports an error for non-empty text, so an
        /// invalid tag is not committed. A picker with no text, or with no error, lets editing end
        /// normally. The cell is found from the row's index in Items and the column's index in
        /// Columns.
        /// </summary>
        private void HandleCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dgMain = sender as DataGrid;
            int iIndexRow = dgMain.Items.IndexOf(e.Row.Item), iIndexColumn = dgMain.Columns.IndexOf(e.Column);

            DataGridCell cell = DataGridHelper.GetCell(sender as DataGrid, iIndexRow, iIndexColumn);

            if (cell.Content is ContentPresenter content)
            {
                TagPicker picker = WPFHelper.FindVisualChild<TagPicker>(content);

                if (picker != null && !string.IsNullOrEmpty(picker.ErrorMessage) && !string.IsNullOrEmpty(picker.GetText()))
                {
                    cell.IsEditing = true;

                    content.ApplyTemplate();
                    content.UpdateLayout();

                    // Cancelling stops the grid from committing and leaving edit mode; setting
                    // IsEditing and refreshing the presenter beforehand keeps the editing template
                    // on screen.
                    e.Cancel = true;

                    return;
                }
            }
        }

        #endregion

        #region Get/Set Data

        /// <summary>
        /// Returns the checked entries in list order: the content's earlier entries first, in their
        /// original order, followed by newly checked reflected members.
        /// </summary>
        public List<MethodsConfiguration> GetSelectedMethods()
        {
            return (from config in _MethodsData where config.IsSelected select config).ToList();
        }

        public List<PropertiesConfiguration> GetSelectedProperties()
        {
            return (from config in _PropertiesData where config.IsSelected select config).ToList();
        }

        public List<EventsConfiguration> GetSelectedEvents()
        {
            return (from config in _EventsData where config.IsSelected select config).ToList();
        }

        #endregion Get/Set

        /// <summary>
        /// Raises PropertyChanged for the bindings on this window; nothing happens when no handler
        /// is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        { 
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

            PropertyChanged?.Invoke(this, e);
        }

        #region Buttons

        /// <summary>
        /// HasChanged becomes true if any of the three selections differs in count from the
        /// content's list, or if any pair at the same position fails IsEqual. Each later loop runs
        /// only while no change has been found. For example, with two original methods and one of
        /// them unchecked, the counts 2 and 1 differ and no loop runs.
        /// </summary>
        private void Accept(object sender, RoutedEventArgs e)
        {
            if (_ControlGAC.ControlMethods.Count != GetSelectedMethods().Count || _ControlGAC.ControlProperties.Count != GetSelectedProperties().Count || _ControlGAC.ControlEvents.Count != GetSelectedEvents().Count)
                HasChanged = true;
            else
            {
                // Each iteration builds the selected list again; the index stays in range because
                // the counts were just found equal.
                for (int i = 0; i < _ControlGAC.ControlMethods.Count; i++)
                {
                    if (!_ControlGAC.ControlMethods[i].IsEqual(GetSelectedMethods()[i]))
                    {
                        HasChanged = true;
                        break;
                    }
                }

                if (!HasChanged)
                {
                    for (int i = 0; i < _ControlGAC.ControlProperties.Count; i++)
                    {
                        if (!_ControlGAC.ControlProperties[i].IsEqual(GetSelectedProperties()[i]))
                        {
                            HasChanged = true;
                            break;
                        }
                    }
                }

                if (!HasChanged)
                {
                    for (int i = 0; i < _ControlGAC.ControlEvents.Count; i++)
                    {
                        if (!_ControlGAC.ControlEvents[i].IsEqual(GetSelectedEvents()[i]))
                        {
                            HasChanged = true;
                            break;
                        }
                    }
                }
            }

            // Setting DialogResult closes the modal window and makes ShowDialog return true,
            // whether or not anything changed.
            DialogResult = true;
        }

        private void Decline(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Read by the caller after the dialog closes; Accept only ever sets it to true.
        /// </summary>
        public bool HasChanged = false;

        /// <summary>
        /// The clicked element's Tag carries the GLogic to edit; if it holds anything else, the
        /// as-cast yields null and EditLogic does nothing. Marking the event handled stops it from
        /// routing further.
        /// </summary>
        private void ViewCode(object sender, MouseButtonEventArgs e)
        {
            GLogic logic = ((FrameworkElement)sender).Tag as GLogic;

            EditLogic(logic);

            e.Handled = true;
        }

        /// <summary>
        /// Remembers which logic object the open LogicDlg is editing, so that OnLogicDlgClosed
        /// knows where to write the code.
        /// </summary>
        private GLogic editingLogic;

        /// <summary>
        /// Opens the logic editor modally over this window, passing the function name and current
        /// code. Because ShowDialog blocks, the Closed handler has already written back any
        /// accepted code by the time this method returns.
        /// </summary>
        private void EditLogic(GLogic logic)
        {
            if (logic != null)
            {
                editingLogic = logic;

                LogicDlg dlg = new LogicDlg(logic.FunctionName, true, false, false)
                {
                    SourceCode = logic.Code,
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                dlg.Closed += new EventHandler(OnLogicDlgClosed);
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Copies the edited code back to the remembered GLogic only when the dialog's
        /// m_bDialogResult flag is set; otherwise the code stays as it was.
        /// </summary>
        private void OnLogicDlgClosed(object sender, EventArgs e)
        {
            LogicDlg dlg = sender as LogicDlg;

            if (dlg.m_bDialogResult)
            {
                if (editingLogic != null)
                    editingLogic.Code = dlg.SourceCode;
            }
        }

        #endregion

        #region Checkbox Selection

        /// <summary>
        /// Toggles IsSelected on the entry behind a clicked cell, whichever of the three
        /// configuration types it is. A click on a cell that is already selected does not flip the
        /// flag.
        /// </summary>
        private void OnSelectMethod(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            if (cell != null && !cell.IsSelected)
            {
                if (cell.DataContext is MethodsConfiguration)
                    ((MethodsConfiguration)cell.DataContext).IsSelected = !((MethodsConfiguration)cell.DataContext).IsSelected;

                else if (cell.DataContext is PropertiesConfiguration)
                    ((PropertiesConfiguration)cell.DataContext).IsSelected = !((PropertiesConfiguration)cell.DataContext).IsSelected;

                else if (cell.DataContext is EventsConfiguration)
                    ((EventsConfiguration)cell.DataContext).IsSelected = !((EventsConfiguration)cell.DataContext).IsSelected;
            }
        }

        #endregion

        #region Single Click To Edit

        /// <summary>
        /// Puts the clicked cell into edit mode on the first click instead of waiting for a second
        /// one.
        /// </summary>
        private void OnSingleClickToEdit(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            if (cell != null)
                SingleClickToEdit(cell);
        }

        /// <summary>
        /// When the grid itself begins an edit, the same cell is put into edit mode and its
        /// TagPicker is focused; rows whose item is not found in Items are skipped.
        /// </summary>
        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGrid dgMain = (DataGrid)sender;

            if (e.Row.Item != null && dgMain.Items.IndexOf(e.Row.Item) > -1)
            {
                DataGridCell cell = DataGridHelper.GetCell(dgMain, dgMain.Items.IndexOf(e.Row.Item), e.Column.DisplayIndex);

                if (cell != null)
                    SingleClickToEdit(cell);
            }
        }

        /// <summary>
        /// Character keys start editing the current cell so that typing goes into its TagPicker,
        /// and Delete empties the tag in every selected cell; other keys are ignored. The event is
        /// not marked handled, so the key still reaches the grid.
        /// </summary>
        private void OnControlC(object sender, KeyEventArgs e)
        {
            #region Start Editing While Typing + Clear With Delete

            // These ranges rely on the order of the Key enumeration: D0 to Z covers digits and
            // letters, NumPad0 to Divide covers the numeric keypad, and OemSemicolon to
            // OemBackslash covers punctuation keys.
            if ((Key.D0 <= e.Key && e.Key <= Key.Z) || (Key.NumPad0 <= e.Key && e.Key <= Key.Divide)
                || (Key.OemSemicolon <= e.Key && e.Key <= Key.OemBackslash))
            {
                DataGrid grid = (DataGrid)sender;

                if (grid.CurrentItem != null && grid.Items.IndexOf(grid.CurrentItem) > -1)
                {
                    DataGridCell cell = DataGridHelper.GetCell(grid, grid.Items.IndexOf(grid.CurrentItem), grid.CurrentColumn.DisplayIndex);

                    if (cell != null)
                        SingleClickToEdit(cell);
                }
            }

            else if (e.Key == Key.Delete)
            {
                // Each selected cell is found from its item's index and its column's display index
                // before it is cleared.
                foreach (var item in ((DataGrid)sender).SelectedCells)
                {
                    DataGridCell cell = DataGridHelper.GetCell(((DataGrid)sender), ((DataGrid)sender).Items.IndexOf(item.Item), item.Column.DisplayIndex);

                    ClearTag(cell);
                }
            }

            #endregion
        }

        /// <summary>
        /// Read-only cells are skipped. Applying the template and updating the layout creates the
        /// editing template's controls right away, so the TagPicker can be found in the visual tree
        /// and given focus within this same call.
        /// </summary>
        private void SingleClickToEdit(DataGridCell cell)
        {
            if (!cell.IsReadOnly)
            {
                cell.IsEditing = true;

                if (cell.Content is ContentPresenter content)
                {
                    content.ApplyTemplate();
                    content.UpdateLayout();

                    TagPicker picker = WPFHelper.FindVisualChild<TagPicker>(content);

                    if (picker != null)
                        picker.GetFocus();
                }
            }
        }

        /// <summary>
        /// Enters edit mode only long enough to reach the TagPicker and set its tag name to an
        /// empty string. It then leaves edit mode and refreshes the presenter so that the display
        /// template shows again; read-only cells are left untouched.
        /// </summary>
        private void ClearTag(DataGridCell cell)
        {
            if (!cell.IsReadOnly)
            {
                cell.IsEditing = true;

                if (cell.Content is ContentPresenter content)
                {
                    content.ApplyTemplate();
                    content.UpdateLayout();

                    TagPicker picker = WPFHelper.FindVisualChild<TagPicker>(content);

                    if (picker != null)
                        picker.TPNameTag = "";

                    cell.IsEditing = false;

                    content.ApplyTemplate();
                    content.UpdateLayout();
                }
            }
        }

        #endregion
    }
}
