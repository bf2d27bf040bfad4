/*
 * Registers, for a numeric tag, the alarm property descriptors this alarm item needs.
 * BuildAlarmProperties returns at once on a null tag, calls InitializeNumericAlarmProperties, then
 * checks each alarm kind's flag on this item together with the tag's matching alarm object. For
 * every kind whose flag is true and whose alarm object exists, it builds ten GAlarmTagProperty
 * entries and adds them to _ParameterDic under a fixed power-of-two key. Each entry pairs the
 * tag's property index for "<Type>.<Name>" with a name and two flags. Kinds that fail either test
 * add nothing, so _ParameterDic ends up holding only enabled alarms the tag actually has.
 */
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable,
                                      IComparable, IDisposable, ScreenTagDic
    {
        /// <summary>
        /// Handles the kinds in a fixed order (LoLo, Lo, Hi, HiHi, Deviation, Freeze, WatchDog,
        /// Enumeration), so lists are added to _ParameterDic in that order. It returns nothing, so
        /// a caller can tell which kinds were taken only from the keys present afterwards.
        /// </summary>
        private void BuildAlarmProperties(ITagNumeric tag)
        {
            // A null tag leaves _ParameterDic untouched, and InitializeNumericAlarmProperties is
            // not called either.
            if (tag == null) return;

            // Holds each kind's flag in turn. As a bool? it may lack a value, and only the
            // Enumeration branch tests for that.
            bool? isEnabled;
            // Reassigned to a new list for every kind that is added, so each key in _ParameterDic
            // gets its own list instance rather than a shared one.
            List<GAlarmTagProperty> list;

            // Called after the null check and before any flag is read, so any state it sets on
            // this item is already in place when LoLo through Enumeration are read below.
            InitializeNumericAlarmProperties(tag);

            //--
            isEnabled = LoLo;
            // The flag must have a value here, because .Value on a null bool? throws
            // InvalidOperationException. A null LimitAlarmLoLo skips this kind even when the flag
            // is true.
            if (isEnabled.Value && tag.LimitAlarmLoLo != null)
            {
                // Ten descriptors in a fixed order. Each index comes from the tag's lookup of
                // "<alarm Type>.<Name>", and the second argument repeats the name after the dot,
                // with ACK written as Ack. The two booleans follow one pattern for every kind:
                // State, LastState, StartTime, ReturnTime, AckTime and Ack get false, true; Group
                // gets true, true; Priority, Message and IsEnabled get true, false.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 1 marks LoLo. The keys used in this method are 1, 2, 4, 8, 16, 32, 64 and
                // 512, each a distinct bit, so any set of them ORs to a unique value. For example,
                // LoLo with Hi gives 1 | 4 = 5.
                _ParameterDic.Add(1, list);
            }

            // Same pattern as LoLo, now driven by the Lo flag.
            isEnabled = Lo;
            // Needs both a valued, true Lo flag and a non-null LimitAlarmLo.
            if (isEnabled.Value && tag.LimitAlarmLo != null)
            {
                // Indices are looked up from LimitAlarmLo.Type, so they point at the Lo alarm's
                // properties even though the names in the second argument match the LoLo list.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 2 marks Lo.
                _ParameterDic.Add(2, list);
            }

            //--
            isEnabled = Hi;
            // Needs both a valued, true Hi flag and a non-null LimitAlarmHi.
            if (isEnabled.Value && tag.LimitAlarmHi != null)
            {
                // Indices are looked up from LimitAlarmHi.Type, with the same ten names and flag
                // pattern as above.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 4 marks Hi.
                _ParameterDic.Add(4, list);
            }

            // HiHi is the last of the four limit alarms and reads its own flag.
            isEnabled = HiHi;
            // Needs both a valued, true HiHi flag and a non-null LimitAlarmHiHi.
            if (isEnabled.Value && tag.LimitAlarmHiHi != null)
            {
                // Indices are looked up from LimitAlarmHiHi.Type.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 8 marks HiHi, completing the four limit bits 1, 2, 4 and 8, which sum to 15.
                _ParameterDic.Add(8, list);
            }

            //--
            isEnabled = Deviation;
            // Uses the tag's DeviationAlarm object rather than a limit alarm, with the same null
            // check and .Value rule.
            if (isEnabled.Value && tag.DeviationAlarm != null)
            {
                // Indices are looked up from DeviationAlarm.Type, with the same ten names and flag
                // pattern.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 16 marks Deviation.
                _ParameterDic.Add(16, list);
            }

            //--
            isEnabled = Freeze;
            // Needs both a valued, true Freeze flag and a non-null FreezeAlarm.
            if (isEnabled.Value && tag.FreezeAlarm != null)
            {
                // Indices are looked up from FreezeAlarm.Type.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 32 marks Freeze.
                _ParameterDic.Add(32, list);
            }

            //--
            isEnabled = WatchDog;
            // Needs both a valued, true WatchDog flag and a non-null WatchDogAlarm.
            if (isEnabled.Value && tag.WatchDogAlarm != null)
            {
                // Indices are looked up from WatchDogAlarm.Type.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 64 marks WatchDog, the last kind whose lookup names use "<Type>.<Name>".
                _ParameterDic.Add(64, list);
            }

            //--
            isEnabled = Enumeration;
            // The only branch that tests HasValue first. A null Enumeration flag therefore skips
            // this kind instead of throwing, and the && short-circuit means .Value is read only
            // when a value exists.
            if (isEnabled.HasValue && isEnabled.Value && tag.EnumerationAlarm != null)
            {
                // Lookup names here put "Enumeration" directly after the type text with no dot,
                // then the property name. The form is "<Type>Enumeration.State" rather than
                // "<Type>.State" as in the other kinds, so the same Type text gives different
                // indices here.
                list = new List<GAlarmTagProperty>
                {
                    //State
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.State"), "State", false, true),
                    //LastState
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.LastState"), "LastState", false, true),
                    //StartTime
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.StartTime"), "StartTime", false, true),
                    //ReturnTime
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.ReturnTime"), "ReturnTime", false, true),
                    //AckTime
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.AckTime"), "AckTime", false, true),
                    //ACK
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Ack"), "Ack", false, true),
                    //Group
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Group"), "Group", true, true),
                    //Priority
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Priority"), "Priority", true, false),
                    //Message
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Message"), "Message", true, false),
                    //IsEnabled
                    new(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.IsEnabled"), "IsEnabled", true, false)
                };
                // Key 512 marks Enumeration, the last kind added. Keys 128 and 256 are not used in
                // this method, so the bits set here never include them.
                _ParameterDic.Add(512, list);
            }
        }
    }
}
