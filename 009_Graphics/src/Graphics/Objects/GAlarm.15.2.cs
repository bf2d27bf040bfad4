using Graphics.Objects.Properties;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using Kernel.Logic;
using System.Xml.Serialization;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Reads the tag named by tagName and writes it into the start or end of the alarm date
        /// range. Returns false when the tag has no value or is neither DateTime nor String, and
        /// then leaves the range unchanged.
        /// </summary>
        private bool ApplyTagDateRange(bool isStart, string tagName)
        {
            // The "@" marker is stripped only for the lookup key. GetTagType below still gets the
            // raw name.
            var index = TagKey.FormatTagName(tagName.Replace("@", ""));
            var date = ViewerTagManager.GetTagProperty(index, 0, true);

            if (date == null) { return false; }

            var type = ViewerTagManager.GetTagType(tagName);
            if (type != "DateTime")
            {
                if (type != "String")
                    return false;
                // A String tag that does not parse still returns true, with the current time as
                // the date.
                if (!DateTime.TryParse(date.ValueString, out DateTime dtValue))
                {
                    dtValue = DateTime.Now;
                }
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = dtValue;
                else
                    alarmConfiguration.AlarmDates.EndDate = dtValue;
            }
            else
            {
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = date.ValueDateTime;
                else
                    alarmConfiguration.AlarmDates.EndDate = date.ValueDateTime;
            }

            return true;
        }
        #region METHODS

#if false // repeat of GAlarm.16.cs
        /// <summary>
        /// Sets graphic object properties with initialization values
        /// All member variables must be configured here
        /// </summary>
        public override void SetObjectInitValues()
        {

            // Stays true for the whole reset and is cleared only at the end, so code that checks
            // it sees the reset as in progress.
            hasPendingChanges = true;
            base.SetObjectInitValues();

            #region Fill Tag List

            // Restarts only the feeds that match the alarm type. EventAndHistory restarts both,
            // and any other index restarts none.
            switch ((AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex)
            {
                case AlarmTypes.History:
                    RestartPolling(false);
                    break;
                case AlarmTypes.Event:
                    RestartRefresh(false);
                    break;
                case AlarmTypes.EventAndHistory:
                    RestartRefresh(false);
                    RestartPolling(false);
                    break;
            }

            // Must run before the two Except passes, which bring the configured tags in line with
            // this list.
            var currentAlarmTags = BuildAlarmItems(true);

            if (itemComparer == null)
            {
                itemComparer = new GAlarmItemComparer();
            }

            // ToList takes a snapshot first, because RemoveTag and AddTag may change the
            // collection being enumerated.
            foreach (var tag in alarmConfiguration.TagConfig.Items.Except(currentAlarmTags, itemComparer).ToList())
            {
                RemoveTag(tag.TagName);
            }

            foreach (var tag in currentAlarmTags.Except(alarmConfiguration.TagConfig.Items, itemComparer).ToList())
            {
                AddTag(tag.TagName, false);
            }

            #endregion Fill Tag List

            #region Filter Restore

            // The saved filter is applied once and then marked done, so later resets skip it
            // unless it is set pending again.
            if (IsFilterPending)
            {
                Filter(AlarmConfiguration.EventsFilter.InitialEventsFilter, false);
                IsFilterPending = false;
            }

            #endregion Filter Restore

            if (selectedGridIndex != null)
            {
                if (selectedGridIndex.LogicalExpr == null || !selectedGridIndex.LogicalExpr.HasTagExpression)
                {
                    // Resets the expression only when it is not driven by a tag expression.
                    selectedGridIndex.Expression = selectedGridIndex.InitialValue;
                }
            }

            alarmConfiguration.AlarmDates.IsAbsolut = alarmConfiguration.InitialDates.IsAbsolut;
            alarmConfiguration.AlarmDates.DateRelative = alarmConfiguration.InitialDates.DateRelative;
            // Value throws when the initial start or end date is null.
            alarmConfiguration.AlarmDates.StartDate = new DateTime?(alarmConfiguration.InitialDates.StartDate.Value);
            alarmConfiguration.AlarmDates.EndDate = new DateTime?(alarmConfiguration.InitialDates.EndDate.Value);
            alarmConfiguration.AlarmDates.IsForward = alarmConfiguration.InitialDates.IsForward;
            alarmConfiguration.AlarmDates.IsBackward = alarmConfiguration.InitialDates.IsBackward;
            alarmConfiguration.AlarmDates.TagNameStartDate = alarmConfiguration.InitialDates.TagNameStartDate;
            alarmConfiguration.AlarmDates.TagNameEndDate = alarmConfiguration.InitialDates.TagNameEndDate;
            alarmConfiguration.AlarmDates.IndexCBStart = alarmConfiguration.InitialDates.IndexCBStart;
            alarmConfiguration.AlarmDates.IndexCBEnd = alarmConfiguration.InitialDates.IndexCBEnd;

            DisposeAndClearAlarms();
            DisconnectAlarmService();

            hasPendingChanges = false;
        }
#endif

        #endregion METHODS
    }

}
