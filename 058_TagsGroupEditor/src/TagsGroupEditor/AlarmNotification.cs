/*
 * Keeps a serializable list of alarm notification items and offers deep copying, a
 * case-insensitive alias uniqueness check and disposal. The constructor creates the empty list.
 * Clone and CheckAlias both walk that list.
 */
using System;

using System.Runtime.Serialization;
using WPFHelpers.Collections;

using DynamicExpresso;

namespace TagsGroupEditor
{
    #region theAlarmNotification class

    [DataContract(Name = "AlarmNotification", Namespace = "TagsGroupEditor")]
    public class AlarmNotification : System.ICloneable, IDisposable
    {
        #region private fields

        /// <summary>
        /// This is the only data member, so the items are what gets serialized and the public
        /// RemovingItemIndex field is not.
        /// </summary>
        [DataMember(Name = "AlarmNotificationItems")]
        private WPFHelpers.Collections.PHIObservableCollectionWpf<AlarmNotificationItem> _alarmNotificationItems;
        #endregion


        #region Properties


        public WPFHelpers.Collections.PHIObservableCollectionWpf<AlarmNotificationItem>
            AlarmNotificationItems
        {
            get { return _alarmNotificationItems; }
        }

        #endregion




        public int RemovingItemIndex =-1;

        #region ICloneable members

        public object Clone()
        {
          // The new instance is filled with each item's Clone result, not with the items
          // themselves.
          AlarmNotification theAlarmNotification = new AlarmNotification();
            foreach (var item in AlarmNotificationItems)
            {
                theAlarmNotification.AlarmNotificationItems.Add(item.Clone() as AlarmNotificationItem);
            }
            return theAlarmNotification;
        }
        #endregion

        public bool CheckAlias(string newAlias)
        {
            // A null or empty alias is rejected with false, just like a duplicate.
            if (string.IsNullOrEmpty(newAlias))
                return false;
            foreach (var item in AlarmNotificationItems)
            {
                if (item.Alias != null )
                {
                    // Both sides are upper-cased, so "pump1" clashes with "PUMP1". Items whose
                    // Alias is null are skipped.
                    if (item.Alias.ToUpper() == newAlias.ToUpper()) return false;
                }
            }
            return true;
        }
        #region IDisposable members
        public void Dispose()
        {            
            if (_alarmNotificationItems != null)
                _alarmNotificationItems.Clear();
            // After disposal, AlarmNotificationItems returns null.
            _alarmNotificationItems = null;
        }
        #endregion

        public  AlarmNotification()
        {
            _alarmNotificationItems = new PHIObservableCollectionWpf<AlarmNotificationItem>();
            RemovingItemIndex = -1;
        }

          
    }

    #endregion
}
