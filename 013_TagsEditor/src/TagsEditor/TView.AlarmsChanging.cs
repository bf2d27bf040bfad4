/*
 * Turns property-change notifications from alarm rows in the alarm view into alarm-specific calls
 * on the owning tag, and finds tags by name inside tag trees. AlarmsPropertyChanging takes the
 * row's position in AlarmView.Items and its wrapper index, fetches the wrapper through GetTag, and
 * resolves the actual tag through FindTag. FindTag delegates to GetSelectedItem, which walks a
 * tree of tags, vectors and tag managers recursively. The remaining members expose selection
 * state: the current property, the last selected index and the tag wrapper selected in TagList.
 */
using Editors;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using AlarmsEditor;
using TagsEditor.Controls.TagsList;
using WPFHelpers.DataVirtualization;
using WPFHelpers;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        ///////////////////
        // ALARMS HANDLING 
        ///////////////////
        public void AlarmsPropertyChanging(object sender, PropertyChangingEventArgs args)
        {
            var tagAlarmItem = sender as TagAlarmItem;

            if (tagAlarmItem == null) return;

            // A row not present in AlarmView.Items, or a view with no items, yields -1 and stops
            // the handler below.
            int indexAlarm = AlarmView.Items != null ? AlarmView.Items.IndexOf(tagAlarmItem) : -1;
            int indexTag = tagAlarmItem.WrapperIndex;
            if (indexTag < 0 || indexAlarm < 0)
                return;
            var tagWrapper = GetTag(indexTag);
            // FindTag returns null when the wrapper is null or the name resolves to something that
            // is not an ITag, such as a vector or manager.
            var selectedItem = FindTag(tagAlarmItem.TagName, tagWrapper);
            if (selectedItem == null)
                return;


            var BoolTag = selectedItem as ITagBool;
            var NumericTag = selectedItem as ITagNumeric;

            string property = args.PropertyName;

            // The history setting is saved for any tag kind, using the row's SaveAlarmHistory and
            // DaysToKeep values.
            if (property == "AlarmHistoryProperty")
            {
                PushTagAlarmStateMemento(indexTag, indexAlarm, tagAlarmItem.SaveAlarmHistory, tagAlarmItem.DaysToKeep);
            }
            else if (NumericTag == null)
            {
                // Tags that are neither numeric nor boolean are ignored.
                if (BoolTag == null)
                    return;
                switch (property)
                {
                    // Each case calls its Push method when the alarm object is still null or its
                    // CanPush allows it. Property names without a case do nothing.
                    case "True":  if (BoolTag.BooleanAlarm == null || BoolTag.BooleanAlarm.CanPush)           PushTagAlarmTrueMemento(BoolTag, indexTag, indexAlarm);  break;
                    case "False": if (BoolTag.BooleanAlarmFalse == null || BoolTag.BooleanAlarmFalse.CanPush) PushTagAlarmFalseMemento(BoolTag, indexTag, indexAlarm); break;
                }
            }
            else
            {
                // Numeric tags take priority, so a tag implementing both interfaces is handled
                // here.
                switch (property)
                {
                    case "HiHi":     if (NumericTag.LimitAlarmHiHi == null || NumericTag.LimitAlarmHiHi.CanPush)     PushTagHiHiMemento(NumericTag, indexTag, indexAlarm);     break;
                    case "Hi":       if (NumericTag.LimitAlarmHi == null || NumericTag.LimitAlarmHi.CanPush)         PushTagHiMemento(NumericTag, indexTag, indexAlarm);       break;
                    case "Lo":       if (NumericTag.LimitAlarmLo == null || NumericTag.LimitAlarmLo.CanPush)         PushTagLoMemento(NumericTag, indexTag, indexAlarm);       break;
                    case "LoLo":     if (NumericTag.LimitAlarmLoLo == null || NumericTag.LimitAlarmLoLo.CanPush)     PushTagLoLoMemento(NumericTag, indexTag, indexAlarm);     break;
                    case "Freeze":   if (NumericTag.FreezeAlarm == null || NumericTag.FreezeAlarm.CanPush)           PushTagFreezeMemento(NumericTag, indexTag, indexAlarm);   break;
                    case "WatchDog": if (NumericTag.WatchDogAlarm == null || NumericTag.WatchDogAlarm.CanPush)       PushTagWatchDogMemento(NumericTag, indexTag, indexAlarm); break;
                    case "Deviation": if (NumericTag.DeviationAlarm == null || NumericTag.DeviationAlarm.CanPush)    PushTagDeviationMemento(NumericTag, indexTag, indexAlarm); break;
                    case "Enumeration": if (NumericTag.EnumerationAlarm == null || NumericTag.EnumerationAlarm.CanPush) PushTagEnumerationMemento(NumericTag, indexTag, indexAlarm); break;
                }
            }
        }
        private ITag FindTag(string tagName, TagWrapper tagWrapper)
        {
            if (tagWrapper != null)
            {
                var selectedItem = GetSelectedItem(tagName, tagWrapper.TagObject);
                return selectedItem as ITag;
            }
            else
                return null;
        }
        /// <summary>
        /// Returns the first match in depth-first order, or null for objects that are not ITag,
        /// AbstractVector or TagManager.
        /// </summary>
        public object GetSelectedItem(string tagName, object oTagObject)
        {
            object selectedItem = null;
            if(oTagObject is ITag)
            {
               // A plain tag matches by prefix, so "Level" also matches "Level2". When it does not
               // match, the object can still be tested as a vector or manager below.
               if(tagName.StartsWith(((ITypeString)oTagObject).AtomicName)) return oTagObject;
            }
            if(oTagObject is AbstractVector)
            {
                var vector = (AbstractVector)oTagObject;
                if(((ITypeString)oTagObject).AtomicName == tagName)
                {
                    return oTagObject;
                }
                // The vector is rewound before scanning its children, and the first non-null child
                // result ends the loop.
                vector.Reset();
                while(vector.MoveNext())
                {
                    selectedItem = GetSelectedItem(tagName, vector.Current);
                    if(selectedItem != null)
                        break;
                }
                return selectedItem;
            }
            if(oTagObject is TagManager)
            {
                if(((ITypeString)oTagObject).AtomicName == tagName)
                {
                    return oTagObject;
                }
                using(IEnumerator<object> enumerator = ((TagManager)oTagObject).Tags.GetEnumerator())
                {
                    object tagObject;
                    string currentName;
                    while(enumerator.MoveNext())
                    {
                        tagObject = enumerator.Current;
                        // The manager's own prefix is stripped at the first dot, so "Mgr.Tank1" is
                        // searched as "Tank1". A name with no dot is passed unchanged because
                        // IndexOf returns -1 and Remove(0, 0) removes nothing.
                        selectedItem = GetSelectedItem(tagName.Remove(0, tagName.IndexOf(".") + 1), tagObject);
                        if(selectedItem is ITag)
                        {
                            // The tag's full name is checked again using the segment after the
                            // first '/'. It must equal or end with the full tagName; otherwise the
                            // candidate is dropped and the search continues.
                            currentName = ((ITag)selectedItem).Name.ValueString.Split('/')[1];
                            if(currentName.Equals(tagName) || currentName.EndsWith(tagName))
                                break;
                            selectedItem = null;
                        }
                        else if(selectedItem != null)
                            break;
                    }
                }
            }
            // A TagManager whose children never match falls through to here with null.
            return selectedItem;
        }
        public TProperty SelectedTProperty
        {
            get
            {
                return currentProperty;
            }
        }

        public int LastSelectedItemIndex
        {
            get
            {
                return lastSelectedIndex;
            }
            set
            {
                lastSelectedIndex = value;
            }
        }
        /// <summary>
        /// Returns null when TagList is missing, nothing is selected, or the selection is not a
        /// DataWrapper&lt;TagWrapper&gt;.
        /// </summary>
        public TagWrapper SelectedTag()
        {
            var tagWrapper = ((TagList != null) ? TagList.SelectedItem : null) as DataWrapper<TagWrapper>;
            return tagWrapper != null ? tagWrapper.Data : null;
        }
    }
}
