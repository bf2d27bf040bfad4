/*
 * Validates writes to a numeric tag's value, its min/max limits and its alarm-active flag, and
 * writes the tag's configuration as a row of strings with matching column headers. ValueChanging
 * rejects values outside _minValue.._maxValue, logs an error naming the tag and its parent, and
 * can mark quality as limited. MinMaxValueChanging rejects a new limit that would leave the
 * current value outside the range. NumParams, GetParams and GetHeader are kept in step: each
 * counts, writes or labels the four fixed columns and then the columns of each enabled alarm, in
 * the same order.
 */
using System;
using ConfigSuite;
using Internationalization = ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using ServiceCommonTypes.Tags;

namespace Kernel.Tag
{
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        /// <summary>
        ///     Event which will be raised if a leave value has to check
        /// </summary>
        /// <param name="sender">Sender of Event</param>
        /// <param name="index">Index for value defining the value witch is valuable of leave</param>
        /// <param name="newValue">Value to check</param>
        /// <returns>true if leave value is valid</returns>
        public bool ValueChanging(ITagProperty sender, int index, object newValue)
        {
            double value = Convert.ToDouble(newValue);

            // The bound is exclusive: with a maximum of 100, a write of 100 passes and 100.5 is
            // rejected.
            if (value > _maxValue.ValueReal)
            {
                string componentName = string.Empty;

                if (_parent != null)
                    componentName = _parent.Name;

                string tagName = Name.ValueString;

                // Names containing '/' are reformatted by TagKey.FormatTagNameNormalCase before
                // they go into the message.
                if (tagName.Contains("/"))
                    tagName = TagKey.FormatTagNameNormalCase(tagName);

                var me_outStruct = new MessageData(Internationalization.StringTable.MaxValueMessage + "'" + tagName + "'", componentName);

                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, me_outStruct);

                // Quality and timestamp change only when the sender asks for quality updates and
                // the quality is not already UncertainHighLimited, so repeated too-high writes
                // keep the first timestamp.
                if (sender.UpdateQuality && Quality.ValueInt != (byte) TagQuality.UncertainHighLimited)
                {
                    Quality.ValueInt = (byte) TagQuality.UncertainHighLimited;
                    Timestamp.Value = DateTime.Now;
                }

                // Returning false rejects the write; the stored value is not touched here.
                return false;
            }

            // Checked only after the upper bound, so a value above the maximum always reports the
            // high-limit case.
            if (value < _minValue.ValueReal)
            {
                string messageComponent = string.Empty;

                if (_parent != null)
                    messageComponent = _parent.Name;

                string tagName = Name.ValueString;

                if (tagName.Contains("/"))
                    tagName = TagKey.FormatTagNameNormalCase(tagName);

                var me_outStruct = new MessageData(Internationalization.StringTable.MinValueMessage + "'" + tagName + "'", messageComponent);

                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, me_outStruct);

                // Same rule as the high case, with UncertainLowLimited.
                if (sender.UpdateQuality && Quality.ValueInt != (byte) TagQuality.UncertainLowLimited)
                {
                    Quality.ValueInt = (byte) TagQuality.UncertainLowLimited;
                    Timestamp.Value = DateTime.Now;
                }

                return false;
            }

            // value unchanged: only the quality has to be refreshed
            if (sender.UpdateQuality && value == Value.ValueReal && Quality.ValueInt != (byte) TagQuality.Good)
            {
                // Good is restored only when the written value equals the current one.
                Quality.ValueInt = (byte) TagQuality.Good;
                Timestamp.Value = DateTime.Now;
            }

            // A different in-range value is accepted without changing quality or timestamp here.
            return true;
        }

        /// <summary>
        /// Event handles the min max changing of the leave value
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="index">index of sent value</param>
        /// <param name="newValue">new value which is sent</param>
        /// <returns>true if value is legal</returns>
        public bool MinMaxValueChanging(ITagProperty sender, int index, object newValue)
        {
            double value = Convert.ToDouble(newValue);

            // Only index 0 is range-checked; any other index goes straight to setting quality
            // Good.
            if (index == 0)
            {
                // Compared by reference: a change from MaxValue is a new maximum, and a change
                // from any other sender is treated as a new minimum. With a current value of 50, a
                // maximum of 40 or a minimum of 60 is rejected.
                if (sender == MaxValue)
                {
                    if (value < Value.ValueReal)
                    {
                        if (Quality.ValueInt != (byte) TagQuality.Bad)
                        {
                            // Unlike ValueChanging, this ignores sender.UpdateQuality and leaves
                            // the timestamp unchanged.
                            Quality.ValueInt = (byte) TagQuality.Bad;
                        }

                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, Internationalization.StringTable.MinChangedValueMessage + NameInternal);
                        return false;
                    }
                }
                else if (value > Value.ValueReal)
                {
                    if (Quality.ValueInt != (byte) TagQuality.Bad)
                    {
                        Quality.ValueInt = (byte) TagQuality.Bad;
                    }
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, Internationalization.StringTable.MaxChangedValueMessage + NameInternal);
                    return false;
                }
            }

            // Any accepted limit change sets quality Good, even if it was limited or Bad before.
            if (Quality.ValueInt != (byte) TagQuality.Good)
            {
                Quality.ValueInt = (byte) TagQuality.Good;
            }

            return true;
        }

        /// <summary>
        /// The alarm active value is Changing;
        /// </summary>
        /// <param name="sender">Sender of Event</param>
        /// <param name="index">Index for value defining the value witch is Changing</param>
        /// <param name="newValue">To check</param>
        /// <returns>true if alarm active changing value is valid</returns>
        public bool AlarmActiveChanging(ITagProperty sender, int index, object newValue)
        {
            bool newBoolValue;
            bool tagStatus;

            // The alarm status is scanned before the input is parsed, whatever the input is.
            tagStatus = ScanAlarmStatus();

            // Boolean.TryParse accepts only "true" or "false", in any case; "1" or "on" makes the
            // write fail.
            if (!Boolean.TryParse(newValue.ToString(), out newBoolValue))
                return false;

            // The write is accepted only when it matches the currently scanned alarm status.
            return newBoolValue == tagStatus;
        }

        /// <summary>
        /// Obtain the number of parameters
        /// </summary>
        protected override byte NumParams
        {
            get
            {
                // The 4 covers min, max, engineering units and setpoint. Example: a base of 5 plus
                // enabled LoLo and Hi alarms with 3 parameters each gives 5 + 4 + 3 + 3 = 15. The
                // byte cast wraps any total above 255.
                return (byte)(base.NumParams + 4 +
                (IsLimitAlarmLoLoEnabled ? _limitAlarmLoLo.NumParams : 0) +
                               (IsLimitAlarmLoEnabled ? _limitAlarmLo.NumParams : 0) +
                               (IsLimitAlarmHiEnabled ? _limitAlarmHi.NumParams : 0) +
                               (IsLimitAlarmHiHiEnabled ? _limitAlarmHiHi.NumParams : 0) +
                               (IsDeviationAlarmEnabled ? _deviationAlarm.NumParams : 0) +
                               (IsFreezeAlarmEnabled ? _freezeAlarm.NumParams : 0) +
                               (IsWatchDogAlarmEnabled ? _watchdogAlarm.NumParams : 0));
            }
        }

        /// <summary>
        ///     Generate a row
        /// </summary>
        /// <param name="sl">ref StringLine </param>
        protected override void GetParams(StringLine sl)
        {
            // Base columns come first, then the four fixed ones, in the same order as the headers
            // written by GetHeader.
            base.GetParams(sl);
            sl.Add(_minValue.ValueString);
            sl.Add(_maxValue.ValueString);
            sl.Add(_engUnits.ValueString);
            sl.Add(_setpoint.ValueString);

            // Enabled alarms append their parameters in the order LoLo, Lo, Hi, HiHi, deviation,
            // freeze, watchdog, which matches NumParams and GetHeader.
            if (IsLimitAlarmLoLoEnabled)
                _limitAlarmLoLo.GetParams(sl);

            if (IsLimitAlarmLoEnabled)
                _limitAlarmLo.GetParams(sl);

            if (IsLimitAlarmHiEnabled)
                _limitAlarmHi.GetParams(sl);

            if (IsLimitAlarmHiHiEnabled)
                _limitAlarmHiHi.GetParams(sl);

            if (IsDeviationAlarmEnabled)
                _deviationAlarm.GetParams(sl);

            if (IsFreezeAlarmEnabled)
                _freezeAlarm.GetParams(sl);

            if (IsWatchDogAlarmEnabled)
                _watchdogAlarm.GetParams(sl);
        }

        /// <summary>
        ///     Generate the columns headers dynamlically
        /// </summary>
        /// <param name="sl">ref StringLine </param>
        protected override void GetHeader(StringLine sl)
        {
            // The header order must mirror GetParams so that each label sits above its value.
            base.GetHeader(sl);
            sl.Add(Internationalization.StringTable.TagNumeric_Header_MinValue);
            sl.Add(Internationalization.StringTable.TagNumeric_Header_MaxValue);
            sl.Add(Internationalization.StringTable.TagNumeric_Header_EngUnits);
            sl.Add(Internationalization.StringTable.DisplayName_SetPoint);
            // The same enable checks as GetParams are used, so a disabled alarm adds neither
            // headers nor values.
            if (IsLimitAlarmLoLoEnabled)
                _limitAlarmLoLo.GetHeader(sl);

            if (IsLimitAlarmLoEnabled)
                _limitAlarmLo.GetHeader(sl);

            if (IsLimitAlarmHiEnabled)
                _limitAlarmHi.GetHeader(sl);

            if (IsLimitAlarmHiHiEnabled)
                _limitAlarmHiHi.GetHeader(sl);

            if (IsDeviationAlarmEnabled)
                _deviationAlarm.GetHeader(sl);

            if (IsFreezeAlarmEnabled)
                _freezeAlarm.GetHeader(sl);

            if (IsWatchDogAlarmEnabled)
                _watchdogAlarm.GetHeader(sl);
        }
    }
}
