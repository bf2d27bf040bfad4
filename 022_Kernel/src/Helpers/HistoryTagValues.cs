/*
 * Holds one history sample for a tag: a string value, an integer quality code and a long
 * timestamp. The DataContract serializer writes these through the private fields, in the order
 * value, quality, timestamp. TimeFormatted builds a DateTime from the stored timestamp each time
 * it is read.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Kernel.Helpers
{
    /// <summary>
    /// Values for one tag in one Timestamp
    /// </summary>
    [DataContract(Name = "HistoryTagValues", Namespace = "Kernel.Helpers")]
    [ProtoContract]
    public class HistoryTagValues
    {
        /// <summary>
        /// Value
        /// </summary>
        [DataMember(Name = "Value", Order = 1)]
        private string _value;
        /// <summary>
        /// Serialization goes through the _value field marked above, so any logic added to this
        /// setter does not run when an instance is deserialized.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                    _value = value;
            }
        }
        /// <summary>
        /// Tag quality code
        /// </summary>
        [DataMember(Name = "Quality", Order = 2)]
        private int _quality;
        public int Quality
        {
            get { return _quality; }
            set
            {
                if (_quality != value)
                    _quality = value;
            }
        }
        /// <summary>
        /// Tag Timestamp
        /// </summary>
        [DataMember(Name = "Timestamp", Order = 3)]
        private long _timestamp;
        public long Timestamp
        {
            get { return _timestamp; }
            set
            {
                if (_timestamp != value)
                    _timestamp = value;
            }
        }
        /// <summary>
        /// TimeLine
        /// </summary>
        private DateTime _timeFormated;
        public DateTime TimeFormatted
        {
            // Reads Timestamp as DateTime ticks, so 0 gives DateTime.MinValue; a negative value or
            // one past DateTime.MaxValue.Ticks throws ArgumentOutOfRangeException.
            get { return new DateTime(_timestamp); }
            set
            {
                if (_timeFormated != value)
                {
                    _timeFormated = value;
                }
            }
        }

        /// <summary>
        /// Tag Values constructor
        /// </summary>
        public HistoryTagValues()
        {}
    }
}
