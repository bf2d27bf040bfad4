using System;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Alarm
{
    /// <summary>
    /// Event item as it is sent to the clients of the receive event callback.
    /// </summary>
    [DataContract(Name = "EventItemSCT", Namespace = "ServiceCommonTypes.Alarm")]
    public class EventItemSCT
    {
        [DataMember(Name = "Group")]
        public string Group { get; set; }

        [DataMember(Name = "Message")]
        public string Message { get; set; }

        [DataMember(Name = "Priority")]
        public int Priority { get; set; }

        [DataMember(Name = "OrderTime")]
        public DateTime OrderTime { get; set; }
    }
}
