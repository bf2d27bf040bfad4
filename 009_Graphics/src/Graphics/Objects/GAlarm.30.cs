using Kernel.Alarm;
using System;
using System.Drawing;
using System.Threading;
using System.Windows;
using WPFHelpers.Controls;
using Graphics.Objects.ViewModel;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kernel.Engine;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using TagsGroupEditor.Util;
using TagItem = Kernel.Tag.TagItem;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// AddGroup
        /// Add group's members in Filter List of Alarm
        /// </summary>
        public void AddGroup(string groupName)
        {
            // Null or empty group names are ignored.
            if (string.IsNullOrEmpty(groupName)) return;

            foreach (var tagName in Kernel.Tag.ViewerTagManager.GetTagsFromGroup(groupName, true))
            {
                AddTag(tagName, true);
            }
        }

        private string NormalizeTagName(string a)
        {
            if (a.Contains('\\'))
            {
                // Keeps only the segment after the first separator, e.g. "Obj\Tag" gives "Tag" and
                // "A\B\C" gives "B".
                a = a.Split('\\')[1];
            }
            if (a.Contains('/'))
            {
                a = a.Split('/')[1];
            }
            if (a.StartsWith('@'.ToString()))//xml file from 5.0 still has objectName@tagName in stored file.
            {
                a = a.Remove(0, 1);
            }
            return a;
        }
        private bool TryAddField(GAlarmItem _filter, AlarmFields _field, string tagName)
        {
            // Adds the field and its state property once. A field that is already set returns
            // false and adds nothing.
            if (!_filter.Fields.HasFlag(_field))
            {
                _filter.Fields |= _field;
                AddAlarmStateProperty(_filter, tagName, _field.ToString());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Remvoe the tag from Filter List
        /// </summary>
        public void RemoveTag(string tagName)
        {
            if(tagName == null)
                return;
            GAlarmItem tagObj = null;
            tagName = NormalizeTagName(tagName);
            //Find GAlarmItem that match with tag name
            foreach (GAlarmItem _managerTag in alarmConfiguration.TagConfig.Items)
            {
                if (_managerTag.TagName.ToUpper().Equals(tagName.ToUpper()))
                {
                    // Unsubscribes this viewer before the item leaves the filter list. Only the
                    // first case-insensitive match is handled.
                    _managerTag.Subscribe(this, engine, false, HasGroupColumn());
                    tagObj = _managerTag;
                    break;
                }
            }
            if (tagObj != null)
            {
                //Remove tag from filter list
                alarmConfiguration.TagConfig.Items.Remove(tagObj);
            }

            // While a reload is pending, only the filter entry is dropped and the history events
            // are left as they are.
            if (ReloadPending)
                return;

            //Remove the events of history that the tag is equal of tag remove
            var toBeRemoved = new List<VMAlarm>();
            // History matching ignores case and skips events with no tag name. The list is read
            // under its lock, as the alarm threads change it.
            lock (alarmEvents)
            {
                foreach (var _alarmViewer in alarmEvents)
                {
                    VMAlarm _alarm = (VMAlarm)_alarmViewer;
                    if (_alarm.TagName != null && _alarm.TagName.ToUpper() == tagName.ToUpper())
                        toBeRemoved.Add(_alarm);
                }
            }

            bool lockTaken = false;
            // Local copy keeps Monitor.Exit on the same instance that was entered, even if
            // alarmEvents is reassigned meanwhile.
            ObservableCollection<IOrderedAlarmEvent> _lockHistory = alarmEvents;
            try
            {
                Monitor.Enter(_lockHistory, ref lockTaken);
                foreach (var _alarm in toBeRemoved)
                {
                    RefreshAlarm(_alarm);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_lockHistory);
            }

        }

        /// <summary>
        /// Remvoe the group from Filter List
        /// </summary>
        public void RemoveGroup(string groupName)
        {
            if (string.IsNullOrEmpty(groupName)) return;
            // When the tag manager is stopped, group members come from TagsGroupUtil instead of
            // the running manager.
            if (!Kernel.Tag.ViewerTagManager.IsRunning)
            {
                var tagsFromGroup = TagsGroupUtil.GetTagsFromGroup(groupName, false);
                foreach (var tagName in tagsFromGroup)
                {
                    RemoveTag(tagName);
                }
            }
            else
            {
                var tagsFromGroup = Kernel.Tag.ViewerTagManager.GetTagsFromGroup(groupName, true);
                foreach (var tagName in tagsFromGroup)
                {
                    RemoveTag(tagName);
                }
            }
        }

        /// <summary>
        /// Get the name of Tag selected in view
        /// </summary>
        public string GetTagNameSelected()
        {
            // Returns an empty string when the grid is absent or the selection is not a VMAlarm.
            if (alarmGrid == null) return "";
            VMAlarm selected = alarmGrid.SelectedItem as VMAlarm;
            if (selected == null) return "";
            return selected.TagName;
        }
    }
}
