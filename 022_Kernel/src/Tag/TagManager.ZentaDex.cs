using System;
using System.Collections.Generic;
using System.Linq;
using Kernel.Alarm;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// What the script function libraries (057 SVAlarms, SVTags, SVHistory) ask of the tags where no
    /// viewer runs (in the runtime, the server side of the viewer's calls, 033 TagsService), written
    /// from those callers: a tag's alarms switched and configured, the tags and alarms
    /// found by alarm state, properties changed by name, data types copied, the elements of the
    /// dynamic vectors added with their properties, a tag's communication and simulation.
    /// </summary>
    public partial class TagManager
    {
        // The communication a tag had before its simulation started, given back when it stops.
        private static readonly Dictionary<string, object> commBeforeSimulation = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        #region Alarms of a tag

        public static void EnableLoLo(string tag, double limit) { EnableLimit(tag, AlarmFields.LoLo, limit, null, null); }

        public static void EnableLoLo(string tag, double limit, string message, int priority) { EnableLimit(tag, AlarmFields.LoLo, limit, message, priority); }

        public static void DisableLoLo(string tag) { SwitchAlarm(tag, AlarmFields.LoLo, false); }

        public static void EnableLo(string tag, double limit) { EnableLimit(tag, AlarmFields.Lo, limit, null, null); }

        public static void EnableLo(string tag, double limit, string message, int priority) { EnableLimit(tag, AlarmFields.Lo, limit, message, priority); }

        public static void DisableLo(string tag) { SwitchAlarm(tag, AlarmFields.Lo, false); }

        public static void EnableHi(string tag, double limit) { EnableLimit(tag, AlarmFields.Hi, limit, null, null); }

        public static void EnableHi(string tag, double limit, string message, int priority) { EnableLimit(tag, AlarmFields.Hi, limit, message, priority); }

        public static void DisableHi(string tag) { SwitchAlarm(tag, AlarmFields.Hi, false); }

        public static void EnableHiHi(string tag, double limit) { EnableLimit(tag, AlarmFields.HiHi, limit, null, null); }

        public static void EnableHiHi(string tag, double limit, string message, int priority) { EnableLimit(tag, AlarmFields.HiHi, limit, message, priority); }

        public static void DisableHiHi(string tag) { SwitchAlarm(tag, AlarmFields.HiHi, false); }

        public static void EnableDeviation(string tag, double variance, int timeToLevelUp) { EnableDeviation(tag, variance, timeToLevelUp, null, null); }

        public static void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int priority) { EnableDeviation(tag, variance, timeToLevelUp, message, (int?)priority); }

        public static void DisableDeviation(string tag) { SwitchAlarm(tag, AlarmFields.Deviation, false); }

        public static void EnableFreeze(string tag, double deadband, int time) { EnableFreeze(tag, deadband, time, null, null); }

        public static void EnableFreeze(string tag, double deadband, int time, string message, int priority) { EnableFreeze(tag, deadband, time, message, (int?)priority); }

        public static void DisableFreeze(string tag) { SwitchAlarm(tag, AlarmFields.Freeze, false); }

        public static void EnableWatchDog(string tag, int time) { EnableWatchDog(tag, time, null, null); }

        public static void EnableWatchDog(string tag, int time, string message, int priority) { EnableWatchDog(tag, time, message, (int?)priority); }

        public static void DisableWatchDog(string tag) { SwitchAlarm(tag, AlarmFields.WatchDog, false); }

        public static void EnableBooleanTrue(string tag) { Configure(SwitchAlarm(tag, AlarmFields.True, true), null, null); }

        public static void EnableBooleanTrue(string tag, string message, int priority) { Configure(SwitchAlarm(tag, AlarmFields.True, true), message, priority); }

        public static void DisableBooleanTrue(string tag) { SwitchAlarm(tag, AlarmFields.True, false); }

        public static void EnableBooleanFalse(string tag) { Configure(SwitchAlarm(tag, AlarmFields.False, true), null, null); }

        public static void EnableBooleanFalse(string tag, string message, int priority) { Configure(SwitchAlarm(tag, AlarmFields.False, true), message, priority); }

        public static void DisableBooleanFalse(string tag) { SwitchAlarm(tag, AlarmFields.False, false); }

        private static void EnableLimit(string tag, AlarmFields field, double limit, string message, int? priority)
        {
            ILimitAlarm alarm = SwitchAlarm(tag, field, true) as ILimitAlarm;
            if (alarm == null)
                return;
            alarm.Limit.ValueReal = limit;
            Configure(alarm, message, priority);
        }

        private static void EnableDeviation(string tag, double variance, int timeToLevelUp, string message, int? priority)
        {
            IDeviationAlarm alarm = SwitchAlarm(tag, AlarmFields.Deviation, true) as IDeviationAlarm;
            if (alarm == null)
                return;
            alarm.Variance.ValueReal = variance;
            alarm.TimeToLevelUp.ValueInt = timeToLevelUp;
            Configure(alarm, message, priority);
        }

        private static void EnableFreeze(string tag, double deadband, int time, string message, int? priority)
        {
            IFreezeAlarm alarm = SwitchAlarm(tag, AlarmFields.Freeze, true) as IFreezeAlarm;
            if (alarm == null)
                return;
            alarm.DeadBand.ValueReal = deadband;
            alarm.Time.ValueInt = time;
            Configure(alarm, message, priority);
        }

        private static void EnableWatchDog(string tag, int time, string message, int? priority)
        {
            IWatchDogAlarm alarm = SwitchAlarm(tag, AlarmFields.WatchDog, true) as IWatchDogAlarm;
            if (alarm == null)
                return;
            alarm.Time.ValueInt = time;
            Configure(alarm, message, priority);
        }

        private static void Configure(IAlarm alarm, string message, int? priority)
        {
            if (alarm == null)
                return;
            if (message != null)
                alarm.MessageString = message;
            if (priority.HasValue)
                alarm.PriorityInt = priority.Value;
            alarm.Check();
        }

        /// <summary>
        /// Switches one kind of alarm of the tag of this name on or off (an alarm switched on is
        /// created anew) and gives the alarm; null for no such tag, a kind the tag cannot have, or
        /// off.
        /// </summary>
        private static IAlarm SwitchAlarm(string tagName, AlarmFields field, bool on)
        {
            switch (GetITag(tagName))
            {
                case ITagNumeric numeric:
                    switch (field)
                    {
                        case AlarmFields.LoLo: numeric.IsLimitAlarmLoLoEnabled = on; break;
                        case AlarmFields.Lo: numeric.IsLimitAlarmLoEnabled = on; break;
                        case AlarmFields.Hi: numeric.IsLimitAlarmHiEnabled = on; break;
                        case AlarmFields.HiHi: numeric.IsLimitAlarmHiHiEnabled = on; break;
                        case AlarmFields.Deviation: numeric.IsDeviationAlarmEnabled = on; break;
                        case AlarmFields.Freeze: numeric.IsFreezeAlarmEnabled = on; break;
                        case AlarmFields.WatchDog: numeric.IsWatchDogAlarmEnabled = on; break;
                        default: return null;
                    }
                    numeric.UpdateAlarmActive();
                    OnAlarmSwitched(numeric, tagName, field, on);
                    return on ? GetAlarm(numeric, field) : null;
                case ITagBool boolean:
                    if (field == AlarmFields.True)
                        boolean.IsBooleanAlarmTrueEnabled = on;
                    else if (field == AlarmFields.False)
                        boolean.IsBooleanAlarmFalseEnabled = on;
                    else
                        return null;
                    boolean.UpdateAlarmActive();
                    OnAlarmSwitched(boolean, tagName, field, on);
                    return on ? GetAlarm(boolean, field) : null;
            }
            return null;
        }

        private static IAlarm GetAlarm(ITag tag, AlarmFields field)
        {
            return GetAlarms(tag).FirstOrDefault(a => a.AlarmType == field);
        }

        /// <summary>The alarms a tag has switched on.</summary>
        private static List<IAlarm> GetAlarms(ITag tag)
        {
            List<IAlarm> alarms = new List<IAlarm>();
            if (tag is ITagNumeric numeric)
            {
                if (numeric.IsLimitAlarmHiHiEnabled) alarms.Add(numeric.LimitAlarmHiHi);
                if (numeric.IsLimitAlarmHiEnabled) alarms.Add(numeric.LimitAlarmHi);
                if (numeric.IsLimitAlarmLoEnabled) alarms.Add(numeric.LimitAlarmLo);
                if (numeric.IsLimitAlarmLoLoEnabled) alarms.Add(numeric.LimitAlarmLoLo);
                if (numeric.IsDeviationAlarmEnabled) alarms.Add(numeric.DeviationAlarm);
                if (numeric.IsFreezeAlarmEnabled) alarms.Add(numeric.FreezeAlarm);
                if (numeric.IsWatchDogAlarmEnabled) alarms.Add(numeric.WatchDogAlarm);
                if (numeric.IsEnumerationAlarmEnabled) alarms.Add(numeric.EnumerationAlarm);
            }
            else if (tag is ITagBool boolean)
            {
                if (boolean.IsBooleanAlarmTrueEnabled) alarms.Add(boolean.BooleanAlarm);
                if (boolean.IsBooleanAlarmFalseEnabled) alarms.Add(boolean.BooleanAlarmFalse);
            }
            alarms.RemoveAll(a => a == null);
            return alarms;
        }

        private static bool IsOfTypes(IAlarm alarm, List<string> types)
        {
            return types == null || types.Count == 0 || types.Any(t => string.Equals(t, alarm.AlarmType.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The state of the tag's alarm of that kind ("Active", "ActiveAck", "ReturnedUnack",
        /// "ReturnedAck", "None"); "" when the tag has no such alarm switched on.
        /// </summary>
        public static string GetTagAlarmStatus(string tagName, string type)
        {
            ITag tag = GetITag(tagName);
            IAlarm alarm = tag == null ? null : GetAlarms(tag).FirstOrDefault(a => IsOfTypes(a, new List<string> { type }));
            return alarm == null ? "" : alarm.AlarmStateEnum.ToString();
        }

        /// <summary>The kinds of the tag's alarms that are in the state (an EnumAlarmState value).</summary>
        public static List<string> GetTagAlarmsByState(string tagName, int state)
        {
            ITag tag = GetITag(tagName);
            if (tag == null)
                return new List<string>();
            return GetAlarms(tag).Where(a => (int)a.AlarmStateEnum == state).Select(a => a.AlarmType.ToString()).ToList();
        }

        /// <summary>Acknowledges the tag's alarms of those kinds (all of them for no kinds).</summary>
        public static void Ack(string tagName, List<string> types)
        {
            ITag tag = GetITag(tagName);
            if (tag == null)
                return;
            foreach (IAlarm alarm in GetAlarms(tag).Where(a => IsOfTypes(a, types)))
                alarm.doAck();
        }

        #endregion

        #region Tags by alarm state

        /// <summary>
        /// Tags with an alarm whose value is out of its limits (Active or ActiveAck).
        /// </summary>
        public static List<string> GetAllAlarmedTags(DateTime? startDate, List<string> types, int state)
        {
            return FindAlarmedTags(startDate, types, state, EnumAlarmState.Active, EnumAlarmState.ActiveAck);
        }

        /// <summary>Tags with an acknowledged alarm (ActiveAck or ReturnedAck).</summary>
        public static List<string> GetAllAcknowledgedTags(DateTime? startDate, List<string> types, int state)
        {
            return FindAlarmedTags(startDate, types, state, EnumAlarmState.ActiveAck, EnumAlarmState.ReturnedAck);
        }

        /// <summary>Tags with an alarm whose value came back to normal (ReturnedUnack or ReturnedAck).</summary>
        public static List<string> GetAllNormalizedTags(DateTime? startDate, List<string> types, int state)
        {
            return FindAlarmedTags(startDate, types, state, EnumAlarmState.ReturnedUnack, EnumAlarmState.ReturnedAck);
        }

        public static int GetAlarmedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            return GetAllAlarmedTags(startDate, types, state).Count;
        }

        public static int GetAcknowledgedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            return GetAllAcknowledgedTags(startDate, types, state).Count;
        }

        public static int GetNormalizedTagsNumber(DateTime? startDate, List<string> types, int state)
        {
            return GetAllNormalizedTags(startDate, types, state).Count;
        }

        /// <summary>
        /// The names of the tags with an alarm of the kinds (all kinds for none) in one of the
        /// states, started at or after startDate (any time for none); a state other than 0 keeps
        /// only the alarms in that EnumAlarmState.
        /// </summary>
        private static List<string> FindAlarmedTags(DateTime? startDate, List<string> types, int state, params EnumAlarmState[] states)
        {
            List<string> names = new List<string>();
            foreach (ITag tag in RetrieveAllTags())
            {
                bool found = GetAlarms(tag).Any(a => IsOfTypes(a, types)
                    && states.Contains(a.AlarmStateEnum)
                    && (state == 0 || (int)a.AlarmStateEnum == state)
                    && (!startDate.HasValue || a.StartTimeDate >= startDate.Value));
                if (found)
                    names.Add(GetVectorFullName(tag));
            }
            return names;
        }

        #endregion

        #region Properties, data types, members

        /// <summary>Sets each named property ("Tag", "Tag.Description", ...) to its value.</summary>
        public static void ChangeTagProperty(Dictionary<string, object> properties)
        {
            if (properties == null)
                return;
            foreach (KeyValuePair<string, object> property in properties)
                ChangeTagProperty(property.Key, property.Value == null ? "" : property.Value.ToString());
        }

        /// <summary>Sets the named property from its text; a name of no property does nothing.</summary>
        public static void ChangeTagProperty(string propertyName, string value)
        {
            ITagProperty property = GetPropertyFromName(propertyName);
            if (property != null)
                property.ValueString = value;
        }

        public static int CopyDataTypes(string tagToCopy, string tagToPaste)
        {
            return CopyDataTypes(tagToCopy, tagToPaste, false);
        }

        /// <summary>
        /// Copies the values of one tag, vector or structure into another of the same type (with
        /// copyAllProperties also their descriptions, initial, retentive and bad-quality values).
        /// 0 when copied, 1 when a name is no tag, 2 when the two types differ.
        /// </summary>
        public static int CopyDataTypes(string tagToCopy, string tagToPaste, bool copyAllProperties)
        {
            ITypeString source = GetRuntimeTagFromTagName(tagToCopy);
            ITypeString target = GetRuntimeTagFromTagName(tagToPaste);
            if (source == null || target == null)
                return 1;
            List<ITag> from = GetAllITags(source);
            List<ITag> to = GetAllITags(target);
            if (source.StringType != target.StringType || from.Count != to.Count)
                return 2;
            for (int i = 0; i < from.Count; i++)
            {
                to[i].Value.Value = from[i].Value.Value;
                if (!copyAllProperties)
                    continue;
                to[i].Description.Value = from[i].Description.Value;
                to[i].InitialValue.Value = from[i].InitialValue.Value;
                to[i].RetentiveValue.Value = from[i].RetentiveValue.Value;
                to[i].ValueOnBadQuality.Value = from[i].ValueOnBadQuality.Value;
            }
            return 0;
        }

        /// <summary>
        /// The names of every tag a name holds, down to the single tags: the members of a structure
        /// ("S.Member"), the elements of a vector ("V[0]"); the name itself for a single tag.
        /// </summary>
        public static List<string> GetTagAllMembers(string tagName)
        {
            List<string> members = new List<string>();
            AddMembers(tagName, GetRuntimeTagFromTagName(tagName), members);
            return members;
        }

        private static void AddMembers(string name, ITypeString found, List<string> members)
        {
            if (found is AbstractVector vector)
            {
                List<AbstractTypeString> elements = vector.GetTags() ?? new List<AbstractTypeString>();
                for (int i = 0; i < elements.Count; i++)
                    AddMembers(name + "[" + i + "]", elements[i], members);
            }
            else if (found is TagManager manager && manager.GetParent() != null)
            {
                foreach (ITypeString child in manager.Tags.OfType<ITypeString>())
                    AddMembers(name + "." + child.AtomicName, child, members);
            }
            else if (found != null)
            {
                members.Add(name);
            }
        }

        /// <summary>The names of the tags of a tag document.</summary>
        public static List<string> GetListOfTags(string docName)
        {
            TagManager document;
            if (string.IsNullOrEmpty(docName) || !Managers.TryGetValue(docName, out document))
                document = Managers.Values.FirstOrDefault(m => string.Equals(m.Name, docName, StringComparison.OrdinalIgnoreCase));
            if (document == null)
                return new List<string>();
            return document.FlatTags.Select(t => GetVectorFullName(t)).ToList();
        }

        #endregion

        #region Dynamic vectors

        /// <summary>
        /// Appends an element to the dynamic vector of that name, sets its properties (a member or
        /// property name of the element to its value) and gives its index; -1 if the name is no
        /// dynamic vector.
        /// </summary>
        public static int AddTagToDynamicVector(string vectorName, Dictionary<string, object> properties, bool isUDT, bool isImport, bool canPauseUnpause, bool canSaveManager, bool raiseEvents)
        {
            DynamicVector vector = GetRuntimeTagFromTagName(vectorName) as DynamicVector;
            if (vector == null)
                return -1;
            AbstractTypeString element = TagFactory.CreateTag(vector.StringType) as AbstractTypeString;
            if (element == null)
                return -1;
            vector.Add(element);
            int index = vector.Count - 1;
            if (properties != null)
            {
                foreach (KeyValuePair<string, object> property in properties)
                    ChangeTagProperty(string.Format("{0}[{1}].{2}", StripAt(vectorName), index, property.Key), property.Value == null ? "" : property.Value.ToString());
            }
            if (canSaveManager && !isImport && vector.GetParent() != null)
                vector.GetParent().Save();
            AddDynamicTagToRedundant h = onAddDynamicTag;
            if (raiseEvents && h != null)
                h(vectorName, properties ?? new Dictionary<string, object>());
            savedVersion++;
            return index;
        }

        #endregion

        #region Communication and simulation

        /// <summary>The server, group and item of the tag's communication; empty for no tag.</summary>
        public static List<string> GetCommunicationInfo(string tagName)
        {
            ITagComm tag = GetITag(tagName);
            if (tag == null || tag.CommUri == null)
                return new List<string>();
            return new List<string> { tag.CommUri.Server, tag.CommUri.Group, tag.CommUri.Item };
        }

        /// <summary>The kind, priority and message of each alarm the tag has switched on.</summary>
        public static List<string> GetAlarmInfo(string tagName)
        {
            ITag tag = GetITag(tagName);
            if (tag == null)
                return new List<string>();
            return GetAlarms(tag).Select(a => string.Format("{0};{1};{2}", a.AlarmType, a.PriorityInt, a.MessageString)).ToList();
        }

        /// <summary>The communication of a tag under simulation (as GetCommunicationInfo); empty otherwise.</summary>
        public static List<string> GetSimulationInfo(string tagName)
        {
            ITagComm tag = GetITag(tagName);
            if (tag == null || tag.CommUri == null || tag.CommUri.Server != ServerType.Simulation.ToString())
                return new List<string>();
            return GetCommunicationInfo(tagName);
        }

        /// <summary>
        /// Starts the simulation of a tag (its communication goes to the simulation server) or stops
        /// it (the tag gets back the communication it had).
        /// </summary>
        public static void StartStopTagSimulation(string tagName, bool startSimulation)
        {
            ITagComm tag = GetITag(tagName);
            if (tag == null || tag.Comm == null)
                return;
            string key = StripAt(tagName);
            lock (commBeforeSimulation)
            {
                if (startSimulation)
                {
                    if (!commBeforeSimulation.ContainsKey(key))
                        commBeforeSimulation[key] = tag.Comm.Value;
                    tag.Comm.Value = ServerType.Simulation + "\t\t";
                }
                else if (commBeforeSimulation.TryGetValue(key, out object comm))
                {
                    commBeforeSimulation.Remove(key);
                    tag.Comm.Value = comm;
                }
            }
        }

        /// <summary>Takes the tag off its communication; it keeps its value and is no longer updated.</summary>
        public static void RemoveTagCommunication(string tagName)
        {
            ITagComm tag = GetITag(tagName);
            if (tag != null && tag.Comm != null)
                tag.Comm.Value = "None\t\t";
        }

        #endregion
    }
}
