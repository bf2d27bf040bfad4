/*
 * Builds the driver configuration part of the view from a JSON document and keeps tag-grid combo
 * boxes in line with the values they depend on. LoadDriverConfiguration creates one control per
 * configuration item and sets up the read and write status boxes. It then may replace the read box
 * with a subscription switch. Last, it copies each item's Comm flag onto the document property of
 * the same name and applies item visibility. The combo-box refresh is a separate path, started
 * from grid events through UpdateComboboxItemsEventAsync.
 */
using ConfigSuite.Internationalization;
using DriverEditor.Objects;
using DriverEditor.Objects.Properties;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        public async Task UpdateComboboxItemsEventAsync(string value, DataGridRow row, TagsGridDriverItem item, int index, bool isInitializing)
        {
            // Yields first, so the refresh runs in a later continuation and not inside the event
            // that started it.
            await Task.Delay(1);

            RefreshTagComboBox(value, row, item, index, isInitializing);
        }

        private void RefreshTagComboBox(string value, DataGridRow row, TagsGridDriverItem item, int index, bool isInitializing)
        {
            DataGridCell cell = WPFHelper.GetCell(gridTags, row, index);

            if (cell == null)
                return;

            // Only a cell that currently hosts a ComboBox gets its item list replaced.
            bool inComobox = WPFHelper.FindVisualChild<ComboBox>(cell) != null;

            if (!inComobox)
                return;

            // The choices depend on the driver type and on the value passed in; a null or empty
            // list leaves the row untouched.
            List<string> templateItems = JsonHelper.GetItemsDepedentValue(m_oDocument.DriverType, value);

            if (templateItems == null || templateItems.Count == 0)
                return;

            IsComboboxLocked = true;
            item.TemplateItems = templateItems;
            // Item holds the row's columns as a '¨'-separated string, so the element at index is
            // this column's current value.
            string strValue = StringLine.GetElement(item.Item, index, '¨');

            // While initializing, a stored non-empty value is kept even if it is not in the list.
            // Otherwise a value not in the list falls back to the first choice: with choices A and
            // B and current value C, the column becomes A.
            if (!isInitializing || string.IsNullOrEmpty(strValue))
            {
                if (!item.TemplateItems.Contains(strValue))
                {
                    item.InUndoRedo = true;
                    item.Item = StringLine.SetElement(item.Item, index, templateItems[0], '¨');
                    item.InUndoRedo = false;
                }
            }

            IsComboboxLocked = false;
        }

        private void LoadDriverConfiguration(JObject doc)
        {
            List<ConfigurationItem> propertiesRead = JsonHelper.GetDocProperties(doc);

            // Buttons do not advance count, so a button shares its index with the next item: text,
            // button, combo get 0, 0, 1.
            int count = 0;
            foreach (var read in propertiesRead)
            {
                BuildItemControl(read, count, read.IsWorksheet);

                if (read.Component != "button")
                    count++;
            }

            // Read settings are applied first, then write settings.
            ConfigurationItem element = JsonHelper.GetReadWriteProperties(true, doc);

            SetProperty(true, element);

            element = JsonHelper.GetReadWriteProperties(false, doc);

            SetProperty(false, element);

            // Runs after SetProperty, so for non-device drivers that need subscriptions it
            // overrides the read box's header and visibility.
            BuildReadSubscriptionPanel();

            // A second pass, made after all controls exist, sets the connection flag on the first
            // property with a matching name.
            foreach (var read in propertiesRead)
            {
                foreach (var prop in m_oDocument.PropsDocument)
                {
                    if (prop.Name == read.Name)
                    {
                        prop.IsConnection = read.Comm;
                        break;
                    }
                }

                ApplyItemVisibility(read);
            }
        }

        private void SetProperty(bool read, ConfigurationItem element)
        {
            if (element == null)
                return;

            GroupBox gbStatus = read ? gbRead : gbWrite;
            TagPicker tpStatus = read ? tpStatusRead : tpStatusWrite;
            TextBlock tbStatus = read ? tbStatusRead : tbStatusWrite;

            // Show being false collapses the controls, but Show being true does not make them
            // visible; their current visibility stays.
            if (!element.Show)
            {
                gbStatus.Visibility = Visibility.Collapsed;
                tbStatus.Visibility = Visibility.Collapsed;
                tpStatus.Visibility = Visibility.Collapsed;
            }

            if (!string.IsNullOrEmpty(element.Label))
            {
                gbStatus.Header = element.Label;
                // A label of "Read" gives "Status Read: ".
                tbStatus.Text = "Status " + element.Label + ": ";
            }
        }

        private void BuildReadSubscriptionPanel()
        {
            if (m_oDocument.IsDriverDevice)
                return;

            if (!JsonHelper.NeedSubscribeItems(m_oDocument.FullName))
                return;

            gbRead.Header = StringTable.Driver_ReadSubscription;
            gbRead.Visibility = Visibility.Visible;
            // The read grid is hidden, and the box content becomes an Enable label and a
            // TRUE/FALSE combo box bound to the document's SubscribeItems.
            gridRead.Visibility = Visibility.Collapsed;
            tbStatusRead.Visibility = Visibility.Visible;
            tpStatusRead.Visibility = Visibility.Visible;

            StackPanel spLeft = new StackPanel();
            spLeft.Orientation = Orientation.Horizontal;

            Label lbSubscribePLC = new Label();
            lbSubscribePLC.Content = StringTable.View_Enable;

            ComboBox cbSubscribe = new ComboBox();

            cbSubscribe.Items.Add("TRUE");
            cbSubscribe.Items.Add("FALSE");

            BindProperty(cbSubscribe, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "Document.SubscribeItems", false);
            spLeft.Children.Add(lbSubscribePLC);
            spLeft.Children.Add(cbSubscribe);
            gbRead.Content = spLeft;
        }
    }
}
