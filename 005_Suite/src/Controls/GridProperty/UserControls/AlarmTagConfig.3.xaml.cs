/*
 * Handles a click on one of the alarm flag check boxes by applying that flag to every listed alarm
 * item at once. The clicked box's data context names the flag. A switch picks the matching
 * property and which items it applies to, either Boolean or numeric tags, and a local helper
 * decides on the new value and writes it. The edits go to a copied collection inside a CompoundDo
 * bracket on TagsConfiguration. The copy is passed to UpdateItems only when some item changed, and
 * then the check boxes are redrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Collections;
using WPFHelpers.InterfacesWpf;
using Graphics.Objects.Properties;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmTagConfig.xaml
    /// </summary>
    public partial class AlarmTagConfig : UserControl, IPGUserControl
    {
        /// <summary>
        /// Returns without changes if editing is not allowed, if the click did not come from a
        /// check box with a data context, or if an edit is already in progress.
        /// </summary>
        private void OnAlarmFlagCheckBoxClicked(object sender, RoutedEventArgs args)
        {
            if (!CanEditItems())
                return;

            if (!(args.OriginalSource is CheckBox checkBox) || checkBox.DataContext == null)
                return;

            if (isEditing)
                return;

            bool changed = false;
            bool newValue = false;

            // The items are gathered into a new collection, and that collection is what
            // UpdateItems receives later.
            PHIObservableCollectionWpf<GAlarmItem> items = new PHIObservableCollectionWpf<GAlarmItem>();
            foreach (GAlarmItem item in lvItems.ItemsSource)
            {
                items.Add(item);
            }

            // Stays set while the flag properties below are written and is cleared before
            // UpdateItems is called.
            TagsConfiguration.CompoundDo = true;

            // This text selects the switch case. Any text that matches no case leaves every item
            // untouched, so changed stays false and only the refresh runs.
            string flag = checkBox.DataContext.ToString();

            // Sets the flag on every applicable item unless all of them already have it, in which case it is cleared.
            void ToggleFlag(Func<GAlarmItem, bool?> getValue, Action<GAlarmItem, bool?> setValue, Func<GAlarmItem, bool> applies)
            {
                // newValue starts false and becomes true once any applicable item has the flag
                // null or false. Items that do not apply never affect it.
                for (int index = 0; index < items.Count; index++)
                {
                    if (getValue(items[index]).GetValueOrDefault())
                        continue;

                    if (applies(items[index]))
                        newValue = true;
                }

                // Example: three numeric items with Hi values true, null, true give newValue true,
                // so only the null item is set and changed becomes true. If all three were true,
                // newValue stays false and all three are cleared.
                for (int index = 0; index < items.Count; index++)
                {
                    bool? current = getValue(items[index]);
                    if (current == newValue)
                        continue;

                    if (applies(items[index]))
                    {
                        setValue(items[index], new bool?(newValue));
                        changed = true;
                    }
                }
            }

            switch (flag)
            {
                case "False":
                    ToggleFlag(item => item.False, (item, value) => item.False = value, item => item.IsBool);
                    break;
                case "True":
                    ToggleFlag(item => item.True, (item, value) => item.True = value, item => item.IsBool);
                    break;
                case "Hi":
                    ToggleFlag(item => item.Hi, (item, value) => item.Hi = value, item => item.IsNumeric);
                    break;
                case "HiHi":
                    ToggleFlag(item => item.HiHi, (item, value) => item.HiHi = value, item => item.IsNumeric);
                    break;
                case "Lo":
                    ToggleFlag(item => item.Lo, (item, value) => item.Lo = value, item => item.IsNumeric);
                    break;
                case "LoLo":
                    ToggleFlag(item => item.LoLo, (item, value) => item.LoLo = value, item => item.IsNumeric);
                    break;
                case "Deviation":
                    ToggleFlag(item => item.Deviation, (item, value) => item.Deviation = value, item => item.IsNumeric);
                    break;
                case "Freeze":
                    ToggleFlag(item => item.Freeze, (item, value) => item.Freeze = value, item => item.IsNumeric);
                    break;
                case "Watch Dog":
                    ToggleFlag(item => item.WatchDog, (item, value) => item.WatchDog = value, item => item.IsNumeric);
                    break;
            }

            TagsConfiguration.CompoundDo = false;

            if (TagsConfiguration != null && changed)
            {
                TagsConfiguration.UpdateItems(items);
            }

            // Runs even when nothing changed, so every click that passes the guards redraws the
            // boxes from the current item state.
            RefreshAlarmCheckBoxes();
        }
    }
}
