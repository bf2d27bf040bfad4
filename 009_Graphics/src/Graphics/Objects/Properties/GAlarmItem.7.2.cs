/*
 * For a numeric tag, this code builds a table of alarm property bindings and stores it in the
 * shared alarmProperties collection. It is part of the ScreenTagDic region of the partial
 * GAlarmItem class. After a null check and a call to InitializeNumericAlarmProperties, it walks
 * eight alarm kinds in turn: LoLo, Lo, Hi, HiHi, Deviation, Freeze, WatchDog and Enumeration. For
 * each kind whose flag on this item is set and whose alarm object exists on the tag, it resolves
 * ten property indices on the tag by name. It adds that list under a kind-specific integer key.
 * Kinds that are switched off or absent on the tag get no entry, so this method adds at most eight
 * lists to alarmProperties.
 */
using Graphics.Helpers;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using Window = System.Windows.Window;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, Kernel.Helpers.ScreenTagDic
    {
        #region ScreenTagDic
        /// <summary>
        /// Each alarm-kind block below is independent. One kind being switched off or missing on
        /// the tag does not stop later kinds from being checked and added. The blocks share nothing
        /// except the tag they read from and the alarmProperties collection they write into.
        /// </summary>
        private void BuildNumericAlarmProperties(ITagNumeric tag)
        {
            #region check

            // The early return comes before the initialization call, so a null tag leaves
            // alarmProperties exactly as it was and InitializeNumericAlarmProperties is not run.
            if (tag == null)
                return;

            #endregion
            // Runs before any block adds to alarmProperties, so whatever it sets up from the tag
            // is in place first. Keep it ahead of the blocks if the method is reordered.
            InitializeNumericAlarmProperties(tag);

            #region LoLo

            // Both conditions are needed. The item's LoLo flag selects the kind, and the null
            // check on LimitAlarmLoLo keeps the Type reads in the list below from dereferencing an
            // alarm the tag does not have.
            if (LoLo.Value && tag.LimitAlarmLoLo != null)
            {
                // Ten entries, each pairing the index that tag.GetPropertyIndex returns for the
                // key "{Type}.Field" with a name and two flags. For a Type that formats as T, the
                // first entry looks up "T.State". The flags follow a fixed pattern: State through
                // Ack use false, true; Group uses true, true; Priority, Message and IsEnabled use
                // true, false. State, LastState and IsEnabled are string literals rather than
                // nameof(IAlarm...), so renaming an IAlarm member does not update them.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLoLo.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                // Keyed by the AlarmFields.LoLo member cast to int, which is the same integer key
                // space the literal keys further down use.
                alarmProperties.Add((int)AlarmFields.LoLo, props);
            }


            #endregion

            #region Lo
            // Same layout as LoLo, stored under AlarmFields.Lo.
            if (Lo.Value && tag.LimitAlarmLo != null)
            {
                // Built like the LoLo list but with LimitAlarmLo.Type as the key prefix, so every
                // lookup resolves against the Lo alarm's properties on the tag.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmLo.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                alarmProperties.Add((int)AlarmFields.Lo, props);
            }
            #endregion

            #region Hi
            // Same layout as LoLo, stored under AlarmFields.Hi.
            if (Hi.Value && tag.LimitAlarmHi != null)
            {
                // The prefix comes from LimitAlarmHi.Type. Entry names, order and flags match the
                // other seven lists, so a change to one layout should be mirrored in all of them
                // to keep the tables parallel.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHi.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                alarmProperties.Add((int)AlarmFields.Hi, props);
            }
            #endregion

            #region HiHi

            // Same layout as LoLo, stored under AlarmFields.HiHi.
            if (HiHi.Value && tag.LimitAlarmHiHi != null)
            {
                // Uses LimitAlarmHiHi.Type as the prefix. The guard above ensures LimitAlarmHiHi
                // is non-null before these ten lookups read its Type.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.LimitAlarmHiHi.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                alarmProperties.Add((int)AlarmFields.HiHi, props);
            }
            #endregion

            #region Deviation

            // Deviation uses the same two-part guard as the limit alarms: the item's Deviation
            // flag, and a non-null DeviationAlarm on the tag.
            if (Deviation.Value && tag.DeviationAlarm != null)
            {
                // Same ten keys and flags, prefixed with DeviationAlarm.Type. For a Type that
                // formats as T, the Priority entry looks up "T.Priority".
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.DeviationAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                // From here on the keys are integer literals rather than AlarmFields members: 16
                // for deviation, 32 for freeze, 64 for watchdog and 512 for enumeration.
                alarmProperties.Add(16, props);
            }
            #endregion

            #region Freeze
            // Freeze is added only when the item's Freeze flag is set and the tag carries a
            // FreezeAlarm. Otherwise no key 32 entry is created.
            if (Freeze.Value && tag.FreezeAlarm != null)
            {
                // Prefix comes from FreezeAlarm.Type; the rest of the layout is unchanged from the
                // lists above.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.FreezeAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                alarmProperties.Add(32, props);
            }
            #endregion

            #region WatchDog

            // Watchdog follows the same guard: its flag on this item plus a non-null WatchDogAlarm
            // on the tag.
            if (WatchDog.Value && tag.WatchDogAlarm != null)
            {
                // Ten lookups prefixed with WatchDogAlarm.Type, in the same order and with the
                // same flags as the other kinds.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>()
                {
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.WatchDogAlarm.Type}.IsEnabled"), "IsEnabled", true, false)
                };

                // Stored under key 64. Each block uses a different key, so the lists for different
                // kinds never share an entry.
                alarmProperties.Add(64, props);
            }
            #endregion

            #region Enumeration

            // Enumeration is tested with HasValue before Value, so an unset Enumeration skips this
            // block just like false does. The tag must also carry an EnumerationAlarm.
            if (Enumeration.HasValue && Enumeration.Value && tag.EnumerationAlarm != null)
            {
                // These keys insert the word Enumeration straight after the Type, with no dot in
                // between. For a Type that formats as T, the State lookup uses
                // "TEnumeration.State" rather than "T.State". Names, order and flags otherwise
                // match the other lists.
                List<GAlarmTagProperty> props = new List<GAlarmTagProperty>(){
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.State"), "State", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.LastState"), "LastState", false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.StartTime"), nameof(IAlarm.StartTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.ReturnTime"), nameof(IAlarm.ReturnTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.AckTime"), nameof(IAlarm.AckTime), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Ack"), nameof(IAlarm.Ack), false, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Group"), nameof(IAlarm.Group), true, true),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Priority"), nameof(IAlarm.Priority), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.Message"), nameof(IAlarm.Message), true, false),
                    new GAlarmTagProperty(tag.GetPropertyIndex($"{tag.EnumerationAlarm.Type}Enumeration.IsEnabled"), "IsEnabled", true, false)
                };

                // Stored under 512, the last key this method can add; after this block the method
                // returns with no further changes.
                alarmProperties.Add(512, props);
            }

            #endregion
        }
        #endregion
    }
}
