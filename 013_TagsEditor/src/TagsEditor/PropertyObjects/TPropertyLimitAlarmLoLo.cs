/*
 * Exposes the LoLo limit alarm settings of a numeric tag as editable properties. Each setter
 * stores the new editor object in its field, copies that object's value into the attached Alarm
 * when there is one, and then calls SetChanged with the property's own name. SetValue copies one
 * named property from another instance of this type by calling SetValue on the held editor object,
 * not by going through the setter.
 */
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyLimitAlarmLoLo : TPropertyLimitAlarm
    {
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_IsEnabled")]
        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
        public Editors.PropertyObjects.PropBool IsLimitLoLoEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;
                // When Alarm is null, only the stored field changes. This setter does not push the
                // value to an alarm attached later.
                if (Alarm != null)
                    Alarm.IsEnabled.ValueBool = value.Value;
                SetChanged("IsLimitLoLoEnabled");
            }
        }

        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Limit")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Limit")]
        public Editors.PropertyObjects.PropEditEnabled LimitLoLo
        {
            get { return m_dLimit; }
            set
            {
                m_dLimit = value;
                // The limit goes to the alarm as the editor's Text string, not as a parsed number.
                if (Alarm != null)
                    Alarm.Limit.ValueString = (value).Text;
                SetChanged("LimitLoLo");
            }
        }

        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Message")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Message")]
        public Editors.PropertyObjects.PropEditEnabled LimitLoLoMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;
                if (Alarm != null)
                    Alarm.Message.ValueString = (value).Text;
                SetChanged("LimitLoLoMessage");
            }
        }

        [ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Priority")]
        [ConfigSuite.AttributeHelper.AttributeDescription("Description_Priority")]
        public Editors.PropertyObjects.PropEditIntEnabled LimitLoLoPriority
        {
            get { return m_nPriority; }
            set
            {
                m_nPriority = value;
                // Priority is the one value passed as an int, taken from the editor's Value.
                if (Alarm != null)
                    Alarm.Priority.ValueInt = (value).Value;
                SetChanged("LimitLoLoPriority");
            }
        }
        public TPropertyLimitAlarmLoLo(): base()
        {
        }

        /// <summary>
        /// Both arguments go straight to the base constructor, and this class adds no setup of its
        /// own.
        /// </summary>
        public TPropertyLimitAlarmLoLo(Kernel.Tag.ITagNumeric tag, Kernel.Alarm.AlarmFields eAlarm) : base(tag, eAlarm)
        {
        }

        /// <summary>
        /// Returns with no change if newValue is null or not of this type. A propertyName that
        /// matches none of the four names also does nothing. Because the copy runs through the held
        /// editor object, the field is not replaced and SetChanged is not called here.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            TPropertyLimitAlarmLoLo data = newValue as TPropertyLimitAlarmLoLo;
            if (data == null)
                return;

            if(propertyName == "IsLimitLoLoEnabled")
                IsLimitLoLoEnabled.SetValue(data.IsLimitLoLoEnabled, "Value");
            
            if(propertyName == "LimitLoLo")
                LimitLoLo.SetValue(data.LimitLoLo, "Text");

            if(propertyName == "LimitLoLoMessage")
                LimitLoLoMessage.SetValue(data.LimitLoLoMessage, "Text");

            if(propertyName == "LimitLoLoPriority")
                LimitLoLoPriority.SetValue(data.LimitLoLoPriority, "Value");
        }
    }
}
