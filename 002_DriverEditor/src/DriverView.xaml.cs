/*
 * Builds one labelled editor control for a configuration item and places it in a horizontal row
 * panel of the view. The item's Component text picks a combobox, checkbox, password box or button,
 * and any other value gets a text box. The combobox, checkbox and text box are bound to the
 * matching document property's Value by its index in PropsDocument. Row panels are kept in two
 * dictionaries keyed by row number, one for worksheet items shown in gInfoWorksheet and one for
 * the rest shown in gInfo. Items that share a row number therefore sit side by side in the order
 * they are built.
 */
using DriverEditor.Objects.Properties;
using Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using DriverEditor.Objects;
using WPFHelpers.Controls;
using WPFHelpers.Collections;

using Kernel.Helpers.Drivers;
using System.Drawing;
using Color = System.Windows.Media.Color;

using Controls = WPFHelpers.Controls;
using System.Runtime.CompilerServices;
using Binding = System.Windows.Data.Binding;
using DataFormats = System.Windows.DataFormats;
using Orientation = System.Windows.Controls.Orientation;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Windows.Markup;

namespace DriverEditor
{
    /// <summary>
    /// Lógica de interacción para DriverView.xaml
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged 
    {
        #region Private Methods

        private void BuildItemControl(ConfigurationItem oItem, int nRow, bool bWorksheetProperty)
        {
            StackPanel oSP = new StackPanel();
            oSP.Orientation = Orientation.Horizontal;
            oSP.VerticalAlignment = VerticalAlignment.Center;

            Label oLbl = new Label();
            oLbl.Content = oItem.Label;
            oLbl.Name = "labe" + oItem.Name;
            oLbl.VerticalAlignment = VerticalAlignment.Center;

            Control oCtrlToCreate = null;

            // Properties are matched by exact name. When no property matches,
            // CreateDocumentProperty supplies one.
            DriverDocumentProperty prop = m_oDocument.PropsDocument.FirstOrDefault(x => x.Name == oItem.Name);
            if (prop == null)
            {
                prop = CreateDocumentProperty(oItem);
            }

            string sComponent = oItem.Component;
            if (sComponent == "combobox")
            {
                ComboBox cbox = new ComboBox();
                oCtrlToCreate = cbox;

                // The binding path addresses the property by its current list index. For index 3
                // the path is "Document.PropsDocument[3].Value".
                string rpropDocIndex = "Document.PropsDocument[" + m_oDocument.PropsDocument.IndexOf(prop) + "].Value";
                BindProperty(cbox, ComboBox.SelectedItemProperty, rpropDocIndex, false);

                cbox.ItemsSource = oItem.Items;

                // An empty stored value selects the first entry.
                if (string.IsNullOrEmpty(prop.Value))
                {
                    cbox.SelectedIndex = 0;
                }
                else
                {
                    int nIndex;
                    // A numeric value is taken as a position, so "2" selects the third item. Any
                    // other text is selected by matching the item itself.
                    if (int.TryParse(prop.Value, out nIndex))
                    {
                        cbox.SelectedIndex = nIndex;
                    }
                    else
                    {
                        cbox.SelectedItem = prop.Value;
                    }
                }
            }
            else if (sComponent == "checkbox")
            {
                CheckBox chk = new CheckBox();
                oCtrlToCreate = chk;

                string rpropDocIndex = "Document.PropsDocument[" + m_oDocument.PropsDocument.IndexOf(prop) + "].Value";
                BindProperty(chk, CheckBox.IsCheckedProperty, rpropDocIndex, false);

                bool isChecked = false;
                // TryParse leaves false on failure, so a value such as "yes" shows unchecked.
                bool.TryParse(prop.Value, out isChecked);
                chk.IsChecked = isChecked;
            }
            else if (sComponent == "passwordbox")
            {
                PasswordBox pwdBox = new PasswordBox();
                oCtrlToCreate = pwdBox;
                // The password box has no binding. Tag carries the property, and every change goes
                // through CopyPasswordToProperty.
                pwdBox.Tag = prop;
                pwdBox.Password = prop.Value;
                pwdBox.PasswordChanged += new RoutedEventHandler(CopyPasswordToProperty);
            }
            else if (sComponent == "button")
            {
                // The button shows the item's label as its own content, so the side label is
                // blanked to avoid showing it twice.
                oLbl.Content = "";

                Button btn = new Button();
                oCtrlToCreate = btn;

                // The item's DefaultValue rides in Tag for the ShowDriverConfigDialog click
                // handler.
                btn.Tag = oItem.DefaultValue;
                btn.Content = oItem.Label;

                #region Events

                btn.Click += new RoutedEventHandler(ShowDriverConfigDialog);

                #endregion
            }
            else
            {
                PhiTextBox txtBox = new PhiTextBox();
                oCtrlToCreate = txtBox;
                txtBox.AcceptReservedWords = true;

                string rpropDocIndex = "Document.PropsDocument[" + m_oDocument.PropsDocument.IndexOf(prop) + "].Value";
                BindProperty(txtBox, PhiTextBox.ValorProperty, rpropDocIndex, false);

                txtBox.Valor = prop.Value;
            }

            if (oCtrlToCreate == null)
            {
                return;
            }

            oCtrlToCreate.Name = "ctrl" + oItem.Name;
            oCtrlToCreate.Margin = new Thickness(5, 5, 0, 0);
            oCtrlToCreate.VerticalAlignment = VerticalAlignment.Center;
            oCtrlToCreate.VerticalContentAlignment = VerticalAlignment.Center;

            double ancho = 10d;
            // Text that can't be parsed gives a width of 10, and a negative number gives 100. For
            // example, "abc" gives 10 and "-5" gives 100.
            if (!double.TryParse(oItem.Width, out ancho))
            {
                ancho = 10d;
            }
            if (ancho < 0)
            {
                ancho = 100d;
            }
            oCtrlToCreate.Width = ancho;

            oCtrlToCreate.Height = 25;

            double leftMargin = -1;
            double rightMargin = -1;

            // TryParse writes 0 on failure, so the -1 start values never survive it. The 5,5,0,0
            // margin stays only when both texts parse as negative numbers. Otherwise the new
            // margin has a zero top, and a negative side is clamped to 0.
            double.TryParse(oItem.MarginLeft, out leftMargin);
            double.TryParse(oItem.MarginRight, out rightMargin);

            if (leftMargin >= 0 || rightMargin >= 0)
            {
                oCtrlToCreate.Margin = new Thickness(leftMargin > 0 ? leftMargin : 0, 0, rightMargin > 0 ? rightMargin : 0 , 0);
            }

            oSP.Children.Add(oLbl);
            oSP.Children.Add(oCtrlToCreate);

            int nRowIndex = nRow;
            // A parsable Row text overrides the caller's row. TryParse writes 0 on failure, so the
            // caller's row is restored in that case.
            if (!int.TryParse(oItem.Row, out nRowIndex))
            {
                nRowIndex = nRow;
            }

            // Both row dictionaries are fields created on first use. They keep row panels across
            // calls, so later items can join an existing row.
            Dictionary<int, StackPanel> oRows = null;
            if (bWorksheetProperty)
            {
                // Worksheet items also record their property name in the document's
                // WorksheetProps.
                m_oDocument.WorksheetProps.Add(prop.Name);

                if (stackPanelsById == null)
                {
                    stackPanelsById = new Dictionary<int, StackPanel>();
                }
                oRows = stackPanelsById;
            }
            else
            {
                if (statusREpanels == null)
                {
                    statusREpanels = new Dictionary<int, StackPanel>();
                }
                oRows = statusREpanels;
            }

            StackPanel oSPUse = null;
            // An existing panel for the row is reused, so this control is appended after the ones
            // already in that row.
            if (oRows.ContainsKey(nRowIndex))
            {
                oSPUse = oRows[nRowIndex];
            }
            else
            {
                oSPUse = new StackPanel();
                oSPUse.Margin = new Thickness(0, 5, 0, 0);
                oSPUse.Orientation = Orientation.Horizontal;
                oRows.Add(nRowIndex, oSPUse);
            }

            oSPUse.Children.Add(oSP);

            if (bWorksheetProperty)
            {
                // A reused row panel is already a child of the grid. The Contains check keeps it
                // from being added a second time.
                if (!gInfoWorksheet.Children.Contains(oSPUse))
                {
                    gInfoWorksheet.Children.Add(oSPUse);
                }
            }
            else
            {
                if (!gInfo.Children.Contains(oSPUse))
                {
                    gInfo.Children.Add(oSPUse);
                }
            }
        }
        #endregion
    }
}
