/*
 * Reacts to a change in one of the tag's alarm objects by finding which alarm field raised it and
 * passing each of that alarm's properties to RemoveProperty under a fixed numeric id. Each of the
 * eight alarm fields owns a contiguous block of ids: LoLo 12 to 22, Lo 23 to 33, Hi 34 to 44, HiHi
 * 45 to 55, deviation 56 to 68, freeze 69 to 81, watchdog 82 to 93 and enumeration 117 to 127. Ids
 * 94 to 116 are not used by this handler.
 */
using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        /// The parameter is typed as the interface IAlarm, so the comparisons below are reference
        /// comparisons and an alarm matches only the exact instance stored in a field. An alarm
        /// that matches no field falls through every branch and nothing is removed.
        /// </summary>
        private void _alarm_AlarmChanged(IAlarm alarm)
        {
            // The chain is else-if, so at most one branch runs; if one instance sat in two fields,
            // only the earlier branch would fire.
            if (alarm == _limitAlarmLoLo)
            {
                // Each limit alarm block is eleven ids wide: Limit first, then enable flag,
                // message, priority, current and last state, acknowledgement, the three timestamps
                // and group, in that order.
                RemoveProperty(12, _limitAlarmLoLo.Limit);
                RemoveProperty(13, _limitAlarmLoLo.IsEnabled);
                RemoveProperty(14, _limitAlarmLoLo.Message);
                RemoveProperty(15, _limitAlarmLoLo.Priority);
                RemoveProperty(16, _limitAlarmLoLo.AlarmState);
                RemoveProperty(17, _limitAlarmLoLo.LastAlarmState);
                RemoveProperty(18, _limitAlarmLoLo.Ack);
                RemoveProperty(19, _limitAlarmLoLo.StartTime);
                RemoveProperty(20, _limitAlarmLoLo.ReturnTime);
                RemoveProperty(21, _limitAlarmLoLo.AckTime);
                RemoveProperty(22, _limitAlarmLoLo.Group);
            }
            else if (alarm == _limitAlarmLo)
            {
                // Same layout as the LoLo block shifted by 11, so Lo's Limit is 12 + 11 = 23 and
                // its Group is 33.
                RemoveProperty(23, _limitAlarmLo.Limit);
                RemoveProperty(24, _limitAlarmLo.IsEnabled);
                RemoveProperty(25, _limitAlarmLo.Message);
                RemoveProperty(26, _limitAlarmLo.Priority);
                RemoveProperty(27, _limitAlarmLo.AlarmState);
                RemoveProperty(28, _limitAlarmLo.LastAlarmState);
                RemoveProperty(29, _limitAlarmLo.Ack);
                RemoveProperty(30, _limitAlarmLo.StartTime);
                RemoveProperty(31, _limitAlarmLo.ReturnTime);
                RemoveProperty(32, _limitAlarmLo.AckTime);
                RemoveProperty(33, _limitAlarmLo.Group);
            }
            else if (alarm == _limitAlarmHi)
            {
                // Hi continues the sequence at 34 and ends with Group at 44.
                RemoveProperty(34, _limitAlarmHi.Limit);
                RemoveProperty(35, _limitAlarmHi.IsEnabled);
                RemoveProperty(36, _limitAlarmHi.Message);
                RemoveProperty(37, _limitAlarmHi.Priority);
                RemoveProperty(38, _limitAlarmHi.AlarmState);
                RemoveProperty(39, _limitAlarmHi.LastAlarmState);
                RemoveProperty(40, _limitAlarmHi.Ack);
                RemoveProperty(41, _limitAlarmHi.StartTime);
                RemoveProperty(42, _limitAlarmHi.ReturnTime);
                RemoveProperty(43, _limitAlarmHi.AckTime);
                RemoveProperty(44, _limitAlarmHi.Group);
            }
            else if (alarm == _limitAlarmHiHi)
            {
                // HiHi occupies 45 to 55, the last of the four limit blocks.
                RemoveProperty(45, _limitAlarmHiHi.Limit);
                RemoveProperty(46, _limitAlarmHiHi.IsEnabled);
                RemoveProperty(47, _limitAlarmHiHi.Message);
                RemoveProperty(48, _limitAlarmHiHi.Priority);
                RemoveProperty(49, _limitAlarmHiHi.AlarmState);
                RemoveProperty(50, _limitAlarmHiHi.LastAlarmState);
                RemoveProperty(51, _limitAlarmHiHi.Ack);
                RemoveProperty(52, _limitAlarmHiHi.StartTime);
                RemoveProperty(53, _limitAlarmHiHi.ReturnTime);
                RemoveProperty(54, _limitAlarmHiHi.AckTime);
                RemoveProperty(55, _limitAlarmHiHi.Group);
            }
            else if (alarm == _deviationAlarm)
            {
                // The deviation block is thirteen ids wide: Variance and TimeToLevelUp take the
                // place of the single Limit, and PropLastValidValue at 64 sits between Ack and
                // StartTime.
                RemoveProperty(56, _deviationAlarm.Variance);
                RemoveProperty(57, _deviationAlarm.TimeToLevelUp);
                RemoveProperty(58, _deviationAlarm.IsEnabled);
                RemoveProperty(59, _deviationAlarm.Message);
                RemoveProperty(60, _deviationAlarm.Priority);
                RemoveProperty(61, _deviationAlarm.AlarmState);
                RemoveProperty(62, _deviationAlarm.LastAlarmState);
                RemoveProperty(63, _deviationAlarm.Ack);
                RemoveProperty(64, _deviationAlarm.PropLastValidValue);
                RemoveProperty(65, _deviationAlarm.StartTime);
                RemoveProperty(66, _deviationAlarm.ReturnTime);
                RemoveProperty(67, _deviationAlarm.AckTime);
                RemoveProperty(68, _deviationAlarm.Group);
            }
            else if (alarm == _freezeAlarm)
            {
                // Time is passed with id 70 and DeadBand with 69, so the call order here does not
                // follow the id order; each property keeps its own id regardless of where its call
                // sits.
                RemoveProperty(70, _freezeAlarm.Time);
                RemoveProperty(69, _freezeAlarm.DeadBand);
                RemoveProperty(71, _freezeAlarm.IsEnabled);
                RemoveProperty(72, _freezeAlarm.Message);
                RemoveProperty(73, _freezeAlarm.Priority);
                RemoveProperty(74, _freezeAlarm.AlarmState);
                RemoveProperty(75, _freezeAlarm.LastAlarmState);
                RemoveProperty(76, _freezeAlarm.Ack);
                RemoveProperty(77, _freezeAlarm.PropLastValidValue);
                RemoveProperty(78, _freezeAlarm.StartTime);
                RemoveProperty(79, _freezeAlarm.ReturnTime);
                RemoveProperty(80, _freezeAlarm.AckTime);
                RemoveProperty(81, _freezeAlarm.Group);
            }
            else if (alarm == _watchdogAlarm)
            {
                // Watchdog has only Time ahead of the shared members, which makes its block twelve
                // ids wide, 82 to 93.
                RemoveProperty(82, _watchdogAlarm.Time);
                RemoveProperty(83, _watchdogAlarm.IsEnabled);
                RemoveProperty(84, _watchdogAlarm.Message);
                RemoveProperty(85, _watchdogAlarm.Priority);
                RemoveProperty(86, _watchdogAlarm.AlarmState);
                RemoveProperty(87, _watchdogAlarm.LastAlarmState);
                RemoveProperty(88, _watchdogAlarm.Ack);
                RemoveProperty(89, _watchdogAlarm.PropLastValidValue);
                RemoveProperty(90, _watchdogAlarm.StartTime);
                RemoveProperty(91, _watchdogAlarm.ReturnTime);
                RemoveProperty(92, _watchdogAlarm.AckTime);
                RemoveProperty(93, _watchdogAlarm.Group);
            }
            else if (alarm == _enumerationAlarm)
            {
                // The enumeration block jumps to 117 and starts with Name; like the limit blocks
                // it has no last-valid-value entry, giving eleven ids up to 127.
                RemoveProperty(117, _enumerationAlarm.Name);
                RemoveProperty(118, _enumerationAlarm.IsEnabled);
                RemoveProperty(119, _enumerationAlarm.Message);
                RemoveProperty(120, _enumerationAlarm.Priority);
                RemoveProperty(121, _enumerationAlarm.AlarmState);
                RemoveProperty(122, _enumerationAlarm.LastAlarmState);
                RemoveProperty(123, _enumerationAlarm.Ack);
                RemoveProperty(124, _enumerationAlarm.StartTime);
                RemoveProperty(125, _enumerationAlarm.ReturnTime);
                RemoveProperty(126, _enumerationAlarm.AckTime);
                RemoveProperty(127, _enumerationAlarm.Group);
            }
        }
    }
}
