/*
 * Exposes the high-limit alarm settings of a numeric tag as four editable properties for a
 * property grid: enable flag, limit, message and priority, each labelled through resource keys.
 * Each setter stores the new wrapper in a field inherited from TPropertyLimitAlarm. It then writes
 * the value through to Alarm when one is attached and raises a change notice under the property's
 * own name. SetValue copies one named property from another instance, so the names it matches must
 * stay identical to the property names.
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
    public class TPropertyLimitAlarmHi : TPropertyLimitAlarm
    {

        #region Properties: public
        #region Common Properties

        /// <summary>
        /// When Alarm is null, as after the parameterless constructor, only the stored wrapper
        /// changes, but the change notice is still raised.
        /// </summary>
        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        public PropBool IsLimitHiEnabled
        {
            get { return m_bIsEnabled; }
            set
            {
                m_bIsEnabled = value;
                if (Alarm != null)
                    Alarm.IsEnabled.ValueBool = value.Value;
                SetChanged("IsLimitHiEnabled");
            }
        }

        /// <summary>
        /// The limit is handled as text: value.Text is written as a string to the alarm's
        /// Limit.ValueString.
        /// </summary>
        [AttributeDescription("Description_Limit")]
        [AttributeDisplayName("DisplayName_Limit")]
        public Editors.PropertyObjects.PropEditEnabled LimitHi
        {
            get { return m_dLimit; }
            set
            {
                m_dLimit = value;
                if (Alarm != null)
                    Alarm.Limit.ValueString = value.Text;
                SetChanged("LimitHi");
            }
        }


        [AttributeDisplayName("DisplayName_Message")]
        [AttributeDescription("Description_Message")]
        public Editors.PropertyObjects.PropEditEnabled LimitHiMessage
        {
            get { return m_sMessage; }
            set
            {
                m_sMessage = value;
                if (Alarm != null)
                    Alarm.Message.ValueString = value.Text;
                SetChanged("LimitHiMessage");
            }
        }

        /// <summary>
        /// Priority is the only integer setting, so its Value goes to Priority.ValueInt.
        /// </summary>
        [AttributeDescription("Description_Priority")]
        [AttributeDisplayName("DisplayName_Priority")]
        public Editors.PropertyObjects.PropEditIntEnabled LimitHiPriority
        {
            get { return m_nPriority; }
            set
            {
                m_nPriority = value;
                if (Alarm != null)
                    Alarm.Priority.ValueInt = value.Value;
                SetChanged("LimitHiPriority");
            }
        }
        #endregion
        #endregion

        public TPropertyLimitAlarmHi()
            : base()
        {
        }

        /// <summary>
        /// Hands the tag and alarm selector straight to the base constructor; this class adds no
        /// setup of its own.
        /// </summary>
        public TPropertyLimitAlarmHi(ITagNumeric tag, AlarmFields eAlarm)
            : base(tag, eAlarm)
        {
        }

        #region UpdateValue
        #region Common
        /// <summary>
        /// Copies the one property named by propertyName from newValue. For example,
        /// "LimitHiPriority" copies data.LimitHiPriority into the current priority wrapper through
        /// its "Value" member. Nothing changes if newValue is null, is not a TPropertyLimitAlarmHi,
        /// or the name matches none of the four.
        /// </summary>
        public override void SetValue(object newValue, string propertyName)
        {
            TPropertyLimitAlarmHi data = newValue as TPropertyLimitAlarmHi;
            if (data != null)
            {
                // These calls go through the getter and change the wrapper object itself, so the
                // property setters above are not called here. Text wrappers copy "Text", while the
                // bool and int wrappers copy "Value", and each match returns at once.
                if (propertyName == "LimitHi") { LimitHi.SetValue(data.LimitHi, "Text"); return; }
                if (propertyName == "LimitHiMessage") { LimitHiMessage.SetValue(data.LimitHiMessage, "Text"); return; }
                if (propertyName == "LimitHiPriority") { LimitHiPriority.SetValue(data.LimitHiPriority, "Value"); return; }
                if (propertyName == "IsLimitHiEnabled") { IsLimitHiEnabled.SetValue(data.IsLimitHiEnabled, "Value"); return; }
            }

        }
        #endregion

        #endregion

    }
}
