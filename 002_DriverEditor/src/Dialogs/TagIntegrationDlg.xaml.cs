/*
 * Shows a dialog that reads tag descriptions from a PLC driver library and lets the user pick
 * which of them to bring into a tag document. The constructor loads the driver assembly by
 * reflection and finds the driver's structure types. It then passes the document properties to the
 * driver's configuration object, connects, and reads the tags either live or from exported files
 * the user picks. Each tag becomes a grid row: a selection checkbox, an editable tag name, a type
 * chosen from a combobox, and read-only columns for the driver's own fields. The grid's columns
 * come from the first tag read. The OK and Delete buttons fill Tags and TagsDocument for the
 * caller. OK takes only the checked rows and Delete takes every row. Outside viewer mode both also
 * check the license's tag limit.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using DriverEditor.Objects.Properties;
using Kernel;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.ProjectInfo;
using Kernel.Tag;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace DriverEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for TagIntegrationDlg.xaml
    /// </summary>
    public partial class TagIntegrationDlg : Window
    {
        // Variables
        public List<TagIntegrationItem> Tags;
        /// <summary>
        /// Set by the constructor: 1 when the driver lacks the read method for the chosen mode
        /// (including when its runtime object could not be created), 2 when no connection or no
        /// input file was obtained. It stays 0 when the library file is missing, and then the grid
        /// is simply empty.
        /// </summary>
        public int Error;
        /// <summary>
        /// Name of the tag document picked in cbDocuments, filled when the tags are collected.
        /// </summary>
        public string TagsDocument;
        /// <summary>
        /// Driver runtime instance, held as object; every call on it is made by reflection using a
        /// method name.
        /// </summary>
        private object _driver;
        private object _driverParams;
        /// <summary>
        /// Driver type string. It forms the library file name, selects the driver's JSON
        /// description, and chooses the tag-name rewriting rule in GetPLCTags.
        /// </summary>
        private string _driverType;
        /// <summary>
        /// True reads tags from exported files through GetPLCTagsOffline, false reads them live
        /// through GetPLCTags.
        /// </summary>
        private bool _offline;
        /// <summary>
        /// Paths of the files chosen in offline mode, joined with ';' and passed to the driver as a
        /// single string argument.
        /// </summary>
        private string _pdxsFilenames;
        /// <summary>
        /// Distinct data types of the project's driver structures, added to the type combobox. It
        /// stays null when the driver has no structure information, and the combobox then offers
        /// only the five base types.
        /// </summary>
        private List<string> _loadedStructures;

        /// <summary>
        /// Dialog constructor. This dialog loads missing tags using the driver runtime project, 
        /// so the driver library must be accessible.
        /// </summary>
        /// <param name="driverType">Driver Type</param>
        /// <param name="docProps">Driver Properties</param>
        /// <param name="offline">True if loading Tags from an External file</param>
        public TagIntegrationDlg(
            string driverType,
            List<DriverDocumentProperty> docProps,
            bool offline)
        {
            // Must run first because every later step uses the named controls dgItems, cbDocuments
            // and tbNumberOfTags.
            InitializeComponent();

            _driverType = driverType;
            _offline = offline;

            // Create the datatable variable
            Tags = new List<TagIntegrationItem>();

            // Create the existing documents combobox
            InitDocumentComboBox();

            // The order matters: structures are loaded before GetPLCTags because the type column's
            // item list is read from _loadedStructures when that column is created, and Connect
            // must configure the driver before tags are requested.
            if (LoadDriverRuntime(driverType))
            {
                if (IsOfflineSupported())
                {
                    LoadDriverStructures();

                    // Connect all properties
                    Connect(docProps);

                    // Load the PLC tags
                    GetPLCTags();
                }
                else
                {
                    // Connect and GetPLCTags are skipped, so the grid stays empty and the caller
                    // can read Error.
                    Error = 1; // Offline mode not supported
                }
            }

            // The keyboard and edit handlers are attached in every case except viewer mode with an
            // error; CleanUp detaches them again.
            if (!Program.IsViewer || Error == 0)
            {
                dgItems.PreviewKeyDown += DgItemsOnPreviewKeyDown;
                dgItems.BeginningEdit += DgItemsOnBeginningEdit;
            }
        }

        /// <summary>
        /// Get the structures information from the structures supported by the driver.
        /// </summary>
        private void LoadDriverStructures()
        {
            // Each early return leaves _loadedStructures null, which the type combobox treats as
            // having no structure types.
            if (string.IsNullOrEmpty(_driverType))
                return;

            var jsonDoc = JsonHelper.GetJsonDocByType(_driverType);
            if (jsonDoc == null)
                return;

            // Only drivers whose JSON description reports structure information get structure
            // types.
            if (!JsonHelper.CheckStructureInfo(jsonDoc).Item1)
                return;

            _loadedStructures = new List<string>();

            // Duplicates are skipped and first-seen order is kept: configurations with types A, B,
            // A give [A, B].
            foreach (var t in ProjectSettingsHandler.DriverStructureConfig)
            {
                var docStructure = DriverStructure.Deserialize(t);
                if (_loadedStructures.Contains(docStructure.DataType))
                    continue;

                _loadedStructures.Add(docStructure.DataType);
            }
        }

        /// <summary>
        /// Fills cbDocuments with the tag document names the user can import into and preselects
        /// the first, so OK works without a choice; with no documents, SetMyPropertiesFromControl
        /// refuses to finish.
        /// </summary>
        private void InitDocumentComboBox()
        {
            // Find all documents (tags)
            var list = new List<string>();

            if (!Program.IsViewer)
            {
                // In the editor the names are the keys of the loaded tag managers, leaving out
                // SystemTags compared without case.
                list.AddRange(from kvp in TagManager.Managers where kvp.Key.ToUpper() != "SystemTags".ToUpper() select kvp.Key);
            }
            else
            {
                // The viewer has no loaded managers, so it lists the .tg files through the file
                // service, including subfolders.
                var server = new FileServiceClients();
                var tagsDocs = server.GetFiles(Paths.TagsPath, @"*.tg", SearchOption.AllDirectories);
                tagsDocs.ToList().ForEach(t =>
                {
                    // Every occurrence of the tags path and of ".tg" is removed, so
                    // "<TagsPath>Line1.tg" becomes "Line1", and a file in a subfolder keeps the
                    // folder part of its name.
                    var document = t.Replace(Paths.TagsPath, "").Replace(@".tg", "");
                    if (document.ToUpper() != "SystemTags".ToUpper())
                        list.Add(document);
                });
                server.Close();
            }

            // Link the combo information to the list
            cbDocuments.ItemsSource = list;

            // Select the first document as default
            if (list.Count > 0)
                cbDocuments.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs as soon as a cell starts editing and performs the editor's action at once, so one
        /// click toggles the checkbox, focuses the name box or opens the type list. It acts only
        /// when exactly one cell is selected.
        /// </summary>
        private void DgItemsOnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var rowView = e.Row.Item as DataRowView;
            if (rowView == null)
                return;

            if (dgItems.SelectedCells == null || dgItems.SelectedCells.Count != 1)
                return;

            // The index within the grid's item view, which is what DataGridHelper.GetCell takes
            // along with the display index.
            int rowIndex = dgItems.Items.IndexOf(rowView);

            var selectedCell = dgItems.SelectedCells[0];
            int columnIndex = selectedCell.Column.DisplayIndex;
            if (rowIndex < 0 || columnIndex < 0)
                return;

            var cell = DataGridHelper.GetCell(dgItems, rowIndex, columnIndex);
            if (cell == null)
                return;

            SetEditModeEvent(cell);
        }


        /// <summary>
        /// Puts a cell in editing mode and acts on its editor. The cases 0, 1 and 2 match the
        /// Selected, Tag and type columns that GetPLCTags adds first.
        /// </summary>
        private void SetEditModeEvent(DataGridCell cell)
        {
            if (cell == null) return;

            cell.IsEditing = true;

            var presenter = cell.Content as ContentPresenter;
            if (presenter == null) return;

            // Builds the editing template's visual tree now, so FindVisualChild can find the
            // CheckBox, PhiTextBox or ComboBox inside it.
            presenter.ApplyTemplate();
            presenter.UpdateLayout();

            switch (cell.Column.DisplayIndex)
            {
                case 0:
                    var checkBox = WPFHelper.FindVisualChild<CheckBox>(presenter);
                    if (checkBox != null)
                        checkBox.IsChecked = !checkBox.IsChecked;
                    break;
                case 1:
                    var phiTextBox = WPFHelper.FindVisualChild<PhiTextBox>(presenter);
                    // The focus and select-all happen only when the box is not already focused, so
                    // a repeated call does not reset the caret while the user types.
                    if (phiTextBox != null && !phiTextBox.IsFocused)
                    {
                        phiTextBox.Focus();
                        phiTextBox.SelectAll();
                    }
                    break;
                case 2:
                    var comboBox = WPFHelper.FindVisualChild<ComboBox>(presenter);
                    if (comboBox != null)
                        comboBox.IsDropDownOpen = true;
                    break;
            }
        }

        /// <summary>
        /// Space toggles the Selected checkbox of every selected row. A printable key starts
        /// editing the first selected cell, so typing replaces the content at once.
        /// </summary>
        private void DgItemsOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            int newRowIndex;
            int newColumnIndex;

            if (e.Key == Key.Space)
            {
                // Toggle the check box of every selected cell in the first column
                foreach (var selectedCell in dgItems.SelectedCells)
                {
                    // Only cells in the checkbox column react to Space, so a selection that spans
                    // several columns toggles each row once.
                    if (selectedCell.Column.DisplayIndex != 0)
                        continue;

                    var rowView = selectedCell.Item as DataRowView;
                    if (rowView == null || selectedCell.Column == null)
                        continue;

                    var cell = DataGridHelper.GetCell(dgItems, dgItems.Items.IndexOf(rowView), selectedCell.Column.DisplayIndex);
                    // Outside editing mode a checkbox column cell holds a CheckBox as its content,
                    // so that checkbox is toggled directly.
                    if (cell?.Content is CheckBox checkBox)
                        checkBox.IsChecked = !checkBox.IsChecked;
                }

                // Marking Space handled keeps the grid from also processing it.
                e.Handled = true;
                return;
            }

            if (dgItems.SelectedCells.Count <= 0)
                return;

            var currentCell = dgItems.SelectedCells[0];
            var currentRow = currentCell.Item as DataRowView;
            if (currentRow == null)
                return;

            // Only a bare Control or Alt returns, so shortcuts such as Ctrl+C do not start an
            // edit. Modifiers equals Control only when Control alone is held.
            if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt)
                return;

            if (e.Key == Key.Delete)
                return;

            // Key enum ranges: D0 through Z covers the digit and letter keys, NumPad0 through
            // Divide covers the keypad, and the Oem range covers punctuation.
            if ((e.Key >= Key.D0 && e.Key <= Key.Z) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.Divide) ||
                (e.Key >= Key.OemSemicolon && e.Key <= Key.OemBackslash))
            {
                newRowIndex = dgItems.Items.IndexOf(currentRow);
                newColumnIndex = dgItems.SelectedCells[0].Column.DisplayIndex;
                if (newRowIndex < 0 || newColumnIndex < 0)
                    return;

                var cell = DataGridHelper.GetCell(dgItems, newRowIndex, newColumnIndex);
                // An editing cell is left alone so the keystroke reaches its editor.
                if (cell == null || cell.IsEditing)
                    return;

                SetEditModeEvent(cell);
            }
        }

        /// <summary>
        /// Builds the library path from the install path and the driver type, then creates the
        /// runtime and configuration objects by type name. If a type is missing, CreateInstance
        /// yields null; Connect then returns early and IsOfflineSupported reports false.
        /// </summary>
        private bool LoadDriverRuntime(string driverType)
        {
            // locate driver runtime library
            var driverDll = Path.Combine(Paths.InstallPath, $"TordaLin{driverType}.dll");
            if (!File.Exists(driverDll))
            {
                return false;
            }

            // load driver library module
            Assembly assembly = Assembly.LoadFile(driverDll);
            if (assembly == null)
            {
                return false;
            }

            // create driver runtime
            _driver = assembly.CreateInstance("DorvaRex.Runtime");

            // create driver parameters
            _driverParams = assembly.CreateInstance("DorvaRex.Configuration");

            return true;
        }

        /// <summary>
        /// Copies each document property into the configuration object's public property of the
        /// same name, ignoring case. A name with no matching property is skipped.
        /// </summary>
        private void Connect(List<DriverDocumentProperty> docProps)
        {
            // runtime and params objects must exists
            if ((_driver == null) || (_driverParams == null))
            {
                return;
            }

            // fill driver parameters
            foreach (var property in docProps)
            {
                var paramsProperty = _driverParams.GetType().GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                if (paramsProperty == null)
                {
                    continue;
                }

                // The string value is converted with the type converter of the target property;
                // for example, "502" becomes the integer 502 for an Int32 property. A value the
                // converter cannot parse throws, and no handler here catches it.
                var convertedValue = TypeDescriptor.GetConverter(paramsProperty.PropertyType).ConvertFromString(property.Value);
                paramsProperty.SetValue(_driverParams, convertedValue, null);
            }

            // Set structures config if are required
            if (!string.IsNullOrEmpty(_driverType))
            {
                // When the driver's JSON description reports structure information, the whole
                // structure configuration is serialized to JSON and stored in the configuration's
                // Structures property.
                if (JsonHelper.CheckStructureInfo(JsonHelper.GetJsonDocByType(_driverType)).Item1)
                {
                    var structureConfig = ProjectSettingsHandler.DriverStructureConfig;
                    var paramsProperty = _driverParams.GetType().GetProperty("Structures", BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (paramsProperty != null)
                    {
                        var jsonDoc = JsonConvert.SerializeObject(structureConfig);
                        paramsProperty.SetValue(_driverParams, jsonDoc, null);
                    }
                }
            }

            // invoke driver connect
            var connectParams = new[] { _driverParams };
            // The filled configuration object is passed as the only argument of the driver's
            // Connect method.
            _driver.GetType().GetMethod("Connect").Invoke(_driver, connectParams);
        }

        /// <summary>
        /// In offline mode this shows a file dialog on every call and counts as connected only when
        /// at least one .xsy file was chosen. Online, it asks the driver and reads its answer as a
        /// bool.
        /// </summary>
        private bool IsConnected()
        {
            // offline mode get a pdxs input file name
            if (_offline)
            {
                // Cleared first so that a cancelled dialog reports false instead of reusing an
                // earlier choice.
                _pdxsFilenames = null;

                var dialog = new OpenFileDialog { Multiselect = true };
                dialog.Filter = "Exported Unity Variables (data) (*.xsy)|*.xsy";
                dialog.InitialDirectory = Paths.ProjectPath;
                var result = dialog.ShowDialog();
                if (result == true)
                {
                    _pdxsFilenames = string.Join(";", dialog.FileNames);
                }

                return !string.IsNullOrEmpty(_pdxsFilenames);
            }

            // invoke driver IsConnected
            var isConnectedMethod = _driver.GetType().GetMethod("IsConnected");
            if (isConnectedMethod != null)
            {
                var isConnected = isConnectedMethod.Invoke(_driver, null);
                if (isConnected != null)
                {
                    // The result is parsed from its text, so any value whose string is "True" or
                    // "False" works; a missing method, a null result or other text all give false.
                    if (bool.TryParse(isConnected.ToString(), out var connected))
                    {
                        return connected;
                    }
                }
            }

            return false;
        }

        private void Disconnect()
        {
            // Disconnect is optional on the driver; when the method is absent, nothing is called.
            var runtime = _driver.GetType().GetMethod("Disconnect");
            runtime?.Invoke(_driver, null);
        }

        /// <summary>
        /// Method to check if the driver plugin supports reading the tags in the selected mode.
        /// </summary>
        /// <returns>True if the selected mode is supported</returns>
        private bool IsOfflineSupported()
        {
            // Despite its name, this checks whichever read method the current mode needs: the
            // offline method in offline mode, the live method otherwise.
            if (_driver == null)
            {
                return false;
            }

            if (_offline)
            {
                return _driver.GetType().GetMethod("GetPLCTagsOffline") != null;
            }

            return _driver.GetType().GetMethod("GetPLCTags") != null;
        }

        /// <summary>
        /// Gets the Tags from PLC and fills grid with their information
        /// </summary>
        private void GetPLCTags()
        {
            // Reads the tags, turns each into a row of named values, creates the grid columns from
            // the first tag, and shows the rows and their count.
            if (_driver == null)
                return;

            // Returning here sets Error to 2 and skips Disconnect.
            if (!IsConnected())
            {
                Error = 2; // Unable to connect or get PLC tags
                return;
            }

            try
            {
                // invoke driver get PLC tags
                object[] getPlcTagsParams = null;
                MethodInfo runtime;

                if (_offline)
                {
                    runtime = _driver.GetType().GetMethod("GetPLCTagsOffline");
                    getPlcTagsParams = new object[] { _pdxsFilenames };
                }
                else
                {
                    runtime = _driver.GetType().GetMethod("GetPLCTags");
                }

                if (runtime != null)
                {
                    var tags = new ObservableCollection<dynamic>();

                    // The result is used only if it is a sequence of objects; otherwise nothing is
                    // added and the counter shows "0 tags".
                    var getPLCTags = runtime.Invoke(_driver, getPlcTagsParams) as IEnumerable<object>;
                    if (getPLCTags != null)
                    {
                        // The grid columns are created with the first tag
                        var firstTag = true;

                        // Each row's keys are added in a fixed order: Selected, Tag, the type,
                        // then the tag's remaining properties in reflection order. ToDataTable and
                        // SetMyPropertiesFromControl both rely on that position order.
                        foreach (var tag in getPLCTags)
                        {
                            dynamic t = new ExpandoObject();

                            // fill row with tag information
                            var props = tag.GetType().GetProperties();
                            var firstProperty = true;

                            // The type is "Integer" unless the tag has a non-null SVTYPE property,
                            // whose text is used instead.
                            var propType = "Integer";

                            var propSvType = props.FirstOrDefault(p => p.Name.ToUpper() == "SVTYPE");
                            if (propSvType != null)
                            {
                                var sv = propSvType.GetValue(tag);
                                if (sv != null)
                                    propType = sv.ToString();
                            }

                            foreach (var prop in props)
                            {
                                var propName = prop.Name;
                                // These three properties, matched without case, get no column of
                                // their own.
                                if (propName.ToUpper() == "VALUES" ||
                                    propName.ToUpper() == "STATUS" ||
                                    propName.ToUpper() == "SVTYPE")
                                    continue;

                                var value = prop.GetValue(tag);

                                // The first property left after the skipped ones supplies the tag
                                // name. It is also kept as an ordinary column under its own name.
                                if (firstProperty)
                                {
                                    firstProperty = false;

                                    // Columns are created only while reading the first tag, so the
                                    // grid assumes every later tag has the same properties.
                                    if (firstTag)
                                    {
                                        AddBoundColumn("", "Selected", "checkbox");
                                        AddBoundColumn("Tag", "Tag", "phitextbox");
                                        AddBoundColumn("QUAMELIN Type", "QUAMELIN Type", "combobox");
                                    }

                                    AddProperty(t, "Selected", false);

                                    // tag name most be alphanumeric and can´t start with a number
                                    string tagName = "";
                                    if (value != null)
                                    {
                                        // Tag names are rewritten by driver type. Siemens-TIA maps
                                        // "DB1.Motor[3]" to "DB1_Motor_3" and drops quotes.
                                        // Modbus-Schneider drops the first character and maps
                                        // dots, so "xA.B" gives "A_B". TwinCat-ADS drops
                                        // everything up to the first dot, so "MAIN.Pump.Speed"
                                        // gives "Pump_Speed". Any other type maps "A.B:C" to
                                        // "A_B_C".
                                        if (_driverType.Contains("Siemens-TIA"))
                                        {
                                            tagName = value.ToString().Replace(".", "_").Replace(":", "_").Replace("[", "_").Replace("]", "").Replace("\"", "");
                                        }
                                        else if (_driverType.Contains("Modbus-Schneider"))
                                        {
                                            tagName = value.ToString().Substring(1).Replace(".", "_");
                                        }
                                        else if (_driverType.Contains("TwinCat-ADS"))
                                        {
                                            var dot = value.ToString().IndexOf('.');
                                            tagName = dot < 0 ? value.ToString() : value.ToString().Substring(dot + 1);
                                            tagName = tagName.Replace(".", "_").Replace(":", "_");
                                        }
                                        else
                                        {
                                            tagName = value.ToString().Replace(".", "_").Replace(":", "_");
                                        }
                                    }

                                    AddProperty(t, "Tag", tagName);
                                    AddProperty(t, "QUAMELIN Type", propType);
                                }

                                if (firstTag)
                                    AddBoundColumn(propName, propName);

                                // A later value replaces an earlier one under the same name, so a
                                // tag property named Selected or Tag would replace the generated
                                // value.
                                AddProperty(t, propName, value);
                            }

                            tags.Add(t);
                            firstTag = false;
                        }
                    }

                    // ItemsSource is set only when there are rows, because ToDataTable returns
                    // null for an empty list.
                    if (tags.Count > 0)
                    {
                        // fill data table and assign to grid
                        DataTable data = ToDataTable(tags);
                        dgItems.ItemsSource = data.DefaultView;
                    }
                    tbNumberOfTags.Text = $@"{tags.Count} tags";
                }
            }
            catch (Exception ex)
            {
                // A failure while reading is logged, and the rows gathered so far are not shown,
                // although columns may already exist.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, ex);
            }

            // Runs after a successful read and after a logged failure alike.
            Disconnect();
        }


        /// <summary>
        /// Adds one grid column bound to a row field. The editable kind chooses the control: ""
        /// gives a read-only text column, "checkbox" a toggle, "phitextbox" a text cell edited in a
        /// PhiTextBox, and "combobox" a type picker.
        /// </summary>
        private void AddBoundColumn(string header, string valuePath, string editable = "")
        {
            DataGridColumn column = null;

            switch (editable)
            {
                case null:
                case "":
                case "textbox":
                    column = new DataGridTextColumn();
                    ((DataGridBoundColumn)column).Binding = new Binding(valuePath);
                    break;
                case "checkbox":
                    column = new DataGridCheckBoxColumn();
                    ((DataGridBoundColumn)column).Binding = new Binding(valuePath) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay };
                    break;
                case "phitextbox":
                    column = new DataGridTemplateColumn();

                    // Show the value in a TextBlock
                    var textTemplate = new DataTemplate();
                    var textElementFactory = new FrameworkElementFactory(typeof(TextBlock));
                    textElementFactory.SetValue(TextBlock.TextProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });
                    textTemplate.VisualTree = textElementFactory;
                    ((DataGridTemplateColumn)column).CellTemplate = textTemplate;

                    // Edit the value in a PhiTextBox
                    var dataTemplatePhi = new DataTemplate();
                    var frameworkElementFactoryPhi = new FrameworkElementFactory(typeof(PhiTextBox));

                    bool showPtb = true;

                    // Bound two-way, so text typed into the editor replaces the row's tag name.
                    frameworkElementFactoryPhi.SetValue(PhiTextBox.ValorProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });
                    frameworkElementFactoryPhi.SetValue(PhiTextBox.PtbShowPopupProperty, showPtb);

                    dataTemplatePhi.VisualTree = frameworkElementFactoryPhi;
                    ((DataGridTemplateColumn)column).CellEditingTemplate = dataTemplatePhi;
                    break;
                case "combobox":
                    column = new DataGridTemplateColumn();

                    // Agregar lista de los tipos existentes de Tags.
                    var availableTypes = new List<string>
                    {
                        "Integer",
                        "String",
                        "Float",
                        "Boolean",
                        "DateTime"
                    };

                    // Agregar tipos de structures al combobox si es que existen.
                    if (_loadedStructures != null)
                        availableTypes.AddRange(_loadedStructures);

                    // Combobox shown in the cell, it can't be used until the cell is edited
                    var frameworkElementFactory = new FrameworkElementFactory(typeof(ComboBox));
                    // Both templates share the same type list, which includes the structure types
                    // loaded earlier.
                    frameworkElementFactory.SetValue(ItemsControl.ItemsSourceProperty, availableTypes);
                    frameworkElementFactory.SetValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });
                    // The display combobox ignores clicks and focus, so a click reaches the cell,
                    // starts its edit, and DgItemsOnBeginningEdit then opens the editing combobox.
                    frameworkElementFactory.SetValue(IsHitTestVisibleProperty, false);
                    frameworkElementFactory.SetValue(FocusableProperty, false);

                    var dataTemplate = new DataTemplate();
                    dataTemplate.VisualTree = frameworkElementFactory;

                    // Combobox used while the cell is edited
                    var editingElementFactory = new FrameworkElementFactory(typeof(ComboBox));
                    editingElementFactory.SetValue(ItemsControl.ItemsSourceProperty, availableTypes);
                    editingElementFactory.SetValue(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(valuePath) { Mode = BindingMode.TwoWay });

                    var dataTemplateEditing = new DataTemplate();
                    dataTemplateEditing.VisualTree = editingElementFactory;

                    ((DataGridTemplateColumn)column).CellTemplate = dataTemplate;
                    ((DataGridTemplateColumn)column).CellEditingTemplate = dataTemplateEditing;
                    break;
            }

            if (column != null)
            {
                // The Tag column takes the remaining width, Selected is 25 wide, and every other
                // column is 125.
                column.Width = valuePath == "Tag" ? new DataGridLength(1, DataGridLengthUnitType.Star) : valuePath == "Selected" ? new DataGridLength(25) : new DataGridLength(125);
                column.Header = header;

                // Read-only style for the information columns
                if (string.IsNullOrEmpty(editable))
                {
                    var style = new Style();
                    style.Setters.Add(new Setter(TextBoxBase.IsReadOnlyProperty, true));
                    column.CellStyle = style;
                }

                dgItems.Columns.Add(column);
            }

        }

        /// <summary>
        /// Adds a propety from a expando object
        /// </summary>
        public void AddProperty(ExpandoObject expando,
            string propertyName, object propertyValue)
        {
            // ExpandoObject supports IDictionary so we can extend it like this
            var expandoDict = expando as IDictionary<string, object>;
            // Replaces the value when the name already exists instead of adding a second entry.
            if (expandoDict.ContainsKey(propertyName))
            {
                expandoDict[propertyName] = propertyValue;
            }
            else
            {
                expandoDict.Add(propertyName, propertyValue);
            }
        }

        /// <summary>
        /// Converts a list of dynamicObjects to a data table
        /// </summary>
        /// <param name="items">List</param>
        /// <returns>The data table, or null if the list is empty</returns>
        public DataTable ToDataTable(ObservableCollection<dynamic> items)
        {
            // Takes the column names from the first item's keys, then adds each item's values in
            // order. Every item must therefore have the same keys in the same order as the first.
            var tempDict = items.ToArray();
            int rowCount = tempDict.Count();
            if (rowCount == 0)
            {
                // Returning null for no rows is why GetPLCTags only binds the table when there are
                // tags.
                return null;
            }

            var table = new DataTable();

            foreach (var key in ((IDictionary<string, object>)tempDict[0]).Keys)
            {
                table.Columns.Add(key);
            }

            foreach (var row in tempDict)
            {
                table.Rows.Add(((IDictionary<string, object>)row).Values.ToArray());
            }

            return table;
        }

        /// <summary>
        /// Appends one tag for the caller: the name, the type, and the driver's own fields keyed by
        /// column header.
        /// </summary>
        private void AddTagRowData(string column1, string column2, Dictionary<string, string> comm)
        {
            var tag = new TagIntegrationItem
            {
                TagName = column1,
                TagType = column2,
                Comm = comm
            };
            Tags.Add(tag);
        }

        /// <summary>
        /// Collects the checked rows; if nothing is collected, or the tag limit is declined, the
        /// dialog stays open.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Exportar
            if (!SetMyPropertiesFromControl(false))
                return;

            // DialogResult is set before CleanUp closes the window, so the caller sees true.
            DialogResult = true;

            CleanUp();
        }

        /// <summary>
        /// Collects the tags of the grid and checks the tag limit of the license.
        /// </summary>
        /// <param name="checkLimit">True to take every row, not only the selected ones</param>
        /// <returns>False if no document is selected or the tag limit is not accepted</returns>
        private bool SetMyPropertiesFromControl(bool checkLimit)
        {
            // Without a selected document nothing is collected and the dialog cannot finish.
            if (cbDocuments.SelectedItem == null)
                return false;

            // Recorrer los campos de la ventana y llenar las props de esta clase.
            var enumerator = ((System.Collections.IEnumerable)dgItems.Items).GetEnumerator();

            // Each grid row is read by position: 0 is the checkbox, 1 the tag name, 2 the type,
            // and 3 onward the driver's fields.
            while (enumerator.MoveNext())
            {
                // Ya sabemos que son DataRowView
                var rowView = (DataRowView)enumerator.Current;

                var currentDocument = string.Empty;
                var currentDataType = string.Empty;
                // Sacamos el comm de cada Data Row, el de la columa 3 al final
                var comm = new Dictionary<string, string>();

                bool export;

                // A value that does not parse as a bool leaves export false, so the row is skipped
                // unless every row is requested.
                bool.TryParse(rowView.Row.ItemArray[0].ToString(), out export);

                if (checkLimit | export)
                {
                    // Headers are read from dgItems.Columns by the same index as the row values;
                    // this works because the columns and the row keys were built in the same order
                    // from the first tag.
                    for (int index = 3; index < rowView.Row.ItemArray.Length; index++)
                    {
                        if (dgItems.Columns[index].Header == null)
                            continue;
                        comm.Add(dgItems.Columns[index].Header.ToString(), rowView.Row.ItemArray[index].ToString());
                    }

                    currentDataType = rowView.Row.ItemArray[2].ToString();
                    currentDocument = rowView.Row.ItemArray[1].ToString();

                    AddTagRowData(currentDocument, currentDataType, comm);
                }
            }
            // The enumerator is disposed only when it implements IDisposable.
            if (enumerator as IDisposable != null)
                (enumerator as IDisposable).Dispose();

            TagsDocument = cbDocuments.SelectedItem != null ? cbDocuments.SelectedItem.ToString() : null;

            // Comprobar licencia
            if (!Program.IsViewer)
            {
                int newTags = 0;

                // Counts tags that would be new: their name has no runtime tag or only a dummy
                // one. For example, 10 collected rows with 3 existing real tags give 7.
                foreach (var item in Tags)
                {
                    var runtimeTag = TagManager.GetRuntimeTagFromTagName(item.TagName);
                    if (runtimeTag == null || TagManager.IsDummyTag(runtimeTag))
                    {
                        newTags++;
                    }
                }


                if (LicenseInfo.CanCreateNewTag(newTags))
                {
                    return true;
                }

                // Over the limit the user decides: Yes still accepts the tags, No returns false
                // and the dialog stays open.
                var result = CustomMessageBox.Show(StringTable.TagIntegrationDlg_TagLimitWarning, StringTable.TagIntegrationDlg_TagLimitTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cerrar
            DialogResult = false;

            CleanUp();
        }

        /// <summary>
        /// Drops the driver references and the structure list, detaches the grid handlers, and
        /// closes the window.
        /// </summary>
        private void CleanUp()
        {
            _loadedStructures = null;
            _driver = null;
            _driverParams = null;

            dgItems.PreviewKeyDown -= DgItemsOnPreviewKeyDown;
            dgItems.BeginningEdit -= DgItemsOnBeginningEdit;

            Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer continues; then every row is collected, checked or not, and the
            // dialog closes with DialogResult true.
            if (CustomMessageBox.Show(StringTable.TagIntegration_Delete, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            if (SetMyPropertiesFromControl(true))
            {
                DialogResult = true;
                CleanUp();
            }
        }
    }
}
