/*
 * Connects a custom driver's configuration items to the editor's document properties and controls,
 * and applies settings read from an XML description. Items get a DriverDocumentProperty in
 * Document.PropsDocument. Controls bind to these properties through string paths such as
 * "Document.PropsDocument[3].Value". The XML is read by two loaders, which both do nothing unless
 * the document type is Custom and the XML is present. LoadFromXml first applies the read and write
 * sections, then builds the layout, loads the grid columns, loads the options and finally attaches
 * combo box handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using Kernel.Helpers.Drivers;
using WPFHelpers.Controls;
using Editors;
using DriverEditor.Objects.Properties;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;
using DriverEditor.Helpers;
using Kernel.Helpers;
using Memento;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, ICommunicationView
    {
        private void ApplyItemVisibility(ConfigurationItem oItem)
        {
            // Without a dependency key the item's visibility is left unbound.
            if (oItem.VisibleDepedency.Key == null)
                return;

            string str = null;
            // Uses the first property whose name equals the key; for example, a match at index 3
            // gives the path "Document.PropsDocument[3].Value".
            for (int i = 0; i < m_oDocument.PropsDocument.Count; i++)
            {
                if (m_oDocument.PropsDocument[i].Name == oItem.VisibleDepedency.Key)
                {
                    str = "Document.PropsDocument[" + i.ToString() + "].Value";
                    break;
                }
            }
            if (str == null)
                return;

            // Worksheet items live in gInfoWorksheet, others in gInfo, nested as group panels
            // holding row panels holding controls.
            StackPanel oPanel = oItem.IsWorksheet ? gInfoWorksheet : gInfo;
            foreach (StackPanel oGroup in oPanel.Children)
            {
                foreach (StackPanel oRow in oGroup.Children)
                {
                    foreach (Control oControl in oRow.Children)
                    {
                        // Controls are matched by stripping the "ctrl" prefix from their name and
                        // comparing the rest to the item name.
                        if (oControl.Name.Substring("ctrl".Length) != oItem.Name)
                            continue;
                        // Passes false, so the visibility binding is two-way.
                        BindVisibility(oControl, UIElement.VisibilityProperty, str, oItem.VisibleDepedency.Value, false);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the typed password into the property held in the box's Tag, returning silently
        /// when the sender or the Tag is of another type.
        /// </summary>
        private static void CopyPasswordToProperty(object sender, object e)
        {
            PasswordBox oPasswordBox = sender as PasswordBox;
            if (oPasswordBox == null)
                return;
            DriverDocumentProperty oProperty = oPasswordBox.Tag as DriverDocumentProperty;
            if (oProperty == null)
                return;
            oProperty.Value = oPasswordBox.Password;
        }
        private DriverDocumentProperty CreateDocumentProperty(ConfigurationItem oItem)
        {
            DriverDocumentProperty oProperty = new DriverDocumentProperty();
            oProperty.Name = oItem.Name;
            // Checkbox items become boolean properties; every other component is stored as a
            // string.
            oProperty.Type = (oItem.Component == "checkbox" ? "boolean" : "string");
            oProperty.Value = oItem.DefaultValue;
            // Appending keeps the indexes of existing properties unchanged, so path strings built
            // earlier still point at the same entries.
            m_oDocument.PropsDocument.Add(oProperty);
            return oProperty;
        }
        private static void BindProperty(Control oR, DependencyProperty oP, object oProp, bool bPrompt = false)
        {
            Binding binding = new Binding();
            // oProp must be a string path, since it is cast directly.
            binding.Path = new PropertyPath((string)oProp, new object[0]);

            // A prompt binding only reads from the source; otherwise edits flow back to it.
            binding.Mode = (bPrompt? BindingMode.OneWay : BindingMode.TwoWay);
            oR.SetBinding(oP, binding);
        }
        private static void BindVisibility(Control oR, DependencyProperty oP, object oProp, List<string> oValues, bool bPrompt = false)
        {
            Binding binding = new Binding();
            DriverConfigurationVisibleConverter converter = new DriverConfigurationVisibleConverter();
            binding.Converter = converter;
            // The converter receives the dependency's list of values as its parameter.
            binding.ConverterParameter = oValues;
            binding.Path = new PropertyPath((string)oProp, new object[0]);
            binding.Mode = (bPrompt ? BindingMode.OneWay : BindingMode.TwoWay);
            // Pushes each change to the source at once instead of waiting for focus loss.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            oR.SetBinding(oP, binding);
        }
        private void ReadColumnDefaults(XmlDocument xDoc)
        {
            string def;
            if (m_oDocument.Type != DriverTypes.Custom)
                return;
            if (xDoc == null)
                return;
            foreach (XmlNode column in xDoc.GetElementsByTagName("column"))
            {
                // A missing attribute adds an empty entry so positions stay aligned; for example,
                // columns with "A", none and "C" yield "A¨¨C".
                def = XmlHelper.GetAttributeValue(column, "DefaultValue") ?? "";
                // Only a null value starts a new list; any existing text is appended to.
                if (defaultItemName == null)
                    defaultItemName = def;
                else
                    defaultItemName = defaultItemName + "¨" + def;
            }
        }
        private void LoadFromXml(XmlDocument xDoc)
        {
            if (m_oDocument.Type != DriverTypes.Custom)
                return;
            if (xDoc == null)
                return;

            ApplySection(xDoc, "read", gbRead);

            ApplySection(xDoc, "write", gbWrite);

            BuildLayout(xDoc);

            LoadGridColumns(xDoc);

            LoadOptions(xDoc);

            AttachComboBoxHandlers();
        }
        private void ApplySection(XmlDocument xDoc, string sMount, GroupBox oGroup)
        {
            XmlNodeList oList;
            XmlNode oNode;

            // Only the first element with this tag is used.
            oList = xDoc.GetElementsByTagName(sMount);
            if (oList == null)
                return;
            if (oList.Count <= 0)
                return;
            oNode = oList[0];
            if (oNode == null)
                return;
            string str = XmlHelper.GetAttributeValue(oNode, "Show");
            // Only a case-insensitive "false" hides the group; any other value leaves its
            // visibility unchanged.
            if (str != null)
                if (str.ToUpper() == "FALSE")
                    oGroup.Visibility = Visibility.Collapsed;
            string strHeader = XmlHelper.GetAttributeValue(oNode, "Header");
            if (strHeader != null)
                oGroup.Header = strHeader;
        }
    }
}
