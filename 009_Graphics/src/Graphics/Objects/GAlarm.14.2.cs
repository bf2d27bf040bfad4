using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GAlarm
        : AbstractGObjectWithoutAction,
            ICloneable,
            IEventHandler
    {
        /// <summary>
        /// Sets the start or end date of the alarm period from configuration; type 1 reads it from
        /// a tag and watches that tag, type 2 uses the current time. Returns false only when a type
        /// 1 tag is neither DateTime nor String.
        /// </summary>
        private bool SubscribeAlarmTags(IEngine engine, bool subscribe, bool isStart, int type, string tag)
        {
            if (Subscriptions == null)
                Subscriptions = new Dictionary<ITagProperty, IEvent>();

            // Unsubscribing drops every tracked subscription, both start and end, before the date
            // is applied again.
            if (!subscribe)
            {
                foreach (KeyValuePair<ITagProperty, IEvent> subscription in Subscriptions)
                {
                    if (subscription.Key != null && subscription.Value != null)
                        subscription.Key.Subscribe(subscription.Value, false, false);
                }
                Subscriptions.Clear();
            }

            if (type == 1)
            {
                // With no tag configured, the date falls back to the current time and this is
                // logged as information; it still counts as valid.
                if (string.IsNullOrEmpty(tag))
                {//no hay valor inicial
                    string dateName;
                    if (isStart)
                    {
                        alarmConfiguration.AlarmDates.StartDate = DateTime.Now;
                        dateName = "StartDate";
                    }
                    else
                    {
                        alarmConfiguration.AlarmDates.EndDate = DateTime.Now;
                        dateName = "EndDate";
                    }
                    RuntimeLogger.Log(MessageSeverity.log, RuntimeSource.graphic, string.Format(StringTable.InfoAlarm, Name.Text, dateName));
                    return true;
                }

                // When unsubscribing, the tag value is not read again, so the dates keep their
                // values.
                if (!subscribe)
                    return true;

                // Any "@" is stripped before the tag lookup, but the type lookup below uses the
                // raw name.
                var tag2 = tag.Replace("@", "");
                ITagProperty tagObject = ViewerTagManager.GetTagProperty(TagKey.FormatTagName(tag2), 0, true);
                if (tagObject == null)
                    return true;

                // Only DateTime and String tags can supply a date; any other type makes the range
                // invalid and no subscription is made.
                string tagType = ViewerTagManager.GetTagType(tag);
                if (tagType == "DateTime")
                {
                    if (isStart)
                        alarmConfiguration.AlarmDates.StartDate = tagObject.ValueDateTime;
                    else
                        alarmConfiguration.AlarmDates.EndDate = tagObject.ValueDateTime;
                }
                else if (tagType == "String")
                {
                    string valueString = tagObject.ValueString;
                    DateTime outDate;
                    // A string that cannot be parsed as a date falls back to the current time
                    // rather than failing.
                    if (!DateTime.TryParse(valueString, out outDate))
                        outDate = DateTime.Now;

                    if (isStart)
                        alarmConfiguration.AlarmDates.StartDate = outDate;
                    else
                        alarmConfiguration.AlarmDates.EndDate = outDate;
                }
                else
                {
                    return false;
                }

                IEvent event_alarm = engine.CreateEvent(EngEventType.Checked, TagEventType.Asynchronous);
                // Id 0 marks the start date and 1 the end date, so the event handler can tell
                // which one changed.
                event_alarm.Id = isStart ? 0 : 1;
                event_alarm.Info = new object[] { tag, alarmConfiguration };
                event_alarm.Handler = this;
                event_alarm.Aux = "AlamsDates";

                // One subscription per tag object, so a tag already watched is not subscribed
                // twice.
                if (!Subscriptions.ContainsKey(tagObject))
                {
                    tagObject.Subscribe(event_alarm, subscribe, false);
                    Subscriptions.Add(tagObject, event_alarm);
                }
                return true;
            }

            if (type == 2)
            {
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = DateTime.Now;
                else
                    alarmConfiguration.AlarmDates.EndDate = DateTime.Now;
            }

            return true;
        }

#if false // repeat of GAlarm.15.cs
        private bool HasGroupColumn()
        {
            foreach (GAlarmPropItem column in alarmConfiguration.GridConfig.ColumnsFields)
            {
                if (column.Header == StringTable.Description_IAlarm_Group)
                    return true;
            }
            return false;
        }
#endif

        /// <summary>
        /// проверяет выбранный тэг
        /// </summary>
        /// <returns></returns>
        private bool IsTagValueConfigured()
        {
            // True only if a grid column is bound to the tag path registered for "TAGVALUE".
            if (Objects.Properties.GAlarmPropEdit.AlarmTypesPaths.ContainsKey("TAGVALUE"))
            {
                var tagAlarm = Objects.Properties.GAlarmPropEdit.AlarmTypesPaths["TAGVALUE"];
                if (alarmConfiguration.GridConfig.ColumnsFields.FirstOrDefault(p => p.Path == tagAlarm) != null)
                    return true;
            }
            return false;
        }

        #region Overrides of AbstractGObject

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            // Clears any date left pending from an earlier run before the ranges are applied
            // again.
            PendingDate = null;

            bool isValid = true;

            if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
            {//si tiene varialbles de tiempo iniciales
                isValid = ApplyTagDateRange(true, alarmConfiguration.AlarmDates.TagNameStartDate);
            }
            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
            {//si tiene varialbles de tiempo finales
                // This result overwrites the start result, so a failure on the start tag alone
                // does not block polling.
                isValid = ApplyTagDateRange(false, alarmConfiguration.AlarmDates.TagNameEndDate);
            }

            switch (alarmConfiguration.AlarmType.SelectedIndex)
            {
                case 1:
                    {
                        // Polling needs a valid date range; refresh does not, so type 2 restarts
                        // even when the range is invalid.
                        if (isValid)
                            RestartBlink(true);
                        break;
                    }
                case 2:
                    {
                        StartPeriodicReceive(true);
                        break;
                    }
                case 3:
                    {
                        StartPeriodicReceive(true);
                        if (isValid)
                            RestartBlink(true);
                        break;
                    }
            }

            foreach (GAlarmItem alarm in alarmConfiguration.TagConfig.Items)
                alarm.UpdateAlarm(this);

            // Grid index selection is applied only for alarm type 0.
            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                ApplySelectedGridIndex(true);

            // Inicializamos el cliente de alarmas
            if (alarmServiceClient == null)
                ConnectAlarmService();
        }
        #endregion
    }
}
