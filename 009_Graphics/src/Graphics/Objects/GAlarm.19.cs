/*
 * Keeps a graphic alarm list in step with one alarm tag's state. The public updateAlarm first
 * looks for an existing entry through getAlarmValue. If it finds one, the local updateAlarm
 * refreshes that entry and then removes it or re-inserts it. If it finds none, the method skips
 * state 0 and cleared transitions. It then builds a new VMAlarm: a live one when the AlarmType
 * selector is at index 0, otherwise one wrapped around a copied AlarmHistItem. Entries already in
 * alarmEvents are disposed rather than added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ConfigSuite.AttributeHelper;
using Graphics.Objects.ViewModel;
using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Tag;


using ExtensionObservableCollection = ConfigSuite.ExtensionMethod.ExtensionObservableCollection;


namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, Kernel.Tag.IEventHandler
    {        
        public void updateAlarm(
            GAlarmItem infoAlarm, 
            int alarmType, 
            AlarmFields eFields,
            bool openGraphic = false)
        {
            IOrderedAlarmEvent alarmInfo = getAlarmValue(infoAlarm, alarmType);

            ITagProperty alarmTagState = infoAlarm.GetAlarmProperty(alarmType, "State");

            ITagProperty alarmTagLastState = infoAlarm.GetAlarmProperty(alarmType, "LastState");

            // An entry already exists, so only the local update runs and no new entry is built.
            if (alarmInfo != null)
            {
                updateAlarm(alarmInfo);
                return;
            }

            // For example, State 4 with LastState 2 or 3 counts as cleared and is dropped. State 4
            // with LastState 1 is not, so a new entry is still created.
            bool isAlarmCleared = alarmTagState.ValueInt == 4 &&
                (alarmTagLastState.ValueInt == 2 || alarmTagLastState.ValueInt == 3);

            if (alarmTagState.ValueInt == 0 || isAlarmCleared) return;

            // generalAlarm is the source for the history copy and is disposed at the end on both
            // branches.
            VMAlarm generalAlarm = new VMAlarm(infoAlarm, alarmType, null, alarmConfiguration.AlarmDates);

            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
            {
                VMAlarm currentAlarm = new VMAlarm(infoAlarm, alarmType, null, alarmConfiguration.AlarmDates);

                // When called while opening the graphic, acknowledged alarms are not added to the
                // list.
                if (openGraphic && currentAlarm.AlarmStateEnum == EnumAlarmState.Acknowledged) return;

                // An equal item is already listed, so the new instance is released instead of
                // being duplicated.
                if (ExtensionObservableCollection.ContainsItem(alarmEvents, currentAlarm))
                {
                    currentAlarm.Dispose();
                }
                else
                {
                    if (HasTagValueInMessage() || currentAlarm.IsEnumeration)
                    {
                        updateTagValue(currentAlarm);
                    }

                    InsertAlarm(currentAlarm);
                }
            }
            else
            {
                AlarmHistItem historyAlarm = new AlarmHistItem();
                historyAlarm.PriorityInt = generalAlarm.PriorityInt;
                historyAlarm.MessageString = generalAlarm.MessageString;
                historyAlarm.GroupString =  generalAlarm.GroupString;
                // The cast fails if StartTimeDate holds no value.
                historyAlarm.StartTimeDate = (DateTime)generalAlarm.StartTimeDate;
                historyAlarm.ReturnTimeDate = generalAlarm.ReturnTimeDate;
                historyAlarm.AckTimeDate = generalAlarm.AckTimeDate;
                historyAlarm.AlarmStateEnum = generalAlarm.AlarmStateEnum;
                historyAlarm.LastAlarmStateEnum = generalAlarm.LastAlarmStateEnum;
                historyAlarm.TagName = generalAlarm.TagName;
                historyAlarm.TagDescription = generalAlarm.TagDescription;
                historyAlarm.TagValue = generalAlarm.TagValue;
                historyAlarm.Type = generalAlarm.Type;
                historyAlarm.AlarmType = generalAlarm.AlarmType;

                // Unlike the live entry, this history entry is given RefreshAlarm as its handler.
                VMAlarm historyGeneralAlarm = new VMAlarm(historyAlarm, new VMAlarm.AlarmHandler(RefreshAlarm), alarmConfiguration.AlarmDates);

                if (ExtensionObservableCollection.ContainsItem(alarmEvents, historyGeneralAlarm))
                {
                    historyGeneralAlarm.Dispose();
                }
                else
                {
                    InsertAlarm(historyGeneralAlarm);
                }
            }

            generalAlarm.Dispose();
            return;

            // The parameter infoAlarm shadows the outer GAlarmItem of the same name. The function
            // uses the captured alarmTagState, alarmTagLastState and alarmType.
            void updateAlarm(IOrderedAlarmEvent infoAlarm)
            {
                // An entry that is not a VMAlarm skips the refresh but can still be removed below.
                VMAlarm updatedAlarm = infoAlarm as VMAlarm;

                if (updatedAlarm != null)
                {
                    if (HasTagValueInMessage() || updatedAlarm.IsEnumeration)
                    {
                        updateTagValue(updatedAlarm);
                    }

                    if (updatedAlarm.IsEnumeration)
                    {
                        // Enumeration alarms take their message back from OriginalMessage each
                        // time they update.
                        updatedAlarm.MessageString = updatedAlarm.OriginalMessage.ValueString;
                    }

                    updatedAlarm.updateProperties("");
                }

                // For example, State 4 with LastState 1 is removed only when alarmType is 512.
                // States hidden by the type filter, or state 0, are always removed.
                bool removeAlarm = !AlarmConfiguration.TypeFilter.ShowAlarmType(alarmTagState.ValueInt) ||
                    alarmTagState.ValueInt == 0 ||
                    (alarmTagState.ValueInt == 4 &&
                        (alarmTagLastState.ValueInt == 2 || alarmTagLastState.ValueInt == 3 || alarmType == 512));

                if (removeAlarm)
                {
                    lock (alarmEvents)
                    {
                        alarmEvents.Remove(infoAlarm);
                    }

                    updatedAlarm?.UpdateMessageTagValue(true);
                    return;
                }

                // Only state 1 moves the entry. Every other state leaves it where it is.
                if (alarmTagState.ValueInt != 1)
                {
                    return;
                }

                lock (alarmEvents)
                {
                    // Removing the entry and inserting it again lets InsertAlarm place the updated
                    // alarm as if it were new.
                    if (alarmEvents.Contains(updatedAlarm))
                    {
                        alarmEvents.Remove(updatedAlarm);
                        InsertAlarm(updatedAlarm);
                    }
                }
            }

            void updateTagValue(VMAlarm alarm)
            {
                // The key is the tag name followed by ";0". If the lookup finds nothing, TagValue
                // stays unchanged.
                ITagProperty generalTag = ViewerTagManager.GetTagProperty(alarm.TagName + ";" + 0, false);
                if (generalTag != null) alarm.TagValue = GetTagValueText(generalTag);
            }
        }
    }
}
