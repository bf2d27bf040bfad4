/*
 * Edits the false-state and true-state alarms of a boolean tag as property objects. Both classes
 * keep the enabled flag, message and priority in fields inherited from TPropertyBooleanAlarm. Each
 * setter stores the new object, copies its value into the tag's matching alarm when Alarm is set,
 * and then reports the change by property name. SetValue copies one named property from another
 * instance of the same class.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Kernel.Alarm;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    /// <summary>
    /// Maps the inherited fields onto the tag's BooleanAlarmFalse alarm. The strings passed to
    /// SetChanged and tested in SetValue must match the property names exactly.
    /// </summary>
    public class TPropertyBooleanAlarmFalse : TPropertyBooleanAlarm
    {
        [AttributeDescription("Description_IsEnabled")]
        [AttributeDisplayName("DisplayName_IsEnabled")]
        public PropBool IsAlarmFalseEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;

                // When Alarm is null, only the field is replaced, and the change is still reported
                // below.
                if (Alarm != null)
                    Alarm.IsEnabled.ValueBool = value.Value;

                SetChanged("IsAlarmFalseEnabled");
            }
        }

        [AttributeDescription("Description_AlarmMessage")]
        [AttributeDisplayName("DisplayName_AlarmMessage")]
        public PropEditEnabled AlarmFalseMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;

                // The Alarm check guards this write, but the message is written through
                // m_oTag.BooleanAlarmFalse rather than through Alarm.
                if (Alarm != null)
                    m_oTag.BooleanAlarmFalse.Message.ValueString = value.Text;

                SetChanged("AlarmFalseMessage");
            }
        }

        [AttributeDescription("Description_AlarmPriority")]
        [AttributeDisplayName("DisplayName_AlarmPriority")]
        public PropEditIntEnabled AlarmFalsePriority
        {
            get { return m_nPriority; }
            set
            {
                m_nPriority = value;

                // The same Alarm check decides whether the priority reaches the tag's false-state
                // alarm.
                if (Alarm != null)
                    m_oTag.BooleanAlarmFalse.Priority.ValueInt = value.Value;
                SetChanged("AlarmFalsePriority");
            
            }
        }
        #region Constructor(s)

        public TPropertyBooleanAlarmFalse()
        {
        }

        /// <summary>
        /// Hands the tag and the alarm field selector to the base class, which the setters then
        /// rely on through Alarm and m_oTag.
        /// </summary>
        public TPropertyBooleanAlarmFalse(ITagBool tag, AlarmFields eAlarm)
            : base(tag, eAlarm)
        {
          
        }

        #endregion

        #region Methods

        public override void SetValue(object newValue, string propertyName)
        {
            // Input of any other type is ignored, so values copy only between objects of this
            // class.
            var tWantedObject = newValue as TPropertyBooleanAlarmFalse;
            if (tWantedObject == null)
                return;
            // Copies through the held property object's own SetValue rather than this class's
            // setters, so this path does not run the tag write or SetChanged above. A name that
            // matches none of the three does nothing.
            if (propertyName == "IsAlarmFalseEnabled")
                m_bIsEnabled.SetValue(tWantedObject.m_bIsEnabled, "Value");
            else if (propertyName == "AlarmFalseMessage")
                AlarmFalseMessage.SetValue(tWantedObject.AlarmFalseMessage, "Text");
            else if (propertyName == "AlarmFalsePriority")
                AlarmFalsePriority.SetValue(tWantedObject.AlarmFalsePriority, "Value");
        }

        #endregion
    }

    /// <summary>
    /// Same layout as the false-state class, but message and priority go to the tag's BooleanAlarm.
    /// </summary>
    public class TPropertyBooleanAlarmTrue : TPropertyBooleanAlarm
    {
        #region Property(es)

        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        public PropBool IsAlarmTrueEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;

                if (Alarm != null)
                    Alarm.IsEnabled.ValueBool = value.Value;

                SetChanged("IsAlarmTrueEnabled");
            }
        }

        [AttributeDescription("Description_AlarmMessage")]
        [AttributeDisplayName("DisplayName_AlarmMessage")]
        public PropEditEnabled AlarmTrueMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;

                // Writes to m_oTag.BooleanAlarm even though the guard tests Alarm.
                if (Alarm != null)
                    m_oTag.BooleanAlarm.Message.ValueString = value.Text;

                SetChanged("AlarmTrueMessage");
            }
        }

        [AttributeDisplayName("DisplayName_AlarmPriority")]
        [AttributeDescription("Description_AlarmPriority")]
        public PropEditIntEnabled AlarmTruePriority
        {
            get { return m_nPriority; }
            set
            {
                m_nPriority = value;

                if (Alarm != null)
                    m_oTag.BooleanAlarm.Priority.ValueInt = value.Value;
                SetChanged("AlarmTruePriority");
            }
        }

        #endregion

        #region Constructor(s)

        public TPropertyBooleanAlarmTrue()
        {
        }

        public TPropertyBooleanAlarmTrue(ITagBool tag, AlarmFields eAlarm)
            : base(tag, eAlarm)
        {
           
        }

        #endregion

        #region Methods

        public override void SetValue(object newValue, string propertyName)
        {
            // A mismatched type, including the false-state class, is ignored.
            var tWantedObject = newValue as TPropertyBooleanAlarmTrue;
            if (tWantedObject == null)
                return;

            // Each branch updates the existing property object in place rather than replacing it.
            if (propertyName == "IsAlarmTrueEnabled")
                m_bIsEnabled.SetValue(tWantedObject.m_bIsEnabled, "Value");
            else if (propertyName == "AlarmTrueMessage")
                AlarmTrueMessage.SetValue(tWantedObject.AlarmTrueMessage, "Text");
            else if (propertyName == "AlarmTruePriority")
                AlarmTruePriority.SetValue(tWantedObject.AlarmTruePriority, "Value");

        }

        #endregion
    }
}
