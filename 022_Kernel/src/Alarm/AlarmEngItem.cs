/*
 * Turns an alarm history item into one pipe-separated text line and reads it back. Serialize
 * writes thirteen values in a fixed order, with times as UTC ticks and 0 for a missing acknowledge
 * or return time. Deserialize reads the values back by position, converts ticks to local time and
 * maps 0 to null.
 */
using System;

namespace Kernel.Alarm
{
	[Serializable]
	public class AlarmEngItem : AlarmHistItem
	{
		public AlarmEngItem(IAlarm alarm) : base(alarm)
		{
		}

		public AlarmEngItem()
		{
		}

		/// <summary>
		/// Acknowledge and return times equal to DateTime.MinValue become null, so Serialize later
		/// writes them as 0.
		/// </summary>
		public AlarmEngItem(AlarmHistItem item)
		{
			TagName = item.TagName;
			AlarmStateEnum = item.AlarmStateEnum;
			LastAlarmStateEnum = item.LastAlarmStateEnum;
			Type = item.Type;
			PriorityInt = item.PriorityInt;
			MessageString = item.MessageString;
			GroupString = item.GroupString;
			StartTimeDate = item.StartTimeDate;
			AckTimeDate = item.AckTimeDate;
			if (item.AckTimeDate != null && item.AckTimeDate.Value == DateTime.MinValue)
			{
				AckTimeDate = null;
			}
			ReturnTimeDate = item.ReturnTimeDate;
			if (item.ReturnTimeDate != null && item.ReturnTimeDate.Value == DateTime.MinValue)
			{
				ReturnTimeDate = null;
			}
			TagDescription = item.TagDescription;
			TagValue = item.TagValue;
			Commentary = item.Commentary;
		}

		/// <summary>
		/// The position of each value here is the index Deserialize reads it from; for example, a
		/// null AckTimeDate is written as "0" in slot 8.
		/// </summary>
		public string Serialize()
		{
			return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}|{11}|{12}", new object[]
			{
				TagName,
				(int)AlarmStateEnum,
				(int)LastAlarmStateEnum,
				Type,
				PriorityInt,
				MessageString,
				GroupString,
				StartTimeDate.ToUniversalTime().Ticks,
				(AckTimeDate == null) ? 0L : AckTimeDate.Value.ToUniversalTime().Ticks,
				(ReturnTimeDate == null) ? 0L : ReturnTimeDate.Value.ToUniversalTime().Ticks,
				TagDescription,
				TagValue,
				Commentary
			});
		}

		/// <summary>
		/// Returns null for null or empty input or for fewer than six parts; int.Parse and
		/// long.Parse throw on non-numeric text. Slots from index 7 on are read only when present,
		/// so a shorter line leaves those properties at their defaults.
		/// </summary>
		public static AlarmEngItem Deserialize(string sLine)
		{
			if (string.IsNullOrEmpty(sLine))
			{
				return null;
			}
			string[] array = sLine.Split('|', StringSplitOptions.None);
			if (array == null)
			{
				return null;
			}
			if (array.Length < 6)
			{
				return null;
			}
			AlarmEngItem alarmEngItem = new AlarmEngItem();
			alarmEngItem.TagName = array[0];
			alarmEngItem.AlarmStateEnum = (EnumAlarmState)Enum.ToObject(typeof(EnumAlarmState), int.Parse(array[1]));
			alarmEngItem.LastAlarmStateEnum = (EnumAlarmState)Enum.ToObject(typeof(EnumAlarmState), int.Parse(array[2]));
			alarmEngItem.Type = array[3];
			AlarmFields alarmType;
			// The match ignores case and also accepts numeric text; anything else falls back to
			// AlarmFields.Enumeration.
			if (Enum.TryParse(alarmEngItem.Type, true, out alarmType))
			{
				alarmEngItem.AlarmType = alarmType;
			}
			else
			{
				alarmEngItem.AlarmType = AlarmFields.Enumeration;
			}
			if (!string.IsNullOrEmpty(array[4]))
			{
				alarmEngItem.PriorityInt = int.Parse(array[4]);
			}
			alarmEngItem.MessageString = array[5];
			alarmEngItem.GroupString = array[6];
			if (array.Length > 7)
			{
				// new DateTime(ticks) has Kind Unspecified, which ToLocalTime treats as UTC,
				// matching the UTC ticks Serialize writes.
				alarmEngItem.StartTimeDate = new DateTime(long.Parse(array[7])).ToLocalTime();
			}
			if (array.Length > 8)
			{
				// A stored 0 means no acknowledge time and is read as null.
				alarmEngItem.AckTimeDate = (long.Parse(array[8]) == 0L) ? null : new DateTime?(new DateTime(long.Parse(array[8])).ToLocalTime());
				if (alarmEngItem.AckTimeDate != null && alarmEngItem.AckTimeDate.Value == DateTime.MinValue)
				{
					alarmEngItem.AckTimeDate = null;
				}
			}
			if (array.Length > 9)
			{
				// Same rule as the acknowledge time: 0, or a value equal to DateTime.MinValue,
				// becomes null.
				alarmEngItem.ReturnTimeDate = (long.Parse(array[9]) == 0L) ? null : new DateTime?(new DateTime(long.Parse(array[9])).ToLocalTime());
				if (alarmEngItem.ReturnTimeDate != null && alarmEngItem.ReturnTimeDate.Value == DateTime.MinValue)
				{
					alarmEngItem.ReturnTimeDate = null;
				}
			}
			if (array.Length > 10)
			{
				alarmEngItem.TagDescription = array[10];
			}
			if (array.Length > 11)
			{
				alarmEngItem.TagValue = array[11];
			}
			if (array.Length > 12)
			{
				alarmEngItem.Commentary = array[12];
			}
			return alarmEngItem;
		}
    }
}
