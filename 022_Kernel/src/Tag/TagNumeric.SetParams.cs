/*
 * Loads a numeric tag's settings from a parsed configuration line after the base tag's fields,
 * then lets each enabled alarm read its own fields in a fixed order. It also copies the event
 * handlers of the min, max, units and setpoint values from another numeric tag.
 */
using Kernel.Helpers;
using ProtoBuf;
using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
	{
		protected override void SetParams(StringLine sl)
		{
			base.SetParams(sl);
			string text = sl.GetElement(0);
			// When element 0 fails the type check, only the base fields are applied.
			if (!IsTypeCompatible(text))
			{
				return;
			}

			// Numeric fields follow the base tag's NumParams elements in order: min, max, units,
			// setpoint.
			string minText = sl.GetElement(base.NumParams);
			// For IIntegerTag tags, a min that is not a whole number becomes int.MinValue,
			// so the range stays open at the low end.
			if (this is IIntegerTag && !int.TryParse(minText, out _))
			{
				minText = int.MinValue.ToString();
			}
			_minValue.ValueString = minText;

			string maxText = sl.GetElement(base.NumParams + 1);
			if (this is IIntegerTag && !int.TryParse(maxText, out _))
			{
				maxText = int.MaxValue.ToString();
			}
			_maxValue.ValueString = maxText;

			_engUnits.ValueString = sl.GetElement(base.NumParams + 2);
			_setpoint.ValueString = sl.GetElement(base.NumParams + 3);

			// Each enabled alarm reads from index and moves it past its own NumParams. A disabled
			// alarm takes no slots. With base NumParams 5 and a LoLo alarm of 3, Lo starts at 12.
			int index = base.NumParams + 4;
			if (IsLimitAlarmLoLoEnabled)
			{
				_limitAlarmLoLo.SetParams(sl, index);
				index += _limitAlarmLoLo.NumParams;
			}
			if (IsLimitAlarmLoEnabled)
			{
				_limitAlarmLo.SetParams(sl, index);
				index += _limitAlarmLo.NumParams;
			}
			if (IsLimitAlarmHiEnabled)
			{
				_limitAlarmHi.SetParams(sl, index);
				index += _limitAlarmHi.NumParams;
			}
			if (IsLimitAlarmHiHiEnabled)
			{
				_limitAlarmHiHi.SetParams(sl, index);
				index += _limitAlarmHiHi.NumParams;
			}
			if (IsDeviationAlarmEnabled)
			{
				_deviationAlarm.SetParams(sl, index);
				index += _deviationAlarm.NumParams;
			}
			if (IsFreezeAlarmEnabled)
			{
				_freezeAlarm.SetParams(sl, index);
				index += _freezeAlarm.NumParams;
			}
			if (IsWatchDogAlarmEnabled)
			{
				_watchdogAlarm.SetParams(sl, index);
			}
		}

		internal override void CopyProperties(AbstractTag tag)
		{
			base.CopyProperties(tag);
			// For a tag that is not a TagNumeric, only the base properties are copied.
			TagNumeric tagNumeric = tag as TagNumeric;
			if (tagNumeric == null)
			{
				return;
			}
			_minValue.CopyEvents(tagNumeric._minValue);
			_maxValue.CopyEvents(tagNumeric._maxValue);
			_engUnits.CopyEvents(tagNumeric._engUnits);
			_setpoint.CopyEvents(tagNumeric._setpoint);
		}
	}
}
