namespace Graphics.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFHelpers;

#if false // repeat of NetControlBrowser.2.xaml.cs
    [DataContract(Name = "NetControlBrowser", Namespace = "Graphics.Dialogs")]
#endif
    public partial class NetControlBrowser : Window, INotifyPropertyChanged
    {
        #region Fields

        private ObservableCollection<Controls.MethodsConfiguration> ControlMethods;
        private ObservableCollection<Controls.PropertiesConfiguration> ControlProperties;
        private ObservableCollection<Controls.EventsConfiguration> ControlEvents;
        private Type context;
        private Objects.Properties.GControlGAC content;
        private string nameTB;
        private string namespaceTB;
        private string infoTB;
        private string publicKeyToken;
        private string culture;
        private string version;
#if false // repeat of NetControlBrowser.2.xaml.cs
        /// <summary>
        /// Read by the caller after the dialog closes. It is set only when the selection differs
        /// from the content.
        /// </summary>
        public bool HasChanged;
#endif
        private GLogic LogicContext;

        #endregion

        #region Constructors

#if false // repeat of NetControlBrowser.2.xaml.cs
        public NetControlBrowser(Type controlType, Objects.Properties.GControlGAC content)
        {
            this.InitializeComponent();
            this.content = content;
            this.context = controlType;
            this.ControlMethods = new ObservableCollection<Controls.MethodsConfiguration>();
            this.ControlProperties = new ObservableCollection<Controls.PropertiesConfiguration>();
            this.ControlEvents = new ObservableCollection<Controls.EventsConfiguration>();

            // Existing selections go in first, as clones with IsSelected set, so the reflection
            // loops below skip them and edits stay off the content until the caller reads the
            // selection.
            if (this.content.ControlMethods.Count > 0)
            {
                this.content.ControlMethods.ForEach(method =>
                {
                    var selectedMethod = method.Clone() as Controls.MethodsConfiguration;
                    selectedMethod.IsSelected = true;
                    this.ControlMethods.Add(selectedMethod);
                });
            }
            if (this.content.ControlProperties.Count > 0)
            {
                this.content.ControlProperties.ForEach(property =>
                {
                    var selectedProperty = property.Clone() as Controls.PropertiesConfiguration;
                    selectedProperty.IsSelected = true;
                    this.ControlProperties.Add(selectedProperty);
                });
            }
            if (this.content.ControlEvents.Count > 0)
            {
                this.content.ControlEvents.ForEach(eventConfig =>
                {
                    var selectedEvent = eventConfig.Clone() as Controls.EventsConfiguration;
                    selectedEvent.IsSelected = true;
                    this.ControlEvents.Add(selectedEvent);
                });
            }

            foreach (MethodInfo method in this.context.GetMethods())
            {
                // Special names cover property accessors, event add/remove methods and operators,
                // which the Properties and Events tabs show instead.
                if (!method.IsPublic || method.IsSpecialName || method.IsConstructor)
                {
                    continue;
                }
                // Reflection members match stored ones by MethodInfo equality, so a stored member
                // appears once with its tag, not twice.
                if (!this.ControlMethods.Any(config => config.MethodInfo == method))
                {
                    this.ControlMethods.Add(new Controls.MethodsConfiguration(this.context, method, content.IsBrowseable, content.AssemblyPath));
                }
            }

            foreach (PropertyInfo property in this.context.GetProperties())
            {
                if (!this.ControlProperties.Any(config => config.PropertyInfo == property))
                {
                    this.ControlProperties.Add(new Controls.PropertiesConfiguration(this.context, property, content.IsBrowseable, content.AssemblyPath));
                }
            }

            foreach (EventInfo eventInfo in this.context.GetEvents())
            {
                if (!this.ControlEvents.Any(config => config.EventInfo == eventInfo))
                {
                    this.ControlEvents.Add(new Controls.EventsConfiguration(this.context, eventInfo, content.IsBrowseable, content.AssemblyPath));
                }
            }

            this.NameControl = this.context.Name;
            this.Namespace = this.context.Namespace;
            if (this.context.Assembly.FullName.Split(',').Length > 3)
            {
                this.Info = this.context.Assembly.FullName.Split(',')[0];
                this.Version = this.context.Assembly.FullName.Split(',')[1];
                this.Culture = this.context.Assembly.FullName.Split(',')[2];
                this.PublicKeyToken = this.context.Assembly.FullName.Split(',')[3];
            }

            this.MethodsGrid.ItemsSource = this.ControlMethods;
            // Selected rows sort to the top, then by name. Only the view sorts; the collection
            // keeps insertion order.
            this.MethodsGrid.Items.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
            this.MethodsGrid.Items.SortDescriptions.Add(new SortDescription("MethodName", ListSortDirection.Ascending));

            this.PropertiesGrid.ItemsSource = this.ControlProperties;
            this.PropertiesGrid.Items.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
            this.PropertiesGrid.Items.SortDescriptions.Add(new SortDescription("PropertyName", ListSortDirection.Ascending));

            this.EventsGrid.ItemsSource = this.ControlEvents;
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
            this.EventsGrid.Items.SortDescriptions.Add(new SortDescription("IsSelected", ListSortDirection.Descending));
            this.EventsGrid.Items.SortDescriptions.Add(new SortDescription("EventName", ListSortDirection.Ascending));

            // Attach a handler for the CellEditEnding event.
            this.MethodsGrid.CellEditEnding += this.DataGrid_CellEditEnding;
            this.PropertiesGrid.CellEditEnding += this.DataGrid_CellEditEnding;
            this.MethodsGrid.BeginningEdit += this.Cell_BeginningEdit;
            this.PropertiesGrid.BeginningEdit += this.Cell_BeginningEdit;
            this.MethodsGrid.PreviewKeyDown += this.Cell_PreviewKeyDown;
            this.PropertiesGrid.PreviewKeyDown += this.Cell_PreviewKeyDown;
        }
#endif
        #endregion

        #region Private Methods

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            int rowIndex = dataGrid.Items.IndexOf(e.Row.Item);
            int colIndex = dataGrid.Columns.IndexOf(e.Column);
            DataGridCell startCell = DataGridHelper.GetCell(dataGrid, rowIndex, colIndex);

            if (startCell?.Content is ContentPresenter contentPresenter)
            {
                var tagPicker = WPFHelper.FindVisualChild<Editors.Controls.TagPicker>(contentPresenter);
                // A TagPicker that shows an error and still holds text keeps the cell in edit mode
                // and cancels the commit. An empty picker may commit, which clears the tag.
                if (tagPicker != null && !string.IsNullOrEmpty(tagPicker.ErrorMessage) && !string.IsNullOrEmpty(tagPicker.GetText()))
                {
                    startCell.IsEditing = true;
                    // Re-applying the template and updating layout rebuilds the editing content
                    // right away, so the invalid text stays visible.
                    contentPresenter.ApplyTemplate();
                    contentPresenter.UpdateLayout();
                    e.Cancel = true;
                }
            }
        }
#if false // repeat of NetControlBrowser.2.xaml.cs
        public List<Controls.MethodsConfiguration> GetSelectedMethods()
        {
            return this.ControlMethods.Where(config => config.IsSelected).ToList();
        }

        public List<Controls.PropertiesConfiguration> GetSelectedProperties()
        {
            return this.ControlProperties.Where(config => config.IsSelected).ToList();
        }

        public List<Controls.EventsConfiguration> GetSelectedEvents()
        {
            return this.ControlEvents.Where(config => config.IsSelected).ToList();
        }
#endif

        #endregion

        #region Properties

#if false // repeat of NetControlBrowser.2.xaml.cs
        public string NameControl
        {
            get
            {
                // The "Name=" prefix matches the key=value form that Version, Culture and
                // PublicKeyToken already carry from the assembly name.
                return "Name=" + this.nameTB;
            }
            set
            {
                this.nameTB = value;
                this.OnPropertyChanged("NameControl");
            }
        }

        public string Namespace
        {
            get
            {
                return "Namespace=" + this.namespaceTB;
            }
            set
            {
                this.namespaceTB = value;
                this.OnPropertyChanged("Namespace");
            }
        }

        public string Info
        {
            get
            {
                return this.infoTB;
            }
            set
            {
                this.infoTB = value;
                this.OnPropertyChanged("Info");
            }
        }

        public string PublicKeyToken
        {
            get
            {
                return this.publicKeyToken;
            }
            set
            {
                this.publicKeyToken = value;
                this.OnPropertyChanged("PublicKeyToken");
            }
        }

        public string Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
                this.culture = value;
                this.OnPropertyChanged("Culture");
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
                this.OnPropertyChanged("Version");
            }
        }
#endif

        #endregion

        #region INotifyPropertyChanged Members

#if false // repeat of NetControlBrowser.2.xaml.cs
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
#endif

        #endregion

        #region UI Event Handlers
        private void okBTN_Click(object sender, RoutedEventArgs e)
        {
            // Count checks come first so the index loops below never run past the end of a
            // selected list. Deselecting one member and selecting another keeps the counts equal;
            // the IsEqual loops catch that case.
            if (this.content.ControlMethods.Count != this.GetSelectedMethods().Count)
            {
                this.HasChanged = true;
            }
            else if (this.content.ControlProperties.Count != this.GetSelectedProperties().Count)
            {
                this.HasChanged = true;
            }
            else if (this.content.ControlEvents.Count != this.GetSelectedEvents().Count)
            {
                this.HasChanged = true;
            }
            else
            {
                // Each selected list keeps the order of the backing collection, not the sorted
                // grid view. Previously selected clones were added first in content order, so
                // index i on both sides refers to the same member unless the selection changed.
                for (int i = 0; i < this.content.ControlMethods.Count; i++)
                {
                    if (!this.content.ControlMethods[i].IsEqual(this.GetSelectedMethods()[i]))
                    {
                        this.HasChanged = true;
                    }
                }
                if (!this.HasChanged)
                {
                    for (int i = 0; i < this.content.ControlProperties.Count; i++)
                    {
                        if (!this.content.ControlProperties[i].IsEqual(this.GetSelectedProperties()[i]))
                        {
                            this.HasChanged = true;
                        }
                    }
                }
                if (!this.HasChanged)
                {
                    for (int i = 0; i < this.content.ControlEvents.Count; i++)
                    {
                        if (!this.content.ControlEvents[i].IsEqual(this.GetSelectedEvents()[i]))
                        {
                            this.HasChanged = true;
                        }
                    }
                }
            }
            this.DialogResult = true;
        }

        private void cancelBTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion
        private void MouseDownEventHandler(object sender, MouseButtonEventArgs e)
        {
            // The event is always marked handled, so the button or text box never takes the click
            // or focus itself. The dialog opens on mouse down.
            if (!(sender is FrameworkElement f && f.Tag is GLogic logic))
            {
                e.Handled = true;
                return;
            }

            this.ShowLogicDlg(logic);
            e.Handled = true;
        }

        private void ShowLogicDlg(GLogic logic)
        {
            if (logic == null)
            {
                return;
            }
            
            // Stored so LogicDlg_Closed knows which GLogic to update. ShowDialog is modal, so only
            // one dialog is open at a time.
            this.LogicContext = logic;

            var dlg = new Editors.Dialogs.LogicDlg(logic.FunctionName, true, false, false)
                      {
                          SourceCode = logic.Code,
                          Owner = this,
                          WindowStartupLocation = WindowStartupLocation.CenterOwner,
                      };
            dlg.Closed += this.LogicDlg_Closed;
            dlg.ShowDialog();
        }

        private void LogicDlg_Closed(object sender, EventArgs e)
        {
            var logicDlg = sender as Editors.Dialogs.LogicDlg;
            if (logicDlg == null)
            {
                return;
            }
            // Only a confirmed dialog writes back. The code is set on the shared GLogic instance,
            // and FunctionName stays unchanged.
            if (!logicDlg.m_bDialogResult)
            {
                return;
            }

            if (this.LogicContext == null)
            {
                return;
            }
            
            // Finally update value
            this.LogicContext.Code = logicDlg.SourceCode;
        }
        /// <summary>
        /// This runs on PreviewMouseDown for the checkbox column of all three grids. On a cell that
        /// is not selected yet it toggles IsSelected directly, so one click changes the box.
        /// Without it the first click would only select the cell. On a selected cell the checkbox
        /// handles the click itself.
        /// </summary>
        private void EventsConfiguration_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            if ((cell == null) || cell.IsSelected)
            {
                return;
            }

            if (cell.DataContext is Controls.MethodsConfiguration)
            {
                var methodsConfiguration = cell.DataContext as Controls.MethodsConfiguration;
                methodsConfiguration.IsSelected = !methodsConfiguration.IsSelected; // Toggle value.
            } else if (cell.DataContext is Controls.PropertiesConfiguration)
            {
                var propertiesConfiguration = cell.DataContext as Controls.PropertiesConfiguration;
                propertiesConfiguration.IsSelected = !propertiesConfiguration.IsSelected; // Toggle value.
            } 
            else if (cell.DataContext is Controls.EventsConfiguration)
            {
                var eventsConfiguration = cell.DataContext as Controls.EventsConfiguration;
                eventsConfiguration.IsSelected = !eventsConfiguration.IsSelected; // Toggle value.
            }
        }

        /// <summary>
        /// Wired to MouseDoubleClick, so a double-click on a Method or Tag cell opens the tag
        /// editor.
        /// </summary>
        private void DataGridCell_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;

            if (cell is null)
            {
                return;
            }

            this.SetCellEditMode(cell);
        }

        private void Cell_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            if (e.Row.Item == null)
            {
                return;
            }

            int rowIndex = dataGrid.Items.IndexOf(e.Row.Item);
            if (rowIndex <= -1)
            {
                return;
            }

            DataGridCell startCell = DataGridHelper.GetCell(dataGrid, rowIndex, e.Column.DisplayIndex);
            this.SetCellEditMode(startCell);
        }
        private void Cell_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            // Printable keys put the current cell into edit mode and focus the TagPicker, so
            // typing goes into the picker.
            if (e.Key >= Key.A && e.Key <= Key.Z || // Alphabet keys
                e.Key >= Key.D0 && e.Key <= Key.D9 || // Number keys
                e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || // Numpad keys
                e.Key >= Key.Multiply && e.Key <= Key.Divide ||
                e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash)
            {
                if (dataGrid.CurrentItem != null)
                {
                    int rowIndex = dataGrid.Items.IndexOf(dataGrid.CurrentItem);
                    if (rowIndex > -1)
                    {
                        DataGridCell startCell = DataGridHelper.GetCell(dataGrid, rowIndex, dataGrid.CurrentColumn.DisplayIndex);
                        this.SetCellEditMode(startCell);
                    }
                }
            }
            // Delete clears the tag of every selected editable cell. Each cell enters edit mode so
            // its TagPicker exists, the two-way binding pushes the empty name to TagName, and then
            // the cell leaves edit mode.
            if (e.Key == Key.Delete)
            {
                foreach (DataGridCellInfo dataGridCellInfo in dataGrid.SelectedCells)
                {
                    DataGridCell startCell = DataGridHelper.GetCell(dataGrid, dataGrid.Items.IndexOf(dataGridCellInfo.Item), dataGridCellInfo.Column.DisplayIndex);
                    this.SetCellEditModeNormal(startCell);
                }
            }
        }
        private void SetCellEditMode(DataGridCell startCell)
        {
            if (startCell == null)
            {
                return;
            }

            // Covers the read-only Method column, whose double-click also lands here.
            if (startCell.IsReadOnly == true)
            {
                return;
            }

            startCell.IsEditing = true;

            ContentPresenter contentPresenter = startCell.Content as ContentPresenter;
            if (contentPresenter is null)
            {
                return;
            }

            // The editing template's TagPicker exists in the visual tree only after the template
            // is applied and layout runs. Without these calls FindVisualChild finds nothing and
            // focus is not moved.
            contentPresenter.ApplyTemplate();
            contentPresenter.UpdateLayout();

            Editors.Controls.TagPicker startCellContentBox = WPFHelper.FindVisualChild<Editors.Controls.TagPicker>(contentPresenter);
            if (startCellContentBox is null)
            {
                return;
            }
            startCellContentBox.GetFocus();
        }
        private void SetCellEditModeNormal(DataGridCell startCell)
        {
            if (startCell.IsReadOnly == true)
            {
                return;
            }

            startCell.IsEditing = true;

            ContentPresenter contentPresenter = startCell.Content as ContentPresenter;
            if (contentPresenter == null)
            {
                return;
            }

            contentPresenter.ApplyTemplate();
            contentPresenter.UpdateLayout();

            Editors.Controls.TagPicker startCellContentBox = WPFHelper.FindVisualChild<Editors.Controls.TagPicker>(contentPresenter);
            if (startCellContentBox != null)
            {
                startCellContentBox.TPNameTag = "";
            }

            // Leaving edit mode shows the cleared tag through the display template.
            startCell.IsEditing = false;

            contentPresenter.ApplyTemplate();
            contentPresenter.UpdateLayout();
        }
    }
}
