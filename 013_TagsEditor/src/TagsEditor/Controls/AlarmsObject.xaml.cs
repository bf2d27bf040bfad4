using AlarmsEditor;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using Kernel;
using UserControl = System.Windows.Controls.UserControl;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Kernel.Alarm;

namespace TagsEditor.Controls {
    public partial class AlarmsObject : UserControl {

        /// <summary>
        /// Restores the current selection.
        /// Keeps the selected alarm item if it is still in the view, otherwise tries the stored
        /// tag name in detail view mode and finally falls back to the first available item.
        /// </summary>
        private void RefreshSelection() {
            if (collectionView == null) return;

            // Prefer keeping the explicitly selected row
            var alarm = SelectedAlarmItem;

            // Fallback: try by stored tag name
            if ((alarm == null || !collectionView.Cast<object>().Contains(alarm)) && IsDetailViewSelected)
                alarm = FindAlarmItemByTagName(selectedTagName);

            // If the view is empty, alarm stays null. The selection is then cleared and the grid
            // is left with nothing selected.
            if (alarm == null || !collectionView.Cast<object>().Contains(alarm)) {
                alarm = collectionView.Cast<object>()
                    .OfType<TagAlarmItem>()
                    .FirstOrDefault();
            }

            // Selection state is set before the grid is synced, so the grid mirrors
            // SelectedAlarmItem.
            SetSelectedAlarm(alarm);
            SyncGridSelection(alarm);
        }

        /// <summary>
        /// Manages selection and keeps state in sync.
        /// </summary>
        private void SetSelectedAlarm(TagAlarmItem a) {
            // Remember the selected name only in detail view mode
            SelectedAlarmItem = a;
            // The stored name only changes in detail view and for a non-null item. Clearing the
            // selection keeps the last name, so RefreshSelection can find that row again later.
            if (IsDetailViewSelected)
                if (a != null)
                    selectedTagName = a.TagName;
        }


        /// <summary>
        /// Selects an alarm item by its tag name.
        /// Only works in detail view mode and when a match is found.
        /// </summary>
        /// <param name="selectedTagName">The tag name to search for.</param>
        private void SelectAlarmByTagName(string selectedTagName) {
            // In grid view this does nothing. An unknown name also leaves the current selection
            // unchanged.
            if (!IsDetailViewSelected) return;
            var a = FindAlarmItemByTagName(selectedTagName);
            if (a != null) SetSelectedAlarm(a);
        }

        /// <summary>
        /// Finds an alarm item by its name.
        /// </summary>
        /// <param name="selectedTagName">The tag name to search for.</param>
        /// <returns>The matching alarm item, or null if not found.</returns>
        private TagAlarmItem FindAlarmItemByTagName(string selectedTagName) {
            // Null, empty or whitespace names return null without scanning the view.
            if (collectionView == null || string.IsNullOrWhiteSpace(selectedTagName)) return null;
            var alarm = collectionView.Cast<object>().OfType<TagAlarmItem>()
                .FirstOrDefault(n => TagNamesEqual(n.TagName, selectedTagName));
            return alarm;
        }

        /// <summary>
        /// Compares two strings for equality, ignoring spaces and case.
        /// Handles null values safely.
        /// </summary>
        /// <param name="n">The first string to compare.</param>
        /// <param name="c">The second string to compare.</param>
        /// <returns>True if the normalized strings are equal; otherwise, false.</returns>
        private static bool TagNamesEqual(string n, string c) {
            // Only space characters are removed, not tabs. "Pump 1" matches "PUMP1". Two null
            // names compare as equal.
            var x = n?.Replace(" ", "");
            return string.Equals(x, c?.Replace(" ", ""), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Selects an alarm item in the DataGrid and ensures it's visible.
        /// Prevents re-entrancy using the isReady flag.
        /// </summary>
        /// <param name="a">The alarm item to select in the grid.</param>
        private void SyncGridSelection(TagAlarmItem a) {
            // isReady serves as a re-entrancy flag. A nested call made while the grid selection is
            // being changed returns without touching the grid.
            if (gridTags == null || isReady) return;
            try {
                isReady = true;
                // Both cell and row selection are cleared so that no stale selection survives,
                // whichever selection unit the grid uses.
                gridTags.UnselectAllCells();
                gridTags.UnselectAll();
                if (a != null) {
                    gridTags.SelectedItem = a;
                    gridTags.CurrentItem = a;
                    gridTags.ScrollIntoView(a);
                }
            } finally {
                // Reset in finally so a throwing ScrollIntoView cannot leave the grid permanently
                // locked against selection sync.
                isReady = false;
            }
        }

        /// <summary>
        /// Commits any edits that are pending.
        /// </summary>
        public void CommitPendingEdit() {
            // editPending blocks nested commits, for example ones triggered by focus or binding
            // updates raised during this commit.
            if (editPending) return;
            try {
                editPending = true;
                // Only a text box inside this control is flushed. Focus held elsewhere is left
                // alone.
                if (Keyboard.FocusedElement is TextBox textBox && IsAncestorOf(textBox)) {
                    // If the focused text box belongs to a PhiTextBox, push its value to that box first
                    var phiBox = WPFHelper.GetVisualParent<PhiTextBox>(textBox);
                    // The PhiTextBox value is pushed before the text box binding, so the source
                    // receives the box's current value.
                    phiBox?.UpdateValue();

                    var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                    bindingExpression?.UpdateSource();
                }
                // The cell is committed before the row, so the value being edited lands before the
                // row edit ends.
                gridTags.CommitEdit(DataGridEditingUnit.Cell, true);
                gridTags.CommitEdit(DataGridEditingUnit.Row, true);
            } finally { editPending = false; }
        }

        /// <summary>
        /// Selects the grid view: flags the selected one and refreshes the selection
        /// </summary>
        /// <param name="a"></param>
        private void ApplyGridViewSelection(bool a) {
            // The flag is set before the refresh, so the refresh sees the new view mode.
            IsGridViewSelected = a;
            RefreshSelection();
        }

        /// <summary>
        /// Recursively adds alarm items from an object to the collection.
        /// </summary>
        /// <param name="a">The object to process (tag, manager, or vector).</param>
        /// <param name="index">The index of this item within the TagManager wrappers.</param>
        /// <param name="alarms">List of alarm definitions to use for alarm settings.</param>
        private void AddAlarmItems(object a, int index, List<AlarmItem> alarms) {
            switch (a) {
                // Every row built from one wrapper shares its index. RowIndex is taken from
                // alarmItems.Count at creation, so rows are numbered in insertion order.
                case ITag tag:
                    var item1 = CreateAlarmItem(tag, index, alarms);
                    alarmItems.Add(item1);
                    break;

                // Only the manager's FlatTags are used here. The manager is not walked
                // recursively.
                case TagManager manager: {
                    // Add an item for every tag of the manager
                    foreach (var tag in manager.FlatTags) {
                        var item = CreateAlarmItem(tag, index, alarms);
                        alarmItems.Add(item);
                    }
                    break;
                }
                case AbstractVector vector:
                    AddVectorAlarmItems(vector, index, alarms);
                    break;
            }
        }

        /// <summary>
        /// Recursively enumerates a vector and adds alarms for each contained item.
        /// </summary>
        /// <param name="a">The vector to enumerate.</param>
        /// <param name="index">The wrapper index of the vector.</param>
        /// <param name="alarms">List of alarm definitions.</param>
        private void AddVectorAlarmItems(AbstractVector a, int index, List<AlarmItem> alarms) {
            // Lock dynamic vectors for thread-safe enumeration
            if (a is DynamicVector mov) {
                // Named mutex keyed by the vector's AtomicName, so it is shared across processes.
                // When the mutex is newly created with initiallyOwned true it is already held.
                // Otherwise WaitOne blocks until the current holder releases it.
                mov.mutex = new Mutex(true, a.AtomicName, out var createdNew);
                if (!createdNew)
                    mov.mutex.WaitOne();
            }

            try {
                // Enumerate all items in the vector, recursively adding alarm rows
                a.Reset();
                // Reset first so enumeration always starts at the first element, even if the vector
                // was enumerated before. Each element goes back through AddAlarmItems, so nested
                // vectors and tags are flattened with the same wrapper index.
                while (a.MoveNext()) {
                    var item = a.Current;
                    AddAlarmItems(item, index, alarms);
                }
            } finally {
                // Release the mutex if it was locked
                if (a is DynamicVector mov2) {
                    mov2.mutex.ReleaseMutex();
                    mov2.mutex.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates an alarm grid item for a tag, populating all alarm conditions from the tag's settings.
        /// </summary>
        /// <param name="a">The tag to create the alarm item from.</param>
        /// <param name="index">The wrapper index of the tag.</param>
        /// <param name="alarms">List of alarm definitions.</param>
        /// <returns>A populated TagAlarmItem representing the tag's current alarm configuration.</returns>
        private TagAlarmItem CreateAlarmItem(ITag a, int index, List<AlarmItem> alarms) {
            // Create the item and populate basic tag information
            var item = new TagAlarmItem {
                TagName = a.Name.ValueString.Remove(0, a.Name.ValueString.LastIndexOf('/') + 1),
                WrapperIndex = index,
                RowIndex = alarmItems.Count
            };

            // Check saved alarm history settings in the alarm definitions
            var g = alarms.FirstOrDefault(a => TagNamesEqual(a.Tag, item.TagName));
            if (g != null) {
                item.SaveAlarmHistory = true;
                // "0" means never delete. SaveAlarmHistory tells this apart from the "0" used when
                // no history is kept.
                item.DaysToKeep = g.NeverDeleteHistory ? "0" : g.Days.ToString();
            } else {
                item.SaveAlarmHistory = false;
                item.DaysToKeep = "0";
            }

            // Store the tag type for display or filtering
            item.TagType = a.Type.ToString();

            // Populate numeric alarm conditions if this is a numeric tag
            if (a is ITagNumeric number) {
                // IsFloat is set only for TagFloat. Other numeric types keep the item's default.
                item.IsNumeric = true;

                // Identify if this is a floating-point tag
                if (a.Type == EnumTagType.Float) item.IsFloat = true;

                // Populate LoLo alarm settings
                var alarmEnabled = false;
                // When a condition is disabled, its alarm object is never read. Placeholders "0"
                // and "" are stored instead.
                alarmEnabled = number.IsLimitAlarmLoLoEnabled;
                item.LoLoIsEnabled = alarmEnabled;
                item.LoLoLimit = alarmEnabled  ? number.LimitAlarmLoLo.Limit.ValueString : "0";
                item.LoLoMessage = alarmEnabled  ? number.LimitAlarmLoLo.Message.ValueString : "";
                item.LoLoPriority = alarmEnabled  ? number.LimitAlarmLoLo.Priority.ValueString : "0";
                item.LoLoHysteresis = alarmEnabled  ? number.LimitAlarmLoLo.Hysteresis.ValueString : "0";

                // Populate Lo alarm settings
                alarmEnabled = number.IsLimitAlarmLoEnabled;
                item.LoIsEnabled = alarmEnabled;
                item.LoLimit = alarmEnabled ? number.LimitAlarmLo.Limit.ValueString : "0";
                item.LoMessage = alarmEnabled  ? number.LimitAlarmLo.Message.ValueString : "";
                item.LoPriority = alarmEnabled  ? number.LimitAlarmLo.Priority.ValueString : "0";
                item.LoHysteresis = alarmEnabled  ? number.LimitAlarmLo.Hysteresis.ValueString : "0";

                // Populate Hi alarm settings
                alarmEnabled = number.IsLimitAlarmHiEnabled;
                item.HiIsEnabled = alarmEnabled;
                item.HiLimit = alarmEnabled ? number.LimitAlarmHi.Limit.ValueString : "0";
                item.HiMessage = alarmEnabled  ? number.LimitAlarmHi.Message.ValueString : "";
                item.HiPriority = alarmEnabled  ? number.LimitAlarmHi.Priority.ValueString : "0";
                item.HiHysteresis = alarmEnabled  ? number.LimitAlarmHi.Hysteresis.ValueString : "0";

                // Populate HiHi alarm settings
                alarmEnabled = number.IsLimitAlarmHiHiEnabled;
                item.HiHiIsEnabled = alarmEnabled;
                item.HiHiLimit = alarmEnabled ? number.LimitAlarmHiHi.Limit.ValueString : "0";
                item.HiHiMessage = alarmEnabled  ? number.LimitAlarmHiHi.Message.ValueString : "";
                item.HiHiPriority = alarmEnabled  ? number.LimitAlarmHiHi.Priority.ValueString : "0";
                item.HiHiHysteresis = alarmEnabled  ? number.LimitAlarmHiHi.Hysteresis.ValueString: "0";

                // Populate Deviation alarm settings
                alarmEnabled = number.IsDeviationAlarmEnabled;
                item.DeviationIsEnabled = alarmEnabled ;
                item.Variance = alarmEnabled  ? number.DeviationAlarm.Variance.ValueString : "0";
                // A disabled deviation gets "" here, not "0" as the other numeric fields do.
                item.TimeToLevelUp = alarmEnabled  ? number.DeviationAlarm.TimeToLevelUp.ValueString : "";
                item.DeviationMessage = alarmEnabled  ? number.DeviationAlarm.Message.ValueString : "";
                item.DeviationPriority = alarmEnabled  ? number.DeviationAlarm.Priority.ValueString : "0";

                // Populate Freeze alarm settings
                alarmEnabled = number.IsFreezeAlarmEnabled;
                item.FreezeIsEnabled = alarmEnabled;
                item.DeadBand = alarmEnabled ? number.FreezeAlarm.DeadBand.ValueString : "0";
                item.FreezeTime = alarmEnabled  ? number.FreezeAlarm.Time.ValueString : "0";
                item.FreezeMessage = alarmEnabled  ? number.FreezeAlarm.Message.ValueString : "";
                item.FreezePriority = alarmEnabled  ? number.FreezeAlarm.Priority.ValueString : "0";

                // Populate WatchDog alarm settings
                alarmEnabled = number.IsWatchDogAlarmEnabled;
                item.WatchDogIsEnabled = alarmEnabled;
                item.Time = alarmEnabled ? number.WatchDogAlarm.Time.ValueString : "0";
                item.WatchDogMessage = alarmEnabled ? number.WatchDogAlarm.Message.ValueString : "";
                item.WatchDogPriority = alarmEnabled ? number.WatchDogAlarm.Priority.ValueString : "0";

                // Populate Enumeration alarm settings
                alarmEnabled = number.IsEnumerationAlarmEnabled;
                item.EnumerationIsEnabled = alarmEnabled ;
                // The enumeration name is read even when the alarm is disabled, and a missing
                // enumeration gives "".
                item.EnumerationName = number.EnumerationAlarm?.NameString ?? "";
            }

            // Populate boolean alarm conditions if this is a boolean tag
            if (a is ITagBool boolTag) {
                // This check is independent of the numeric branch. A tag implementing both
                // interfaces gets both sets filled.
                item.IsBoolean = true;

                // Populate TRUE alarm settings
                var alarmEnabled = false;
                alarmEnabled = boolTag.IsBooleanAlarmTrueEnabled;
                item.TrueIsEnabled = alarmEnabled;
                item.TrueMessage = alarmEnabled ? boolTag.BooleanAlarm.Message.ValueString : "";
                item.TruePriority = alarmEnabled ? boolTag.BooleanAlarm.Priority.ValueString : "0";

                // Populate FALSE alarm settings
                alarmEnabled = boolTag.IsBooleanAlarmFalseEnabled;
                item.FalseIsEnabled = alarmEnabled ;
                // The FALSE condition reads BooleanAlarmFalse, while TRUE reads BooleanAlarm.
                item.FalseMessage = alarmEnabled ? boolTag.BooleanAlarmFalse.Message.ValueString : "";
                item.FalsePriority = alarmEnabled ? boolTag.BooleanAlarmFalse.Priority.ValueString : "0";
            }

            return item;
        }
    }
}
