/*
 * Copies an edited field from an alarm row in the AlarmView list onto the matching alarm
 * definition of the tag behind that row, then marks the open document as modified. The row's
 * PropertyChanged event drives it: the handler looks up the row's tag, decides whether the tag is
 * numeric or boolean, and uses the changed property's name to choose the sub-alarm and the setting
 * to write. A numeric tag can carry Hi, HiHi, Lo, LoLo, deviation, freeze, enumeration and
 * watchdog alarms, and a boolean tag carries a true alarm and a false alarm. Toggling any
 * sub-alarm's enabled switch also overwrites the tag's own IsAlarmEnabled flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace TagsEditor
{
    public partial class TView : Grid, Editors.IView, Editors.ISelectable, IDisposable
    {

        /// <summary>
        /// Handler for PropertyChanged raised by a TagAlarmItem row. Each handled property name
        /// maps to exactly one setting, which is written from the row's current value. The case
        /// labels are string literals, so renaming a property on the row type without renaming its
        /// case here means the value is no longer copied, yet the document is still marked dirty.
        /// </summary>
        public void AlarmsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Events from any other sender type are ignored, so the handler can be attached
            // without first checking what raises the event.
            var alarm = sender as Controls.TagAlarmItem;
            if (alarm == null) return;
            // A null Items collection is treated as "not found". A row that is not currently in
            // AlarmView.Items is skipped before any tag lookup is made.
            int index = AlarmView.Items != null ? AlarmView.Items.IndexOf(alarm) : -1;
            if (index < 0) return;

            // The tag is resolved from the row's TagName together with whatever GetTag returns for
            // the row's WrapperIndex. If nothing resolves, the handler returns before the document
            // is marked dirty.
            var tag = ResolveTag(alarm.TagName, GetTag(alarm.WrapperIndex));
            if (tag == null) return;
            // The numeric interface is tested first, so a tag that implemented both interfaces
            // would take the numeric branch, and its boolean alarm fields would never be written
            // here.
            var tagNumeric = tag as Kernel.Tag.ITagNumeric;

            string prop;
            if (tagNumeric != null)
            {
                // Every case below follows the same pattern: if the targeted sub-alarm object is
                // null, the case only breaks, and the row's value is dropped without an error.
                prop = args.PropertyName;
                switch(prop)
                {
                    case "HiLimit":
                        {
                            if (tagNumeric.LimitAlarmHi != null)
                                tagNumeric.LimitAlarmHi.Limit.Value = alarm.HiLimit;
                            break;
                        }
                    case "HiPriority":
                        {
                            if (tagNumeric.LimitAlarmHi != null)
                                tagNumeric.LimitAlarmHi.Priority.Value = alarm.HiPriority;
                            break;
                        }
                    // For each enabled switch, the value goes both to the sub-alarm and to the
                    // tag-wide IsAlarmEnabled. The tag-wide flag therefore follows the switch that
                    // changed most recently. For example, enabling Hi sets it to true, and a later
                    // change that disables Lo sets it to false while Hi stays enabled.
                    case "HiIsEnabled":
                        {
                            if (tagNumeric.LimitAlarmHi == null)
                                break;
                            tagNumeric.LimitAlarmHi.IsEnabled.Value = alarm.HiIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.HiIsEnabled;
                            break;
                        }
                    case "HiMessage":
                        {
                            if (tagNumeric.LimitAlarmHi != null)
                            tagNumeric.LimitAlarmHi.Message.Value = alarm.HiMessage;
                            break;
                        }
                    // The HiHi cases mirror the Hi cases but target LimitAlarmHiHi, which is
                    // checked for null on its own, so one limit alarm can exist without the other.
                    case "HiHiLimit":
                        {
                            if (tagNumeric.LimitAlarmHiHi != null)
                            tagNumeric.LimitAlarmHiHi.Limit.Value = alarm.HiHiLimit;
                            break;
                        }
                    case "HiHiPriority":
                        {
                            if (tagNumeric.LimitAlarmHiHi != null)
                                tagNumeric.LimitAlarmHiHi.Priority.Value = alarm.HiHiPriority;
                            break;
                        }
                    
                    case "HiHiMessage":
                        {
                            if (tagNumeric.LimitAlarmHiHi == null) break;
                            tagNumeric.LimitAlarmHiHi.Message.Value = alarm.HiHiMessage;
                            break;
                        }
                    case "HiHiIsEnabled":
                        {
                            if (tagNumeric.LimitAlarmHiHi == null)
                                break;
                            tagNumeric.LimitAlarmHiHi.IsEnabled.Value = alarm.HiHiIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.HiHiIsEnabled;
                            break;
                        }
                    // The Lo and LoLo limits follow the same four-setting shape as Hi and HiHi:
                    // limit, priority, message and enabled.
                    case "LoLimit":
                        {
                            if (tagNumeric.LimitAlarmLo != null)
                                tagNumeric.LimitAlarmLo.Limit.Value = alarm.LoLimit;
                            break;
                        }
                    case "LoPriority":
                        {
                            if (tagNumeric.LimitAlarmLo != null)
                                tagNumeric.LimitAlarmLo.Priority.Value = alarm.LoPriority;
                            break;
                        }
                    case "LoMessage":
                        {
                            if (tagNumeric.LimitAlarmLo != null)
                                tagNumeric.LimitAlarmLo.Message.Value = alarm.LoMessage;
                            break;
                        }
                    case "LoIsEnabled":
                        {
                            if (tagNumeric.LimitAlarmLo == null)
                                break;
                            tagNumeric.LimitAlarmLo.IsEnabled.Value = alarm.LoIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.LoIsEnabled;
                            break;
                        }
                    case "LoLoLimit":
                        {
                            if (tagNumeric.LimitAlarmLoLo != null)
                                tagNumeric.LimitAlarmLoLo.Limit.Value = alarm.LoLoLimit;
                            break;
                        }
                    case "LoLoPriority":
                        {
                            if (tagNumeric.LimitAlarmLoLo != null)
                                tagNumeric.LimitAlarmLoLo.Priority.Value = alarm.LoLoPriority;
                            break;
                        }
                    case "LoLoMessage":
                        {
                            if (tagNumeric.LimitAlarmLoLo != null)
                                tagNumeric.LimitAlarmLoLo.Message.Value = alarm.LoLoMessage;
                            break;
                        }
                    case "LoLoIsEnabled":
                        {
                            if (tagNumeric.LimitAlarmLoLo == null)
                                break;
                            tagNumeric.LimitAlarmLoLo.IsEnabled.Value = alarm.LoLoIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.LoLoIsEnabled;
                            break;
                        }
                    // The DeadBand value is written to the freeze alarm, not to a limit alarm, so
                    // it has no effect on a tag whose FreezeAlarm is null.
                    case "DeadBand":
                        {
                            if (tagNumeric.FreezeAlarm == null)
                                break;
                            tagNumeric.FreezeAlarm.DeadBand.Value = alarm.DeadBand;
                            break;
                        }
                    // The enumeration alarm exposes only a name and an enabled switch here. No
                    // priority or message cases exist for it.
                    case "EnumerationName":
                        {
                            if (tagNumeric.EnumerationAlarm == null)
                                break;
                            tagNumeric.EnumerationAlarm.Name.Value = alarm.EnumerationName;
                            break;
                        }
                    case "EnumerationIsEnabled":
                        {
                            if (tagNumeric.EnumerationAlarm == null)
                                break;
                            tagNumeric.EnumerationAlarm.IsEnabled.Value = alarm.EnumerationIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.EnumerationIsEnabled;
                            break;
                        }
                    // The deviation alarm holds two timing or size settings, TimeToLevelUp and
                    // Variance, along with the usual enabled, priority and message settings.
                    case "TimeToLevelUp":
                        {
                            if (tagNumeric.DeviationAlarm == null)
                                break;
                            tagNumeric.DeviationAlarm.TimeToLevelUp.Value = alarm.TimeToLevelUp;
                            break;
                        }
                    case "Variance":
                        {
                            if (tagNumeric.DeviationAlarm == null)
                                break;
                            tagNumeric.DeviationAlarm.Variance.Value = alarm.Variance;
                            break;
                        }
                    case "DeviationIsEnabled":
                        {
                            if (tagNumeric.DeviationAlarm == null)
                                break;
                            tagNumeric.DeviationAlarm.IsEnabled.Value = alarm.DeviationIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.DeviationIsEnabled;
                            break;
                        }
                    case "DeviationPriority":
                        {
                            if (tagNumeric.DeviationAlarm == null)
                                break;
                            tagNumeric.DeviationAlarm.Priority.Value = alarm.DeviationPriority;
                            break;
                        }
                    case "DeviationMessage":
                        {
                            if (tagNumeric.DeviationAlarm == null)
                                break;
                            tagNumeric.DeviationAlarm.Message.Value = alarm.DeviationMessage;
                            break;
                        }
                    // FreezeTime writes to FreezeAlarm.Time. The unprefixed name "Time" further
                    // down goes to the watchdog alarm instead.
                    case "FreezeTime":
                        {
                            if (tagNumeric.FreezeAlarm == null)
                                break;
                            tagNumeric.FreezeAlarm.Time.Value = alarm.FreezeTime;
                            break;
                        }
                    case "FreezeIsEnabled":
                        {
                            if (tagNumeric.FreezeAlarm == null)
                                break;
                            tagNumeric.FreezeAlarm.IsEnabled.Value = alarm.FreezeIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.FreezeIsEnabled;
                            break;
                        }
                    case "FreezePriority":
                        {
                            if (tagNumeric.FreezeAlarm == null)
                                break;
                            tagNumeric.FreezeAlarm.Priority.Value = alarm.FreezePriority;
                            break;
                        }
                    case "FreezeMessage":
                        {
                            if (tagNumeric.FreezeAlarm == null)
                                break;
                            tagNumeric.FreezeAlarm.Message.Value = alarm.FreezeMessage;
                            break;
                        }
                    // The watchdog alarm has no limit value. Its settings are priority, enabled
                    // switch, message and a time taken from the row's Time property.
                    case "WatchDogPriority":
                        {
                            if (tagNumeric.WatchDogAlarm != null)
                                tagNumeric.WatchDogAlarm.Priority.Value = alarm.WatchDogPriority;
                            break;
                        }
                    case "WatchDogIsEnabled":
                        {
                            if (tagNumeric.WatchDogAlarm == null)
                                break;
                            tagNumeric.WatchDogAlarm.IsEnabled.Value = alarm.WatchDogIsEnabled;
                            tagNumeric.IsAlarmEnabled = alarm.WatchDogIsEnabled;
                            break;
                        }
                    case "WatchDogMessage":
                        {
                            if (tagNumeric.WatchDogAlarm != null)
                                tagNumeric.WatchDogAlarm.Message.Value = alarm.WatchDogMessage;
                            break;
                        }
                    case "Time":
                        {
                            if (tagNumeric.WatchDogAlarm != null)
                                tagNumeric.WatchDogAlarm.Time.Value = alarm.Time;
                            break;
                        }
                    // Property names not listed above, including those of boolean rows arriving on
                    // a numeric tag, fall through to here and still reach the dirty flag.
                    default:
                        {
                            break;
                        }
                }//switch
            }
            else
            {
                // A tag that is neither numeric nor boolean returns here, so the document is not
                // marked dirty for it.
                var tagBool = tag as Kernel.Tag.ITagBool;
                if (tagBool == null) return;

                prop = args.PropertyName;
                switch(prop)
                {
                    // The "True" settings target BooleanAlarm and the "False" settings target
                    // BooleanAlarmFalse. Each is null-checked on its own, so a tag may define only
                    // one of them.
                    case "TrueIsEnabled":
                        {
                            if (tagBool.BooleanAlarm == null)
                                break;
                            tagBool.BooleanAlarm.IsEnabled.Value = alarm.TrueIsEnabled;
                            tagBool.IsAlarmEnabled = alarm.TrueIsEnabled;
                            break;
                        }
                    case "TrueMessage":
                        {
                            if (tagBool.BooleanAlarm != null)
                                tagBool.BooleanAlarm.Message.Value = alarm.TrueMessage;
                            break;
                        }
                    case "TruePriority":
                        {
                            if (tagBool.BooleanAlarm == null)
                                break;
                            tagBool.BooleanAlarm.Priority.Value = alarm.TruePriority;
                            break;
                        }
                    // Like the numeric switches, toggling the false alarm also overwrites the
                    // tag-wide IsAlarmEnabled with this one switch's value.
                    case "FalseIsEnabled":
                        {
                            if (tagBool.BooleanAlarmFalse == null)
                                break;
                            tagBool.BooleanAlarmFalse.IsEnabled.Value = alarm.FalseIsEnabled;
                            tagBool.IsAlarmEnabled = alarm.FalseIsEnabled;
                            break;
                        }
                    case "FalseMessage":
                        {
                            if (tagBool.BooleanAlarmFalse != null)
                                tagBool.BooleanAlarmFalse.Message.Value = alarm.FalseMessage;
                            break;
                        }
                    case "FalsePriority":
                        {
                            if (tagBool.BooleanAlarmFalse == null)
                                break;
                            tagBool.BooleanAlarmFalse.Priority.Value = alarm.FalsePriority;
                            break;
                        }
                    // Unmatched names on a boolean tag are ignored here, just as in the numeric
                    // switch.
                    default:
                        {
                            break;
                        }
                }//switch
            }
            // This is reached for every numeric or boolean tag once the row is found, whether or
            // not a value was actually written. For example, a change to HiLimit on a tag with no
            // Hi alarm still marks the document as modified.
            Document.IsDirty = true;
        }
    }
}
