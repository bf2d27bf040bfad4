/*
 * Exposes the high-high alarm settings of a numeric tag as four editable properties: enable flag,
 * limit, message and priority. These map onto the same inherited fields used by the other limit
 * alarm property classes. Each setter stores the wrapper, pushes its value into Alarm when it is
 * not null, and then calls SetChanged with its own property name. SetValue lets one instance take
 * a single setting from another of the same type, matched by property name.
 */
using Kernel.Alarm;
using Kernel.Tag;
using Editors.PropertyObjects;
using ConfigSuite;
using PropertyObjects;
using ConfigSuite.AttributeHelper;
using PropertyObjects.ConverterHelper;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyLimitAlarmHiHi : TPropertyLimitAlarm
    {

        #region Properties: public
        #region Common Properties

        /// <summary>
        /// The stored wrapper and the change notice are updated even when no Alarm is attached.
        /// Only the write-through needs Alarm.
        /// </summary>
        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        public PropBool IsLimitHiHiEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;
                if (Alarm != null)
                    Alarm.IsEnabled.ValueBool = value.Value;
                SetChanged("IsLimitHiHiEnabled");
            }
        }

        /// <summary>
        /// Here the limit text is assigned to Alarm.Limit.Value rather than to a typed member such
        /// as ValueString.
        /// </summary>
        [AttributeDisplayName("DisplayName_Limit")]
        [AttributeDescription("Description_Limit")]
        public Editors.PropertyObjects.PropEditEnabled LimitHiHi
        {
            get { return m_dLimit; }
            set
            {
                m_dLimit = value;
                if (Alarm != null)
                    Alarm.Limit.Value = value.Text;
                SetChanged("LimitHiHi");
            }
        }


        [AttributeDescription("Description_Message")]
        [AttributeDisplayName("DisplayName_Message")]
        public Editors.PropertyObjects.PropEditEnabled LimitHiHiMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;
                if (Alarm != null)
                    Alarm.Message.ValueString = value.Text;
                SetChanged("LimitHiHiMessage");
            }
        }

        /// <summary>
        /// The priority wrapper carries an int, which is written to Priority.ValueInt.
        /// </summary>
        [AttributeDescription("Description_Priority")]
        [AttributeDisplayName("DisplayName_Priority")]
        public Editors.PropertyObjects.PropEditIntEnabled LimitHiHiPriority
        {
            get { return m_nPriority; }
            set
            {
                m_nPriority = value;
                if (Alarm != null)
                    Alarm.Priority.ValueInt = value.Value;
                SetChanged("LimitHiHiPriority");
            }
        }
        #endregion
        #endregion

        public TPropertyLimitAlarmHiHi()
            : base()
        {
        }

        /// <summary>
        /// Passes the tag and the alarm selector unchanged to the base constructor.
        /// </summary>
        public TPropertyLimitAlarmHiHi(ITagNumeric tag, AlarmFields eAlarm)
            : base(tag, eAlarm)
        {
        }

        #region UpdateValue
        #region Common
        /// <summary>
        /// Copies only the property named by propertyName. For example, "LimitHiHiMessage" copies
        /// the message wrapper's "Text". Names from other classes, such as "LimitHi", match nothing
        /// here and are ignored, as is any newValue that is not a TPropertyLimitAlarmHiHi.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            TPropertyLimitAlarmHiHi data = newValue as TPropertyLimitAlarmHiHi;
            if (data != null)
            {
                // These calls modify the wrappers in place through their own SetValue, bypassing
                // the property setters and their Alarm write-through.
                if (propertyName == "LimitHiHi") { LimitHiHi.SetValue(data.LimitHiHi, "Text"); return; }
                if (propertyName == "LimitHiHiMessage") { LimitHiHiMessage.SetValue(data.LimitHiHiMessage, "Text"); return; }
                if (propertyName == "LimitHiHiPriority") { LimitHiHiPriority.SetValue(data.LimitHiHiPriority, "Value"); return; }
                if (propertyName == "IsLimitHiHiEnabled") { IsLimitHiHiEnabled.SetValue(data.IsLimitHiHiEnabled, "Value"); return; }
            }

        }
        #endregion

        #endregion

    }
}
