using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        /// Drops this variable's stored copies of the changed alarm's settings and state, so the
        /// next read takes them from the alarm again. The alarm is matched by reference against
        /// each field in turn, and only the first match is handled. An alarm that matches no field
        /// changes nothing. Each block owns a fixed, contiguous run of property ids. A new alarm
        /// field needs its own run that does not overlap the others.
        /// </summary>
        private void _alarm_AlarmChanged(IAlarm alarm)
        {
            if (alarm == oCWQwwKvYJ)
            {
                // Ids 12 to 22 belong to this alarm. Each id is passed with the alarm's current
                // value for that property.
                RemoveProperty(12, oCWQwwKvYJ.Limit);
                RemoveProperty(13, oCWQwwKvYJ.IsEnabled);
                RemoveProperty(14, oCWQwwKvYJ.Message);
                RemoveProperty(15, oCWQwwKvYJ.Priority);
                RemoveProperty(16, oCWQwwKvYJ.AlarmState);
                RemoveProperty(17, oCWQwwKvYJ.LastAlarmState);
                RemoveProperty(18, oCWQwwKvYJ.Ack);
                RemoveProperty(19, oCWQwwKvYJ.StartTime);
                RemoveProperty(20, oCWQwwKvYJ.ReturnTime);
                RemoveProperty(21, oCWQwwKvYJ.AckTime);
                RemoveProperty(22, oCWQwwKvYJ.Group);
            }
            else if (alarm == pWkQQHUDrf)
            {
                // Ids 23 to 33 are laid out the same way as the block above, shifted by 11.
                RemoveProperty(23, pWkQQHUDrf.Limit);
                RemoveProperty(24, pWkQQHUDrf.IsEnabled);
                RemoveProperty(25, pWkQQHUDrf.Message);
                RemoveProperty(26, pWkQQHUDrf.Priority);
                RemoveProperty(27, pWkQQHUDrf.AlarmState);
                RemoveProperty(28, pWkQQHUDrf.LastAlarmState);
                RemoveProperty(29, pWkQQHUDrf.Ack);
                RemoveProperty(30, pWkQQHUDrf.StartTime);
                RemoveProperty(31, pWkQQHUDrf.ReturnTime);
                RemoveProperty(32, pWkQQHUDrf.AckTime);
                RemoveProperty(33, pWkQQHUDrf.Group);
            }
            else if (alarm == IWGQHB2BVc)
            {
                // Ids 34 to 44 follow the same 11-entry layout.
                RemoveProperty(34, IWGQHB2BVc.Limit);
                RemoveProperty(35, IWGQHB2BVc.IsEnabled);
                RemoveProperty(36, IWGQHB2BVc.Message);
                RemoveProperty(37, IWGQHB2BVc.Priority);
                RemoveProperty(38, IWGQHB2BVc.AlarmState);
                RemoveProperty(39, IWGQHB2BVc.LastAlarmState);
                RemoveProperty(40, IWGQHB2BVc.Ack);
                RemoveProperty(41, IWGQHB2BVc.StartTime);
                RemoveProperty(42, IWGQHB2BVc.ReturnTime);
                RemoveProperty(43, IWGQHB2BVc.AckTime);
                RemoveProperty(44, IWGQHB2BVc.Group);
            }
            else if (alarm == UXPQju9OUf)
            {
                // Ids 45 to 55 follow the same 11-entry layout.
                RemoveProperty(45, UXPQju9OUf.Limit);
                RemoveProperty(46, UXPQju9OUf.IsEnabled);
                RemoveProperty(47, UXPQju9OUf.Message);
                RemoveProperty(48, UXPQju9OUf.Priority);
                RemoveProperty(49, UXPQju9OUf.AlarmState);
                RemoveProperty(50, UXPQju9OUf.LastAlarmState);
                RemoveProperty(51, UXPQju9OUf.Ack);
                RemoveProperty(52, UXPQju9OUf.StartTime);
                RemoveProperty(53, UXPQju9OUf.ReturnTime);
                RemoveProperty(54, UXPQju9OUf.AckTime);
                RemoveProperty(55, UXPQju9OUf.Group);
            }
            else if (alarm == ehWQd6GEHD)
            {
                // This alarm has 13 entries, ids 56 to 68. It has Variance and TimeToLevelUp where
                // the blocks above have Limit, and it adds PropLastValidValue.
                RemoveProperty(56, ehWQd6GEHD.Variance);
                RemoveProperty(57, ehWQd6GEHD.TimeToLevelUp);
                RemoveProperty(58, ehWQd6GEHD.IsEnabled);
                RemoveProperty(59, ehWQd6GEHD.Message);
                RemoveProperty(60, ehWQd6GEHD.Priority);
                RemoveProperty(61, ehWQd6GEHD.AlarmState);
                RemoveProperty(62, ehWQd6GEHD.LastAlarmState);
                RemoveProperty(63, ehWQd6GEHD.Ack);
                RemoveProperty(64, ehWQd6GEHD.PropLastValidValue);
                RemoveProperty(65, ehWQd6GEHD.StartTime);
                RemoveProperty(66, ehWQd6GEHD.ReturnTime);
                RemoveProperty(67, ehWQd6GEHD.AckTime);
                RemoveProperty(68, ehWQd6GEHD.Group);
            }
            else if (alarm == XQeQuxNwhg)
            {
                // In this block the ids run DeadBand at 69 and Time at 70, so the first two calls
                // do not follow the usual ascending order. Both ids are still dropped before the
                // shared settings from 71 on.
                RemoveProperty(70, XQeQuxNwhg.Time);
                RemoveProperty(69, XQeQuxNwhg.DeadBand);
                RemoveProperty(71, XQeQuxNwhg.IsEnabled);
                RemoveProperty(72, XQeQuxNwhg.Message);
                RemoveProperty(73, XQeQuxNwhg.Priority);
                RemoveProperty(74, XQeQuxNwhg.AlarmState);
                RemoveProperty(75, XQeQuxNwhg.LastAlarmState);
                RemoveProperty(76, XQeQuxNwhg.Ack);
                RemoveProperty(77, XQeQuxNwhg.PropLastValidValue);
                RemoveProperty(78, XQeQuxNwhg.StartTime);
                RemoveProperty(79, XQeQuxNwhg.ReturnTime);
                RemoveProperty(80, XQeQuxNwhg.AckTime);
                RemoveProperty(81, XQeQuxNwhg.Group);
            }
            else if (alarm == Oa8QJqHpKP)
            {
                // This alarm has 12 entries, ids 82 to 93. It has a single Time setting before the
                // shared state entries.
                RemoveProperty(82, Oa8QJqHpKP.Time);
                RemoveProperty(83, Oa8QJqHpKP.IsEnabled);
                RemoveProperty(84, Oa8QJqHpKP.Message);
                RemoveProperty(85, Oa8QJqHpKP.Priority);
                RemoveProperty(86, Oa8QJqHpKP.AlarmState);
                RemoveProperty(87, Oa8QJqHpKP.LastAlarmState);
                RemoveProperty(88, Oa8QJqHpKP.Ack);
                RemoveProperty(89, Oa8QJqHpKP.PropLastValidValue);
                RemoveProperty(90, Oa8QJqHpKP.StartTime);
                RemoveProperty(91, Oa8QJqHpKP.ReturnTime);
                RemoveProperty(92, Oa8QJqHpKP.AckTime);
                RemoveProperty(93, Oa8QJqHpKP.Group);
            }
            else if (alarm == G8gQLjmHtm)
            {
                // This alarm's ids start at 117, not 94. Ids 94 to 116 are never dropped by this
                // handler, so a change to this alarm leaves those entries untouched.
                RemoveProperty(117, G8gQLjmHtm.Name);
                RemoveProperty(118, G8gQLjmHtm.IsEnabled);
                RemoveProperty(119, G8gQLjmHtm.Message);
                RemoveProperty(120, G8gQLjmHtm.Priority);
                RemoveProperty(121, G8gQLjmHtm.AlarmState);
                RemoveProperty(122, G8gQLjmHtm.LastAlarmState);
                RemoveProperty(123, G8gQLjmHtm.Ack);
                RemoveProperty(124, G8gQLjmHtm.StartTime);
                RemoveProperty(125, G8gQLjmHtm.ReturnTime);
                RemoveProperty(126, G8gQLjmHtm.AckTime);
                RemoveProperty(127, G8gQLjmHtm.Group);
            }
        }
    }
}
