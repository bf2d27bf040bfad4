/*
 * Alarm-grid editing helpers for a partial user control. Edit-start handling toggles alarm
 * enablement from the column header and, for message columns, pushes the cell into edit mode and
 * focuses its text box. A pair of routed handlers fills and empties the shared auto-complete tag
 * dictionary in ConfigHelper, choosing property names by whether the current row is numeric or
 * boolean. Those name lists come from reflection over resolved types, filtered by
 * ShowOnTagViewerAttribute, and are cached in fields after the first build.
 */
using ConfigSuite;
using System.Collections.Generic;
using WPFHelpers.Controls;
using static WPFHelpers.Controls.AttibuteHelpers;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using System.Windows.Controls;
using System.Windows;
using WPFHelpers;
using System.Reflection;

namespace TagsEditor.Controls
    {
    public partial class AlarmsObject: System.Windows.Controls.UserControl, INotifyPropertyChanged, System.IDisposable
        {
        /// <summary>
        /// Maps a column index to the row's value as text: 0 is the tag name, then five-column
        /// groups (enabled, limit, message, priority) per limit alarm, followed by deviation,
        /// freeze, watchdog, true, false and enumeration fields, with history settings at 39 and
        /// 40. An index outside 0 to 40 matches no case and returns the initial value.
        /// </summary>
        private string GetAlarmValue(TagAlarmItem item, int index)
            {
            string value = "";
            switch (index)
                {
                case 0: value = item.TagName; break;
                case 1: value = item.LoLoIsEnabled.ToString(); break;
                case 2: value = item.LoLoLimit.ToString(); break;
                case 3: value = item.LoLoMessage; break;
                case 4: value = item.LoLoPriority; break;
                case 5: value = item.LoIsEnabled.ToString(); break;
                case 6: value = item.LoLimit; break;
                case 7: value = item.LoMessage; break;
                case 8: value = item.LoPriority; break;
                case 9: value = item.HiIsEnabled.ToString(); break;
                case 10: value = item.HiLimit; break;
                case 11: value = item.HiMessage; break;
                case 12: value = item.HiPriority; break;
                case 13: value = item.HiHiIsEnabled.ToString(); break;
                case 14: value = item.HiHiLimit; break;
                case 15: value = item.HiHiMessage; break;
                case 16: value = item.HiHiPriority; break;
                case 17: value = item.DeviationIsEnabled.ToString(); break;
                case 18: value = item.Variance; break;
                case 19: value = item.TimeToLevelUp; break;
                case 20: value = item.DeviationMessage; break;
                case 21: value = item.DeviationPriority; break;
                case 22: value = item.FreezeIsEnabled.ToString(); break;
                case 23: value = item.DeadBand; break;
                case 24: value = item.FreezeTime; break;
                case 25: value = item.FreezeMessage; break;
                case 26: value = item.FreezePriority; break;
                case 27: value = item.WatchDogIsEnabled.ToString(); break;
                case 28: value = item.Time; break;
                case 29: value = item.WatchDogMessage; break;
                case 30: value = item.WatchDogPriority; break;
                case 31: value = item.TrueIsEnabled.ToString(); break;
                case 32: value = item.TrueMessage; break;
                case 33: value = item.TruePriority; break;
                case 34: value = item.FalseIsEnabled.ToString(); break;
                case 35: value = item.FalseMessage; break;
                case 36: value = item.FalsePriority; break;
                case 37: value = item.EnumerationIsEnabled.ToString(); break;
                case 38: value = item.EnumerationName; break;
                case 39: value = item.SaveAlarmHistory.ToString(); break;
                case 40: value = item.DaysToKeep.ToString(); break;
                }
            return value;
            }

        private void FocusCellTextBox(DataGridCell cell)
            {
            // Editing must be switched on first so the cell's editing template, which holds the
            // text box, is what the presenter shows.
            cell.IsEditing = true;
            ContentPresenter presenter = cell.Content as ContentPresenter;
            // Applying the template and updating layout builds the visual tree now, so the
            // visual-child search below can find the text box at once.
            presenter.ApplyTemplate();
            presenter.UpdateLayout();
            PhiTextBox textBox = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>(presenter);
            if (textBox == null)
                return;
            // Focusing and selecting only when not yet focused keeps a caret or selection the user
            // already placed in the box.
            if (!textBox.IsFocused)
                {
                textBox.Focus();
                textBox.SelectAll();
                }
            }

        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
            {
            // The header text is passed as the key to ToggleAlarmEnabled; editSuppressed lets
            // other code begin an edit without triggering that toggle.
            if (e.Column.Header != null)
                {
                TagAlarmItem tagItem = e.Row.Item as TagAlarmItem;
                if (tagItem != null && !editSuppressed)
                    ToggleAlarmEnabled(tagItem, (e.Column.Header).ToString());
                }
            if (gridTags.CurrentColumn == null || gridTags.CurrentColumn.SortMemberPath == null)
                return;
            // Only columns whose sort path contains "Message", such as "HiMessage", get direct
            // text-box focus; every other column edits normally.
            if (!gridTags.CurrentColumn.SortMemberPath.Contains("Message"))
                return;
            // The cell is located by the current item's row index and the column's display index,
            // so reordered columns still resolve to the cell shown on screen.
            DataGridCell cell = WPFHelpers.DataGridHelper.GetCell(gridTags, gridTags.Items.IndexOf(gridTags.CurrentItem), gridTags.CurrentColumn.DisplayIndex);
            if (cell != null)
                FocusCellTextBox(cell);
            }

        private void RefreshAutoCompleteTags(object sender, System.Windows.RoutedEventArgs e)
            {
            List<string> names = null;
            TagAlarmItem tagItem = gridTags.CurrentItem as TagAlarmItem;
            if (tagItem == null)
                return;
            // Each name list is built by reflection once and kept in a field; a new list is copied
            // from it so later changes never touch the cache.
            if (tagItem.IsNumeric)
                {
                if (filterNames == null)
                    filterNames = GetShowOnTagViewerProperties(System.Type.GetTypeFromHandle(Metadata.MetadataResolver.GetRuntimeTypeHandle(16777456)));
                names = new List<string>(filterNames);
                }
            else if (tagItem.IsBoolean)
                {
                if (booleanPropertyNames == null)
                    booleanPropertyNames = GetShowOnTagViewerProperties(System.Type.GetTypeFromHandle(Metadata.MetadataResolver.GetRuntimeTypeHandle(16777572)));
                names = new List<string>(booleanPropertyNames);
                }
            // A row that is neither numeric nor boolean leaves the shared auto-complete tags as
            // they were.
            if (names == null)
                return;
            Dictionary<string, string> tags = new Dictionary<string, string>();
            foreach (string name in names)
                tags.Add(name, "Generic");
            // "Value" is always offered, even when reflection did not yield it, and the check
            // avoids a duplicate-key exception from Add.
            if (!tags.ContainsKey("Value"))
                tags.Add("Value", "Generic");
            ConfigSuite.Configuration.ConfigHelper.AutoCompleteScreenTags = tags;
            }

        private void ClearAutoCompleteTags(object sender, System.Windows.RoutedEventArgs e)
            {
            // Replacing the shared dictionary with an empty one removes every suggestion set by
            // RefreshAutoCompleteTags.
            ConfigSuite.Configuration.ConfigHelper.AutoCompleteScreenTags = new Dictionary<string, string>();
            }

        private List<string> GetShowOnTagViewerProperties(System.Type handlerType)
            {
            List<string> outList = new List<string>();
            // Only public instance properties are scanned, and the result keeps their reflection
            // order.
            foreach (PropertyInfo property in handlerType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                // A property counts only if its type is exactly the resolved type and its
                // ShowOnTagViewerAttribute exists with Show set to true.
                if (property.PropertyType == System.Type.GetTypeFromHandle(Metadata.MetadataResolver.GetRuntimeTypeHandle(16777330)))
                    {
                    ShowOnTagViewerAttribute attribute = GetCustomAttribute<ShowOnTagViewerAttribute>(handlerType, property, true);
                    if (attribute != null && attribute.Show)
                        outList.Add(property.Name);
                    }
                }
            return outList;
            }
        }
}
