/*
 * Applies one edited cell to one alarm row in Items, chosen by row index and column number.
 * Columns 1 to 30 and 119 hold numeric alarm settings and need IsNumeric. Columns 31 to 36 hold
 * boolean true/false alarms and need IsBoolean. Columns 37 and 38 hold enumeration settings, and
 * 39 and 40 hold history settings that need HasAlarm. Within each group, the value columns are
 * written only while that group's enable flag is already true, so a row's flag column must be
 * applied before its limit, message and priority columns.
 */
using AlarmsEditor;
using ConfigSuite;
using Editors;
using OPCHDAClientEditor;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Column numbers absent from the switch, such as 19 or anything above 40 except 119, fall
        /// through to default and leave the alarm unchanged. The method returns nothing and never
        /// reports whether a value was accepted.
        /// </summary>
        private void SetAlarmProperty(int childNum, int columnNum, string newValue)
        {
            // Negative row indexes are ignored instead of throwing from the indexer.
            if (childNum < 0) return;
            // An index equal to or past the end is also ignored. For example, with 3 items,
            // childNum 3 returns here.
            if (Items.Count <= childNum) return;
            var alarm = Items[childNum];
            // Items may contain null entries, and edits to those rows are dropped.
            if (alarm == null) return;
            // Each nested "if … if … else" below binds its else to the inner empty-string test.
            // Empty text therefore breaks out, and only non-empty text reaches the assignment.
            // Adding statements under the outer if needs braces to keep that pairing.
            switch (columnNum)
            {
                //loLoEnabled
                case 1:
                    // Enable flags ignore empty text, so an empty cell keeps the current flag
                    // rather than clearing it.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            // TryParse accepts "True" or "False" in any letter case, with
                            // surrounding whitespace. Any other text, such as "1" or "yes", sets s
                            // to false, which disables the LoLo alarm.
                            bool.TryParse(newValue, out var s);
                            alarm.LoLoIsEnabled = s;
                        }
                    break;
                //loLoLimit
                case 2:
                    // The limit stays a string here and is not parsed or range-checked in this
                    // method. It is written only after column 1 has enabled LoLo.
                    if (alarm.IsNumeric && alarm.LoLoIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.LoLoLimit = newValue;
                    break;
                //loLoMessage
                case 3:
                    // Unlike limits and priorities, messages have no empty-text check, so an empty
                    // cell clears the message.
                    if (alarm.IsNumeric && alarm.LoLoIsEnabled)
                        alarm.LoLoMessage = newValue;
                    break;
                //loLoPriority
                case 4:
                    // Priority follows the limit rule: it is skipped when the text is empty or
                    // LoLo is disabled.
                    if (alarm.IsNumeric && alarm.LoLoIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.LoLoPriority = newValue;
                    break;
                //loEnabled
                case 5:
                    // The Lo columns 5 to 8 repeat the LoLo pattern of columns 1 to 4, gated on
                    // LoIsEnabled.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.LoIsEnabled = s;
                        }
                    break;
                //loLimit
                case 6:
                    // This depends on LoIsEnabled as it stands when this call runs. If column 5 is
                    // processed later in the same row, this limit is lost.
                    if (alarm.IsNumeric && alarm.LoIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.LoLimit = newValue;
                    break;
                //loMessage
                case 7:
                    if (alarm.IsNumeric && alarm.LoIsEnabled)
                        alarm.LoMessage = newValue;
                    break;
                //loPriority
                case 8:
                    if (alarm.IsNumeric && alarm.LoIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.LoPriority = newValue;
                    break;
                //hiEnabled
                case 9:
                    // The Hi columns 9 to 12 follow the same flag, limit, message and priority
                    // layout.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.HiIsEnabled = s;
                        }
                    break;
                //hiLimit
                case 10:
                    if (alarm.IsNumeric && alarm.HiIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.HiLimit = newValue;
                    break;
                //hiMessage
                case 11:
                    if (alarm.IsNumeric && alarm.HiIsEnabled)
                        alarm.HiMessage = newValue;
                    break;
                //hiPriority
                case 12:
                    if (alarm.IsNumeric && alarm.HiIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.HiPriority = newValue;
                    break;
                //hiHiEnabled
                case 13:
                    // The HiHi columns 13 to 16 follow the same layout, gated on HiHiIsEnabled.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.HiHiIsEnabled = s;
                        }
                    break;
                //hiHiLimit
                case 14:
                    if (alarm.IsNumeric && alarm.HiHiIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.HiHiLimit = newValue;
                    break;
                //hiHiMessage
                case 15:
                    if (alarm.IsNumeric && alarm.HiHiIsEnabled)
                        alarm.HiHiMessage = newValue;
                    break;
                //hiHiPriority
                case 16:
                    if (alarm.IsNumeric && alarm.HiHiIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.HiHiPriority = newValue;
                    break;
                //deviationIsEnabled
                case 17:
                    // Column 17 toggles deviation, which gates columns 18, 20, 21 and also 119.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.DeviationIsEnabled = s;
                        }
                    break;
                //variance
                case 18:
                    // Variance is stored as the raw text, like the other limits.
                    if (alarm.IsNumeric && alarm.DeviationIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.Variance = newValue;
                    break;
                //deviationMessage
                case 20:
                    // Deviation messages may also be cleared with empty text.
                    if (alarm.IsNumeric && alarm.DeviationIsEnabled)
                        alarm.DeviationMessage = newValue;
                    break;
                //deviationPriority
                case 21:
                    if (alarm.IsNumeric && alarm.DeviationIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.DeviationPriority = newValue;
                    break;
                //freeze
                case 22:
                    // Column 22 sets FreezeIsEnabled, which gates four value columns, 23 to 26,
                    // instead of three.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.FreezeIsEnabled = s;
                        }
                    break;
                //deadBand
                case 23:
                    // Dead band and freeze time, in column 24, are both kept as unparsed strings.
                    if (alarm.IsNumeric && alarm.FreezeIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.DeadBand = newValue;
                    break;
                //freezeTime
                case 24:
                    if (alarm.IsNumeric && alarm.FreezeIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.FreezeTime = newValue;
                    break;
                //freezeMessage
                case 25:
                    if (alarm.IsNumeric && alarm.FreezeIsEnabled)
                        alarm.FreezeMessage = newValue;
                    break;
                //freezePriority
                case 26:
                    if (alarm.IsNumeric && alarm.FreezeIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.FreezePriority = newValue;
                    break;
                //watchDogEnabled
                case 27:
                    // Column 27 enables the watchdog, which gates Time, message and priority in
                    // columns 28 to 30.
                    if (alarm.IsNumeric)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.WatchDogIsEnabled = s;
                        }
                    break;
                //time
                case 28:
                    // Time is written to the alarm's Time property only while the watchdog is
                    // enabled.
                    if (alarm.IsNumeric && alarm.WatchDogIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.Time = newValue;
                    break;
                //watchDogMessage
                case 29:
                    if (alarm.IsNumeric && alarm.WatchDogIsEnabled)
                        alarm.WatchDogMessage = newValue;
                    break;
                //watchDogPriority
                case 30:
                    if (alarm.IsNumeric && alarm.WatchDogIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.WatchDogPriority = newValue;
                    break;
                //trueEnabled
                case 31:
                    // Boolean-tag alarms use IsBoolean instead of IsNumeric. A numeric tag ignores
                    // columns 31 to 36, and a boolean tag ignores columns 1 to 30.
                    if (alarm.IsBoolean)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            // As with the numeric flags, unparseable text disables the true-state
                            // alarm.
                            bool.TryParse(newValue, out var s);
                            alarm.TrueIsEnabled = s;
                        }
                    break;
                //trueMessage
                case 32:
                    // The true-state message accepts empty text, like every message column.
                    if (alarm.IsBoolean && alarm.TrueIsEnabled)
                        alarm.TrueMessage = newValue;
                    break;
                //truePriority
                case 33:
                    // The true-state priority is skipped on empty text or while TrueIsEnabled is
                    // false.
                    if (alarm.IsBoolean && alarm.TrueIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.TruePriority = newValue;
                    break;
                //falseEnabled
                case 34:
                    // Columns 34 to 36 mirror 31 to 33 for the false state, gated on
                    // FalseIsEnabled.
                    if (alarm.IsBoolean)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.FalseIsEnabled = s;
                        }
                    break;
                //falseMessage
                case 35:
                    if (alarm.IsBoolean && alarm.FalseIsEnabled)
                        alarm.FalseMessage = newValue;
                    break;
                //falsePriority
                case 36:
                    if (alarm.IsBoolean && alarm.FalseIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.FalsePriority = newValue;
                    break;
                //enumerationsIsEnabled
                case 37:
                    // The enumeration flag has no IsNumeric, IsBoolean or HasAlarm check, so it is
                    // applied to any non-null row.
                    if (string.IsNullOrEmpty(newValue)) break;
                    else
                    {
                        bool.TryParse(newValue, out var s);
                        alarm.EnumerationIsEnabled = s;
                    }
                    break;
                //enumerationName
                case 38:
                    // The name is checked against the alarm's own Enumerations. Nothing happens
                    // while EnumerationIsEnabled is false, so column 37 must be applied first.
                    if (alarm.EnumerationIsEnabled)
                        if (!alarm.Enumerations.Contains(newValue))
                        {
                            // A name not found in Enumerations is not kept but replaced with an
                            // empty string. For example, a misspelled name clears any earlier
                            // valid name.
                            alarm.EnumerationName = "";
                        }
                        else alarm.EnumerationName = newValue;
                    break;
                //saveAlarmHistory
                case 39:
                    // History settings need HasAlarm instead of a type or enable flag.
                    if (alarm.HasAlarm)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else
                        {
                            bool.TryParse(newValue, out var s);
                            alarm.SaveAlarmHistory = s;
                        }
                    break;
                //daysToKeep
                case 40:
                    // DaysToKeep is stored as unparsed text, and empty text leaves the current
                    // value.
                    if (alarm.HasAlarm)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.DaysToKeep = newValue;
                    break;
                //timeToLevelUp
                case 119:
                    // Column 119 sits outside the 1 to 40 range but belongs to the deviation
                    // group, so it needs both IsNumeric and DeviationIsEnabled.
                    if (alarm.IsNumeric && alarm.DeviationIsEnabled)
                        if (string.IsNullOrEmpty(newValue)) break;
                        else alarm.TimeToLevelUp = newValue;
                    break;
                // Unknown columns are silently ignored.
                default:
                    break;
            }
        }
    }
}
