/*
 * Translates a numeric tag's property path, either a bare name or "Alarm.Field", into a fixed
 * integer index, and hands names it does not know to the base tag's mapping. The path is split
 * once at its first dot into an uppercased prefix and an uppercased sub-field. A few whole-path
 * names are matched first, and then the prefix picks one of eight alarm blocks. Each alarm block
 * answers only while its alarm object on this tag is non-null, so the same path can map
 * differently depending on which alarms are configured. From the alarm blocks, -1 means the named
 * alarm is absent or the sub-field is not one that block knows.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

using Kernel.Alarm;
using ProtoBuf;

namespace Kernel.Tag
{
    /// <summary>
    /// Tags t plusieurs proprits
    /// </summary>
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric, ITag, ICloneable, ITypeString, IDisposable, IReferencedObject, ITagComm
    {
        #region Methods
        /// <summary>
        /// Example: "Hi.State" splits into prefix "HI" and sub-field "STATE", and returns 38 when
        /// HiAlarm is set or -1 when it is null. Matching ignores case because both parts are
        /// uppercased, and a null prop throws at the first IndexOf call.
        /// </summary>
        public override int GetPropertyIndex(string prop)
        {
            // Sub-field part of the path. It ends up empty for a path without a dot, and each
            // alarm block treats empty as its first field.
            string id="";
            if (prop.IndexOf('.') == -1) {
                id = prop.ToUpper();
                id = "";
            } else {
                // Everything after the first dot is kept, so "Hi.State.X" gives "STATE.X". No
                // block matches that, so it yields -1.
                id = prop.ToUpper().Substring(prop.IndexOf('.') + 1);
            }

			// Prefix before the first dot, or the whole uppercased path when there is no dot; for
			// example, "lolo" gives "LOLO".
			string PropName = prop.ToUpper().Substring(0, (prop.IndexOf('.') == -1 ? prop.Length : prop.IndexOf('.')));

            // Whole-path names are checked first, so "MinValue" returns 9. "MinValue.X" does not
            // match here or any alarm block, so it goes on to the base mapping.
            switch (prop.ToUpper())
            {
                case "MINVALUE": return 9;
                case "MAXVALUE": return 10;
                case "ENGUNITS": return 11;
                case "SETPOINT": return 115;
                case "ALARMACTIVE": return 114;
            }

            // The blocks occupy contiguous ranges: LoLo 12–22, Lo 23–33, Hi 34–44, HiHi 45–55,
            // Deviation 56–68, Freeze 69–81, WatchDog 82–93 and Enumeration 117–127.
            switch (PropName)
            {
                case "LOLO":
                    // This block answers only when the LoLo alarm exists and the uppercased
                    // AlarmFields.LoLo name equals the prefix. Otherwise it returns -1 without
                    // consulting the base mapping.
                    if (LoLoAlarm == null || PropName != AlarmFields.LoLo.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        // An empty sub-field falls through to LIMIT, so "LoLo" and "LoLo.Limit"
                        // both give 12.
                        case "":
                        case "LIMIT": return 12;
                        case "ISENABLED": return 13;
                        case "MESSAGE": return 14;
                        case "PRIORITY": return 15;
                        case "STATE": return 16;
                        case "LASTSTATE": return 17;
                        case "ACK": return 18;
                        case "STARTTIME": return 19;
                        case "RETURNTIME": return 20;
                        case "ACKTIME": return 21;
                        case "GROUP": return 22;
                    }
                    // An unknown sub-field of a known alarm returns -1 instead of reaching the
                    // base mapping, and the blocks below follow the same pattern.
                    return -1;
                case "LO":
                    if (LoAlarm == null || PropName != AlarmFields.Lo.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "LIMIT": return 23;
                        case "ISENABLED": return 24;
                        case "MESSAGE": return 25;
                        case "PRIORITY": return 26;
                        case "STATE": return 27;
                        case "LASTSTATE": return 28;
                        case "ACK": return 29;
                        case "STARTTIME": return 30;
                        case "RETURNTIME": return 31;
                        case "ACKTIME": return 32;
                        case "GROUP": return 33;
                    }
                    return -1;
                case "HI":
                    if (HiAlarm == null || PropName != AlarmFields.Hi.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "LIMIT": return 34;
                        case "ISENABLED": return 35;
                        case "MESSAGE": return 36;
                        case "PRIORITY": return 37;
                        case "STATE": return 38;
                        case "LASTSTATE": return 39;
                        case "ACK": return 40;
                        case "STARTTIME": return 41;
                        case "RETURNTIME": return 42;
                        case "ACKTIME": return 43;
                        case "GROUP": return 44;
                    }
                    return -1;
                case "HIHI":
                    if (HiHiAlarm == null || PropName != AlarmFields.HiHi.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "LIMIT": return 45;
                        case "ISENABLED": return 46;
                        case "MESSAGE": return 47;
                        case "PRIORITY": return 48;
                        case "STATE": return 49;
                        case "LASTSTATE": return 50;
                        case "ACK": return 51;
                        case "STARTTIME": return 52;
                        case "RETURNTIME": return 53;
                        case "ACKTIME": return 54;
                        case "GROUP": return 55;
                    }
                    return -1;
                // Deviation adds TIMETOLEVELUP and LASTVALIDVALUE, so its block spans thirteen
                // indices. A bare "Deviation" maps to VARIANCE, which is 56.
                case "DEVIATION":
                    if (DeviationAlarm == null || PropName != AlarmFields.Deviation.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "VARIANCE": return 56;
                        case "TIMETOLEVELUP": return 57;
                        case "ISENABLED": return 58;
                        case "MESSAGE": return 59;
                        case "PRIORITY": return 60;
                        case "STATE": return 61;
                        case "LASTSTATE": return 62;
                        case "ACK": return 63;
                        case "LASTVALIDVALUE": return 64;
                        case "STARTTIME": return 65;
                        case "RETURNTIME": return 66;
                        case "ACKTIME": return 67;
                        case "GROUP": return 68;
                    }
                    return -1;
                // A bare "Freeze" maps to DEADBAND, which is 69. This block also carries TIME and
                // LASTVALIDVALUE.
                case "FREEZE":
                    if (FreezeAlarm == null || PropName != AlarmFields.Freeze.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "DEADBAND": return 69;
                        case "TIME": return 70;
                        case "ISENABLED": return 71;
                        case "MESSAGE": return 72;
                        case "PRIORITY": return 73;
                        case "STATE": return 74;
                        case "LASTSTATE": return 75;
                        case "ACK": return 76;
                        case "LASTVALIDVALUE": return 77;
                        case "STARTTIME": return 78;
                        case "RETURNTIME": return 79;
                        case "ACKTIME": return 80;
                        case "GROUP": return 81;
                    }
                    return -1;
                // A bare "WatchDog" maps to TIME, which is 82, the first of twelve indices that
                // end at 93.
                case "WATCHDOG":
                    if (WatchDogAlarm == null || PropName != AlarmFields.WatchDog.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "TIME": return 82;
                        case "ISENABLED": return 83;
                        case "MESSAGE": return 84;
                        case "PRIORITY": return 85;
                        case "STATE": return 86;
                        case "LASTSTATE": return 87;
                        case "ACK": return 88;
                        case "LASTVALIDVALUE": return 89;
                        case "STARTTIME": return 90;
                        case "RETURNTIME": return 91;
                        case "ACKTIME": return 92;
                        case "GROUP": return 93;
                    }
                    return -1;
                // The Enumeration block sits at 117–127, after the whole-path indices 114 and 115.
                // A bare "Enumeration" maps to NAME, which is 117.
                case "ENUMERATION":
                    if (EnumerationAlarm == null || PropName != AlarmFields.Enumeration.ToString().ToUpper())
                        return -1;
                    switch (id)
                    {
                        case "":
                        case "NAME": return 117;
                        case "ISENABLED": return 118;
                        case "MESSAGE": return 119;
                        case "PRIORITY": return 120;
                        case "STATE": return 121;
                        case "LASTSTATE": return 122;
                        case "ACK": return 123;
                        case "STARTTIME": return 124;
                        case "RETURNTIME": return 125;
                        case "ACKTIME": return 126;
                        case "GROUP": return 127;
                    }
                    return -1;
            }

            // Only paths whose prefix matches none of the eight alarm names reach this line. The
            // original path, not the uppercased one, is passed on.
            return base.GetPropertyIndex(prop);
        }
        #endregion

    }
}
