using System;
using System.Collections.Generic;
using System.Linq;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Helpers;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects
{

    #region GAlarm
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {

        /// <summary>
        /// Sets the start or end alarm date from the source. Returns false only when the tag's type
        /// is neither DateTime nor String.
        /// </summary>
        private bool SubscribeTagAndUpdate(IEngine eng, bool subscribe, bool isStart, int dateSource, string tagName)
        {
            if (subscriptions == null)
                subscriptions = new Dictionary<ITagProperty, IEvent>();

            // Unsubscribing drops every stored subscription, whatever the date source or tag, and
            // leaves the dictionary empty.
            if (!subscribe)
            {
                foreach (KeyValuePair<ITagProperty, IEvent> pair in subscriptions)
                {
                    if (pair.Key != null && pair.Value != null)
                        pair.Key.Subscribe(pair.Value, false, false);
                }
                subscriptions.Clear();
            }

            if (dateSource == 2)
            {
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = DateTime.Now;
                else
                    alarmConfiguration.AlarmDates.EndDate = DateTime.Now;
                return true;
            }
            // Sources other than 1 and 2 leave the date unchanged and still count as success.
            if (dateSource != 1)
                return true;

            // A tag source with no tag name falls back to the current time and logs it.
            if (string.IsNullOrEmpty(tagName))
            {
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
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, Kernel.Messages.RuntimeSource.Graphics, string.Format(ConfigSuite.Internationalization.StringTable.InfoAlarm, Name.Text, dateName));
                return true;
            }

            // When unsubscribing, nothing is read from the tag after the clear above.
            if (!subscribe)
                return true;

            // The '@' is stripped only for the lookup. The type below is queried with the raw
            // name.
            ITagProperty t = ViewerTagManager.GetTagProperty(TagKey.FormatTagName(tagName.Replace('@'.ToString(), "")), 0, true);
            if (t == null)
                return true;

            string valTP = ViewerTagManager.GetTagType(tagName);
            if (valTP == "DateTime")
            {
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = t.ValueDateTime;
                else
                    alarmConfiguration.AlarmDates.EndDate = t.ValueDateTime;
            }
            else if (valTP == "String")
            {
                DateTime dt;
                // A string that does not parse as a date falls back to the current time.
                if (!DateTime.TryParse(t.ValueString, out dt))
                    dt = DateTime.Now;
                if (isStart)
                    alarmConfiguration.AlarmDates.StartDate = dt;
                else
                    alarmConfiguration.AlarmDates.EndDate = dt;
            }
            else
                return false;

            var taEV = eng.CreateEvent(EngEventType.Periodic, TagEventType.Asynchronous);
            // Id 0 marks the start date and 1 the end date for the handler.
            taEV.Id = isStart ? 0 : 1;
            taEV.Info = new object[] { tagName, alarmConfiguration };
            taEV.Handler = this;
            taEV.Aux = "AlamsDates";
            // If both dates use the same tag, only the first event is registered.
            if (!subscriptions.ContainsKey(t))
            {
                t.Subscribe(taEV, subscribe, false);
                subscriptions.Add(t, taEV);
            }
            return true;
        }

        private bool HasGroupColumn()
        {
            foreach (GAlarmPropItem item in alarmConfiguration.GridConfig.ColumnsFields)
            {
                // Matches on the header's table text, so it depends on the current string table.
                if (item.Header == ConfigSuite.Internationalization.StringTable.Description_IAlarm_Group)
                    return true;
            }
            return false;
        }

        private bool HasTagValueColumn()
        {
            // No registered TAGVALUE path means no such column can match.
            if (!GAlarmPropEdit.AlarmTypesPaths.ContainsKey("TAGVALUE"))
                return false;

            var filter = new PropItemPathFilter();
            filter.PathName = GAlarmPropEdit.AlarmTypesPaths["TAGVALUE"];
            return alarmConfiguration.GridConfig.ColumnsFields.FirstOrDefault(filter.MatchesPath) != null;
        }

#if false // repeat of GAlarm.14.2.cs (InitializeCacheFunctions, whose callees fit)
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            alarmDateFilter = null;
            bool datesLoaded = true;
            if (alarmConfiguration.AlarmDates.IndexCBStart == 1)
                datesLoaded = LoadTagDates(true, alarmConfiguration.AlarmDates.TagNameStartDate);
            if (alarmConfiguration.AlarmDates.IndexCBEnd == 1)
                datesLoaded = LoadTagDates(false, alarmConfiguration.AlarmDates.TagNameEndDate);

            AlarmTypes alamType = (AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex;
            switch (alamType)
            {
                case AlarmTypes.TAGVALUE:
                    // Blinking restarts only if the date load reported success.
                    if (datesLoaded)
                        RestartBlink(true);
                    break;
                case AlarmTypes.DATEAND:
                    RefreshDateAlarm(true);
                    break;
                case AlarmTypes.DATEOR:
                    RefreshDateAlarm(true);
                    if (datesLoaded)
                        RestartBlink(true);
                    break;
            }

            foreach (GAlarmItem item in alarmConfiguration.TagConfig.Items)
                item.UpdateAlarm(this);

            if (alarmConfiguration.AlarmType.SelectedIndex == 0)
                ApplyRestTime(true);

            // The alarm client is created only once and kept across re-initialisation.
            if (alarmServiceClient == null)
                StartAlarmClient();
        }
#endif
    }
    #endregion GAlarm
}
