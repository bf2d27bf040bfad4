/*
 * Turns an XML configuration into document properties and a grid of grouped controls for the
 * driver view. LoadProperties appends each docProperty element to m_oDocument.PropsDocument.
 * BuildLayout turns each docConfiguration element into a GroupBox holding a vertical StackPanel
 * and adds it to gridDriver.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using DriverEditor.Helpers;
using DriverEditor.Objects.Properties;

namespace DriverEditor
{
    /// <summary>
    /// Логика взаимодействия для DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer
    {
        #region Functions

        private void LoadProperties(XmlDocument xml)
        {
            //load props configuration from xml
            XmlNodeList propslist = xml.GetElementsByTagName("docProperty");

            // The list is created only when absent, so a second load appends to the existing
            // entries instead of replacing them.
            if (m_oDocument.PropsDocument == null) m_oDocument.PropsDocument = new List<DriverDocumentProperty>();

            foreach (XmlNode xnode in propslist)
            {
                string name = XmlHelper.GetAttributeValue(xnode, "name");
                string type = XmlHelper.GetAttributeValue(xnode, "type");
                string value = XmlHelper.GetAttributeValue(xnode, "value");

                DriverDocumentProperty p = new DriverDocumentProperty();
                // A null attribute value falls back to an empty name, type "string" and an empty
                // value.
                p.Name = name ?? "";
                p.Type = type ?? "string";
                p.Value = value ?? "";

                m_oDocument.PropsDocument.Add(p);

                // CreatePropDocumentLogic runs once for every property whose type is "logic", so
                // two such entries call it twice.
                if (p.Type == "logic")
                {
                    m_oDocument.CreatePropDocumentLogic();
                }
            }
        }

        private void BuildLayout(XmlDocument a)
        {
            //load driver ui configuration from xml
            if (a == null) return;

            GroupBox groupUI;
            StackPanel panel;

            foreach (XmlNode uiNode in a.GetElementsByTagName("docConfiguration"))
            {
                groupUI = new GroupBox();
                groupUI.Margin = new Thickness(5, 0, 5, 0);

                panel = new StackPanel();
                panel.Orientation = System.Windows.Controls.Orientation.Vertical;

                // Child elements are matched by name, and any other name is skipped. For example,
                // <row>2</row> places the group in grid row 2, while non-numeric text leaves the
                // default row.
                foreach (XmlNode node in uiNode.ChildNodes)
                {
                    string individualProperties = node.Name;

                    if (individualProperties == "header")
                    {
                        if (node.ChildNodes.Count > 0)
                        {
                            // Only the first child's Value is read, which is null when that child
                            // is an element rather than text.
                            groupUI.Header = node.FirstChild.Value;
                        }
                    }
                    else if (individualProperties == "row")
                    {
                        if (node.ChildNodes.Count > 0)
                        {
                            int grow;
                            if (int.TryParse(node.FirstChild.Value, out grow))
                            {
                                Grid.SetRow(groupUI, grow);
                            }
                        }
                    }
                    else if (individualProperties == "elements")
                    {
                        foreach (XmlNode uiProperties in node.ChildNodes)
                        {
                            // BuildPanel receives the children in document order, so the controls
                            // stack in XML order.
                            panel.Children.Add(BuildPanel(uiProperties));
                        }
                    }
                }

                // The panel is attached after all children are processed, and each group is added
                // in docConfiguration order.
                groupUI.Content = panel;
                gridDriver.Children.Add(groupUI);
            }
        }

        #endregion Functions
    }
}
