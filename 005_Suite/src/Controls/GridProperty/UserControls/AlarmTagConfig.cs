using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Editors.Controls;
using Graphics.Objects.Properties;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmTagConfig.xaml
    /// </summary>
    public partial class AlarmTagConfig : System.Windows.Controls.UserControl
                                        , IPGUserControl
    {
        #region Mouse Events (3) 

        /// <summary>
        /// Handles the KeyDown event of the items list: Enter closes the tag picker of the selected item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnItemsKeyDown2(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (CanEditItems())
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    if (lsbItems.SelectedItem != null && ((GAlarmItem)lsbItems.SelectedItem).ShowTagPicker == System.Windows.Visibility.Visible)
                    {
                        if (((TagPicker)sender).TPHasError)
                        {
                            return;
                        }
                        ((GAlarmItem)lsbItems.SelectedItem).ShowTagPicker = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a change of the tag name in the tag picker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnTagNameChanged(object sender, RoutedEventArgs e)
        {
            if (CanEditItems())
            {
                if (oTagPickerGeral.NameTag == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            if (((TagPicker)sender).NameTag.CompareTo("") == 0)
            {
                return;
            }
            currentItem = new GAlarmItem();
            currentItem.TagName = oTagPickerGeral.NameTag.Replace('@'.ToString(), "");
        }

        /// <summary>
        /// Handles the Click event that pushes the listed items to the configuration.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUpdateItemsClick(object sender, RoutedEventArgs e)
        {
            if (CanEditItems())
            {
                if (isLoadingTags)
                {
                    return;
                }
                isLoadingTags = true;
                WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem> groups = new WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem>();
                foreach (GAlarmItem item in lvItems.ItemsSource)
                {
                    groups.Add(item);
                } 
                if (TagsConfiguration != null)
                {
                    TagsConfiguration.UpdateItems(groups);
                }
                isLoadingTags = false;
                RefreshAlarmCheckBoxes();
            }
        }

        #endregion Mouse Events 

        #region UI Methods (1) 

        /// <summary>
        /// Adds the current item to the configuration unless a tag with the same name is already there.
        /// </summary>
        /// <param name="isGroup">if set to <c>true</c> the group list is refreshed.</param>
        private void ApplyItemChanges(bool isGroup)
        {
            if (CanEditItems())
            {
                if (currentItem == null)
                {
                    return;
                }
                if (TagsConfiguration.Items == null)
                {
                    return;
                }
                foreach (GAlarmItem i in new List<GAlarmItem>(TagsConfiguration.Items))
                {
                    if (i == null)
                    {
                        TagsConfiguration.Items.Remove(i);
                        continue;
                    }
                    if (i.TagName.ToUpper().CompareTo(currentItem.TagName.ToUpper()) == 0)
                    {
                        return;
                    }
                }
                WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem> values = new WPFHelpers.Collections.PHIObservableCollectionWpf<GAlarmItem>();
                foreach (GAlarmItem item in lvItems.ItemsSource)
                {
                    values.Add(item);
                }
                TagsConfiguration.SetItemsNotificationChanges(currentItem);
                TagsConfiguration.SetNotificationChanges(false);
                values.Add(currentItem);
                TagsConfiguration.UpdateItems(values);
                TagsConfiguration.UpdateTags(true);
                PhiTextBox textBox = null;
                if (isGroup)
                {
                    lsbItemsGroups.Items.Refresh();
                    lsbItemsGroups.SelectedIndex = lsbItemsGroups.Items.Count - 1;
                    textBox = ptbGroup;
                }
                else
                {
                    lsbItems.Items.Refresh();
                    lsbItems.SelectedIndex = lsbItems.Items.Count - 1;
                    textBox = WPFHelper.FindVisualChild<PhiTextBox>(oTagPickerGeral);
                }
                currentItem = null;
                if (textBox != null)
                {
                    textBox.Valor = "";
                }
            }
        }

        #endregion UI Methods 

        #region Collection changed event (1) 

        void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!TagsConfiguration.InUndoRedo)
            {
                return;
            }
            TagsConfiguration.UpdateTags(true);
            RefreshAlarmCheckBoxes();
            TagsConfiguration.SetItemsNotificationChanges(null);
        }

        #endregion 
    }
}
