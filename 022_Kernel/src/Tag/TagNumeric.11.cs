using Kernel.Alarm;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        /// Deep copy: each property and alarm is cloned with the new tag as its owner, so the copy
        /// never shares them with the source tag.
        /// </summary>
        public override object Clone()
        {
            TagNumeric ret;
            // Base clone runs first so ret exists before members are cloned against it; the fields
            // it copies may still point at the source's objects until reassigned below.
            ret = ((TagNumeric)(base.Clone()));
            // _minValue and _maxValue are cloned without a null check, so both must be set on
            // every tag or Clone throws.
            ret._minValue = ((TagProperty)(_minValue.Clone(ret)));
            ret._maxValue = ((TagProperty)(_maxValue.Clone(ret)));
            // The remaining members are optional; a null member stays as whatever the base clone
            // left in ret.
            if ((OAuQNf8Fkx != null))
            {
                ret.OAuQNf8Fkx = ((TagProperty)(OAuQNf8Fkx.Clone(ret)));
            }

            if ((oCWQwwKvYJ != null))
            {
                ret.oCWQwwKvYJ = ((LimitAlarm)(oCWQwwKvYJ.Clone(ret)));
            }

            if ((pWkQQHUDrf != null))
            {
                ret.pWkQQHUDrf = ((LimitAlarm)(pWkQQHUDrf.Clone(ret)));
            }

            if ((Oa8QJqHpKP != null))
            {
                ret.Oa8QJqHpKP = ((WatchDogAlarm)(Oa8QJqHpKP.Clone(ret)));
            }

            if ((XQeQuxNwhg != null))
            {
                ret.XQeQuxNwhg = ((FreezeAlarm)(XQeQuxNwhg.Clone(ret)));
            }

            if ((ehWQd6GEHD != null))
            {
                ret.ehWQd6GEHD = ((DeviationAlarm)(ehWQd6GEHD.Clone(ret)));
            }

            if ((IWGQHB2BVc != null))
            {
                ret.IWGQHB2BVc = ((LimitAlarm)(IWGQHB2BVc.Clone(ret)));
            }

            if ((UXPQju9OUf != null))
            {
                ret.UXPQju9OUf = ((LimitAlarm)(UXPQju9OUf.Clone(ret)));
            }

            if ((knUQ5at4on != null))
            {
                ret.knUQ5at4on = ((TagProperty)(knUQ5at4on.Clone(ret)));
            }

            if ((G8gQLjmHtm != null))
            {
                ret.G8gQLjmHtm = ((EnumerationAlarm)(G8gQLjmHtm.Clone(ret)));
            }

            return ret;
        }

        /// <summary>
        /// Fills an already created ret with the same owned copies Clone makes; keep the two member
        /// lists identical when adding a field.
        /// </summary>
        public object initClone(TagNumeric ret)
        {
            base.initClone(ret);
            ret._minValue = ((TagProperty)(_minValue.Clone(ret)));
            ret._maxValue = ((TagProperty)(_maxValue.Clone(ret)));
            if ((OAuQNf8Fkx != null))
            {
                ret.OAuQNf8Fkx = ((TagProperty)(OAuQNf8Fkx.Clone(ret)));
            }

            if ((oCWQwwKvYJ != null))
            {
                ret.oCWQwwKvYJ = ((LimitAlarm)(oCWQwwKvYJ.Clone(ret)));
            }

            if ((pWkQQHUDrf != null))
            {
                ret.pWkQQHUDrf = ((LimitAlarm)(pWkQQHUDrf.Clone(ret)));
            }

            if ((Oa8QJqHpKP != null))
            {
                ret.Oa8QJqHpKP = ((WatchDogAlarm)(Oa8QJqHpKP.Clone(ret)));
            }

            if ((XQeQuxNwhg != null))
            {
                ret.XQeQuxNwhg = ((FreezeAlarm)(XQeQuxNwhg.Clone(ret)));
            }

            if ((ehWQd6GEHD != null))
            {
                ret.ehWQd6GEHD = ((DeviationAlarm)(ehWQd6GEHD.Clone(ret)));
            }

            if ((IWGQHB2BVc != null))
            {
                ret.IWGQHB2BVc = ((LimitAlarm)(IWGQHB2BVc.Clone(ret)));
            }

            if ((UXPQju9OUf != null))
            {
                ret.UXPQju9OUf = ((LimitAlarm)(UXPQju9OUf.Clone(ret)));
            }

            if ((knUQ5at4on != null))
            {
                ret.knUQ5at4on = ((TagProperty)(knUQ5at4on.Clone(ret)));
            }

            if ((G8gQLjmHtm != null))
            {
                ret.G8gQLjmHtm = ((EnumerationAlarm)(G8gQLjmHtm.Clone(ret)));
            }

            // Returns the same ret it was given, typed as object.
            return ret;
        }
    }
}
