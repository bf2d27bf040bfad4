/*
 * Copies one edited field of a TagAlarmItem onto the matching alarm object of a tag, chosen by the
 * name of the property that changed. ApplyAlarmSettings picks the path from the tag's runtime
 * type: numeric tags go to ApplyNumeric, boolean tags to ApplyBoolean, and any other tag is left
 * unchanged. Each case writes only the single value named by propertyName into that alarm's Value,
 * and drops the edit when the alarm object is null. The IsEnabled cases may first switch on the
 * tag-level flag for that alarm kind, then set both the alarm's own IsEnabled and the tag-wide
 * IsAlarmEnabled.
 */
using Kernel.Alarm;
using Kernel.Tag;
using TagsEditor.Controls;

namespace TagAlarms
{
	/// <summary>
	/// Abstract with only static members, so it is never instantiated and is used through
	/// ApplyAlarmSettings.
	/// </summary>
	internal abstract class AlarmSettingsApplier
	{
		/// <summary>
		/// propertyName is matched against the case labels as an exact, case-sensitive string; a
		/// null or unknown name matches no case and nothing is written. A null tag fails both type
		/// tests and is ignored.
		/// </summary>
		internal static void ApplyAlarmSettings(ITag tag, TagAlarmItem item, string propertyName)
		{
			// Numeric is tested first and returns, so a tag implementing both interfaces is
			// handled only as numeric.
			ITagNumeric numeric = tag as ITagNumeric;
			if (numeric != null)
			{
				ApplyNumeric(numeric, item, propertyName);
				return;
			}
			ITagBool boolean = tag as ITagBool;
			if (boolean != null)
			{
				ApplyBoolean(boolean, item, propertyName);
			}
		}

		private static void ApplyNumeric(ITagNumeric numeric, TagAlarmItem item, string propertyName)
		{
			switch (propertyName)
			{
				// Example: "LoLimit" writes item.LoLimit into LimitAlarmLo.Limit.Value; if the tag
				// has no Lo alarm object, the edit is dropped silently. The other limit, message,
				// priority and hysteresis cases follow this pattern for their alarm.
				case "LoLimit":
					if (numeric.LimitAlarmLo != null)
						numeric.LimitAlarmLo.Limit.Value = item.LoLimit;
					return;
				case "HiLimit":
					if (numeric.LimitAlarmHi != null)
						numeric.LimitAlarmHi.Limit.Value = item.HiLimit;
					return;
				case "LoLoLimit":
					if (numeric.LimitAlarmLoLo != null)
						numeric.LimitAlarmLoLo.Limit.Value = item.LoLoLimit;
					return;
				case "HiHiLimit":
					if (numeric.LimitAlarmHiHi != null)
						numeric.LimitAlarmHiHi.Limit.Value = item.HiHiLimit;
					return;
				case "LoMessage":
					if (numeric.LimitAlarmLo != null)
                        numeric.LimitAlarmLo.Message.Value = item.LoMessage;
					return;
				case "HiMessage":
					if (numeric.LimitAlarmHi != null)
                        numeric.LimitAlarmHi.Message.Value = item.HiMessage;
					return;
				case "LoLoMessage":
					if (numeric.LimitAlarmLoLo != null)
                        numeric.LimitAlarmLoLo.Message.Value = item.LoLoMessage;
					return;
				case "HiHiMessage":
					if (numeric.LimitAlarmHiHi != null)
                        numeric.LimitAlarmHiHi.Message.Value = item.HiHiMessage;
					return;
				case "LoPriority":
					if (numeric.LimitAlarmLo != null)
                        numeric.LimitAlarmLo.Priority.Value = item.LoPriority;
					return;
				case "HiPriority":
					if (numeric.LimitAlarmHi != null)
                        numeric.LimitAlarmHi.Priority.Value = item.HiPriority;
					return;
				case "LoLoPriority":
					if (numeric.LimitAlarmLoLo != null)
                        numeric.LimitAlarmLoLo.Priority.Value = item.LoLoPriority;
					return;
				case "HiHiPriority":
					if (numeric.LimitAlarmHiHi != null)
                        numeric.LimitAlarmHiHi.Priority.Value = item.HiHiPriority;
					return;
				case "LoHysteresis":
					if (numeric.LimitAlarmLo != null)
						numeric.LimitAlarmLo.Hysteresis.Value = item.LoHysteresis;
					return;
				case "HiHysteresis":
					if (numeric.LimitAlarmHi != null)
						numeric.LimitAlarmHi.Hysteresis.Value = item.HiHysteresis;
					return;
				case "LoLoHysteresis":
					if (numeric.LimitAlarmLoLo != null)
						numeric.LimitAlarmLoLo.Hysteresis.Value = item.LoLoHysteresis;
					return;
				case "HiHiHysteresis":
					if (numeric.LimitAlarmHiHi != null)
						numeric.LimitAlarmHiHi.Hysteresis.Value = item.HiHiHysteresis;
					return;
				case "LoIsEnabled":
					// The ?. makes the test true both when the Lo alarm is null and when its Limit
					// is null; only then, and only when enabling, is the tag flag set. Disabling
					// never clears that flag.
					if (item.LoIsEnabled && numeric.LimitAlarmLo?.Limit == null)
						numeric.IsLimitAlarmLoEnabled = true;
					// LimitAlarmLo is read again after the flag may have been set, so if it is
					// non-null at this point it also receives the enabled state.
					if (numeric.LimitAlarmLo != null)
					{
                        numeric.LimitAlarmLo.IsEnabled.Value = item.LoIsEnabled;
                        // IsAlarmEnabled takes this single alarm's state, so the most recent
                        // IsEnabled edit of any kind decides it: disabling Lo while Hi is on sets
                        // it to false.
                        numeric.IsAlarmEnabled = item.LoIsEnabled;
					}
					return;
				case "HiIsEnabled":
					if (item.HiIsEnabled && numeric.LimitAlarmHi?.Limit == null)
						numeric.IsLimitAlarmHiEnabled = true;
					if (numeric.LimitAlarmHi != null)
					{
                        numeric.LimitAlarmHi.IsEnabled.Value = item.HiIsEnabled;
                        numeric.IsAlarmEnabled = item.HiIsEnabled;
					}
					return;
				case "LoLoIsEnabled":
					if (item.LoLoIsEnabled && numeric.LimitAlarmLoLo?.Limit == null)
						numeric.IsLimitAlarmLoLoEnabled = true;
					if (numeric.LimitAlarmLoLo != null)
					{
                        numeric.LimitAlarmLoLo.IsEnabled.Value = item.LoLoIsEnabled;
                        numeric.IsAlarmEnabled = item.LoLoIsEnabled;
					}
					return;
				case "HiHiIsEnabled":
					if (item.HiHiIsEnabled && numeric.LimitAlarmHiHi?.Limit == null)
						numeric.IsLimitAlarmHiHiEnabled = true;
					if (numeric.LimitAlarmHiHi != null)
					{
                        numeric.LimitAlarmHiHi.IsEnabled.Value = item.HiHiIsEnabled;
                        numeric.IsAlarmEnabled = item.HiHiIsEnabled;
					}
					return;
				// Freeze-alarm cases: DeadBand, FreezeTime, FreezeMessage and FreezePriority all
				// require FreezeAlarm to be non-null.
				case "DeadBand":
					if (numeric.FreezeAlarm != null)
						numeric.FreezeAlarm.DeadBand.Value = item.DeadBand;
					return;
				case "FreezeTime":
					if (numeric.FreezeAlarm != null)
						((IWatchDogAlarm)numeric.FreezeAlarm).Time.Value = item.FreezeTime;
					return;
				case "FreezeMessage":
					if (numeric.FreezeAlarm != null)
                        numeric.FreezeAlarm.Message.Value = item.FreezeMessage;
					return;
				case "FreezePriority":
					if (numeric.FreezeAlarm != null)
                        numeric.FreezeAlarm.Priority.Value = item.FreezePriority;
					return;
				case "FreezeIsEnabled":
					// For the freeze alarm the null test looks at DeadBand rather than Limit
					// before setting the tag flag.
					if (item.FreezeIsEnabled && numeric.FreezeAlarm?.DeadBand == null)
						numeric.IsFreezeAlarmEnabled = true;
					if (numeric.FreezeAlarm != null)
					{
                        numeric.FreezeAlarm.IsEnabled.Value = item.FreezeIsEnabled;
                        numeric.IsAlarmEnabled = item.FreezeIsEnabled;
					}
					return;
				// The unprefixed name "Time" maps to the watchdog alarm, not to the freeze alarm's
				// FreezeTime.
				case "Time":
					if (numeric.WatchDogAlarm != null)
						numeric.WatchDogAlarm.Time.Value = item.Time;
					return;
				case "WatchDogMessage":
					if (numeric.WatchDogAlarm != null)
                        numeric.WatchDogAlarm.Message.Value = item.WatchDogMessage;
					return;
				case "WatchDogPriority":
					if (numeric.WatchDogAlarm != null)
                        numeric.WatchDogAlarm.Priority.Value = item.WatchDogPriority;
					return;
				case "WatchDogIsEnabled":
					// The watchdog alarm's tag flag is set when the alarm or its Time is null and
					// the item asks for enabling.
					if (item.WatchDogIsEnabled && numeric.WatchDogAlarm?.Time == null)
						numeric.IsWatchDogAlarmEnabled = true;
					if (numeric.WatchDogAlarm != null)
					{
                        numeric.WatchDogAlarm.IsEnabled.Value = item.WatchDogIsEnabled;
                        numeric.IsAlarmEnabled = item.WatchDogIsEnabled;
					}
					return;
				// Deviation-alarm cases write Variance, TimeToLevelUp, message and priority only
				// when DeviationAlarm exists.
				case "Variance":
					if (numeric.DeviationAlarm != null)
						numeric.DeviationAlarm.Variance.Value = item.Variance;
					return;
				case "TimeToLevelUp":
					if (numeric.DeviationAlarm != null)
						numeric.DeviationAlarm.TimeToLevelUp.Value = item.TimeToLevelUp;
					return;
				case "DeviationMessage":
					if (numeric.DeviationAlarm != null)
                        numeric.DeviationAlarm.Message.Value = item.DeviationMessage;
					return;
				case "DeviationPriority":
					if (numeric.DeviationAlarm != null)
                        numeric.DeviationAlarm.Priority.Value = item.DeviationPriority;
					return;
				case "DeviationIsEnabled":
					// Here Variance is the member checked for null before the deviation tag flag
					// is switched on.
					if (item.DeviationIsEnabled && numeric.DeviationAlarm?.Variance == null)
						numeric.IsDeviationAlarmEnabled = true;
					if (numeric.DeviationAlarm != null)
					{
                        numeric.DeviationAlarm.IsEnabled.Value = item.DeviationIsEnabled;
                        numeric.IsAlarmEnabled = item.DeviationIsEnabled;
					}
					return;
				// The enumeration alarm carries a Name instead of a limit; its value comes from
				// item.EnumerationName.
				case "EnumerationName":
					if (numeric.EnumerationAlarm != null)
						numeric.EnumerationAlarm.Name.Value = item.EnumerationName;
					return;
				case "EnumerationIsEnabled":
					// Name is the member checked for null before IsEnumerationAlarmEnabled is set.
					if (item.EnumerationIsEnabled && numeric.EnumerationAlarm?.Name == null)
						numeric.IsEnumerationAlarmEnabled = true;
					if (numeric.EnumerationAlarm != null)
					{
                        numeric.EnumerationAlarm.IsEnabled.Value = item.EnumerationIsEnabled;
                        numeric.IsAlarmEnabled = item.EnumerationIsEnabled;
					}
					return;
			}
		}

		/// <summary>
		/// Boolean tags have two separate alarms: BooleanAlarm handles the "True" names and
		/// BooleanAlarmFalse the "False" names. Any other name does nothing.
		/// </summary>
		private static void ApplyBoolean(ITagBool boolean, TagAlarmItem item, string propertyName)
		{
			switch (propertyName)
			{
				case "TrueIsEnabled":
					// BooleanAlarm is viewed as IAlarm to read Message; a null alarm or a null
					// Message, together with an enabling edit, sets the true-alarm tag flag.
					if (item.TrueIsEnabled && ((IAlarm)boolean.BooleanAlarm)?.Message == null)
						boolean.IsBooleanAlarmTrueEnabled = true;
					if (boolean.BooleanAlarm != null)
					{
                        // As in the numeric cases, IsAlarmEnabled follows whichever of the two
                        // boolean alarms was edited last.
                        boolean.BooleanAlarm.IsEnabled.Value = item.TrueIsEnabled;
                        boolean.IsAlarmEnabled = item.TrueIsEnabled;
					}
					return;
				case "TrueMessage":
					if (boolean.BooleanAlarm != null)
                        boolean.BooleanAlarm.Message.Value = item.TrueMessage;
					return;
				case "TruePriority":
					if (boolean.BooleanAlarm != null)
                        boolean.BooleanAlarm.Priority.Value = item.TruePriority;
					return;
				case "FalseIsEnabled":
					// Same rule for the false alarm: its tag flag is only ever set here, never
					// cleared when disabling.
					if (item.FalseIsEnabled && ((IAlarm)boolean.BooleanAlarmFalse)?.Message == null)
						boolean.IsBooleanAlarmFalseEnabled = true;
					if (boolean.BooleanAlarmFalse != null)
					{
                        boolean.BooleanAlarmFalse.IsEnabled.Value = item.FalseIsEnabled;
                        boolean.IsAlarmEnabled = item.FalseIsEnabled;
					}
					return;
				case "FalseMessage":
					if (boolean.BooleanAlarmFalse != null)
                        boolean.BooleanAlarmFalse.Message.Value = item.FalseMessage;
					return;
				case "FalsePriority":
					if (boolean.BooleanAlarmFalse != null)
                        boolean.BooleanAlarmFalse.Priority.Value = item.FalsePriority;
					return;
			}
		}
	}
}
