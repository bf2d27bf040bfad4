using System;

namespace Kernel.Alarm
{
    /// <summary>
    /// This class allows to transfert alarms to the engineering channel
    /// </summary>
    [Serializable]
    public class EventEngItem : EventItem
    {
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public EventEngItem(IUserEvent eventItem) : base(eventItem)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EventEngItem()
        {
        }

        /// <summary>
        /// Serialize in a string a EventEngItem
        /// </summary>
        /// <returns>The serialization of an EventEngItem</returns>
        public string Serialize()
        {
            // Writes ticks of the UTC time, the message, the priority and the group, separated by
            // '|'. A null group becomes an empty field so the line always has four fields. A '|'
            // inside the message or group adds fields, and Deserialize then rejects the line.
            return string.Format("{0}|{1}|{2}|{3}", EventTime.ToUniversalTime().Ticks, MessageString, PriorityInt, GroupString == null ? "" : GroupString);
        }

        /// <summary>
        /// Deserialize a string in a EventEng. The return value can be null, if the string is wrong or incomplete.
        /// </summary>
        /// <returns>A new EventEng. If failed, the value null is returned.</returns>
        public static EventEngItem Deserialize(string sLine)
        {
            if (string.IsNullOrEmpty(sLine)) return null;

            string[] fields = sLine.Split('|');
            // Any count other than exactly four fields, including an extra '|' in the text, gives
            // null.
            if (fields == null || fields.Length != 4) return null;

            EventEngItem EE = new EventEngItem();
            // Ticks were written as UTC, so they are converted back to local time here. long.Parse
            // throws on a non-numeric field instead of returning null.
            EE.EventTime = new DateTime(long.Parse(fields[0])).ToLocalTime();
            EE.MessageString = fields[1];
            int priority;
            // A bad priority field leaves priority at 0 and does not reject the line.
            int.TryParse(fields[2], out priority);
            EE.PriorityInt = priority;
            // An empty group field comes back as "" and not null, so a null group does not survive
            // a round trip.
            EE.GroupString = fields[3];
            return EE;
        }
    }
}
