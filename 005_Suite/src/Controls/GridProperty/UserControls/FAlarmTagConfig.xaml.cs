/*
 * Recomputes the tri-state value of a column-header checkbox in the alarm tag list from the alarm
 * flags of the listed items. On first use it also hooks the configuration's collection-changed
 * callback. It then records which header box belongs to which alarm kind before writing that box's
 * checked state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class AlarmTagConfig
    {
        private void HeaderLoLo_Click(object Sender, RoutedEventArgs e)
        {
            // Clearing isInitialized2 just below makes this registration run on the first click
            // only, so the callback is not added twice.
            if (isInitialized2)
            {
                TagsConfiguration.Items.RegisterOnCollectionChanged(OnItemsCollectionChanged);
            }

            isInitialized2 = false;

            if (!(Sender is CheckBox)) return;

            if (((CheckBox)Sender).DataContext == null) return;

            // Counts every item, whatever its type, and is used later to decide the
            // fully-unchecked case.
            int count = 0;

            foreach (Graphics.Objects.Properties.GAlarmItem sa in lvItems.ItemsSource)
                count++;

            // Starts as checked, so an empty list or an unknown header label leaves the box
            // checked.
            bool? isCheck = true;
            int countItems = 0;

            foreach (Graphics.Objects.Properties.GAlarmItem sa in lvItems.ItemsSource)
            {
                bool? isValid;

                // The header's DataContext text selects the alarm kind. The matching header field
                // is set only if the list has at least one item. Items of the wrong type are
                // skipped: non-numeric items for the limit kinds, and non-bool items for
                // True/False.
                switch (((CheckBox)Sender).DataContext.ToString())
                {
                    case "Hi":
                        HeaderHi = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.Hi;
                        break;
                    case "HiHi":
                        HeaderHiHi = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.HiHi;
                        break;
                    case "Lo":
                        HeaderLo = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.Lo;
                        break;
                    case "LoLo":
                        HeaderLoLo = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.LoLo;
                        break;
                    case "Deviation":
                        HeaderDeviation = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.Deviation;
                        break;
                    case "Watch Dog":
                        HeaderWatchDog = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.WatchDog;
                        break;
                    case "Freeze":
                        HeaderFreeze = (CheckBox)Sender;
                        if (!sa.IsNumeric) continue;
                        isValid = sa.Freeze;
                        break;
                    case "True":
                        HeaderTrue = (CheckBox)Sender;
                        if (!sa.IsBool) continue;
                        isValid = sa.True;
                        break;
                    case "False":
                        HeaderFalse = (CheckBox)Sender;
                        if (!sa.IsBool) continue;
                        isValid = sa.False;
                        break;
                    default:
                        continue;
                }

                // A null flag counts as unset, the same as false.
                if (!isValid.GetValueOrDefault())
                {
                    countItems++;
                    isCheck = null;
                }

                // For example, if three numeric items have Hi flags of true, false and null,
                // countItems ends at 2 of 3 and the header shows indeterminate. If all three are
                // unset, it ends at 3 of 3 and the header becomes false.
                if (countItems == count) isCheck = false;
            }

            ((CheckBox)Sender).IsChecked = isCheck;
        }
    }
}
