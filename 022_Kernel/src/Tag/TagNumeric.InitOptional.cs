/*
 * Registers the properties of each alarm attached to a numeric tag under fixed numeric keys via
 * AddProperty, then calls initProperties on those alarms whose IsEnabled value is true. The alarm
 * argument picks which alarms are processed: null processes every non-null alarm field, while a
 * specific instance processes only the field holding that same reference. Each alarm kind owns a
 * contiguous key block: limit alarms 1 to 4 use 12–22, 23–33, 34–44 and 45–55, variance 56–68,
 * dead band 69–81, time 82–93 and named 117–127.
 */
using Newtonsoft.Json;
using System.Runtime.Versioning;
using Kernel.Alarm;

namespace Kernel.Tag
{
	public abstract partial class TagNumeric : AbstractTag, ITagNumeric
	{
		/// <summary>
		/// Passing one alarm instance touches only its own block. For example,
		/// InitOptional(_limitAlarm3) registers keys 34 through 44 and skips every other block. If
		/// the same object sits in two fields, both blocks run.
		/// </summary>
		public void InitOptional(IAlarm alarm)
		{
			// The cast to object makes == compare references, so any operator overload on the
			// alarm type is not used in this match.
			if (_limitAlarm1 != null && ((object)_limitAlarm1 == alarm || alarm == null))
			{
				// Key order inside a block follows the same pattern for each limit alarm: Limit
				// first, then IsEnabled, Message, Priority, the two state values, Ack, the three
				// times and Group.
				AddProperty(12, _limitAlarm1.Limit);
				AddProperty(13, _limitAlarm1.IsEnabled);
				AddProperty(14, _limitAlarm1.Message);
				AddProperty(15, _limitAlarm1.Priority);
				AddProperty(16, _limitAlarm1.AlarmState);
				AddProperty(17, _limitAlarm1.LastAlarmState);
				AddProperty(18, _limitAlarm1.Ack);
				AddProperty(19, _limitAlarm1.StartTime);
				AddProperty(20, _limitAlarm1.ReturnTime);
				AddProperty(21, _limitAlarm1.AckTime);
				AddProperty(22, _limitAlarm1.Group);
				// All properties are added before this check, so a disabled alarm is still
				// registered but initProperties is not run on it. IsEnabled is read once, at the
				// moment InitOptional is called.
				if (_limitAlarm1.IsEnabled.ValueBool)
				{
					_limitAlarm1.initProperties(this);
				}
			}

			// The second limit alarm starts at key 23, directly after the first alarm's Group key
			// 22. Each limit block spans eleven keys.
			if (_limitAlarm2 != null && ((object)_limitAlarm2 == alarm || alarm == null))
			{
				AddProperty(23, _limitAlarm2.Limit);
				AddProperty(24, _limitAlarm2.IsEnabled);
				AddProperty(25, _limitAlarm2.Message);
				AddProperty(26, _limitAlarm2.Priority);
				AddProperty(27, _limitAlarm2.AlarmState);
				AddProperty(28, _limitAlarm2.LastAlarmState);
				AddProperty(29, _limitAlarm2.Ack);
				AddProperty(30, _limitAlarm2.StartTime);
				AddProperty(31, _limitAlarm2.ReturnTime);
				AddProperty(32, _limitAlarm2.AckTime);
				AddProperty(33, _limitAlarm2.Group);
				if (_limitAlarm2.IsEnabled.ValueBool)
				{
					_limitAlarm2.initProperties(this);
				}
			}

			if (_limitAlarm3 != null && ((object)_limitAlarm3 == alarm || alarm == null))
			{
				AddProperty(34, _limitAlarm3.Limit);
				AddProperty(35, _limitAlarm3.IsEnabled);
				AddProperty(36, _limitAlarm3.Message);
				AddProperty(37, _limitAlarm3.Priority);
				AddProperty(38, _limitAlarm3.AlarmState);
				AddProperty(39, _limitAlarm3.LastAlarmState);
				AddProperty(40, _limitAlarm3.Ack);
				AddProperty(41, _limitAlarm3.StartTime);
				AddProperty(42, _limitAlarm3.ReturnTime);
				AddProperty(43, _limitAlarm3.AckTime);
				AddProperty(44, _limitAlarm3.Group);
				if (_limitAlarm3.IsEnabled.ValueBool)
				{
					_limitAlarm3.initProperties(this);
				}
			}

			// The fourth limit alarm's block ends at 55, and the variance block starts at 56.
			if (_limitAlarm4 != null && ((object)_limitAlarm4 == alarm || alarm == null))
			{
				AddProperty(45, _limitAlarm4.Limit);
				AddProperty(46, _limitAlarm4.IsEnabled);
				AddProperty(47, _limitAlarm4.Message);
				AddProperty(48, _limitAlarm4.Priority);
				AddProperty(49, _limitAlarm4.AlarmState);
				AddProperty(50, _limitAlarm4.LastAlarmState);
				AddProperty(51, _limitAlarm4.Ack);
				AddProperty(52, _limitAlarm4.StartTime);
				AddProperty(53, _limitAlarm4.ReturnTime);
				AddProperty(54, _limitAlarm4.AckTime);
				AddProperty(55, _limitAlarm4.Group);
				if (_limitAlarm4.IsEnabled.ValueBool)
				{
					_limitAlarm4.initProperties(this);
				}
			}

			// The variance block has thirteen keys instead of eleven. It adds Variance and
			// TimeToLevelUp at the front and PropLastValidValue between Ack and StartTime.
			if (_varianceAlarm != null && ((object)_varianceAlarm == alarm || alarm == null))
			{
				AddProperty(56, _varianceAlarm.Variance);
				AddProperty(57, _varianceAlarm.TimeToLevelUp);
				AddProperty(58, _varianceAlarm.IsEnabled);
				AddProperty(59, _varianceAlarm.Message);
				AddProperty(60, _varianceAlarm.Priority);
				AddProperty(61, _varianceAlarm.AlarmState);
				AddProperty(62, _varianceAlarm.LastAlarmState);
				AddProperty(63, _varianceAlarm.Ack);
				AddProperty(64, _varianceAlarm.PropLastValidValue);
				AddProperty(65, _varianceAlarm.StartTime);
				AddProperty(66, _varianceAlarm.ReturnTime);
				AddProperty(67, _varianceAlarm.AckTime);
				AddProperty(68, _varianceAlarm.Group);
				if (_varianceAlarm.IsEnabled.ValueBool)
				{
					_varianceAlarm.initProperties(this);
				}
			}

			// The dead band block follows the same thirteen-key layout as the variance block, with
			// DeadBand and Time in the first two slots.
			if (_deadBandAlarm != null && ((object)_deadBandAlarm == alarm || alarm == null))
			{
				AddProperty(69, _deadBandAlarm.DeadBand);
				AddProperty(70, _deadBandAlarm.Time);
				AddProperty(71, _deadBandAlarm.IsEnabled);
				AddProperty(72, _deadBandAlarm.Message);
				AddProperty(73, _deadBandAlarm.Priority);
				AddProperty(74, _deadBandAlarm.AlarmState);
				AddProperty(75, _deadBandAlarm.LastAlarmState);
				AddProperty(76, _deadBandAlarm.Ack);
				AddProperty(77, _deadBandAlarm.PropLastValidValue);
				AddProperty(78, _deadBandAlarm.StartTime);
				AddProperty(79, _deadBandAlarm.ReturnTime);
				AddProperty(80, _deadBandAlarm.AckTime);
				AddProperty(81, _deadBandAlarm.Group);
				if (_deadBandAlarm.IsEnabled.ValueBool)
				{
					_deadBandAlarm.initProperties(this);
				}
			}

			// The time alarm has twelve keys: Time plus PropLastValidValue on top of the common
			// set. It ends at 93, and this method assigns nothing between 94 and 116.
			if (_timeAlarm != null && ((object)_timeAlarm == alarm || alarm == null))
			{
				AddProperty(82, _timeAlarm.Time);
				AddProperty(83, _timeAlarm.IsEnabled);
				AddProperty(84, _timeAlarm.Message);
				AddProperty(85, _timeAlarm.Priority);
				AddProperty(86, _timeAlarm.AlarmState);
				AddProperty(87, _timeAlarm.LastAlarmState);
				AddProperty(88, _timeAlarm.Ack);
				AddProperty(89, _timeAlarm.PropLastValidValue);
				AddProperty(90, _timeAlarm.StartTime);
				AddProperty(91, _timeAlarm.ReturnTime);
				AddProperty(92, _timeAlarm.AckTime);
				AddProperty(93, _timeAlarm.Group);
				if (_timeAlarm.IsEnabled.ValueBool)
				{
					_timeAlarm.initProperties(this);
				}
			}

			// These two early returns apply the same null and reference test used by the blocks
			// above. Any code added after the named alarm block would therefore be skipped
			// whenever this alarm is absent or not selected.
			if (_namedAlarm == null)
			{
				return;
			}

			if ((object)_namedAlarm != alarm && alarm != null)
			{
				return;
			}

			// The named alarm stores Name in the first slot, where the limit alarms store Limit.
			AddProperty(117, _namedAlarm.Name);
			AddProperty(118, _namedAlarm.IsEnabled);
			AddProperty(119, _namedAlarm.Message);
			AddProperty(120, _namedAlarm.Priority);
			AddProperty(121, _namedAlarm.AlarmState);
			AddProperty(122, _namedAlarm.LastAlarmState);
			AddProperty(123, _namedAlarm.Ack);
			AddProperty(124, _namedAlarm.StartTime);
			AddProperty(125, _namedAlarm.ReturnTime);
			AddProperty(126, _namedAlarm.AckTime);
			AddProperty(127, _namedAlarm.Group);
			if (_namedAlarm.IsEnabled.ValueBool)
			{
				_namedAlarm.initProperties(this);
			}
		}
	}
}
