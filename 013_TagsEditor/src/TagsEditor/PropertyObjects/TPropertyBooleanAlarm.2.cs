/*
 * Exposes the false-state and true-state alarm settings of a boolean tag as property-grid entries.
 * Each class wraps the enabled flag, message and priority fields held by its base class. A setter
 * stores the new value, writes it to the tag's boolean alarm when the guard allows, then reports
 * the change by property name. SetValue copies all three settings from another instance of the
 * same class. Each class also has a static slot that callers can test and read.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.PropertyGridHelper;
using Editors.PropertyObjects;
using Kernel.AcquisitionDriver;
using Kernel.Alarm;
using Kernel.Tag;
namespace TagsEditor.PropertyObjects
{
    public class TPropertyBooleanAlarmFalse : TPropertyBooleanAlarm
    {
        /// <summary>
        /// Shared slot that IsCacheEmpty and GetCachedInstance read. It starts as null, and because
        /// it is private, only this class can assign it.
        /// </summary>
        private static TPropertyBooleanAlarmFalse m_oEmpty = null;
        public TPropertyBooleanAlarmFalse()
            : base()
        { }
        public TPropertyBooleanAlarmFalse(ITagBool tag, AlarmFields eAlarm)
            : base(tag, eAlarm)
        { }
        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        public PropBool IsAlarmFalseEnabled
        {
            get
            {
                return m_bIsEnabled;
            }
            set
            {
                // The field is stored first and SetChanged runs either way, so the edit is kept
                // and reported even when the tag has no boolean alarm to receive it.
                m_bIsEnabled = value;
                if (m_oTag.BooleanAlarm != null)
                    (m_oTag.BooleanAlarm as IAlarmEnabled).IsEnabled.ValueBool = value.Value;
                SetChanged("IsAlarmFalseEnabled");
            }
        }
        [AttributeDisplayName("DisplayName_AlarmMessage")]
        [AttributeDescription("Description_AlarmMessage")]
        public PropEditEnabled AlarmFalseMessage
        {
            get
            {
                return m_sMessage;
            }
            set
            {
                m_sMessage = value;
                // This write is guarded by the base Alarm member, whereas the enabled flag checks
                // the tag's BooleanAlarm.
                if (Alarm != null)
                    (m_oTag.BooleanAlarm as IAlarm).Message.ValueString = value.Text;
                SetChanged("AlarmFalseMessage");
            }
        }
        [AttributeDisplayName("DisplayName_AlarmPriority")]
        [AttributeDescription("Description_AlarmPriority")]
        public PropEditIntEnabled AlarmFalsePriority
        {
            get
            {
                return m_nPriority;
            }
            set
            {
                m_nPriority = value;
                if (Alarm != null)
                    (m_oTag.BooleanAlarm as IAlarm).Priority.ValueInt = value.Value;
                SetChanged("AlarmFalsePriority");
            }
        }
        public override void SetValue(object newValue, string propertyName)
        {
            // Any other property name is ignored. For the three accepted names, all three settings
            // are copied, not only the named one. For example, "AlarmFalsePriority" with another
            // False instance copies its enabled flag, priority and message.
            if (propertyName != "AlarmFalseMessage" && propertyName != "AlarmFalsePriority" && propertyName != "IsAlarmFalseEnabled")
                return;
            // A source of any other type, including the True variant, casts to null, and nothing
            // is copied.
            TPropertyBooleanAlarmFalse property = newValue as TPropertyBooleanAlarmFalse;
            if (property == null)
                return;
            // The enabled flag is read from the source's field, and the other two through its
            // getters, which return the matching fields.
            IsAlarmFalseEnabled.SetValue(property.m_bIsEnabled, "Value");
            AlarmFalsePriority.SetValue(property.AlarmFalsePriority, "Value");
            AlarmFalseMessage.SetValue(property.AlarmFalseMessage, "Text");
        }
        internal static bool IsCacheEmpty()
        {
            return m_oEmpty == null;
        }
        /// <summary>
        /// Returns null while the slot is empty, so test IsCacheEmpty first.
        /// </summary>
        internal static TPropertyBooleanAlarmFalse GetCachedInstance()
        {
            return m_oEmpty;
        }
    }
	public class TPropertyBooleanAlarmTrue : TPropertyBooleanAlarm
    {
        /// <summary>
        /// Unlike the False variant, this slot is internal, so other code in the assembly can fill
        /// or clear it.
        /// </summary>
        internal static TPropertyBooleanAlarmTrue m_oEmpty = null;
		public TPropertyBooleanAlarmTrue()
			: base()
		{ }
		public TPropertyBooleanAlarmTrue(ITagBool tag, AlarmFields eAlarm)
			: base(tag, eAlarm)
		{ }
        [AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeDescription("Description_IsEnabled")]
        public PropBool IsAlarmTrueEnabled
		{
			get
			{
				return m_bIsEnabled;
			}
			set
			{
				m_bIsEnabled = value;
				if (m_oTag.BooleanAlarm != null)
					(m_oTag.BooleanAlarm as IAlarmEnabled).IsEnabled.ValueBool = value.Value;
				SetChanged("IsAlarmTrueEnabled");
			}
		}
        [AttributeDisplayName("DisplayName_AlarmMessage")]
        [AttributeDescription("Description_AlarmMessage")]
        public PropEditEnabled AlarmTrueMessage
		{
			get
			{
				return m_sMessage;
			}
			set
			{
				m_sMessage = value;
				if (Alarm != null)
					(m_oTag.BooleanAlarm as IAlarm).Message.ValueString = value.Text;
				SetChanged("AlarmTrueMessage");
			}
		}
        [AttributeDisplayName("DisplayName_AlarmPriority")]
        [AttributeDescription("Description_AlarmPriority")]
        public PropEditIntEnabled AlarmTruePriority
		{
			get
			{
				return m_nPriority;
			}
			set
			{
				m_nPriority = value;
				if (Alarm != null)
					(m_oTag.BooleanAlarm as IAlarm).Priority.ValueInt = value.Value;
				SetChanged("AlarmTruePriority");
			}
		}
		public override void SetValue(object newValue, string propertyName)
		{
			// Same filter and full copy as the False variant, keyed to the True property names. A
			// False instance as the source fails the cast below.
			if (propertyName != "AlarmTrueMessage" && propertyName != "AlarmTruePriority" && propertyName != "IsAlarmTrueEnabled")
				return;
			TPropertyBooleanAlarmTrue property = newValue as TPropertyBooleanAlarmTrue;
			if (property == null)
				return;
			IsAlarmTrueEnabled.SetValue(property.m_bIsEnabled, "Value");
			AlarmTruePriority.SetValue(property.AlarmTruePriority, "Value");
			AlarmTrueMessage.SetValue(property.AlarmTrueMessage, "Text");
		}
		internal static bool IsCacheEmpty()
		{
			return m_oEmpty == null;
		}
		internal static TPropertyBooleanAlarmTrue GetCachedInstance()
		{
			return m_oEmpty;
		}
	}
}
