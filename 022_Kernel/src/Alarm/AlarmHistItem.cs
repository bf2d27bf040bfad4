/*
 * Keeps a standalone copy of an alarm's data in plain fields, filled either field by field or by
 * the copy constructors from an IAlarm or an AlarmEngItem. The DataMember attributes make these
 * fields serializable, and AlarmEngItem is registered as a protobuf subtype. The ITagProperty
 * members return null, and the acknowledge, check and change-registration methods do nothing, so
 * an instance only carries values. OrderTime picks the latest of the stored times for sorting.
 * ConvertToCsvLineFields turns the values into one CSV row, either in a fixed column layout or
 * following a caller-supplied header list.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.Serialization;
#nullable enable

namespace Kernel.Alarm
{
    /// <summary>
    /// Class to store an Alarm
    /// </summary>
    [Serializable]
    [DataContract(Name = "AlarmHistItem", Namespace = "Kernel.Alarm")]
    [ProtoBuf.ProtoInclude(1020, typeof(AlarmEngItem))]
    public class AlarmHistItem : IOrderedAlarmEvent, IExportToCsv, IAlarm, ICloneable, IDisposable
    {
        private string tagname;
        private string tagDescription;
        private string tagValue;
        private AlarmFields alarmType;
        private string type;
        private DateTime startTime;
        /// <summary>
        /// Nullable, but the ReturnTimeDate getter also treats DateTime.MinValue as "no return
        /// time".
        /// </summary>
        private DateTime? returnTime;
        private DateTime? ackTime;
        private EnumAlarmState alarmState;
        private EnumAlarmState lastAlarmState;
        private int priorityInt;
        private string message;
        private string group;
        private string comment;
        /// <summary>
        /// Has no DataMember attribute and is set only through OriginalName, so it is not part of
        /// the serialized contract.
        /// </summary>
        private string alarmSupervisionName;

        /// <inheritdoc/>
        [DataMember(Name = "TagName", Order = 1)]

        public string TagName { get => tagname; set => tagname = value; }
        /// <summary>
        /// Order values do not follow declaration order: TagDescription is 12, TagValue 13 and
        /// Commentary 14. The DataContract serializer writes members by Order, so TagName (1)
        /// through Commentary (14) is the sequence on the wire.
        /// </summary>
        [DataMember(Name = "TagDescription", Order = 12)]

        public string TagDescription { get => tagDescription; set => tagDescription = value; }
        [DataMember(Name = "TagValue", Order = 13)]
        public string TagValue { get => tagValue; set => tagValue = value; }
        [DataMember(Name = "AlarmType", Order = 2)]
        public AlarmFields AlarmType { get => alarmType; set => alarmType = value; }
        [DataMember(Name = "Type", Order = 3)]
        public string Type { get => type; set => type = value; }
        [DataMember(Name = "StartTime", Order = 4)]
        public DateTime StartTimeDate { get => startTime; set => startTime = value; }
        [DataMember(Name = "ReturnTime", Order = 5)]
        public DateTime? ReturnTimeDate
        {
            get
            {
                // Returns null both when no value was set and when the stored value is
                // DateTime.MinValue. For example, a stored MinValue reads as null, and the CSV
                // export then writes an empty field.
                if (!returnTime.HasValue)
                    return null;

                if (returnTime.HasValue && returnTime.Value == DateTime.MinValue)
                    return null;

                return returnTime.Value;
            }

            // The setter stores the value unchanged, MinValue included; only the getter turns the
            // sentinel into null.
            set => returnTime = value;
        }
        [DataMember(Name = "AckTime", Order = 6)]
        public DateTime? AckTimeDate
        {
            get
            {
                if (!ackTime.HasValue)
                    return null;

                if (ackTime.HasValue && ackTime.Value == DateTime.MinValue)
                    return null;

                return ackTime.Value;
            }
            set => ackTime = value;
        }
        [DataMember(Name = "State", Order = 7)]
        public EnumAlarmState AlarmStateEnum { get => alarmState; set => alarmState = value; }
        [DataMember(Name = "LastState", Order = 8)]
        public EnumAlarmState LastAlarmStateEnum { get => lastAlarmState; set => lastAlarmState = value; }
        [DataMember(Name = "PriorityInt", Order = 9)]
        public int PriorityInt { get => priorityInt; set => priorityInt = value; }
        [DataMember(Name = "MessageString", Order = 10)]

        public string MessageString { get => message; set => message = value; }
        [DataMember(Name = "GroupString", Order = 11)]
        public string GroupString { get => group; set => group = value; }
        [DataMember(Name = "Commentary", Order = 14)]
        public string Commentary { get => comment; set => comment = value; }

        /// <summary>
        /// Each ITagProperty member returns null, so callers get null here instead of live tag
        /// properties.
        /// </summary>
        public ITagProperty Priority => null;
        public ITagProperty Message => null;
        public ITagProperty Group => null;
        public ITagProperty StartTime => null;
        public ITagProperty ReturnTime => null;
        public ITagProperty AckTime => null;
        public ITagProperty AlarmState => null;
        public ITagProperty LastAlarmState => null;
        public ITagProperty Active => null;
        public ITagProperty Ack => null;

        public virtual void initProperties(ITag tag)
        { }
        public void Check() { }

        /// <inheritdoc/>
        public void doAck()
        {
        }

        public AlarmHistItem()
            : base()
        {
            // Sets these four strings to empty so that an unassigned value exports as "" instead
            // of null; tagname, tagDescription and type are left null.
            tagValue = "";
            message = "";
            group = "";
            comment = "";
        }

        public AlarmHistItem(IAlarm alarmItem)
        {
            tagValue = "";
            message = "";
            group = "";
            comment = "";

            TagName = alarmItem.TagName;
            TagDescription = alarmItem.TagDescription;
            TagValue = alarmItem.TagValue;
            // For an EnumerationAlarm, Type takes the source's EnumerationType instead of its Type
            // property.
            if (alarmItem is EnumerationAlarm)
            {
                Type = (alarmItem as EnumerationAlarm)?.EnumerationType;
            }
            else
            {
                Type = alarmItem.Type;
            }
            AlarmType = alarmItem.AlarmType;
            StartTimeDate = alarmItem.StartTimeDate;
            // Reads the source through its own getter, so what gets stored depends on how that
            // source reports a missing time.
            ReturnTimeDate = alarmItem.ReturnTimeDate;
            AckTimeDate = alarmItem.AckTimeDate;
            AlarmStateEnum = alarmItem.AlarmStateEnum;
            LastAlarmStateEnum = alarmItem.LastAlarmStateEnum;
            PriorityInt = alarmItem.PriorityInt;
            MessageString = alarmItem.MessageString;
            GroupString = alarmItem.GroupString;
            Commentary = alarmItem.Commentary;
        }

        /// <summary>
        /// The compiler picks this overload when the argument's static type is AlarmEngItem. Unlike
        /// the IAlarm constructor, it copies Type directly with no EnumerationAlarm branch.
        /// </summary>
        public AlarmHistItem(AlarmEngItem alarmItem)
        {
            tagValue = "";
            message = "";
            group = "";
            comment = "";

            TagName = alarmItem.TagName;
            TagDescription = alarmItem.TagDescription;
            TagValue = alarmItem.TagValue;
            Type = alarmItem.Type;
            AlarmType = alarmItem.AlarmType;
            StartTimeDate = alarmItem.StartTimeDate;
            ReturnTimeDate = alarmItem.ReturnTimeDate;
            AckTimeDate = alarmItem.AckTimeDate;
            AlarmStateEnum = alarmItem.AlarmStateEnum;
            LastAlarmStateEnum = alarmItem.LastAlarmStateEnum;
            PriorityInt = alarmItem.PriorityInt;
            MessageString = alarmItem.MessageString;
            GroupString = alarmItem.GroupString;
            Commentary = alarmItem.Commentary;
        }


        /// <inheritdoc/>
        public string OriginalName { get => !string.IsNullOrEmpty(alarmSupervisionName) ? alarmSupervisionName : TagName; set => alarmSupervisionName = value; }

        public object Clone()
        {
            return null;
        }

        /// <summary>
        /// Returns the latest of start, return and acknowledge time. Example: start 10:00, return
        /// 10:05, ack 10:02 gives 10:05. Missing or MinValue times read as null through the
        /// getters, so they are skipped.
        /// </summary>
        public DateTime OrderTime
        {
            get
            {
                DateTime ret = StartTimeDate;

                DateTime? dateTime = ReturnTimeDate;
                if (dateTime.HasValue && dateTime.Value > ret)
                {
                    ret = dateTime.Value;
                }
                dateTime = AckTimeDate;
                if (dateTime.HasValue && dateTime.Value > ret)
                {
                    ret = dateTime.Value;
                }
                return ret;
            }
        }

        /// <summary>
        /// Always DateTime.MinValue for this type.
        /// </summary>
        public DateTime OnlineOrderTime { get => DateTime.MinValue; }

        public object[] ConvertToCsvLineFields(List<string> lHeaders)
        {
            // A null header list selects a fixed eight-column row: tag name, alarm type, state,
            // priority, tag value, then start, return and ack time.
            if (lHeaders == null)
            {
                // Dates are formatted with the project's historics format and the invariant
                // culture, so the text does not depend on the machine's regional settings.
                string tbeginDate = StartTimeDate.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                // An absent return or ack time, including the MinValue case, becomes an empty
                // string.
                string tendDate = ReturnTimeDate.HasValue ? ReturnTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                string tackDate = AckTimeDate.HasValue ? AckTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";

                return new object[] { TagName, AlarmType, AlarmStateEnum, PriorityInt, TagValue, tbeginDate, tendDate, tackDate, };
            }
            else
            {
                {//Pour ecrit en double dans le csv
                    // The row has exactly as many slots as there are headers, and each slot is
                    // filled by an exact, case-sensitive match on its header name. Example:
                    // ["TAGNAME", "FOO", "PRIORITY"] gives [TagName, "", PriorityInt]. Repeated
                    // headers repeat the value.
                    object[] lret = new object[lHeaders.Count];
                    for (int i = 0; i < lHeaders.Count; i++)
                    {
                        switch (lHeaders[i])
                        {
                            case "TAGNAME":
                                lret[i] = TagName;
                                break;
                            case "MESSAGE":
                                lret[i] = MessageString;
                                break;
                            case "PRIORITY":
                                lret[i] = PriorityInt;
                                break;
                            case "GROUP":
                                lret[i] = GroupString;
                                break;
                            case "STARTTIME":
                                string tbeginDate = StartTimeDate.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);
                                lret[i] = tbeginDate;
                                break;
                            case "RETURNTIME":
                                string tendDate = ReturnTimeDate.HasValue ? ReturnTimeDate.Value.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                                lret[i] = tendDate;
                                break;
                            case "ACKTIME":
                                string tackDate = AckTimeDate.HasValue ? AckTimeDate.Value.  ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture) : "";
                                lret[i] = tackDate;
                                break;
                            // The TYPE column holds the AlarmFields value AlarmType, not the Type
                            // string.
                            case "TYPE":
                                lret[i] = AlarmType;
                                break;
                            case "TAGVALUE":
                                lret[i] = TagValue;
                                break;
                            case "TAGDESCRIPTION":
                                lret[i] = TagDescription;
                                break;
                            case "COMMENTARY":
                                lret[i] = Commentary;
                                break;
                            case "STATE":
                                lret[i] = AlarmStateEnum;
                                break;
                            // Any header not listed above gives an empty field, so the row length
                            // always matches the header count.
                            default:
                                lret[i] = "";
                                break;
                        }
                    }
                return lret;
                }
            }
        }

        /// <summary>
        /// The handler is not stored, so no change notification is ever raised for this item.
        /// </summary>
        public void RegisterOnChanged(PropertyChangedAlarmHandler handler)
        {
        }

        /// <summary>
        /// Does nothing, since RegisterOnChanged keeps no handler to remove.
        /// </summary>
        public void UnregisterOnChanged(PropertyChangedAlarmHandler handler)
        {
        }
        /// <summary>
        /// The class holds no resources, so Dispose has nothing to release.
        /// </summary>
        public void Dispose()
        { }
    }
}
