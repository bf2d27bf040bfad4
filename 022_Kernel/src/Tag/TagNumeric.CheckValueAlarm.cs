/*
 * Checks the numeric tag's alarms and keeps an "alarm active" property in step with their states.
 * CheckValueAlarm runs Check on each alarm whose own enable flag is set, then calls
 * UpdateAlarmActive, which writes the result of HasActiveAlarm into that property. HasActiveAlarm
 * reads every alarm field whether or not it is enabled, and counts a null alarm as inactive.
 * Dispose removes change handlers, then disposes and clears each owned alarm and helper object
 * before calling the base class and setting the disposed flag.
 */
using ProtoBuf;
using System.Collections.Generic;
using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// Tag abstrait permettant de présenter un élément numérique dans l'application Monarch
    /// </summary>
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        /// Gets the <c>Alarm.StandardDeviationAlarm.DeviationAlarm</c> object.
        /// </summary>
        public IDeviationAlarm DeviationAlarm => _deviationAlarm;

        /// <summary>
        /// Gets the <c>WatchDogAlarm</c> object.
        /// </summary>
        public IWatchDogAlarm WatchDogAlarm => _watchDogAlarm;

        /// <summary>
        /// Gets the <c>Alarm.FreezeAlarm.FreezeAlarm</c> object.
        /// </summary>
        public IFreezeAlarm FreezeAlarm => _freezeAlarm;

        /// <summary>
        /// Gets the <c>Alarm.EnumerationAlarm.EnumerationAlarm</c> object.
        /// </summary>
        public IEnumerationAlarm EnumerationAlarm => _enumerationAlarm;

        #region Methods

        /// <summary>
        /// Check alarm
        /// </summary>
        protected override void CheckValueAlarm()
        {
            // When the tag-wide switch is off, no alarm is checked and the active flag is not
            // refreshed, so it keeps its last value.
            if (!IsAlarmEnabled)
                return;

            // A disabled alarm is skipped here but keeps whatever state it last had, and
            // HasActiveAlarm still reads that state.
            if (IsLimitAlarmLoLoEnabled) LimitAlarmLoLo.Check();
            if (IsLimitAlarmLoEnabled) LimitAlarmLo.Check();
            if (IsLimitAlarmHiEnabled) LimitAlarmHi.Check();
            if (IsLimitAlarmHiHiEnabled) LimitAlarmHiHi.Check();

            if (IsDeviationAlarmEnabled) DeviationAlarm.Check();

            if (IsFreezeAlarmEnabled) FreezeAlarm.Check();

            if (IsWatchDogAlarmEnabled) WatchDogAlarm.Check();

            if (IsEnumerationAlarmEnabled) EnumerationAlarm.Check();

            // Runs after every enabled Check so the flag reflects the states just computed.
            UpdateAlarmActive();
        }

        /// <summary>
        /// Update IsAlarmActive property
        /// </summary>
        public void UpdateAlarmActive()
        {
            // A tag without an active-flag property has nothing to update, so HasActiveAlarm is
            // not evaluated at all.
            if (_isAlarmActive == null)
                return;
            var val = HasActiveAlarm();
            _isAlarmActive.Value = val;
        }

        #endregion

        /// <summary>
        /// Feed retentive properties
        /// </summary>
        /// <param name="listValue"></param>
        /// <param name="listParam"></param>
        public override void feedRetentiveLists(System.Collections.Generic.List<ITagProperty> listValue,
            System.Collections.Generic.List<ITagProperty> listParam)
        {
            // Adds nothing beyond the base behaviour; numeric properties are sorted only through
            // IsPropParam.
            base.feedRetentiveLists(listValue, listParam);
        }

        /// <summary>
        /// Returns a value indicating if the property is param or value.
        /// </summary>
        /// <param name="prop">The property to check.</param>
        /// <returns><c>true</c> if the property is param.</returns>
        protected override bool IsPropParam(ITagProperty prop)
        {
            // Compares by reference, so only these three property instances count as parameters;
            // every other property, Value included, is treated as a value.
            return prop == MinValue || prop == MaxValue || prop == EngUnits;
        }

        private bool HasActiveAlarm()
        {
            // Returns true at the first active alarm in the order HiHi, Hi, LoLo, Lo, deviation,
            // freeze, watchdog, enumeration. It returns false only when all eight are null or in a
            // non-active state.
            if (IsActive(_limitAlarmHiHi))
                return true;
            if (IsActive(_limitAlarmHi))
                return true;
            if (IsActive(_limitAlarmLoLo))
                return true;
            if (IsActive(_limitAlarmLo))
                return true;
            if (IsActive(_deviationAlarm))
                return true;
            if (IsActive(_freezeAlarm))
                return true;
            return IsActive(_watchDogAlarm) ? true : IsActive(_enumerationAlarm);
        }

        private bool IsActive(AbstractAlarm c)
        {
            if (c == null)
                return false;
            // ActiveUnack and ActiveAck both give true, so acknowledging an alarm does not clear
            // the tag's active flag; any other state gives false.
            return (c.AlarmStateEnum == EnumAlarmState.ActiveUnack) ? true : (c.AlarmStateEnum == EnumAlarmState.ActiveAck);
        }

        /// <summary>
        /// Dispose tag
        /// </summary>
        /// <param name="disposing"></param>
        public override void Dispose(bool disposing)
        {
            // A repeated call returns here, so handlers are not unregistered and objects are not
            // disposed twice.
            if (_disposed)
                return;

            if (disposing)
            {
                // Value only loses its ValueChanging handler here; it is neither disposed nor
                // cleared.
                if (Value != null)
                    Value.UnregisterOnChanging(ValueChanging);

                // Each owned object is disposed and then set to null. Afterwards, properties such
                // as DeviationAlarm return null, and IsActive treats these alarms as inactive.
                if (_maxValue != null)
                {
                    _maxValue.UnregisterOnChanging(MinMaxValueChanging);
                    _maxValue.Dispose();
                    _maxValue = null;
                }

                if (_minValue != null)
                {
                    _minValue.UnregisterOnChanging(MinMaxValueChanging);
                    _minValue.Dispose();
                    _minValue = null;
                }

                if (_auxiliaryObjectA != null)
                {
                    _auxiliaryObjectA.Dispose();
                    _auxiliaryObjectA = null;
                }

                if (_auxiliaryObjectB != null)
                {
                    _auxiliaryObjectB.Dispose();
                    _auxiliaryObjectB = null;
                }

                if (_limitAlarmHiHi != null)
                {
                    _limitAlarmHiHi.Dispose();
                    _limitAlarmHiHi = null;
                }

                if (_limitAlarmHi != null)
                {
                    _limitAlarmHi.Dispose();
                    _limitAlarmHi = null;
                }

                if (_limitAlarmLoLo != null)
                {
                    _limitAlarmLoLo.Dispose();
                    _limitAlarmLoLo = null;
                }

                if (_limitAlarmLo != null)
                {
                    _limitAlarmLo.Dispose();
                    _limitAlarmLo = null;
                }

                if (_deviationAlarm != null)
                {
                    _deviationAlarm.Dispose();
                    _deviationAlarm = null;
                }

                if (_watchDogAlarm != null)
                {
                    _watchDogAlarm.Dispose();
                    _watchDogAlarm = null;
                }

                if (_freezeAlarm != null)
                {
                    _freezeAlarm.Dispose();
                    _freezeAlarm = null;
                }

                if (_enumerationAlarm != null)
                {
                    _enumerationAlarm.Dispose();
                    _enumerationAlarm = null;
                }

                // The active-flag property is the third whose handler is removed before disposal,
                // along with min and max.
                if (_isAlarmActive != null)
                {
                    _isAlarmActive.UnregisterOnChanging(AlarmActiveChanging);
                    _isAlarmActive.Dispose();
                    _isAlarmActive = null;
                }
            }

            // Base disposal runs whether disposing is true or false, and the disposed flag is set
            // only after it returns.
            base.Dispose(disposing);
            _disposed = true;
        }
    }
}
