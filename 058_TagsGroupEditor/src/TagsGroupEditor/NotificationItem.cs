/*
 * Holds one alarm notification entry, an alias paired with an integer notification type, as a data
 * contract. Both values are set only by the constructor and exposed read-only.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using WPFHelpers;

namespace TagsGroupEditor
{
    [DataContract(Namespace = "AlarmNotificationEditor", Name = "NotificationItem")]
    public class NotificationItem : ICloneable
    {
        [DataMember(Name = "Alias")]
        private string _alias;
        [DataMember(Name = "NotificationType")]
        private int _notificationType;

        public NotificationItem(string alias, int notificationType)
        {
            _alias = alias;
            _notificationType = notificationType;
        }

        public string Alias => _alias;

        public int NotificationType => _notificationType;

        /// <summary>
        /// Clone returns a new instance with the same alias and type.
        /// </summary>
        public object Clone() =>
             new NotificationItem(_alias, _notificationType);
    }
}
