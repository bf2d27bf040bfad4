/*
 * Tracks handler registration and pushes the alarm state of a tag item into a GAlarm. Subscribe
 * with activate set walks every alarm type in alarmProperties, subscribes its enable property and,
 * for enabled types, its other properties. It then pushes the current state at once through update
 * or updateBool. Subscribe with activate cleared undoes every recorded subscription. UpdateAlarm
 * repeats the push without subscribing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConfigSuite.Internationalization;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        /// <summary>
        /// Nothing happens when no handler is registered. GetInvocationList returns an array, so
        /// removing delegates inside the loop does not disturb the enumeration.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChangingHandler != null)
            {
                foreach (var x in propertyChangingHandler.GetInvocationList())
                {
                    // Both the method and the target are compared, so only delegates built on
                    // that method and bound to the same object are removed.
                    if (x.Method == handler.Method && Equals(x.Target, handler.Target))
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)x;
                    }
                }
            }
        }
        /// <summary>
        /// Only these four members are set; any other state comes from the parameterless
        /// constructor, not from this item.
        /// </summary>
        public object Clone()
        {
            return new GAlarmItem()
            {
                TagName = this.TagName,
                IsGroup = this.IsGroup,
                TagDescription = this.TagDescription,
                Fields = this.Fields
            };
        }
        public override string ToString()
        {                
            return TagName;
        }
        /// <summary>
        /// Looks up the "State" property for alarmType and logs and stops if it is missing. The
        /// state is forwarded only when the alarm type selector is at index 0 and the state is
        /// neither 0 nor 4. For example, state 3 fetches the commentary and then forwards, while
        /// state 4 does nothing.
        /// </summary>
        public void update(int alarmType, GAlarm gAlarm, AlarmFields eFields)
        {
            try
            {
                ITagProperty prop = GetAlarmProperty(alarmType, "State");
                if (prop == null)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.hmirt, string.Format(StringTable.Alarm_PropertieNotFound, ((AlarmFields)alarmType).ToString(), TagName, gAlarm.Name.Text, gAlarm.ParentDocument.Name));
                    return;
                }
                if (gAlarm.AlarmConfiguration.AlarmType.SelectedIndex == 0 && prop.ValueInt != 0 && prop.ValueInt != 4)
                {
                    if (prop.ValueInt == 3)
                    {
                        // The "g" format turns alarmType into its AlarmFields text, which keys the
                        // commentary lookup together with Name.
                        string szProperty = Enum.Format(typeof(AlarmFields), alarmType, "g");
                        AckCommentary = gAlarm.GetCommentary(Name, szProperty);
                    }
                    gAlarm.updateAlarm(this, alarmType, eFields, true);
                }
            }
            catch (Exception)
            {
                // Any exception, including one raised inside updateAlarm or GetCommentary, is
                // logged with the same property-not-found message.
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.hmirt, string.Format(StringTable.Alarm_PropertieNotFound, ((AlarmFields)alarmType).ToString(), TagName, gAlarm.Name.Text, gAlarm.ParentDocument.Name));
            }
        }
        /// <summary>
        /// Runs the same steps as update and is chosen by callers for alarm types 128 and 256.
        /// </summary>
        public void updateBool(int alarmType, GAlarm gAlarm, AlarmFields eFields)
        {
            try
            {
                ITagProperty prop = GetAlarmProperty(alarmType, "State");
                if (prop == null)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.hmirt, string.Format(StringTable.Alarm_PropertieNotFound, ((AlarmFields)alarmType).ToString(), TagName, gAlarm.Name.Text, gAlarm.ParentDocument.Name));
                    return;
                }
                if (gAlarm.AlarmConfiguration.AlarmType.SelectedIndex == 0 && prop.ValueInt != 0 && prop.ValueInt != 4)
                {
                    if (prop.ValueInt == 3)
                    {
                        string szProperty = Enum.Format(typeof(AlarmFields), alarmType, "g");
                        AckCommentary = gAlarm.GetCommentary(Name, szProperty);
                    }
                    gAlarm.updateAlarm(this, alarmType, eFields, true);
                }
            }
            catch (Exception)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.hmirt, string.Format(StringTable.Alarm_PropertieNotFound, ((AlarmFields)alarmType).ToString(), TagName, gAlarm.Name.Text, gAlarm.ParentDocument.Name));
            }
        }
        /// <summary>
        /// The handler is cast to GAlarm for every enabled type, so it must be a GAlarm when
        /// activating. The dictionary is created on first use so that deactivation can always
        /// enumerate it.
        /// </summary>
        public void Subscribe(IEventHandler handler, IEngine eng, bool activate, bool subscribeGroupProp)
        {
            if (propertySubscriptions == null)
                propertySubscriptions = new Dictionary<ITagProperty, IEvent>();

            if(activate)
            {
                foreach (var alarmType in alarmProperties.Keys)
                {
                    // The enable property is subscribed for every alarm type, even disabled ones.
                    // Only enabled types get their other properties subscribed and an immediate
                    // update.
                    subscribeAlarmPropEnable(handler, eng, activate, alarmType);

                    if (IsPropEnabled(alarmType))
                    {
                        SubscribeAlarmProperties(handler, eng, activate, alarmType, subscribeGroupProp);
                        // Alarm types 128 and 256 go to updateBool and all others go to update.
                        // Enum.ToObject turns the int key into the matching AlarmFields value.
                        switch (alarmType)
                        {
                            case 128:
                            case 256:
                                updateBool(alarmType, (GAlarm)handler, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmType));
                                break;
                            default:
                                update(alarmType, (GAlarm)handler, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmType));
                                break;
                        }
                    }
                }
            }
            else
            {
                // Each stored pair is unsubscribed by calling Subscribe with false, skipping null
                // keys or events. The map is then emptied so that a later activation starts fresh.
                foreach (KeyValuePair<ITagProperty, IEvent> pair in propertySubscriptions)
                    if (pair.Key != null && pair.Value != null)
                        pair.Key.Subscribe(pair.Value, false, false);
                propertySubscriptions.Clear();
            }

            // isInitialized records whether the last call activated or deactivated.
            isInitialized = activate;
        }

        /// <summary>
        /// Update the Alarm with its last value
        /// </summary>
        public void UpdateAlarm(GAlarm alarm)
        {
            // With no alarm properties there is nothing to refresh. Disabled types are skipped,
            // and the dispatch by type matches Subscribe.
            if (alarmProperties != null)
                foreach (var alarmType in alarmProperties.Keys)
                {
                    if (!IsPropEnabled(alarmType)) continue;

                    if (alarmType == 128 || alarmType == 256)
                        updateBool(alarmType, alarm, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmType));
                    else
                        update(alarmType, alarm, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmType));
                }
        }
    }
}
