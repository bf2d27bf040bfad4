/*
 * Presents the HiHi alarm setpoint of a numeric tag as four editable properties: an enable flag, a
 * limit, a message and a priority, each backed by a field of TPropertyLimitAlarm. Every setter
 * stores the value, writes it into Alarm when an alarm is attached, then calls SetChanged with the
 * property's own name. SetValue moves one named property across from another
 * TPropertyLimitAlarmHiHi.
 */
using Editors.PropertyObjects;

namespace TagsEditor.PropertyObjects
{
	/// <summary>
	/// Настройка уставки, Аварийный
	/// </summary>
	public class TPropertyLimitAlarmHiHi : TPropertyLimitAlarm
	{
		/// <summary>
		/// Признак доступности уставки
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_IsEnabled")]
		public PropBool IsLimitHiHiEnabled
		{
			get { return m_bIsEnabled; }
			// With Alarm null the new object is still stored and the change still reported; only
			// the write into the alarm is skipped.
			set
			{
				m_bIsEnabled = value;
				if (Alarm != null)
				{
                    Alarm.IsEnabled.ValueBool = value.Value;
				}

				SetChanged("IsLimitHiHiEnabled");
			}
		}

		/// <summary>
		/// Уставка перехода в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Limit")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Limit")]
		public PropEditEnabled LimitHiHi
		{
			get { return m_dLimit; }
			set
			{
				m_dLimit = value;
				if (Alarm != null)
				{
					Alarm.Limit.Value = value.Text;
				}

				SetChanged("LimitHiHi");
			}
		}

		/// <summary>
		/// Сообщение генерируемое при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Message")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Message")]
		public PropEditEnabled LimitHiHiMessage
		{
			get { return m_sMessage; }
			set
			{
				m_sMessage = value;
				if (Alarm != null)
				{
                    Alarm.Message.ValueString = value.Text;
				}

				SetChanged("LimitHiHiMessage");
			}
		}

		/// <summary>
		/// Приоритет сообщения при переходе в аварийный режим
		/// </summary>
		[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_Priority")]
		[ConfigSuite.AttributeHelper.AttributeDescription("Description_Priority")]
		public PropEditIntEnabled LimitHiHiPriority
		{
			get { return m_nPriority; }
			set
			{
				m_nPriority = value;
				if (Alarm != null)
				{
                    Alarm.Priority.ValueInt = value.Value;
				}

				// The name passed to SetChanged must stay in step with the property name and with
				// its case label in SetValue.
				SetChanged("LimitHiHiPriority");
			}
		}

		public TPropertyLimitAlarmHiHi()
		{
		}

		public TPropertyLimitAlarmHiHi(Kernel.Tag.ITagNumeric tag, Kernel.Alarm.AlarmFields eAlarm)
			: base(tag, eAlarm)
		{
		}

		/// <summary>
		/// newValue must be a TPropertyLimitAlarmHiHi; null or any other type makes the call do
		/// nothing. The chosen value is copied into the property object already held, so the
		/// property setter, with its Alarm update and SetChanged call, is bypassed.
		/// </summary>
		public override void SetValue(object newValue, string propertyName)
		{
			var l_oVal = newValue as TPropertyLimitAlarmHiHi;
			if (l_oVal != null)
				switch (propertyName)
				{
					case "IsLimitHiHiEnabled":
						{
							// PropBool and PropEditIntEnabled are copied through their "Value"
							// member, PropEditEnabled through "Text".
							IsLimitHiHiEnabled.SetValue(l_oVal.IsLimitHiHiEnabled, "Value");
						}
						break;

					case "LimitHiHi":
						{
							LimitHiHi.SetValue(l_oVal.LimitHiHi, "Text");
						}
						break;
					case "LimitHiHiMessage":
						{
							LimitHiHiMessage.SetValue(l_oVal.LimitHiHiMessage, "Text");
						}
						break;

					case "LimitHiHiPriority":
						{
							LimitHiHiPriority.SetValue(l_oVal.LimitHiHiPriority, "Value");
						}
						break;
					// Unknown property names end here and change nothing.
					default:
						break;
				}
		}
	}
}
