/*
 * Exposes a numeric tag's alarm objects and routes configuration changes to them. Turning the
 * enumeration alarm on or off creates or tears down an EnumerationAlarm, then passes the same
 * value to the aggregate IsAlarmEnabled flag. Setting that flag to false recalculates it from
 * every per-kind enabled flag. CheckAlarm compares the changed property with each alarm's settings
 * in a fixed order, handles only the first alarm that matches, and passes the property to the base
 * class when none match. MAX_VALUE and MIN_VALUE return float or int bounds depending on whether
 * the tag is a TagFloat.
 */
using Kernel.Alarm;
using Kernel.Messages;
using System.Runtime.Serialization;
namespace Kernel.Tag
{
    /// <summary>
    /// classe che descrive un tag numerico base
    /// </summary>
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {

        /// <summary>
        /// Gets or sets a value indicating whether enumeration alarm enabled.
        /// </summary>
        public bool IsEnumerationAlarmEnabled
        {
            get
            {
                // With no enumeration alarm present, the getter reports false whatever else is
                // configured.
                if (mTagEnumerationAlarm is not null)
                    return this.mTagEnumerationAlarm.IsEnabled.ValueBool;
                return false;
            }
            set
            {
                if (value)
                {
                    // Each assignment of true builds a new alarm for this tag, passing true to its
                    // constructor, and registers it with InitOptional before the aggregate flag is
                    // updated.
                    this.mTagEnumerationAlarm = new EnumerationAlarm(this, true);
                    InitOptional(this.mTagEnumerationAlarm);
                }
                else if (mTagEnumerationAlarm is not null)
                {
                    // Disabling unregisters the alarm before disposing it, then clears the field
                    // so the getter reports false from here on.
                    RemoveOptional(mTagEnumerationAlarm);
                    mTagEnumerationAlarm.Dispose();
                    mTagEnumerationAlarm = null;
                }
                // Runs after the field has changed, so with false the IsAlarmEnabled override sees
                // IsEnumerationAlarmEnabled as false and bases its result only on the other alarm
                // kinds.
                IsAlarmEnabled = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether alarm enabled.
        /// </summary>
        public override bool IsAlarmEnabled
        {
            get
            {
                return base.IsAlarmEnabled;
            }
            set
            {
                // False does not force the aggregate flag off. It is replaced by an OR of all
                // per-kind flags. Example: if only the Hi limit alarm is enabled, setting false
                // still stores true in the base.
                if (value == false)
                {
                    // The non-short-circuit | reads every per-kind getter, even after one has
                    // already returned true.
                    base.IsAlarmEnabled = IsLimitAlarmHiEnabled |
                                          IsLimitAlarmLoEnabled |
                                          IsLimitAlarmHiHiEnabled |
                                          IsLimitAlarmLoLoEnabled |
                                          IsDeviationAlarmEnabled |
                                          IsFreezeAlarmEnabled |
                                          IsWatchDogAlarmEnabled |
                                          IsEnumerationAlarmEnabled;
                    return;
                }
                // True is stored directly, without checking whether any single alarm kind is
                // enabled.
                base.IsAlarmEnabled = value;
            }
        }

        /// Gets the alarm active.
        public ITagProperty AlarmActive
        {
            get { return mTagAlarmActive; }
        }

        /// Gets the limit alarm hi.
        public ILimitAlarm LimitAlarmHi
        {
            get { return mTagLimitAlarmHi; }
        }
        /// Gets the limit alarm lo.
        public ILimitAlarm LimitAlarmLo
        {
            get { return mTagLimitAlarmLo; }
        }
        /// Gets the limit alarm hi hi.
        public ILimitAlarm LimitAlarmHiHi
        {
            get { return mTagLimitAlarmHiHi; }
        }
        /// Gets the limit alarm lo lo.
        public ILimitAlarm LimitAlarmLoLo
        {
            get { return mTagLimitAlarmLoLo; }
        }
        /// <summary>
        /// Gets the max value.
        /// </summary>
        public virtual ScriptVar MAX_VALUE
        {
            get
            {
                // Only TagFloat instances get float bounds; every other numeric tag gets Int32
                // bounds, converted to ScriptVar on return. Subclasses can override this property.
                if (this is TagFloat)
                {
                    return float.MaxValue;
                }
                else {
                    return int.MaxValue;
                }
            }
        }
        /// <summary>
        /// Gets the min value.
        /// </summary>
        public virtual ScriptVar MIN_VALUE
        {
            get
            {
                if (this is TagFloat)
                {
                    // float.MinValue is the most negative finite float, not the smallest positive
                    // one.
                    return float.MinValue;
                }
                else {
                    return int.MinValue;
                }
            }
        }
        /// <summary>
        /// Gets the editor reference.
        /// </summary>
        /// <returns>The editor reference.</returns>
        public override EditorReference GetEditorReference()
        {
            // A tag with no parent gets an empty string where the parent name would go.
            if (this.GetParent() != null)
            {
                return new TagEditorReference(this.GetParent().Name, this.AtomicName, false);
            }
            else
            {
                return new TagEditorReference("", this.AtomicName, false);
            }
        }
        /// <summary>
        /// Checks the alarm.
        /// </summary>
        /// <param name="prop">The prop.</param>
        public override void CheckAlarm(ITagProperty prop)
        {
            // The order is LoLo, Lo, Hi, HiHi, deviation, freeze, watchdog, enumeration. Each
            // block returns once its alarm claims the property, so at most one alarm reacts to a
            // given change.
            if (mTagLimitAlarmLoLo is not null)
            {
                // Both sides are ITagProperty interfaces, so == is a reference comparison: only
                // the alarm's own property objects match.
                if (mTagLimitAlarmLoLo.Limit == prop || mTagLimitAlarmLoLo.IsEnabled == prop)
                {
                    // Limits are refreshed before checking, so Check works with the value that
                    // just changed.
                    mTagLimitAlarmLoLo.updateLimits();
                    // An enabled alarm is re-evaluated against the current tag value.
                    if (mTagLimitAlarmLoLo.IsEnabled.ValueBool)
                    {
                        mTagLimitAlarmLoLo.Check();
                        return;
                    }
                    // A disabled alarm that has never recorded a state is left alone.
                    if (mTagLimitAlarmLoLo.LastAlarmState is null)
                        return;
                    // A disabled alarm with a recorded state has that state toggled. If the last
                    // state was ONGOING it becomes RETURNED; any other last state becomes ONGOING.
                    if (mTagLimitAlarmLoLo.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagLimitAlarmLoLo.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagLimitAlarmLoLo.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // Same handling as LoLo, applied to the Lo limit alarm; it is reached only if LoLo did
            // not claim the property.
            if (mTagLimitAlarmLo is not null)
            {
                if (mTagLimitAlarmLo.Limit == prop || mTagLimitAlarmLo.IsEnabled == prop)
                {
                    mTagLimitAlarmLo.updateLimits();
                    if (mTagLimitAlarmLo.IsEnabled.ValueBool)
                    {
                        mTagLimitAlarmLo.Check();
                        return;
                    }
                    if (mTagLimitAlarmLo.LastAlarmState is null)
                        return;
                    if (mTagLimitAlarmLo.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagLimitAlarmLo.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagLimitAlarmLo.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // Same handling applied to the Hi limit alarm.
            if (mTagLimitAlarmHi is not null)
            {
                if (mTagLimitAlarmHi.Limit == prop || mTagLimitAlarmHi.IsEnabled == prop)
                {
                    mTagLimitAlarmHi.updateLimits();
                    if (mTagLimitAlarmHi.IsEnabled.ValueBool)
                    {
                        mTagLimitAlarmHi.Check();
                        return;
                    }
                    if (mTagLimitAlarmHi.LastAlarmState is null)
                        return;
                    if (mTagLimitAlarmHi.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagLimitAlarmHi.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagLimitAlarmHi.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // Same handling applied to the HiHi limit alarm.
            if (mTagLimitAlarmHiHi is not null)
            {
                if (mTagLimitAlarmHiHi.Limit == prop || mTagLimitAlarmHiHi.IsEnabled == prop)
                {
                    mTagLimitAlarmHiHi.updateLimits();
                    if (mTagLimitAlarmHiHi.IsEnabled.ValueBool)
                    {
                        mTagLimitAlarmHiHi.Check();
                        return;
                    }
                    if (mTagLimitAlarmHiHi.LastAlarmState is null)
                        return;
                    if (mTagLimitAlarmHiHi.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagLimitAlarmHiHi.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagLimitAlarmHiHi.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // The deviation alarm reacts to a change in its variance, its time-to-level-up, or its
            // enabled flag.
            if (mTagDeviationAlarm is not null)
            {
                if (mTagDeviationAlarm.Variance == prop ||
                    mTagDeviationAlarm.TimeToLevelUp == prop ||
                    mTagDeviationAlarm.IsEnabled == prop)
                {
                    // The deviation settings are recalculated before the enabled check, as with
                    // the limit alarms.
                    mTagDeviationAlarm.updateDeviation();
                    if (mTagDeviationAlarm.IsEnabled.ValueBool)
                    {
                        mTagDeviationAlarm.Check();
                        return;
                    }
                    if (mTagDeviationAlarm.LastAlarmState is null)
                        return;
                    if (mTagDeviationAlarm.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagDeviationAlarm.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagDeviationAlarm.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // The freeze alarm reacts to a change in its dead band, its time, or its enabled flag.
            if (mTagFreezeAlarm is not null)
            {
                if (mTagFreezeAlarm.DeadBand == prop ||
                    mTagFreezeAlarm.Time == prop ||
                    mTagFreezeAlarm.IsEnabled == prop)
                {
                    this.mTagFreezeAlarm.updateFreeze();
                    if (mTagFreezeAlarm.IsEnabled.ValueBool)
                    {
                        mTagFreezeAlarm.Check();
                        return;
                    }
                    if (mTagFreezeAlarm.LastAlarmState is null)
                        return;
                    if (mTagFreezeAlarm.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagFreezeAlarm.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagFreezeAlarm.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // The watchdog alarm reacts only to a change in its time or its enabled flag.
            if (mTagWatchDogAlarm is not null)
            {
                if (mTagWatchDogAlarm.Time == prop || mTagWatchDogAlarm.IsEnabled == prop)
                {
                    mTagWatchDogAlarm.updateWatchDog();
                    if (mTagWatchDogAlarm.IsEnabled.ValueBool)
                    {
                        mTagWatchDogAlarm.Check();
                        return;
                    }
                    if (mTagWatchDogAlarm.LastAlarmState is null)
                        return;
                    if (mTagWatchDogAlarm.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagWatchDogAlarm.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagWatchDogAlarm.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }
            // Exists only while IsEnumerationAlarmEnabled has been set to true. It reacts to a
            // change in its Name property or its enabled flag.
            if (mTagEnumerationAlarm is not null)
            {
                if (mTagEnumerationAlarm.Name == prop || mTagEnumerationAlarm.IsEnabled == prop)
                {
                    // The enumeration is refreshed before the enabled check, so Check sees the new
                    // Name.
                    mTagEnumerationAlarm.UpdateEnumeration();
                    if (mTagEnumerationAlarm.IsEnabled.ValueBool)
                    {
                        mTagEnumerationAlarm.Check();
                        return;
                    }
                    if (mTagEnumerationAlarm.LastAlarmState is null)
                        return;
                    if (mTagEnumerationAlarm.LastAlarmState.ValueInt == (int)AlarmState.ONGOING)
                        mTagEnumerationAlarm.AlarmState.ValueInt = (int)AlarmState.RETURNED;
                    else
                        mTagEnumerationAlarm.AlarmState.ValueInt = (int)AlarmState.ONGOING;
                    return;
                }
            }

            // Reached only when no alarm on this tag owns the property, including when every alarm
            // field is null.
            base.CheckAlarm(prop);
        }
    }
}
