/*
 * Fills a GAlarmItem's alarm-field flags and per-level property indexes, and reports
 * electronic-signature settings for auditing. LoadAlarmFields resets the flags, reads them from
 * the alarm service or from TagManager, then calls AddAlarmLevelProperties. That method asks
 * ViewerTagManager for property indexes for each of ten named levels and records any that exist.
 * AddConfigFieldProperties merges further flags and indexes from a config item.
 */
using System;
using Kernel.Alarm;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        #region Internal Methods
        private void LoadAlarmFields(GAlarmItem a, string tagName)
        {
            // The client is started on demand so that GetAlarmConfiguration below has one to call,
            // even though it is only called while the viewer runs.
            if (alarmServiceClient == null)
            {
                StartAlarmClient();
            }
            a.Fields = 0;
            int tmpFields;
            // While the viewer is running, the flags come from the alarm service keyed by tagName;
            // otherwise TagManager is keyed by the item's own TagName.
            if (ViewerTagManager.IsRunning)
            {
                tmpFields = alarmServiceClient.GetAlarmConfiguration(tagName);
            }
            else
            {
                tmpFields = TagManager.GetAlarmFields(a.TagName);
            }
            a.Fields = (AlarmFields)tmpFields;
            // Runs after Fields is set, so the level properties are attached to an item whose
            // flags are already loaded.
            AddAlarmLevelProperties(a, tagName);
        }

        private void AddAlarmLevelProperties(GAlarmItem a, string tagName)
        {
            AddAlarmStateProperty(a, tagName, "LoLo");
            AddAlarmStateProperty(a, tagName, "Lo");
            AddAlarmStateProperty(a, tagName, "HiHi");
            AddAlarmStateProperty(a, tagName, "Hi");
            AddAlarmStateProperty(a, tagName, "Deviation");
            AddAlarmStateProperty(a, tagName, "Freeze");
            AddAlarmStateProperty(a, tagName, "WatchDog");
            AddAlarmStateProperty(a, tagName, "True");
            AddAlarmStateProperty(a, tagName, "False");
            AddAlarmStateProperty(a, tagName, "Enumeration");
        }

        private void AddAlarmStateProperty(GAlarmItem a, string tagName, string fieldName)
        {
            int[] indexes = ViewerTagManager.GetAlarmPropsIndex(tagName, fieldName);
            // An empty index array means the tag has no properties for this level, so neither a
            // flag nor indexes are recorded.
            if (indexes.Length == 0) return;

            AlarmFields field;
            switch (fieldName)
            {
                case "Hi":
                    field = AlarmFields.Hi;
                    break;
                case "HiHi":
                    field = AlarmFields.HiHi;
                    break;
                case "Lo":
                    field = AlarmFields.Lo;
                    break;
                case "LoLo":
                    field = AlarmFields.LoLo;
                    break;
                case "True":
                    field = AlarmFields.True;
                    break;
                case "False":
                    field = AlarmFields.False;
                    break;
                case "WatchDog":
                    field = AlarmFields.WatchDog;
                    break;
                case "Freeze":
                    field = AlarmFields.Freeze;
                    break;
                case "Enumeration":
                    field = AlarmFields.Enumeration;
                    break;
                case "Deviation":
                    field = AlarmFields.Deviation;
                    break;
                // Unreachable from AddAlarmLevelProperties, whose ten names all match a case; any
                // other name is filed under LoLo.
                default:
                    field = AlarmFields.LoLo;
                    break;
            }
            a.AddAlarmProperties((int)field, indexes);
        }

        private void AddConfigFieldProperties(GAlarmItem a, AlarmConfigItem afo)
        {
            // Returns silently when the item, the config item or its field list is null.
            if (a == null || afo?.Fields == null) return;
            foreach (var af in afo.Fields)
            {
                // OR-merging keeps flags set earlier, so an item already holding Hi that receives
                // Lo ends with both.
                a.Fields |= (AlarmFields)af.Fields;
                a.AddAlarmProperties(af.Fields, af.Indexes);
            }
        }

        public bool HasEsign()
        {
            // Without an e-signature configuration the object reports no e-signature.
            if (esignConfig != null)
            {
                return esignConfig.HasEsign;
            }
            else
            {
                return false;
            }
        }

        public override string GetAuditMessage()
        {
            // Without an e-signature configuration the audit message is an empty string.
            if (esignConfig != null)
            {
                return esignConfig.GetMessage();
            }
            else
            {
                return "";
            }
        }
        #endregion
    }
}
