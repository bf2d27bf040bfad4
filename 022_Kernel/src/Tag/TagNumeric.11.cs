/*
 * Copies a numeric tag along with its property objects and alarms, passing the new tag to each
 * member's Clone so that every copy is built against the new tag rather than the source. Clone
 * gets the new instance from the base class and then copies the members. initClone does the same
 * copying into an instance the caller has already created, after the base class has filled in its
 * own part. Both methods copy the same fields in the same order, so a field added to one has to be
 * added to the other.
 */
using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        public override object Clone()
        {
            TagNumeric ret;
            // The cast assumes base.Clone returns a TagNumeric; any other result throws
            // InvalidCastException.
            ret = ((TagNumeric)(base.Clone()));
            // Minimum and maximum are copied without a null check, so both must be set on the
            // source; if either is null, this throws NullReferenceException.
            ret._minValue = ((TagProperty)(_minValue.Clone(ret)));
            ret._maxValue = ((TagProperty)(_maxValue.Clone(ret)));
            // Optional members are copied only when present. When one is null, the copy keeps
            // whatever base.Clone gave that field.
            if ((_engUnits != null))
            {
                ret._engUnits = ((TagProperty)(_engUnits.Clone(ret)));
            }

            if ((_limitAlarmLoLo != null))
            {
                ret._limitAlarmLoLo = ((LimitAlarm)(_limitAlarmLoLo.Clone(ret)));
            }

            if ((_limitAlarmLo != null))
            {
                ret._limitAlarmLo = ((LimitAlarm)(_limitAlarmLo.Clone(ret)));
            }

            if ((_watchdogAlarm != null))
            {
                ret._watchdogAlarm = ((WatchDogAlarm)(_watchdogAlarm.Clone(ret)));
            }

            if ((_freezeAlarm != null))
            {
                ret._freezeAlarm = ((FreezeAlarm)(_freezeAlarm.Clone(ret)));
            }

            if ((_deviationAlarm != null))
            {
                ret._deviationAlarm = ((DeviationAlarm)(_deviationAlarm.Clone(ret)));
            }

            if ((_limitAlarmHi != null))
            {
                ret._limitAlarmHi = ((LimitAlarm)(_limitAlarmHi.Clone(ret)));
            }

            if ((_limitAlarmHiHi != null))
            {
                ret._limitAlarmHiHi = ((LimitAlarm)(_limitAlarmHiHi.Clone(ret)));
            }

            if ((_setpoint != null))
            {
                ret._setpoint = ((TagProperty)(_setpoint.Clone(ret)));
            }

            if ((_enumerationAlarm != null))
            {
                ret._enumerationAlarm = ((EnumerationAlarm)(_enumerationAlarm.Clone(ret)));
            }

            return ret;
        }

        /// <summary>
        /// Fills the caller's ret in place and returns that same instance as object. ret must not
        /// be null.
        /// </summary>
        public object initClone(TagNumeric ret)
        {
            base.initClone(ret);
            // Same precondition as in Clone: minimum and maximum must be non-null on the source.
            ret._minValue = ((TagProperty)(_minValue.Clone(ret)));
            ret._maxValue = ((TagProperty)(_maxValue.Clone(ret)));
            if ((_engUnits != null))
            {
                ret._engUnits = ((TagProperty)(_engUnits.Clone(ret)));
            }

            if ((_limitAlarmLoLo != null))
            {
                ret._limitAlarmLoLo = ((LimitAlarm)(_limitAlarmLoLo.Clone(ret)));
            }

            if ((_limitAlarmLo != null))
            {
                ret._limitAlarmLo = ((LimitAlarm)(_limitAlarmLo.Clone(ret)));
            }

            if ((_watchdogAlarm != null))
            {
                ret._watchdogAlarm = ((WatchDogAlarm)(_watchdogAlarm.Clone(ret)));
            }

            if ((_freezeAlarm != null))
            {
                ret._freezeAlarm = ((FreezeAlarm)(_freezeAlarm.Clone(ret)));
            }

            if ((_deviationAlarm != null))
            {
                ret._deviationAlarm = ((DeviationAlarm)(_deviationAlarm.Clone(ret)));
            }

            if ((_limitAlarmHi != null))
            {
                ret._limitAlarmHi = ((LimitAlarm)(_limitAlarmHi.Clone(ret)));
            }

            if ((_limitAlarmHiHi != null))
            {
                ret._limitAlarmHiHi = ((LimitAlarm)(_limitAlarmHiHi.Clone(ret)));
            }

            if ((_setpoint != null))
            {
                ret._setpoint = ((TagProperty)(_setpoint.Clone(ret)));
            }

            // The last optional member. Because ret comes back typed as object, callers cast it
            // back to use it.
            if ((_enumerationAlarm != null))
            {
                ret._enumerationAlarm = ((EnumerationAlarm)(_enumerationAlarm.Clone(ret)));
            }

            return ret;
        }
    }
}
