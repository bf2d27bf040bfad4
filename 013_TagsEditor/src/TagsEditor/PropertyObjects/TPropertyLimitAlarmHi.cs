/*
 * Exposes one alarm setpoint of a numeric tag as four editable properties: an enable flag, a
 * limit, a message and a priority. Each property reads and writes a field held in
 * TPropertyLimitAlarm. Each setter copies the new value into the linked Alarm object when one is
 * attached, then reports the change by property name through SetChanged. SetValue copies a single
 * named property from another TPropertyLimitAlarmHi into the objects this instance already holds.
 */
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
	/// <summary>
	/// Настройка уставки, Предупаредительный
	/// </summary>
	public class TPropertyLimitAlarmHi : TPropertyLimitAlarm
	{
		/// <summary>
		/// Признак доступности уставки
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_IsEnabled")]
		public PropBool IsLimitHiEnabled
		{
			get { return m_bIsEnabled; }
			// The field is stored before SetChanged runs, so anything reacting to the change
			// already reads the new object; with no Alarm attached the value is kept locally and
			// still reported.
			set
			{
				m_bIsEnabled = value;
				if (Alarm != null)
				{
                    Alarm.IsEnabled.ValueBool = value.Value;
				}

				// The string must equal the property name and the matching case label in SetValue;
				// renaming the property without updating both reports the change under a name that
				// no longer exists.
				SetChanged("IsLimitHiEnabled");
			}
		}

		/// <summary>
		/// Уставка перехода в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Limit")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Limit")]
		public PropEditEnabled LimitHi
		{
			get { return m_dLimit; }
			set
			{
				m_dLimit = value;
				if (Alarm != null)
				{
					// The limit reaches the alarm as the editor's text, not as a parsed number.
					Alarm.Limit.ValueString = value.Text;
				}

				SetChanged("LimitHi");
			}
		}

		/// <summary>
		/// Сообщение генерируемое при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Message")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Message")]
		public PropEditEnabled LimitHiMessage
		{
			get { return m_sMessage; }
			set
			{
				m_sMessage = value;
				if (Alarm != null)
				{
                    Alarm.Message.ValueString = value.Text;
				}

				SetChanged("LimitHiMessage");
			}
		}

		/// <summary>
		/// Приоритет сообщения при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Priority")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Priority")]
		public PropEditIntEnabled LimitHiPriority
		{
			get { return m_nPriority; }
			set
			{
				m_nPriority = value;
				if (Alarm != null)
				{
                    Alarm.Priority.ValueInt = value.Value;
				}

				SetChanged("LimitHiPriority");
			}
		}

		public TPropertyLimitAlarmHi()
		{
		}

		/// <summary>
		/// Passes tag and eAlarm unchanged to the TPropertyLimitAlarm constructor; neither
		/// constructor here does any setup of its own.
		/// </summary>
		public TPropertyLimitAlarmHi(Kernel.Tag.ITagNumeric tag, Kernel.Alarm.AlarmFields eAlarm)
			: base(tag, eAlarm)
		{
		}

		/// <summary>
		/// Copies the property chosen by propertyName by calling SetValue on the property object
		/// this instance already holds. The property setters above are not called on this path, so
		/// their Alarm update and SetChanged call do not happen here. If newValue is null or not a
		/// TPropertyLimitAlarmHi, nothing is copied.
		/// </summary>
		public override void SetValue(object newValue, string propertyName)
		{
			var l_oVal = newValue as TPropertyLimitAlarmHi;
			if (l_oVal != null)
				switch (propertyName)
				{
					case "IsLimitHiEnabled":
						{
							// The flag and priority objects are copied through their "Value"
							// member, the limit and message through "Text".
							IsLimitHiEnabled.SetValue(l_oVal.IsLimitHiEnabled, "Value");
						}
						break;
					case "LimitHi":
						{
							LimitHi.SetValue(l_oVal.LimitHi, "Text");
						}
						break;
					case "LimitHiMessage":
						{
							LimitHiMessage.SetValue(l_oVal.LimitHiMessage, "Text");
						}
						break;

					case "LimitHiPriority":
						{
							LimitHiPriority.SetValue(l_oVal.LimitHiPriority, "Value");
						}
						break;
					// Names other than the four property names are ignored without error.
					default:
						break;
				}
		}
	}
}
