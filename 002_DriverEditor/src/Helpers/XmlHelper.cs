/*
 * Turns XML driver configuration into WPF controls and DataGrid columns, and loads the
 * configuration file for a requested driver path. GetXmlDoc finds the .xml file under the driver
 * config directory whose base name matches the segment after "Driver/", and GetNodeValue and
 * LoadComboBoxItems read from that document. GetXmlElement maps an element name to a control,
 * binds its Binding and IsEnabled attributes two-way to the data context, then applies layout
 * attributes. GetXmlColumn wraps a column node's first child in a cell template built by
 * getTemplates, whose bindings go through converters that take the column's Index attribute as a
 * parameter. Combo boxes with a DependentTo attribute get their items through a multi-binding,
 * backed by the parent-to-child item maps that LoadComboBoxItems fills.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml;
using System.IO;
using DriverEditor.Objects.Properties;
using Editors.Controls;
using WPFHelpers.Controls;
using WPFHelpers.Converters;

namespace DriverEditor.Helpers;

public class XmlHelper
{
    /// <summary>
    /// Returns null when the directory is missing or no file name matches. When several files
    /// match, the first in GetFiles order is loaded. Malformed XML makes Load throw out of this
    /// method.
    /// </summary>
    public static XmlDocument GetXmlDoc(string docName)
    {
        XmlDocument xmlDoc = null;
        var xmlPath = Kernel.Helpers.Paths.DriverConfigPath;
        if (Directory.Exists(xmlPath))
        {
            var docs = Directory.GetFiles(xmlPath, "*.xml");
            for (var i = 0; i < docs.Length; i++)
            {
                // The trailing slash keeps prefixes apart: Foo.xml matches "Driver/Foo/Settings"
                // but not "Driver/Foobar/Settings".
                if (!docName.StartsWith($"Driver/{Path.GetFileNameWithoutExtension(docs[i])}/")) continue;
                xmlDoc = new XmlDocument();
                xmlDoc.Load(docs[i]);
                break;
            }
        }
        return xmlDoc;
    }

    /// <summary>
    /// Reads only the first element with the tag, in document order. Returns null for a null
    /// document or a missing tag, and an empty string when that element has no child. Otherwise it
    /// returns the first child's Value, which is the text for a text node.
    /// </summary>
    public static string GetNodeValue(XmlDocument xmlDoc, string tag)
    {
        string value = null;
        if (xmlDoc != null)
        {
            var nodes = xmlDoc.GetElementsByTagName(tag);
            if (nodes.Count > 0)
                value = nodes[0].FirstChild != null ? nodes[0].FirstChild.Value : "";
        }
        return value;
    }

    /// <summary>
    /// Non-element nodes have null Attributes, so they return null through the conditional access,
    /// just as a missing attribute does.
    /// </summary>
    public static string GetAttributeValue(XmlNode node, string name)
    {
        XmlAttribute attribute;

        if ((attribute = node.Attributes?[name]) != null)
        {
            return attribute.Value;
        }
        return null;
    }

    /// <summary>
    /// An element name outside the six cases leaves ele null, so all attribute handling is skipped
    /// and null is returned. Both Binding and IsEnabled are used as property paths on the data
    /// context, not as literal values.
    /// </summary>
    public static UIElement GetXmlElement(XmlNode node)
    {
        FrameworkElement ele=null;

        var bindingName = GetAttributeValue(node, "Binding");
        var isEnabled = GetAttributeValue(node, "IsEnabled");
        var nodeName = node.Name;

        switch (nodeName)
        {
            case "CheckBox":
                var cb = new CheckBox();
                if (bindingName != null)
                    XmlHelper.SetTheBinding(cb, ToggleButton.IsCheckedProperty, bindingName);
                if (isEnabled != null)
                    XmlHelper.SetTheBinding(cb, UIElement.IsEnabledProperty, isEnabled);
                ele = cb;
                break;
            case "BoolControl":
                var bc = new BoolControl();
                bc.VerticalAlignment = VerticalAlignment.Center;
                if (bindingName != null)
                    XmlHelper.SetTheBinding(bc, BoolControl.BCExpressionProperty, bindingName);
                if (isEnabled != null)
                    XmlHelper.SetTheBinding(bc, UIElement.IsEnabledProperty, isEnabled);
                ele = bc;
                break;
            case "TextBlock":
                var tb = new TextBlock();
                if (node.ChildNodes.Count > 0)
                    tb.Text = node.FirstChild.Value;
                if (bindingName != null)
                    SetTheBinding(tb, TextBlock.TextProperty, bindingName);
                if (isEnabled != null)
                    SetTheBinding(tb, UIElement.IsEnabledProperty, isEnabled);
                tb.VerticalAlignment = VerticalAlignment.Center;
                ele = tb;
                break;
            case "PasswordBox":
                var pb = new PasswordBox();
                // Password is not a dependency property, so it cannot be bound. Only the presence
                // of Binding matters here, and the handler writes only when the box's Tag holds a
                // DriverDocumentProperty, which this method never assigns.
                if (bindingName != null)
                    pb.PasswordChanged += PasswordPropertyChanged;
                if (isEnabled != null)
                    SetTheBinding(pb, UIElement.IsEnabledProperty, isEnabled);
                ele = pb;
                break;
            case "TagPicker":
                var tp = new TagPicker();
                if (bindingName != null)
                    SetTheBinding(tp, TagPicker.TagPickerProperty, bindingName);
                if (isEnabled != null)
                    SetTheBinding(tp, UIElement.IsEnabledProperty, isEnabled);
                ele = tp;
                break;
            case "PhiTextBox":
                var ptb = new PhiTextBox();
                if (bindingName != null)
                    SetTheBinding(ptb, PhiTextBox.ValorProperty, bindingName);
                if (isEnabled != null)
                    SetTheBinding(ptb, UIElement.IsEnabledProperty, isEnabled);
                ele = ptb;
                break;
        }

        // Content alignment exists only on Control subclasses, so a TextBlock skips this block.
        // Any value other than the four exact names keeps the default.
        if (ele is System.Windows.Controls.Control cbase)
        {
            var hor = GetAttributeValue(node, "HorizontalContentAlignment");
            switch (hor)
            {
                case "Left":
                    cbase.HorizontalContentAlignment = HorizontalAlignment.Left;
                    break;
                case "Center":
                    cbase.HorizontalContentAlignment = HorizontalAlignment.Center;
                    break;
                case "Right":
                    cbase.HorizontalContentAlignment = HorizontalAlignment.Right;
                    break;
                case "Stretch":
                    cbase.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    break;
            }

            var ver = GetAttributeValue(node, "VerticalContentAlignment");
            switch (ver)
            {
                case "Top":
                    cbase.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
                case "Center":
                    cbase.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                case "Bottom":
                    cbase.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
                case "Stretch":
                    cbase.VerticalContentAlignment = VerticalAlignment.Stretch;
                    break;
            }
        }

        if (ele != null)
        {
            var horAliString = GetAttributeValue(node, "HorizontalAlignment");
            switch (horAliString)
            {
                case "Left":
                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case "Center":
                    ele.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case "Right":
                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case "Stretch":
                    ele.HorizontalAlignment = HorizontalAlignment.Stretch;
                    break;
            }

            var verAliString = GetAttributeValue(node, "VerticalAlignment");
            switch (verAliString)
            {
                case "Top":
                    ele.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case "Center":
                    ele.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case "Bottom":
                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                case "Stretch":
                    ele.VerticalAlignment = VerticalAlignment.Stretch;
                    break;
            }

            var width = GetAttributeValue(node, "Width");
            // Parsed with the current culture; unparsable text leaves Width unset. Height below
            // works the same way.
            if (width!=null && double.TryParse(width, out var wd))
                ele.Width = wd;

            var height = GetAttributeValue(node, "Height");
            if (height!=null && double.TryParse(height, out var ht))
                ele.Height = ht;

            var margin = GetAttributeValue(node, "Margin");
            if (margin!=null)
                ele.Margin = ConvertStringToThickness(margin);

            var focusable = GetAttributeValue(node, "Focusable");
            // bool.Parse accepts only "true" or "false", in any letter case; any other text throws
            // FormatException out of this method.
            if (focusable!=null)
                ele.Focusable = bool.Parse(focusable);

            var content = GetAttributeValue(node, "Content");
            // Applies only to ContentControl types such as CheckBox, where the string becomes its
            // label.
            if (ele is ContentControl contentControl && content != null)
                contentControl.Content = content;
        }
        return ele;
    }

    /// <summary>
    /// The header defaults to an empty string. If the first child is not a recognised control, the
    /// column gets no cell template.
    /// </summary>
    public static DataGridTemplateColumn GetXmlColumn(XmlNode node)
    {
        var col = new DataGridTemplateColumn();

        var header = GetAttributeValue(node, "Header");
        col.Header = header != null ? header : "";
        var template = getTemplates(node);
        if (template != null)
        {
            // The factory from getTemplates becomes the visual tree that is built for every cell.
            var dataTempalte = new DataTemplate
            {
                DataType = typeof(string),
                VisualTree = template
            };

            col.CellTemplate = dataTempalte;
        }

        return col;
    }

    /// <summary>
    /// Reads the column node's Index attribute as the converter parameter and inspects only its
    /// first child. PhiTextBox, ComboBox and CheckBox are recognised; any other child, or none,
    /// returns null.
    /// </summary>
    static FrameworkElementFactory getTemplates(object a)
    {
        FrameworkElementFactory ele=null;
        XmlNode item=null;
        string dependentTo=null;

        if (a != null)
        {
            var index = GetAttributeValue(a as XmlNode, "Index");
            item = (a as XmlNode).FirstChild;
            if (item != null)
            {
                dependentTo = GetAttributeValue(item, "DependentTo");
                var elementName = GetAttributeValue(item, "Name");
                var notifyTagName = item.Name;

                if (notifyTagName == "PhiTextBox")
                {
                    ele = new FrameworkElementFactory(typeof(PhiTextBox));
                    // Binds to the row item's TemplateItem through the converter, with Index
                    // selecting the value.
                    SetBinding(ele, PhiTextBox.ValorProperty, "TemplateItem", index);
                }
                else if (notifyTagName == "ComboBox")
                {
                    ele = new FrameworkElementFactory(typeof(ComboBox));
                    // With DependentTo, Tag stores the parent combo's name and the items come from
                    // the multi-binding. Without it, a fixed list is built from each child's
                    // Content attribute, and a child without Content adds null.
                    if (dependentTo != null)
                    {
                        ele.SetValue(FrameworkElement.TagProperty, dependentTo);
                        SetItemsSourcesBindings(ele, ItemsControl.ItemsSourceProperty);
                    }
                    else
                    {
                        var comboBoxItems = new List<string>();
                        foreach (XmlNode child in item.ChildNodes)
                            comboBoxItems.Add(GetAttributeValue(child, "Content"));
                        ele.SetValue(ItemsControl.ItemsSourceProperty, comboBoxItems);
                    }
                    SetBinding(ele, Selector.SelectedValueProperty, "TemplateItem", index);
                    ele.SetValue(System.Windows.Controls.Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                    if (elementName != null)
                        ele.SetValue(FrameworkElement.NameProperty, elementName);
                }
                else if (notifyTagName == "CheckBox")
                {
                    ele = new FrameworkElementFactory(typeof(CheckBox));
                    SetBinding(ele, ToggleButton.IsCheckedProperty, "TemplateItem", index);
                    // Only the presence of the attribute is checked; any value sets Center.
                    if (GetAttributeValue(item, "VerticalContentAlignment") != null)
                        ele.SetValue(System.Windows.Controls.Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
                    if (GetAttributeValue(item, "HorizontalAlignment") != null)
                        ele.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                }

                if (ele != null)
                {
                    // Every recognised cell element is centered horizontally, whatever its
                    // attributes say.
                    ele.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    var width = GetAttributeValue(item, "Width");
                    if (width != null && double.TryParse(width, out var wt))
                        ele.SetValue(FrameworkElement.WidthProperty, wt);
                    var focusable = GetAttributeValue(item, "Focusable");
                    // Unlike GetXmlElement, this uses TryParse, so an invalid Focusable value is
                    // ignored instead of throwing.
                    if (focusable != null && bool.TryParse(focusable, out var f))
                        ele.SetValue(UIElement.FocusableProperty, f);
                }
            }
        }
        return ele;
    }


    /// <summary>
    /// The n argument is cast to a string path and el to a DependencyProperty; a wrong type throws
    /// InvalidCastException. An element that is not a FrameworkElement is passed over without a
    /// binding. Every caller in this class uses the default two-way mode.
    /// </summary>
    static void SetTheBinding(object element, object el, object n, bool isOneWay = false)
    {
        var B = new Binding { Path = new PropertyPath((string)n) };
        B.Mode = isOneWay ? BindingMode.OneWay : BindingMode.TwoWay;

        (element as FrameworkElement)?.SetBinding((DependencyProperty)el, B);
    }

    /// <summary>
    /// Binds a template factory rather than a live element, so each generated cell gets the
    /// binding. PropertyChanged pushes every edit to the source at once instead of on focus loss.
    /// </summary>
    static void SetBinding(object element, object el, object n, object v, bool isOneWay = false)
    {
        var b = new Binding();
        var cbit = new WPFHelpers.Converters.TagsGridDriverItemConverter();
        b.Converter = cbit;
        b.ConverterParameter = v;
        b.Path = new PropertyPath((string)n);
        b.Mode = isOneWay ? BindingMode.OneWay : BindingMode.TwoWay;
        b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

        ((FrameworkElementFactory)element).SetBinding((DependencyProperty)el, b);
    }

    /// <summary>
    /// Combines three values for ComboBoxesTagsGridConverter: ComboBoxesItemsSource from the
    /// nearest ancestor DataGridRow, the combo box's own DataContext (the row item), and its Name.
    /// From these the converter yields the items.
    /// </summary>
    private static void SetItemsSourcesBindings(FrameworkElementFactory comboBox, DependencyProperty el, bool isOneWay = false)
    {
        var mb = new MultiBinding();

        var b = new Binding("ComboBoxesItemsSource");
        b.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1);

        mb.Bindings.Add(b);

        b = new Binding("DataContext");
        b.RelativeSource = new RelativeSource(RelativeSourceMode.Self);

        mb.Bindings.Add(b);

        b = new Binding("Name");
        b.RelativeSource = new RelativeSource(RelativeSourceMode.Self);

        mb.Bindings.Add(b);

        mb.Converter = new ComboBoxesTagsGridConverter();

        mb.Mode = isOneWay ? BindingMode.OneWay : BindingMode.TwoWay;
        mb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;


        comboBox.SetBinding(el, mb);
    }

    /// <summary>
    /// Splits on commas. One value sets all four sides. Two values set left/right and then
    /// top/bottom, so "5,10" gives Thickness(5,10,5,10). Three values set left, top and right, with
    /// bottom 0. Four or more use the first four and ignore the rest. A part that fails to parse
    /// becomes 0, because TryParse writes 0 to its out value.
    /// </summary>
    public static Thickness ConvertStringToThickness(string sThickness)
    {
        var left = 0.0;
        var top = 0.0;
        var right = 0.0;
        var bottom = 0.0;

        var thicknessDefinitions = sThickness.Split(',');

        switch (thicknessDefinitions.Length)
        {
            case 1:
                if (double.TryParse(thicknessDefinitions[0], out left))
                {
                    right = left;
                    top = left;
                    bottom = left;
                }

                break;

            case 2:
                if (double.TryParse(thicknessDefinitions[0], out left))
                {
                    right = left;
                }
                if (double.TryParse(thicknessDefinitions[1], out top))
                {
                    bottom = top;
                }
                break;

            case 3:
                if (double.TryParse(thicknessDefinitions[0], out left))
                {
                }
                if (double.TryParse(thicknessDefinitions[1], out top))
                {
                }
                if (double.TryParse(thicknessDefinitions[2], out right))
                {
                }
                break;

            default:
                if (double.TryParse(thicknessDefinitions[0], out left))
                {
                }
                if (double.TryParse(thicknessDefinitions[1], out top))
                {
                }
                if (double.TryParse(thicknessDefinitions[2], out right))
                {
                }
                if (double.TryParse(thicknessDefinitions[3], out bottom))
                {
                }
                break;
        }

        return new Thickness(left, top, right, bottom);

    }

    /// <summary>
    /// Copies the typed password into the DriverDocumentProperty held in the box's Tag. Any other
    /// sender or Tag is ignored.
    /// </summary>
    private static void PasswordPropertyChanged(object sender, RoutedEventArgs e)
    {
        if (sender is not PasswordBox passwordBox) return;
        if (passwordBox.Tag is not DriverDocumentProperty ddp) return;
        ddp.Value = passwordBox.Password;
    }

    /// <summary>
    /// For each ComboBox that has a Name, adds an empty list to comboBoxes and an item map to
    /// dependentItems under that name, with one empty list per child Content. For a combo with
    /// DependentTo, each item's SelectedParent is split on ';' and its Content is appended under
    /// each matching parent item. Example: parent "Mode" has items A and B, and the child item X
    /// has SelectedParent "A;B;C". Then ["Mode"]["A"] and ["Mode"]["B"] each hold X, and C is
    /// skipped. The parent must come earlier in the document, or the lookup throws
    /// KeyNotFoundException. A duplicate Name or Content throws ArgumentException.
    /// </summary>
    internal static void LoadComboBoxItems(object xmlDoc, ref Dictionary<string, List<string>> comboBoxes, ref Dictionary<string, Dictionary<string, List<string>>> dependentItems)
    {
        foreach (XmlNode comboBox in ((XmlDocument)xmlDoc).GetElementsByTagName("ComboBox"))
        {
            // Unnamed combo boxes are skipped entirely, so they cannot act as parents.
            if (comboBox.Attributes["Name"] == null) continue;

            var name = comboBox.Attributes["Name"].Value;
            dependentItems.Add(name, new Dictionary<string, List<string>>());
            comboBoxes.Add(name, new List<string>());

            foreach (XmlNode item in comboBox.ChildNodes)
            {
                dependentItems[name].Add(item.Attributes["Content"].Value, new List<string>());
                if (comboBox.Attributes["DependentTo"] == null) continue;

                var parents = item.Attributes["SelectedParent"].Value.Split(';');
                for (var i = 0; i < parents.Length; i++)
                {
                    var parent = parents[i];
                    // Parent values that are not items of the parent combo are skipped rather than
                    // added as new keys.
                    if (!dependentItems[comboBox.Attributes["DependentTo"].Value].ContainsKey(parent)) continue;
                    dependentItems[comboBox.Attributes["DependentTo"].Value][parent].Add(item.Attributes["Content"].Value);
                }
            }
        }
    }
}
