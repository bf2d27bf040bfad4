using Graphics.Objects.Properties;
using Kernel.Alarm;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : Graphics.Objects.AbstractGObjectWithoutAction, System.ICloneable, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Registers the alarm-property indexes of one alarm type on the item, keyed by that type's
        /// flag value.
        /// </summary>
        private void ApplyAlarmPropertyFlags(GAlarmItem item, string tagName, string alarmType)
        {
            int[] indexes = Kernel.Tag.ViewerTagManager.GetAlarmPropsIndex(tagName, alarmType);
            // With no indexes for this tag and type, nothing is registered.
            if (indexes.Length == 0)
            {
                return;
            }

            AlarmFields field;
            switch (alarmType)
            {
                case "Lo":
                    field = AlarmFields.Lo;
                    break;
                case "Hi":
                    field = AlarmFields.Hi;
                    break;
                case "HiHi":
                    field = AlarmFields.HiHi;
                    break;
                case "Deviation":
                    field = AlarmFields.Deviation;
                    break;
                case "Freeze":
                    field = AlarmFields.Freeze;
                    break;
                case "WatchDog":
                    field = AlarmFields.WatchDog;
                    break;
                case "True":
                    field = AlarmFields.True;
                    break;
                case "False":
                    field = AlarmFields.False;
                    break;
                case "Enumeration":
                    field = AlarmFields.Enumeration;
                    break;
                // Any name not matched above, including a misspelled one, falls back to LoLo, so
                // its indexes register under the LoLo flag.
                case "LoLo":
                default:
                    field = AlarmFields.LoLo;
                    break;
            }

            item.AddAlarmProperties((int)field, indexes);
        }

        private void CopyAlarmFields(GAlarmItem item, AlarmConfigItem config)
        {
            // Null item, config or field list leaves the item unchanged.
            if (item == null || config == null || config.Fields == null)
            {
                return;
            }

            // Fields are OR-ed in, so duplicate entries are harmless and earlier flags on the item
            // are kept.
            foreach (AlarmFieldsConfigItem fieldConfig in config.Fields)
            {
                item.Fields |= (AlarmFields)fieldConfig.Fields;
                item.AddAlarmProperties(fieldConfig.Fields, fieldConfig.Indexes);
            }
        }

#if false // repeat of GAlarm.33.cs
        /// <summary>
        /// With no esignConfig no signature is required.
        /// </summary>
        public bool HasEsign()
        {
            if (this.esignConfig == null)
            {
                return false;
            }
            return this.esignConfig.HasEsign;
        }

        public override string GetAuditMessage()
        {
            // Returns an empty message when esignConfig is null.
            if (this.esignConfig != null)
            {
                return this.esignConfig.GetMessage();
            }
            return "";
        }
#endif
    }
}
