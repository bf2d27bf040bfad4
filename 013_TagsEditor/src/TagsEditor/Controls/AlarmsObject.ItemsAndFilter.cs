/*
 * Turns tags into editable alarm rows and narrows the displayed rows by tag type and name text.
 * CreateTagAlarmItem copies a tag's limit, deviation, freeze, watchdog, enumeration and boolean
 * alarm settings into a TagAlarmItem. It also sets history saving from a matching AlarmItem.
 * Filter accepts an item only if it passes the current selectedTags and filterText. The text box
 * and type dialog handlers update those fields and then refresh View so its filtering runs again.
 * PropertyChanged subscribers live in one shared delegate field that is updated with
 * compare-and-swap loops.
 */
using Kernel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using AlarmsEditor;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged
    {
        public ICollectionView View => itemsView;
        /// <summary>
        /// When items is null, this returns a new empty collection on each call and does not store
        /// it in items, so callers never see null.
        /// </summary>
        public ObservableCollection<TagAlarmItem> Items => items == null ? new ObservableCollection<TagAlarmItem>() : items;
        /// <summary>
        /// Keeps only the text after the last '/', so "Plant/Line1/Temp" becomes "Temp". A name
        /// with no '/' gives LastIndexOf -1, then 0, and is kept whole. RowIndex is items.Count,
        /// which requires items to be non-null and matches the item's position once appended.
        /// History settings come from the first AlarmItem whose Tag equals the short name.
        /// </summary>
        private TagAlarmItem CreateTagAlarmItem(Kernel.Tag.ITag tag, int wrapperIndex, List<AlarmItem> alarmItems)
        {
            var tagAlarmItem = new TagAlarmItem();
            var indexOfPoint = tag.Name.ValueString.LastIndexOf('/') + 1;
            var name = tag.Name.ValueString.Remove(0, indexOfPoint);
            tagAlarmItem.TagName = name;
            tagAlarmItem.WrapperIndex = wrapperIndex;
            tagAlarmItem.RowIndex = items.Count;
            var containAlarm = alarmItems.FirstOrDefault(l => l.Tag == name);
            if (containAlarm != null)
            {
                tagAlarmItem.SaveAlarmHistory = true;
                // Never-deleted history and tags without history both end up as "0". For example,
                // Days 30 with NeverDeleteHistory true gives "0".
                tagAlarmItem.DaysToKeep = (containAlarm.NeverDeleteHistory == true) ? "0" : containAlarm.Days.ToString();
            }
            else
            {
                tagAlarmItem.SaveAlarmHistory = false;
                tagAlarmItem.DaysToKeep = "0";
            }
            
            tagAlarmItem.TagType = tag.Type.ToString();
            // The numeric and boolean checks are separate ifs rather than else-if, so a tag
            // implementing both interfaces gets both sets of fields.
            if (tag is Kernel.Tag.ITagNumeric numeric)
            {
                tagAlarmItem.IsNumeric = true;
                // IsFloat is only ever set to true here, so any other numeric type keeps the
                // default.
                if (tag.Type == Kernel.Tag.EnumTagType.Float)
                    tagAlarmItem.IsFloat = true;
                // Each alarm's enabled flag is read once. When it is false, the alarm object is
                // not touched and placeholders are stored: "0" for numbers and priorities, "" for
                // messages.
                bool tmp = numeric.IsLimitAlarmLoLoEnabled;
                tagAlarmItem.LoLoIsEnabled = tmp;
                tagAlarmItem.LoLoLimit = tmp ? numeric.LimitAlarmLoLo.Limit.ValueString : "0";
                tagAlarmItem.LoLoMessage = tmp ? numeric.LimitAlarmLoLo.Message.ValueString : "";
                tagAlarmItem.LoLoPriority = tmp ? numeric.LimitAlarmLoLo.Priority.ValueString : "0";
                tmp = numeric.IsLimitAlarmLoEnabled;
                tagAlarmItem.LoIsEnabled = tmp;
                tagAlarmItem.LoLimit = tmp ? numeric.LimitAlarmLo.Limit.ValueString : "0";
                tagAlarmItem.LoMessage = tmp ? numeric.LimitAlarmLo.Message.ValueString : "";
                tagAlarmItem.LoPriority = tmp ? numeric.LimitAlarmLo.Priority.ValueString : "0";
                tmp = numeric.IsLimitAlarmHiEnabled;
                tagAlarmItem.HiIsEnabled = tmp;
                tagAlarmItem.HiLimit = tmp ? numeric.LimitAlarmHi.Limit.ValueString : "0";
                tagAlarmItem.HiMessage = tmp ? numeric.LimitAlarmHi.Message.ValueString : "";
                tagAlarmItem.HiPriority = tmp ? numeric.LimitAlarmHi.Priority.ValueString : "0";
                tmp = numeric.IsLimitAlarmHiHiEnabled;
                tagAlarmItem.HiHiIsEnabled = tmp;
                tagAlarmItem.HiHiLimit = tmp ? numeric.LimitAlarmHiHi.Limit.ValueString : "0";
                tagAlarmItem.HiHiMessage = tmp ? numeric.LimitAlarmHiHi.Message.ValueString : "";
                tagAlarmItem.HiHiPriority = tmp ? numeric.LimitAlarmHiHi.Priority.ValueString : "0";
                tmp = numeric.IsDeviationAlarmEnabled;
                tagAlarmItem.DeviationIsEnabled = tmp;
                tagAlarmItem.Variance = tmp ? numeric.DeviationAlarm.Variance.ValueString : "0";
                tagAlarmItem.TimeToLevelUp = tmp ? numeric.DeviationAlarm.TimeToLevelUp.ValueString : "";
                tagAlarmItem.DeviationMessage = tmp ? numeric.DeviationAlarm.Message.ValueString : "";
                tagAlarmItem.DeviationPriority = tmp ? numeric.DeviationAlarm.Priority.ValueString : "0";
                tmp = numeric.IsFreezeAlarmEnabled;
                tagAlarmItem.FreezeIsEnabled = tmp;
                tagAlarmItem.DeadBand = tmp ? numeric.FreezeAlarm.DeadBand.ValueString : "0";
                tagAlarmItem.FreezeTime = tmp ? numeric.FreezeAlarm.Time.ValueString : "0";
                tagAlarmItem.FreezeMessage = tmp ? numeric.FreezeAlarm.Message.ValueString : "";
                tagAlarmItem.FreezePriority = tmp ? numeric.FreezeAlarm.Priority.ValueString : "0";
                tmp = numeric.IsWatchDogAlarmEnabled;
                tagAlarmItem.WatchDogIsEnabled = tmp;
                tagAlarmItem.Time = tmp ? numeric.WatchDogAlarm.Time.ValueString : "0";
                tagAlarmItem.WatchDogMessage = tmp ? numeric.WatchDogAlarm.Message.ValueString : "";
                tagAlarmItem.WatchDogPriority = tmp ? numeric.WatchDogAlarm.Priority.ValueString : "0";
                tmp = numeric.IsEnumerationAlarmEnabled;
                tagAlarmItem.EnumerationIsEnabled = tmp;
                tagAlarmItem.EnumerationName = tmp ? numeric.EnumerationAlarm.Name.ValueString : "";
            }
            if(tag is Kernel.Tag.ITagBool tagBool)
            {
                tagAlarmItem.IsBoolean = true;
                bool tmp = tagBool.IsBooleanAlarmTrueEnabled;
                tagAlarmItem.TrueIsEnabled = tmp;
                tagAlarmItem.TrueMessage = tmp ? tagBool.BooleanAlarm.Message.ValueString : "";
                tagAlarmItem.TruePriority = tmp ? tagBool.BooleanAlarm.Priority.ValueString : "0";
                tmp = tagBool.IsBooleanAlarmFalseEnabled;
                tagAlarmItem.FalseIsEnabled = tmp;
                tagAlarmItem.FalseMessage = tmp ? tagBool.BooleanAlarmFalse.Message.ValueString : "";
                tagAlarmItem.FalsePriority = tmp ? tagBool.BooleanAlarmFalse.Priority.ValueString : "0";
            }
            return tagAlarmItem;
        }
        
        /// <summary>
        /// Only items present now are hooked; a null items list does nothing, and rows added later
        /// need their own registration.
        /// </summary>
        public void RegisterItemsPropertyChanged(PropertyChangedEventHandler handler)
        {
            if(items != null)
                foreach (var item in items)
                    item.RegisterOnPropertyChanged(handler);
        }

        public void RegisterItemsPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (items != null)
                foreach (var item in items)
                    item.RegisterOnPropertyChanging(handler);
        }
        #region INotifyPropertyChanged

        /// <summary>
        /// Adding works lock-free. It combines the handler with a snapshot and stores the result
        /// only if the field still holds that snapshot; otherwise it retries with the newer value,
        /// so two concurrent subscribers cannot overwrite each other.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChangedHandlers;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandlers, combined, previous);
                } while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChangedHandlers;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    // Removing a handler that was never added yields the same list, so
                    // CompareExchange succeeds and the loop ends after one pass.
                    var reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandlers, reduced, previous);
                } while (current != previous);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // Copying the field to a local first means a concurrent removal of the last handler
            // cannot null it between the check and the call.
            PropertyChangedEventHandler handler = propertyChangedHandlers;
            if (handler != null)
            {
                var data = new PropertyChangedEventArgs(propertyName);
                handler(this, data);
            }
        }

        #endregion
        /// <summary>
        /// Refresh makes View re-run its filtering with the new text on every keystroke.
        /// </summary>
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            filterText = txtFilter.Text;
            View.Refresh();
        }
        /// <summary>
        /// The checks run in order. Anything not a TagAlarmItem is rejected, then the type is
        /// tested, then the text. A null selectedTags means every type passes.
        /// </summary>
        private bool Filter(object item)
        {
            var tagAlarmItem = item as TagAlarmItem;
            if (tagAlarmItem == null)
                return false;
            if (selectedTags != null)
            {
                if(!selectedTags.Contains(tagAlarmItem.TagType))
                    return false;
            }
            // Whitespace-only text counts as no filter. Otherwise the match is a case-insensitive
            // substring test, so "temp" matches "TankTemp".
            if(!string.IsNullOrWhiteSpace(filterText))
            {
                if (tagAlarmItem.TagName.Contains(filterText, StringComparison.InvariantCultureIgnoreCase))
                    return true;
                else
                    return false;
            }
            return true;
        }

        private void OnFilterTypesClick(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current type selection, and that selection may be null.
            FilterTypeDlg dlg = new FilterTypeDlg(selectedTags);
            var dlgResult = dlg.ShowDialog();
            // Only an explicit true result applies the choice; cancelling or closing leaves
            // selectedTags and the view unchanged.
            if (dlgResult.HasValue && dlgResult.Value)
            {
                selectedTags = dlg.SelectedTypes;
                View.Refresh();
            }
        }
    }
}
