/*
 * Presents the Lo alarm setpoint of a numeric tag as four editable properties over the
 * TPropertyLimitAlarm fields: an enable flag, a limit, a message and a priority. Setting a
 * property stores it, writes it into Alarm when one is attached, and reports the change by name.
 * SetValue copies one named property from another TPropertyLimitAlarmLo.
 */
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
	public class TPropertyLimitAlarmLo : TPropertyLimitAlarm
	{
		/// <summary>
		/// Признак доступности уставки
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_IsEnabled")]
		public PropBool IsLimitLoEnabled
		{
			get { return m_bIsEnabled; }
			// The field is assigned first; the Alarm write is conditional, and SetChanged runs
			// whether or not an alarm is attached.
			set
			{
				m_bIsEnabled = value;
				if (Alarm != null)
				{
                    Alarm.IsEnabled.ValueBool = value.Value;
				}

				SetChanged("IsLimitLoEnabled");
			}
		}

		/// <summary>
		/// Уставка перехода в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Limit")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Limit")]
		public PropEditEnabled LimitLo
		{
			get { return m_dLimit; }
			set
			{
				m_dLimit = value;
				if (Alarm != null)
				{
					// The limit is handed over as the editor's text through ValueString.
					Alarm.Limit.ValueString = value.Text;
				}

				SetChanged("LimitLo");
			}
		}

		/// <summary>
		/// Сообщение генерируемое при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Message")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Message")]
		public PropEditEnabled LimitLoMessage
		{
			get { return m_sMessage; }
			set
			{
				m_sMessage = value;
				if (Alarm != null)
				{
                    Alarm.Message.ValueString = value.Text;
				}

				SetChanged("LimitLoMessage");
			}
		}

		/// <summary>
		/// Приоритет сообщения при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Priority")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Priority")]
		public PropEditIntEnabled LimitLoPriority
		{
			get { return m_nPriority; }
			set
			{
				m_nPriority = value;
				if (Alarm != null)
				{
                    Alarm.Priority.ValueInt = value.Value;
				}

				// This string must match the property name and its case label in SetValue, or the
				// change is reported under a wrong name.
				SetChanged("LimitLoPriority");
			}
		}

		public TPropertyLimitAlarmLo()
		{
		}

		public TPropertyLimitAlarmLo(Kernel.Tag.ITagNumeric tag, Kernel.Alarm.AlarmFields eAlarm)
			: base(tag, eAlarm)
		{
		}

		/// <summary>
		/// Only a TPropertyLimitAlarmLo source is accepted; otherwise nothing happens. The value is
		/// copied into the existing property object, so the setter's Alarm update and SetChanged
		/// call are not run.
		/// </summary>
		public override void SetValue(object newValue, string propertyName)
		{
			var l_oVal = newValue as TPropertyLimitAlarmLo;
			if (l_oVal != null)
				switch (propertyName)
				{
					case "IsLimitLoEnabled":
						{
							IsLimitLoEnabled.SetValue(l_oVal.IsLimitLoEnabled, "Value");
						}
						break;

					case "LimitLo":
						{
							LimitLo.SetValue(l_oVal.LimitLo, "Text");
						}
						break;

					case "LimitLoMessage":
						{
							LimitLoMessage.SetValue(l_oVal.LimitLoMessage, "Text");
						}
						break;

					case "LimitLoPriority":
						{
							LimitLoPriority.SetValue(l_oVal.LimitLoPriority, "Value");
						}
						break;
					// Any other property name is ignored.
					default:
						break;
				}
		}
	}
}
