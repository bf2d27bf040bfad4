/*
 * Builds WPF editing and display controls from a JSON description whose "items" array lists fields
 * with keys such as name, header, default, component, items, width and visible. GetItemsProperties
 * turns each named item into a DataGrid template column through CreateDatagridColumn, which gets
 * its cell control from CreateElementFactory and the Set*Binding helpers. As it goes, it appends
 * to the caller's ref defaultItem string and columnsName list. GetTagCommunicationGrid reads a
 * JSON file and lays out a disabled label/control grid filled from a '¨'-separated value string.
 * Both paths call ReplaceStructuresItem, which expands an SV_STRUCTURES placeholder into driver
 * structure names from the project settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Kernel.Helpers.Drivers;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.AvalonEdit.Document;
using WPFHelpers.Converters;

namespace WPFHelpers.Json
{
    /// <summary>
    /// Helper para trabajar con Json en WPF
    /// </summary>
    public class JsonHelperWpf
    {
        public JsonHelperWpf() { }

        /// <summary>
        /// Obtiene las propiedades de un item y sus valores
        /// </summary>
        /// <param name="jsonDoc"></param>
        /// <returns></returns>
        public static List<DataGridTemplateColumn> GetItemsProperties(JObject jsonDoc, ref string defaultItem, ref List<string> columnsName, SelectionChangedEventHandler handler)
        {
            List<DataGridTemplateColumn> columns = new List<DataGridTemplateColumn>();
            if (jsonDoc != null)
            {
                // The key lookup ignores case under the current culture. If "items" is missing or
                // is not an array, the method returns an empty list.
                JArray items = jsonDoc.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
                if (items != null)
                {
                    // Column numbers start at 1 and only advance for items that have a name. Each
                    // number becomes the cell binding's converter parameter and the column's
                    // SortMemberPath.
                    int col = 1;
                    foreach (JToken item in items)
                    {
                        // The cast throws InvalidCastException if an element of the array is not a
                        // JSON object.
                        JObject itemJson = (JObject)item;
                        string name = null;
                        string value = string.Empty;
                        string header = null;
                        string component = "textbox";
                        string width = null;
                        string variableItemsValue = null;
                        List<string> itemsList = new List<string>();
                        name = JsonHelper.getValueFromJValue(itemJson, "name");
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Names are appended in column order, so columnsName[k] belongs to
                            // column k+1.
                            columnsName.Add(name);
                            value = JsonHelper.getValueFromJValue(itemJson, "default");
                            // Each named item appends a separator plus its default. For example,
                            // starting from "" with defaults "a" and "5", defaultItem becomes
                            // "¨a¨5". A missing default still adds a bare "¨", which keeps
                            // positions aligned with the columns.
                            defaultItem += "¨" + value;
                            header = JsonHelper.getValueFromJValue(itemJson, "header");
                            if (header == null)
                            {
                                header = name;
                            }
                            component = JsonHelper.getValueFromJValue(itemJson, "component");
                            // Only a component that is present is lower-cased. A missing component
                            // falls back to the textbox default.
                            if (component != null)
                                component = component?.ToLower() ?? "textbox";
                            else
                                component = "textbox";
                            //values/items
                            var variableItems = false;
                            variableItemsValue = JsonHelper.getValueFromJValue(itemJson, "variableItems");
                            if (variableItemsValue != null)
                            {
                                // bool.TryParse accepts "true" or "false" in any case. Any other
                                // text leaves variableItems false, so the combobox keeps its
                                // static list.
                                if (!bool.TryParse(variableItemsValue, out variableItems))
                                {
                                    variableItems = false;
                                }
                            }
                            // The dictionary is handed to getValuesFromJArray and checked
                            // afterwards. Only when it has entries are they registered under the
                            // document's top-level "name".
                            System.Collections.Generic.Dictionary<string, string> DicItemsDependents = new System.Collections.Generic.Dictionary<string, string>();
                            itemsList = JsonHelper.getValuesFromJArray(itemJson, "items", DicItemsDependents);
                            // The list is changed in place, so the SV_STRUCTURES expansion must
                            // happen before the list is given to the column factory.
                            ReplaceStructuresItem(itemsList);
                            if (DicItemsDependents != null && DicItemsDependents.Count > 0)
                            {
                                var n = jsonDoc.GetValue("name", StringComparison.CurrentCultureIgnoreCase);
                                if (n != null)
                                {
                                    JsonHelper.UpdateDicItemsDependents(n.ToString(), DicItemsDependents);
                                }
                            }
                            width = JsonHelper.getValueFromJValue(itemJson, "width");
                            //se obtiene el nombre de la columna de dependencia
                            string depedentColumn = JsonHelper.getValueFromJValue(itemJson, "depedentColumn");
                            // An empty array gives length 0, which makes CreateElementFactory skip
                            // the enable and background bindings.
                            string[] isEnableParams = JsonHelper.getIsEnableParams(itemJson);
                            if (isEnableParams == null)
                            {
                                isEnableParams = new string[] { };
                            }

                            var wpfDataGridElement = CreateDatagridColumn(variableItems, header, component, itemsList, width, col, depedentColumn, isEnableParams, handler);
                            // Sorting uses the column number as the member path, matching the
                            // parameter the cell converter receives.
                            wpfDataGridElement.SortMemberPath = col.ToString();
                            //Se es invisible
                            var visible = JsonHelper.getValueFromJValue(itemJson, "visible");
                            if (visible != null)
                            {
                                // Only the exact lowercase text "false" hides the column. "False"
                                // or "0" leave it visible.
                                if (visible == "false")
                                {
                                    wpfDataGridElement.Visibility = Visibility.Collapsed;
                                }
                            }
                            columns.Add(wpfDataGridElement);
                            col++;
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Crea una grilla de solo lectura con los items de configuración del archivo Json
        /// </summary>
        /// <param name="jsonFilePath"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Grid GetTagCommunicationGrid(string jsonFilePath, string uri)
        {
            //Se cargan valores de configuración actuales
            var url = uri.Split('¨');

            // The uri is split on '¨'. Item i reads url[i + 1], so url[0] is never shown. For
            // "x¨true¨COM1", item 0 gets "true" and item 1 gets "COM1". When url has no entry at i
            // + 1, the item's default is used.
            Grid grid = new Grid();
            grid.Margin = new Thickness(0, 5, 0, 0);

            // Reading the file and parsing happen outside the per-item try block, so a missing
            // file or invalid JSON throws to the caller.
            JObject jsonDocument = JObject.Parse(File.ReadAllText(jsonFilePath));
            List<ConfigurationItem> Items = new List<ConfigurationItem>();
            // Maps each item's key (label, or else name) to its current value. It starts with the
            // defaults and is overwritten as each row is built. Combobox rows use it to decide
            // which dependent options to show.
            Dictionary<string, string> gridItems = new Dictionary<string, string>();
            if (jsonDocument == null)
            {
                return grid;
            }
            JArray itemsArray = jsonDocument.GetValue("items", StringComparison.CurrentCultureIgnoreCase) as JArray;
            if (itemsArray != null)
            {
                foreach (var item in itemsArray)
                {
                    ConfigurationItem configItem = new ConfigurationItem();
                    JObject itemJson = (JObject)item;
                    configItem.Name = JsonHelper.getValueFromJValue(itemJson, "name");
                    configItem.Label = JsonHelper.getValueFromJValue(itemJson, "label");
                    configItem.Label = JsonHelper.getValueFromJValue(itemJson, "header");
                    configItem.DefaultValue = JsonHelper.getValueFromJValue(itemJson, "default");
                    // Only the first item with a given key is recorded. Later duplicates and empty
                    // keys are not added to gridItems.
                    string itemKey = configItem.Label ?? configItem.Name;
                    if (!string.IsNullOrEmpty(itemKey) && !gridItems.ContainsKey(itemKey))
                    {
                        gridItems.Add(itemKey, configItem.DefaultValue);
                    }
                    var component = JsonHelper.getValueFromJValue(itemJson, "component");
                    // The component is lower-cased here so the later string comparisons match. A
                    // missing component means a textbox.
                    configItem.Component = component?.ToString().ToLower() ?? "textbox";
                    Dictionary<string, string> DicItemsDependents = new Dictionary<string, string>();
                    List<string> names = JsonHelper.getValuesFromJArray(itemJson, "items", DicItemsDependents);
                    // The placeholder is expanded before the list is stored on the configuration
                    // item.
                    ReplaceStructuresItem(names);
                    configItem.Items = names;
                    configItem.ItemsDictionary = DicItemsDependents;
                    if (configItem.Items == null)
                    {
                        configItem.Items = new List<string>();
                    }
                    Items.Add(configItem);
                }
            }

            //Se inicializa grilla 
            if (Items.Count <= 0)
            {
                return grid;
            }
            // Column 0 takes the remaining width for the labels. Column 1 is fixed at 120 pixels
            // for the controls.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });

            //Se agregan items a la grilla
            int count = 0;

            // i indexes both Items and url (offset by one), while count tracks grid rows.
            for (int i = 0; i < Items.Count; i++)
            {
                // An exception while building an item is swallowed and the loop moves on to the
                // next item. count only advances at the end of a pass that completes.
                try
                {
                    RowDefinition rowDefinition = new RowDefinition();
                    rowDefinition.Height = GridLength.Auto;
                    grid.RowDefinitions.Add(rowDefinition);

                    #region label
                    TextBlock text = new TextBlock();
                    text.Text = (Items[i].Label ?? Items[i].Name) + ":";
                    text.VerticalAlignment = VerticalAlignment.Center;
                    Grid.SetRow(text, count);
                    Grid.SetColumn(text, 0);
                    grid.Children.Add(text);
                    #endregion

                    // Trim removes surrounding spaces so a value like " checkbox" still matches.
                    var methodValue = Items[i].Component.ToLower().Trim();
                    string value;
                    #region checkbox
                    if (methodValue == "checkbox")
                    {
                        bool state;
                        if (url.Length <= i + 1)
                            value = Items[i].DefaultValue;
                        else
                            value = url[i + 1];
                        // If parsing fails, state stays false and the box shows unchecked.
                        bool.TryParse(value, out state);

                        CheckBox checkBoxField = new CheckBox();
                        checkBoxField.IsChecked = state;
                        checkBoxField.VerticalAlignment = VerticalAlignment.Center;
                        checkBoxField.Margin = new Thickness(-1, 0, 0, 0);
                        checkBoxField.HorizontalAlignment = HorizontalAlignment.Left;
                        checkBoxField.IsEnabled = false;

                        Grid.SetRow(checkBoxField, count);
                        Grid.SetColumn(checkBoxField, 1);
                        grid.Children.Add(checkBoxField);

                        if (gridItems.ContainsKey(Items[i].Label ?? Items[i].Name))
                        {
                            // The stored value is bool.ToString(), which gives "True" or "False",
                            // not the raw text from url.
                            gridItems[Items[i].Label ?? Items[i].Name] = state.ToString();
                        }
                    }
                    #endregion
                    #region combobox
                    else if (methodValue == "combobox")
                    {
                        if (url.Length <= i + 1)
                            value = Items[i].DefaultValue;
                        else
                            value = url[i + 1];

                        List<string> optionList;
                        if (Items[i].Items != null)
                        {
                            optionList = Items[i].Items;
                        }
                        else
                        {
                            optionList = new List<string>();
                        }

                        //Se agregan los items que dependen de los valores de la grilla
                        if (((Items[i].Items == null || Items[i].Items.Count == 0) && Items[i].ItemsDictionary != null) || Items[i].ItemsDictionary.Count > 0)
                        {
                            // Each dictionary key is an option, and its value is a ';'-separated
                            // list of trigger values. The option is added once for every current
                            // grid value found in that list. For example, key "B" with "1;2" is
                            // added once when any single grid value is "2". The grid values hold
                            // chosen values for earlier rows and defaults for later ones.
                            foreach (string dependentItem in Items[i].ItemsDictionary.Keys)
                            {
                                string[] dependentValues = Items[i].ItemsDictionary[dependentItem].Split(';');
                                foreach (string gridValue in gridItems.Values)
                                {
                                    if (dependentValues.Contains(gridValue))
                                    {
                                        optionList.Add(dependentItem);
                                    }
                                }
                            }
                        }

                        ComboBox comboBox = new ComboBox();
                        // The control is disabled, so the selected value is display-only.
                        comboBox.SelectedValue = value;
                        comboBox.Height = 25d;
                        comboBox.MinWidth = 120d;
                        comboBox.Margin = new Thickness(0d);
                        comboBox.HorizontalAlignment = HorizontalAlignment.Left;
                        comboBox.ItemsSource = optionList;

                        comboBox.Foreground = Brushes.Black;
                        comboBox.VerticalContentAlignment = VerticalAlignment.Center;
                        comboBox.IsEnabled = false;

                        Grid.SetRow(comboBox, count);
                        Grid.SetColumn(comboBox, 1);
                        grid.Children.Add(comboBox);

                        //Se agrega el valor a la grilla para luego guardarlo
                        if (gridItems.ContainsKey(Items[i].Label ?? Items[i].Name))
                        {
                            gridItems[Items[i].Label ?? Items[i].Name] = value;
                        }
                    }
                    #endregion
                    else
                    {
                        TextBox textBox = new TextBox();
                        // The same url-or-default rule as the other components decides the text.
                        textBox.Text = url.Length <= i + 1 ? Items[i].DefaultValue : url[i + 1];
                        textBox.Height = 30d;
                        textBox.MinWidth = 120d;
                        textBox.Margin = new Thickness(0);
                        textBox.HorizontalAlignment = HorizontalAlignment.Left;
                        textBox.Foreground = Brushes.Black;
                        textBox.VerticalContentAlignment = VerticalAlignment.Center;
                        textBox.IsEnabled = false;

                        Grid.SetRow(textBox, count);
                        Grid.SetColumn(textBox, 1);
                        grid.Children.Add(textBox);

                        //Se agrega el valor a la grilla para luego guardarlo
                        if (gridItems.ContainsKey(Items[i].Label ?? Items[i].Name))
                        {
                            // The stored value repeats the text-box rule so gridItems matches what
                            // is displayed.
                            gridItems[Items[i].Label ?? Items[i].Name] = url.Length <= i + 1 ? Items[i].DefaultValue : url[i + 1];
                        }
                    }

                    // Each item takes a content row plus a 5-pixel spacer row, so count += 2. Item
                    // 0 is at row 0 and item 1 at row 2.
                    RowDefinition rowDefinition2 = new RowDefinition();
                    rowDefinition2.Height = new GridLength(5);
                    grid.RowDefinitions.Add(rowDefinition2);
                    count += 2;
                }
                catch
                {
                }
            }
            return grid;
        }

        /// <summary>
        /// Se eliminan los elementos del combobox que son igual a las estructuras de tablas
        /// </summary>
        /// <param name="items"></param>
        private static void ReplaceStructuresItem(List<string> items)
        {
            // The placeholder is matched ignoring case. Only its first occurrence is removed.
            string structuresItem = items.FirstOrDefault(x => string.Equals(x, "SV_STRUCTURES", StringComparison.OrdinalIgnoreCase));
            if (structuresItem != null)
            {
                items.Remove(structuresItem);
                // Each stored structure configuration is deserialized. Those that come back null
                // are skipped, and the names are appended to the end of the list.
                foreach (string s in ConfigSuite.ProjectSettings.ProjectSettingsHandler.DriverStructureConfig)
                {
                    DriverStructure driverStructure = DriverStructure.Deserialize(s);
                    if (driverStructure != null)
                    {
                        items.Add(driverStructure.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Crea una columna de Datagrid
        /// </summary>
        /// <param name="variableItems"></param>
        /// <param name="header"></param>
        /// <param name="component"></param>
        /// <param name="items"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static DataGridTemplateColumn CreateDatagridColumn(bool variableItems, string header, string component,
            List<string> items, string width, int column, string depedentColumn, string[] isEnableParams, SelectionChangedEventHandler handler = null)
        {
            // The header text is also checked below, so "Div" and "Add" headers get extra
            // behavior.
            DataGridTemplateColumn wpfDataGridElement = new DataGridTemplateColumn();
            wpfDataGridElement.Header = header;
            DataTemplate cellTemplate = new DataTemplate();
            // The template is typed for TagsGridDriverItem rows, and the bindings created below
            // resolve against that row object.
            cellTemplate.DataType = typeof(TagsGridDriverItem);
            var frameworkElementFactory = CreateElementFactory(variableItems, component, items, width, column, depedentColumn, isEnableParams, handler);
            if (frameworkElementFactory != null)
            {
                //Se verifica si es un botón para habilitar la configuración
                if (header == "Div" || header == "Add")
                {
                    SetDivAddEnableBinding(frameworkElementFactory);
                }
                // When the factory is null (empty component), no CellTemplate is set, and the
                // column is returned with only its header.
                cellTemplate.VisualTree = frameworkElementFactory;
                wpfDataGridElement.CellTemplate = cellTemplate;
            }
            return wpfDataGridElement;
        }

        /// <summary>
        /// The component is compared exactly. GetItemsProperties lower-cases it first, but other
        /// callers must pass lowercase themselves. Unknown values fall through to a textbox, and a
        /// null or empty component returns null.
        /// </summary>
        private static FrameworkElementFactory CreateElementFactory(bool variableItems, string component, List<string> items, string width, int column, string dependentColumn, string[] isEnableParams, SelectionChangedEventHandler handler)
        {
            FrameworkElementFactory factory = null;
            if (!string.IsNullOrEmpty(component))
            {
                switch (component)
                {
                    case "checkbox":
                        #region Checkbox
                        factory = new FrameworkElementFactory(typeof(CheckBox));
                        factory.SetValue(CheckBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                        // IsChecked reads and writes the row's TemplateItem, with the column
                        // number telling the converter which value to use.
                        SetItemBinding(factory, CheckBox.IsCheckedProperty, "TemplateItem", column.ToString());
                        #endregion
                        break;
                    case "combobox":
                        #region Combobox
                        factory = new FrameworkElementFactory(typeof(ComboBox));
                        factory.SetValue(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                        // The enabled state is bound only when parameters were supplied. Otherwise
                        // the combobox stays enabled.
                        if (isEnableParams != null && isEnableParams.Length > 0)
                        {
                            SetItemEnableBinding(factory, System.Windows.UIElement.IsEnabledProperty, "TemplateItem", isEnableParams);
                        }
                        // The static option list is set first. When variableItems is true, a
                        // binding to the row's TemplateItems is set on the same property instead.
                        factory.SetValue(ComboBox.ItemsSourceProperty, items);
                        if (variableItems)
                        {
                            SetItemsBinding(factory, ComboBox.ItemsSourceProperty, "TemplateItems");
                        }
                        else
                        {
                            factory.SetValue(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                        }
                        // The selected value binds two-way to the row's TemplateItem for this
                        // column number.
                        SetItemBinding(factory, Selector.SelectedValueProperty, "TemplateItem", column.ToString());

                        // The combobox's Tag holds the name of the column that depends on it. The
                        // caller's handler is attached so a selection change can update that
                        // column.
                        if (dependentColumn != null)
                        {
                            factory.SetValue(ComboBox.TagProperty, dependentColumn);
                            factory.AddHandler(Selector.SelectionChangedEvent, handler);
                        }
                        #endregion
                        break;
                    case "textbox":
                    default:
                        #region Textbox
                        factory = new FrameworkElementFactory(typeof(TextBox));
                        factory.SetValue(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                        // Text binds two-way to this column's value, and it updates the source on
                        // every change.
                        SetItemBinding(factory, TextBox.TextProperty, "TemplateItem", column.ToString());

                        if (isEnableParams != null && isEnableParams.Length > 0)
                        {
                            SetItemEnableBinding(factory, System.Windows.UIElement.IsEnabledProperty, "TemplateItem", isEnableParams);
                            // Background uses the same parameters as IsEnabled, so its look
                            // follows the enabled state.
                            SetItemEnableBackgroundBinding(factory, TextBox.BackgroundProperty, "TemplateItem", isEnableParams);
                        }
                        #endregion
                        break;
                }
                //Se establece anchos de columnas
                if (factory != null && width != null)
                {
                    // The width is parsed with the current culture. Text that does not parse is
                    // ignored. A valid number becomes a minimum width, and the control stretches
                    // to fill the cell.
                    if (double.TryParse(width, out double value1))
                    {
                        factory.SetValue(FrameworkElement.MinWidthProperty, value1);
                        factory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// The binding has no Source, so it resolves against the cell's DataContext (the row item).
        /// The converter receives the parameter, for example the column number "3". It is two-way
        /// unless oneWay is passed, which this class never does.
        /// </summary>
        private static void SetItemBinding(FrameworkElementFactory factory, DependencyProperty property, string path, object parameter, bool oneWay = false)
        {
            Binding binding = new Binding();
            TagsGridDriverItemConverter converter = new TagsGridDriverItemConverter();
            binding.Converter = converter;
            binding.ConverterParameter = parameter;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(path);
            binding.Mode = oneWay ? BindingMode.OneWay : BindingMode.TwoWay;
            factory.SetBinding(property, binding);
        }

        /// <summary>
        /// Binds directly to a list property of the row with no converter. It is used so each row
        /// can supply its own combobox options.
        /// </summary>
        private static void SetItemsBinding(FrameworkElementFactory factory, DependencyProperty property, string path)
        {
            Binding binding = new Binding();
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(path);
            binding.Mode = BindingMode.TwoWay;
            factory.SetBinding(property, binding);
        }

        /// <summary>
        /// The path "Tag" is resolved on the row item, and the converter turns it into the enabled
        /// state.
        /// </summary>
        private static void SetDivAddEnableBinding(FrameworkElementFactory factory)
        {
            TagsGridDriverDivAddEnableConverter converter = new TagsGridDriverDivAddEnableConverter();
            Binding binding = new Binding();
            binding.Converter = converter;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath("Tag");
            binding.Mode = BindingMode.TwoWay;
            factory.SetBinding(UIElement.IsEnabledProperty, binding);
        }

        /// <summary>
        /// Same shape as SetItemBinding, but the converter receives the whole isEnableParams array
        /// and produces the enabled state.
        /// </summary>
        private static void SetItemEnableBinding(FrameworkElementFactory factory, DependencyProperty property, string path, object parameter)
        {
            Binding binding = new Binding();
            TagsGridDriverItemEnableConverter converter = new TagsGridDriverItemEnableConverter();
            binding.Converter = converter;
            binding.ConverterParameter = parameter;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(path);
            binding.Mode = BindingMode.TwoWay;
            factory.SetBinding(property, binding);
        }

        /// <summary>
        /// Like the enable binding, but TagsGridDriverItemEnableBackgroundConverter produces the
        /// background value from the same parameters.
        /// </summary>
        private static void SetItemEnableBackgroundBinding(FrameworkElementFactory factory, DependencyProperty property, string path, object parameter)
        {
            Binding binding = new Binding();
            TagsGridDriverItemEnableBackgroundConverter converter = new TagsGridDriverItemEnableBackgroundConverter();
            binding.Converter = converter;
            binding.ConverterParameter = parameter;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Path = new PropertyPath(path);
            binding.Mode = BindingMode.TwoWay;
            factory.SetBinding(property, binding);
        }
    }
}
