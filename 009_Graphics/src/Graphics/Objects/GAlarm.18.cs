using ConfigSuite;
using Graphics;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Tag;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        void CloseAlarmClient()
        {
            if(alarmServiceClient is not null)
            {
                alarmServiceClient.Close();
                alarmServiceClient = null;
            }
        }

#if false // repeat of GAlarm.17.2.cs's ApplyEventItem, to which StartAlarmClient is pointed
        void HandleAlarmEvent(object o)
        {
            if (o is EventItem eventItem)
            {
                // The fields are copied into a new item because the incoming object is disposed
                // below, once the UI thread has finished with the copy.
                EventItem alarmItem = new();
                alarmItem.EventTime = eventItem.OrderTime;
                alarmItem.MessageString = eventItem.MessageString;
                alarmItem.GroupString = eventItem.GroupString;
                alarmItem.PriorityInt = eventItem.PriorityInt;
                // Invoke blocks until the UI thread has inserted the copy. With no Component, the
                // event is dropped but still disposed.
                Component?.Dispatcher.Invoke(() => InsertAlarmsInOrder(alarmItem));
            }
            // Any disposable payload is disposed, even one that is not an EventItem.
            if (o is IDisposable disposableObject)
                disposableObject.Dispose();
        }
#endif

#if false // repeat of GAlarm.17.2.cs's FindTag, to which the callers are pointed
        ITag FindTagByName(string strTagAdress)
        {
            string localString = strTagAdress;
            // Addresses are looked up with a leading '@', so "Tank1" becomes "@Tank1".
            if (!localString.StartsWith('@'.ToString()))
                localString = '@'+localString;

            var enumerator = new TagEnumerator(localString, ParentDocument.ScreenTags.Dic);
            // Only the first enumerated match is checked.
            if (enumerator.MoveNext())
            {
                if (enumerator.Current.ErrorCode.Key == (EnumTagStringErrors.NoError))
                {

                    var generalEnumerator = new GeneralTagEnumerator(localString, null);
                    var tag = generalEnumerator.FindTag(enumerator.Current) as ITag;
                    generalEnumerator.Dispose();
                    // Only VARIABLE or HISTOGRAM tags are returned. Anything else yields null.
                    if (tag is not null
                        && ((tag.Type == EnumTagType.VARIABLE)
                        || (tag.Type == EnumTagType.HISTOGRAM)))
                    {
                        enumerator.Dispose();
                        return tag;
                    }
                }
            }
            enumerator.Dispose();
            return null;
        }
#endif

#if false // nothing calls it; the twin of GAlarm.17.2.cs's FindMatchingAlarm
        IOrderedAlarmEvent GetMessageMapping(GAlarmItem item, int IDGroup)
        {
            IOrderedAlarmEvent returnVal;

            // Any exception during the search, such as an entry whose Config is not a
            // MsgMappingConfig, makes the whole lookup return null.
            try
            {
                returnVal = alarmEvents.FirstOrDefault((a) =>
                {
                    var itemConfig = a.Tag.Config as MsgMappingConfig;
                    return (itemConfig.IDGroup == IDGroup)
                            && (itemConfig.TagName.Equals(item.StringAddress));
                });
            }
            catch
            {
                returnVal = null;
            }

            return returnVal;
        }
#endif
    }
}
