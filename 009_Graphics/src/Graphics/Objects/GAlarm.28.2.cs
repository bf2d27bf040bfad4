/*
 * Adds and removes tags on an alarm display object, one at a time or by group, and returns the tag
 * name of the selected alarm row. Group calls expand a group name into tag names and handle each
 * tag individually. RemoveTag matches the configured item case-insensitively, calls Subscribe on
 * it with false, and drops it from alarmConfiguration. It then refreshes the displayed alarms for
 * that tag under a lock on alarmEvents, unless hasPendingChanges is set.
 */
using Graphics.Objects.Drawings;
using Graphics.Objects.Properties;
using Graphics.Objects.Tables;
using Graphics.Objects.ViewModel;
using Kernel;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TagsGroupEditor.Util;
using System.Windows.Media.Animation;
using WPFHelpers;
using Kernel.Exceptions;
using Kernel.Logging;
using ConfigSuite.AttributeHelper;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Linq.Expressions;
using Colors = System.Windows.Media.Colors;
using MatrixTransform = System.Windows.Media.MatrixTransform;
using Graphics.Objects.Util;
using WPFHelpers.Converters;
using Graphics.Globals;
using Graphics.Objects.Exceptions;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        public void AddGroup(string groupName)
        {
            // Null or empty group names are ignored, so nothing is added.
            if (!string.IsNullOrEmpty(groupName))
            {
                foreach (var tag in ViewerTagManager.GetTagsFromGroup(groupName, true))
                {
                    AddTag(tag, true);
                }
            }
        }


        /// <summary>
        /// Permite que a string <paramref name="name"/> possa ter a barra invertida ou barra normal ser removida para façilitar no Split
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetTagShortName(string name)
        {
            // Keeps only the second segment of a split, so "Srv\Tag1" gives "Tag1" and "a\b\c"
            // gives "b". A leading '@' is stripped last, so "Srv/@Tag" gives "Tag".
            if (name.Contains('\\'))
            {
                name = name.Split('\\')[1];
            }

            if (name.Contains('/'))
            {

                name = name.Split('/')[1];
            }

            if (name.StartsWith('@'.ToString()))
            {
                name = name.Remove(0, 1);
            }

            return name;
        }

        private bool UpdateAlarmFlag(Properties.GAlarmItem item, AlarmFields field, string data) {
            // Returns true only when the flag was newly added. An already set flag leaves the item
            // untouched and returns false.
            if (item.Fields.HasFlag(field))
            {
                return false;
            }
            else
            {
                item.Fields |= field; // Incluio o flag de visualização                                    
                ApplyAlarmPropertyFlags(item, data, field.ToString());
                return true;
            }
        }

        public void RemoveTag(string tagName)
        {
            if (tagName == null)
                return;

            // Normalizing first lets "Srv\Tag1" and "Tag1" match the same configured item.
            tagName = GetTagShortName(tagName);

            GAlarmItem tag = null;                        
            foreach(var t in alarmConfiguration.TagConfig.Items)
            {
                // Only the first item whose name matches ignoring case is handled. The loop stops
                // there, so it never removes from Items while iterating.
                if(t.TagName.ToUpper().Equals(tagName.ToUpper()))
                {
                    t.Subscribe(this, engine, false, HasGroupColumn());
                    tag = t;
                    break;
                }
            }                        
            if (tag != null)
            {
                alarmConfiguration.TagConfig.Items.Remove(tag);
            }

            // While changes are pending, the configuration item is still removed, but the
            // displayed alarms are not refreshed.
            if (hasPendingChanges)
                return;

            // Matching alarms are collected and then refreshed, each under the lock on
            // alarmEvents.
            List<VMAlarm> tmp = new();            
            lock (alarmEvents)
            {
                foreach (VMAlarm alarm in alarmEvents)
                {
                    if (alarm.TagName != null && alarm.TagName.ToUpper() == tagName.ToUpper())
                    {
                        tmp.Add(alarm);
                    }
                }
            }
            lock (alarmEvents)
            {
                foreach (var v in tmp)
                {
                    RefreshAlarm(v);
                }
            }                        
        }

        public void RemoveGroup(string groupName)
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                // When the viewer tag manager is not running, group members come from the group
                // utility instead.
                var tags = !ViewerTagManager.IsRunning
                    ? TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroup(groupName, false)
                    : ViewerTagManager.GetTagsFromGroup(groupName, true);

                foreach (var tag in tags)
                {
                    RemoveTag(tag);
                }
            }
        }

        public string GetTagNameSelected()
        {
            // Returns an empty string when the grid is null or the selected item is not a VMAlarm.
            return alarmGrid?.SelectedItem is VMAlarm alarm ? alarm.TagName : string.Empty;
        }
    }
}
