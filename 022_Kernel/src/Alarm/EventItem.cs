using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kernel.Helpers;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;

namespace Kernel.Alarm
{
    /// <summary>
    /// Provides the event item definition.
    /// </summary>
    [DataContract(Name = "EventItem", Namespace = "Kernel.Alarm")]
    [Serializable]
    public class EventItem : IUserEvent, IDisposable, IOrderedAlarmEvent, IExportToCsv
    {
        #region Private attributes

        /// <summary>
        /// The item's time.
        /// </summary>
        private DateTime _EventTime;

        /// <summary>
        /// The Message text
        /// </summary>
        private string _MessageString = "";

        /// <summary>
        /// The group string
        /// </summary>
        private string _GroupString;

        /// <summary>
        /// The priority integer
        /// </summary>
        private int _PriorityInt;

        /// <summary>
        /// The Message tag
        /// </summary>
        [NonSerialized]
        private TagProperty _MessageTag = null;
        /// <summary>
        /// The Priority tag
        /// </summary>
        [NonSerialized]
        private TagProperty _PriorityTag = null;
        /// <summary>
        /// The Group tag
        /// </summary>
        [NonSerialized]
        private TagProperty _GroupTag = null;

        /// <summary>
        /// Indicates whether the object has been disposed.
        /// </summary>
        private bool isDisposed;

        #endregion

        #region Public properties.

        /// <summary>
        /// Gets or sets the item's time.
        /// </summary>
        /// <value>The item's time.</value>
        [DataMember(Name = "EventTime", Order = 1)]
        public DateTime EventTime
        {
            // The getter converts through TimeZoneHelper on every read, while the setter stores
            // the value raw, so a copy between items takes the raw field.
            get { return TimeZoneHelper.GetDateFromTimeZone(_EventTime); }
            set { _EventTime = value; }
        }

        /// <summary>
        /// Gets the Alarm Message.
        /// </summary>
        /// <value>The alarm Message.</value>
        public ITagProperty Message
        {
            get { return _MessageTag; }
        }

        /// <summary>
        /// Gets or sets the Message string.
        /// </summary>
        [DataMember(Name = "MessageString", Order = 2)]
        public string MessageString
        {
            get { return _MessageString; }
            set { _MessageString = value; }
        }

        /// <summary>
        /// Gets the Alarm Priority.
        /// </summary>
        /// <value>The alarm Priority.</value>
        public ITagProperty Priority
        {
            get { return _PriorityTag; }
        }
        /// <summary>
        /// Gets or sets the Priority value.
        /// </summary>
        [DataMember(Name = "PriorityInt", Order = 3)]
        public int PriorityInt
        {
            get { return _PriorityInt; }
            set { _PriorityInt = value; }
        }

        /// <summary>
        /// Gets the Alarm Group.
        /// </summary>
        /// <value>The alarm Group.</value>
        public ITagProperty Group
        {
            get { return _GroupTag; }
        }

        /// <summary>
        /// Gets or sets the Group string.
        /// </summary>
        [DataMember(Name = "GroupString", Order = 4)]
        public string GroupString
        {
            get { return _GroupString; }
            set { _GroupString = value;  }
        }

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EventItem()
        {
            _MessageTag = null;
            _PriorityTag = null;
            _GroupTag = null;
        }

        /// <summary>
        /// Constructor from an item.
        /// </summary>
        public EventItem(IUserEvent eventItem)
        {
            // Only the four plain values are copied. The tag properties stay null, so Message,
            // Priority and Group return null on the copy.
            EventTime = eventItem is EventItem ? ((EventItem)eventItem)._EventTime : eventItem.EventTime;
            MessageString = eventItem.MessageString;
            PriorityInt = eventItem.PriorityInt;
            GroupString = eventItem.GroupString;
        }

        /// <summary>
        /// The sort time to add alarm in code or in files in a correct order to prevent duplicate
        /// </summary>
        public DateTime OrderTime
        {
            get
            {
                // Ordering uses the converted EventTime, not the stored raw value.
                return EventTime;
            }
        }

        /// <summary>
        /// Gets the online order time.
        /// </summary>
        /// <value>The online order time.</value>
        public DateTime OnlineOrderTime { get { return DateTime.MinValue; } }

        /// <summary>
        /// Converts to CSV values.
        /// </summary>
        /// <returns>System.String[].</returns>
        public object[] ConvertToCsvLineFields(List<string> lHeaders)
        {
            string strEventTime;

            // With no headers the fixed column order is group, priority, message, time, which
            // differs from the order of the DataMember attributes.
            if (lHeaders == null)
            {
                // The time is formatted with the project historics format and the invariant
                // culture, so the output does not depend on the machine locale.
                strEventTime = EventTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture);

                return new object[] { GroupString, PriorityInt, MessageString, strEventTime };
            }

            object[] resultLine = new object[lHeaders.Count];

            for (int i = 0; i < lHeaders.Count; i++)
            {
                string strHeader = lHeaders[i];
                // Header matching is exact and case-sensitive. An unknown header yields an empty
                // string, so the result always has one entry per header.
                switch (strHeader)
                {
                    case "MESSAGE": resultLine[i] = MessageString; break;
                    // Priority is placed as an int, not as text, and is left for the CSV writer to
                    // format.
                    case "PRIORITY": resultLine[i] = PriorityInt; break;
                    case "GROUP": resultLine[i] = GroupString; break;
                    case "EVENTTIME": strEventTime = EventTime.ToString(ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture); resultLine[i] = strEventTime; break;
                    default: resultLine[i] = ""; break;
                }
            }

            return resultLine;
        }

        #region Dispose Methods
        /// <summary>
        /// Dispose method for the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppress the finailzation of the GC for this class.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose the objects used by the class.
        /// </summary>
        /// <param name="disposing"></param>
        public void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first one.
            if (isDisposed) return;
            // Tags are released only when disposing is true, and each reference is nulled after it
            // is released. The strings are also nulled, so MessageString and GroupString read null
            // after disposal.
            if (disposing)
            {
                if (_GroupTag != null)
                {
                    _GroupTag.Dispose();
                    _GroupTag = null;
                }
                if (_MessageTag != null)
                {
                    _MessageTag.Dispose();
                    _MessageTag = null;
                }
                if (_PriorityTag != null)
                {
                    _PriorityTag.Dispose();
                    _PriorityTag = null;
                }
                _MessageString = null;
                _GroupString = null;
            }
            // The object is marked disposed even when disposing is false, so a later Dispose(true)
            // skips releasing the tags.
            isDisposed = true;
        }
        #endregion

    }
}
