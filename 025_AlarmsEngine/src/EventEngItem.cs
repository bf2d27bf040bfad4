/*
 * Converts an event to and from one pipe-separated text line of UTC ticks, message, integer
 * priority and group. Deserialize reverses Serialize and turns the ticks back into local time. It
 * returns null for an empty line or one that does not split into exactly four fields.
 */
using System;

namespace AlarmsEngine
{
    #region EventEngItem

    [Serializable]
    public class EventEngItem : Kernel.Alarm.EventItem
    {
        /// <summary>
        /// serialize line format= "time|message|priority|group"
        /// </summary>
        public EventEngItem(Kernel.Alarm.IUserEvent eventItem)
            : base(eventItem)
        { }


        public EventEngItem()
        { }

        public string Serialize()
        {
            // A null group is written as an empty field, so it reads back as an empty string
            // rather than null.
            return string.Format("{0}|{1}|{2}|{3}", EventTime.ToUniversalTime().Ticks, MessageString, PriorityInt,
                GroupString == null ? "" : GroupString);
        }

        public static EventEngItem Deserialize(string sLine)
        {
            string[] sSplit;
            int nPriority;

            if (string.IsNullOrEmpty(sLine)) return null;
            if ((sSplit = sLine.Split('|')) == null) return null;
            if (sSplit.Length != 4) return null;

            EventEngItem newEvenItem = new EventEngItem()
            {
                EventTime = new DateTime(long.Parse(sSplit[0])).ToLocalTime(),
                MessageString = sSplit[1]
            };

            // If the priority field is not a number, TryParse sets nPriority to 0, and that
            // becomes the priority.
            int.TryParse(sSplit[2], out nPriority);
            newEvenItem.PriorityInt = nPriority;
            newEvenItem.GroupString = sSplit[3];
            return newEvenItem;
        }
    }

    #endregion //EventEngItem
}
