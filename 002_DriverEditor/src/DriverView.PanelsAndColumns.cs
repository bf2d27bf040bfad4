/*
 * Builds WPF panels from an XML layout description and loads data-grid columns from an XML
 * document for the DriverView. BuildPanel walks Grid and StackPanel nodes recursively and hands
 * every other child node to XmlHelper.GetXmlElement. Any PasswordBox with a valid PropIndex is
 * filled from, and tagged with, the matching entry in m_oDocument.PropsDocument, and it is
 * recorded in passwordBoxesByProperty. LoadGridColumns appends one gridTags column for each child
 * of every gridConfiguration element. ComboBoxesItemsSource holds, for each driver item, named
 * lists of strings and raises change notifications.
 */
using Kernel.Helpers.Drivers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Editors;
using WPFHelpers.Controls;
using Memento;
using System.Collections;
using Kernel.Helpers;
using System.Xml;
using DriverEditor.Helpers;
using ConfigSuite;
using WPFHelpers.Dialogs;
using DriverEditor.Objects.Properties;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region PROPERTIES
        public Dictionary<IDriverItem, Dictionary<string, List<string>>> ComboBoxesItemsSource
        {
            get
            {
                return comboBoxesItemsSource;
            }
            set
            {
                // Only a new dictionary reference triggers notification; changing the contents of
                // the current dictionary raises nothing. "DataContext" is raised as well, so
                // bindings that go through DataContext also re-evaluate.
                if (value != comboBoxesItemsSource)
                {
                    comboBoxesItemsSource = value;
                    OnPropertyChanged("DataContext");
                    OnPropertyChanged("ComboBoxesItemsSource");
                }
            }
        }
        #endregion

        #region PARSING WINDOW LAYOUT METHODS
        /// <summary>
        /// Recover a predefined windows layout.
        /// </summary>
        private Panel BuildPanel(XmlNode node)
        {
            Panel result = null;

            // Only "StackPanel" and "Grid" produce configured panels. Any other node name returns
            // an empty StackPanel at once, so its Margin and children are never read.
            if (node.Name == "StackPanel")
            {
                string orientation = XmlHelper.GetAttributeValue(node, "Orientation");

                result = new StackPanel();

                // The comparison ignores case. A missing Orientation attribute, or any value other
                // than horizontal, gives a vertical stack.
                switch (orientation?.ToUpper())
                {
                    case "HORIZONTAL":
                        ((StackPanel)result).Orientation = Orientation.Horizontal;
                        break;

                    default:
                        ((StackPanel)result).Orientation = Orientation.Vertical;
                        break;
                }
            }
            else if (node.Name == "Grid")
            {
                result = new Grid();

                string rows = XmlHelper.GetAttributeValue(node, "Rows");

                if (rows != null)
                {
                    // Rows is a comma-separated list in which each entry adds one row. For
                    // example, "Auto,30," gives an auto-sized row, a fixed 30-unit row and a
                    // default row from the empty trailing entry. Here "Auto" must match case
                    // exactly, and any other text goes to double.Parse, which throws if it is not
                    // a number in the current culture.
                    string[] arrayRows = rows.Split(',');

                    for (int i = 0; i < arrayRows.Length; i++)
                    {
                        string heigth = arrayRows[i];

                        if (!string.IsNullOrEmpty(heigth))
                        {
                            if (heigth == "Auto")
                            {
                                ((Grid)result).RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                            }
                            else
                            {
                                ((Grid)result).RowDefinitions.Add(new RowDefinition() { Height = new GridLength(double.Parse(heigth)) });
                            }
                        }
                        else
                        {
                            ((Grid)result).RowDefinitions.Add(new RowDefinition());
                        }
                    }
                }

                string columns = XmlHelper.GetAttributeValue(node, "Columns");

                if (columns != null)
                {
                    // Columns follows the same rules as Rows: "Auto" gives an auto width, a number
                    // gives a fixed width, and an empty entry gives a default column.
                    string[] arrayColumns = columns.Split(',');

                    for (int i = 0; i < arrayColumns.Length; i++)
                    {
                        string width = arrayColumns[i];

                        if (!string.IsNullOrEmpty(width))
                        {
                            if (width == "Auto")
                            {
                                ((Grid)result).ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
                            }
                            else
                            {
                                ((Grid)result).ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(double.Parse(width)) });
                            }
                        }
                        else
                        {
                            ((Grid)result).ColumnDefinitions.Add(new ColumnDefinition());
                        }
                    }
                }

            }
            else
            {
                // An unrecognised node name yields a bare StackPanel with no margin and no
                // children.
                return new StackPanel();
            }

            string margin = XmlHelper.GetAttributeValue(node, "Margin");

            if (margin != null)
            {
                result.Margin = XmlHelper.ConvertStringToThickness(margin);
            }

            // Children are processed in document order. That order sets the stacking sequence in a
            // StackPanel and the z-order of overlapping cells in a Grid.
            IEnumerator enumerator = node.ChildNodes.GetEnumerator();
            {
                while (enumerator.MoveNext())
                {
                    XmlNode child = (XmlNode)enumerator.Current;

                    UIElement element = null;

                    // Nested panels recurse through BuildPanel. A null element from either path is
                    // skipped, together with its Row, Column and PropIndex attributes.
                    if (child.Name == "Grid" || child.Name == "StackPanel")
                    {
                        element = BuildPanel(child);
                    }
                    else
                    {
                        element = XmlHelper.GetXmlElement(child);
                    }

                    if (element != null)
                    {
                        if (result is Grid)
                        {
                            // Row and Column are read only when the parent is a Grid and are
                            // ignored under a StackPanel. int.Parse throws on a value that is not
                            // an integer.
                            string row = XmlHelper.GetAttributeValue(child, "Row");

                            string column = XmlHelper.GetAttributeValue(child, "Column");

                            if (row != null)
                            {
                                Grid.SetRow(element, int.Parse(row));
                            }

                            if (column != null)
                            {
                                Grid.SetColumn(element, int.Parse(column));
                            }
                        }

                        result.Children.Add(element);


                        string index = XmlHelper.GetAttributeValue(child, "PropIndex");

                        if (index != null)
                        {
                            // A PropIndex that is not an integer, or that is at or beyond the
                            // number of document properties, is silently ignored.
                            if (int.TryParse(index, out int intIndex) && m_oDocument.PropsDocument.Count > intIndex)
                            {
                                DriverDocumentProperty driverProperty = m_oDocument.PropsDocument[intIndex];

                                // Only PasswordBox elements are linked to a property. The Tag
                                // keeps the DriverDocumentProperty so that later code can find
                                // which property a box edits.
                                if (driverProperty != null && element is PasswordBox)
                                {
                                    ((PasswordBox)element).Password = driverProperty.Value;

                                    ((PasswordBox)element).Tag = driverProperty;

                                    // Several password boxes may point at the same property, so
                                    // every box for a property is collected in one list.
                                    if (passwordBoxesByProperty.ContainsKey(driverProperty))
                                    {
                                        List<PasswordBox> tempPasswordBoxes = passwordBoxesByProperty[driverProperty];
                                        tempPasswordBoxes.Add(element as PasswordBox);
                                        passwordBoxesByProperty[driverProperty] = tempPasswordBoxes;
                                    }
                                    else
                                    {
                                        List<PasswordBox> tempPasswordBoxes = new List<PasswordBox>();
                                        tempPasswordBoxes.Add(element as PasswordBox);
                                        passwordBoxesByProperty.Add(driverProperty, tempPasswordBoxes);
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return result;
        }
        #endregion

        #region DATA GRID CONFIGURATION METHODS
        /// <summary>
        /// A null document leaves the grid unchanged. Columns are appended to whatever gridTags
        /// already holds, and nothing here clears them first.
        /// </summary>
        private void LoadGridColumns(XmlDocument document)
        {
            if (document != null)
            {
                // Every gridConfiguration element in the document contributes, and each of its
                // child nodes becomes one column through XmlHelper.GetXmlColumn, in document
                // order.
                foreach (XmlNode node in document.GetElementsByTagName("gridConfiguration"))
                {
                    foreach (XmlNode configColumn in node.ChildNodes)
                    {
                        gridTags.Columns.Add(XmlHelper.GetXmlColumn(configColumn));
                    }
                }
            }
        }
        #endregion
    }
}
