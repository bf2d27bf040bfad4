/*
 * Drives one alarm tag item at runtime. Subscribe hooks or unhooks the tag properties behind each
 * alarm field and then pushes their current state, and UpdateAlarm re-reads every enabled field on
 * demand. In both cases update or updateBool reads the field's State property and forwards it to
 * the owning GAlarm. Subscribe stores the events it registers in eventsByTagProperty, so a later
 * call with activate false can detach them and clear the map. Both update paths catch exceptions
 * and log them with the same not-found message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;

using Kernel.Tag;
using Kernel.Messages;
using Kernel.Property;
using Kernel.Helpers;
using Kernel.Engine;
using Kernel.Alarm;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Graphics.Model;
using Graphics.Res;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, ScreenTagDic
    {

        #region INotifyPropertyChanging

        /// <summary>
        /// Removes every registered PropertyChanging handler whose method and target match the
        /// given handler's. A null list means no handlers, so there is nothing to remove.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChangingHandler == null)
                return;

            // GetInvocationList returns a snapshot array, so removing from the event inside the
            // loop does not disturb the iteration. Matching on Method and Target removes a handler
            // even when the caller passes a different delegate instance for the same method and
            // object. Each duplicate registration is removed once per matching entry.
            Delegate[] invocationList = propertyChangingHandler.GetInvocationList();
            for (int i = 0; i < invocationList.Length; i++)
            {
                Delegate registered = invocationList[i];
                if (registered.Method == handler.Method && Equals(registered.Target, handler.Target))
                    PropertyChanging -= (PropertyChangingEventHandler)registered;
            }
        }

        #endregion INotifyPropertyChanging

        /// <summary>
        /// Only TagName, IsGroup, TagDescription and Fields are set from this item; subscriptions
        /// and the active flag are not carried over to the clone.
        /// </summary>
        public object Clone()
        {
            GAlarmItem it = new GAlarmItem()
            {
                TagName = this.TagName,
                IsGroup = this.IsGroup,
                TagDescription = this.TagDescription,
                Fields = this.Fields
            };

            return it;
        }

        public override string ToString() => TagName;

        public void update(int alarmType, GAlarm gAlarm, AlarmFields eFields)
        {
            try
            {
                // Only the State property of the given alarm field is consulted. A null result
                // means the field has no State property, which is logged and ends the update.
                ITagProperty prop = GetAlarmProperty(alarmType, "State");

                if (prop == null)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TAG, string.Format(StringTable.Alarm_PropertieNotFound,
                        ((AlarmFields)alarmType).ToString(),
                        this.TagName,
                        gAlarm.Name.Text,
                        gAlarm.ParentDocument.Name.ToString()));
                    return;
                }

                // Forwarding happens only when the first entry of the alarm-type selector is
                // chosen; with any other selection nothing more happens after the lookup.
                if (gAlarm.AlarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    // State values 0 and 4 are not forwarded; every other value is. For example,
                    // State 2 goes straight to updateAlarm, while State 3 first sets AckCommentary
                    // and then calls it.
                    if (prop.ValueInt != 4 && prop.ValueInt != 0)
                    {
                        if (prop.ValueInt == 3)
                        {
                            // The "g" format gives the member name for alarmType, a
                            // comma-separated list of names for a combined flag value, or the
                            // decimal digits for an undefined value. That text is the event key
                            // passed to GetCommentary.
                            string AlarmEvent = System.Enum.Format(typeof(AlarmFields), alarmType, "g");
                            this.AckCommentary = gAlarm.GetCommentary(this.Name, AlarmEvent);
                        }
                        gAlarm.updateAlarm(this, alarmType, eFields, (bool)true);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in the lookup or inside GAlarm is logged with the same message as a
                // missing State property, so the log does not tell the two cases apart.
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TAG, string.Format(StringTable.Alarm_PropertieNotFound,
                        ((AlarmFields)alarmType).ToString(),
                        this.TagName,
                        gAlarm.Name.Text,
                        gAlarm.ParentDocument.Name.ToString()));
            }

        }

        /// <summary>
        /// Follows the same steps as update; Subscribe and UpdateAlarm route the field values 128
        /// and 256 here.
        /// </summary>
        public void updateBool(int alarmType, GAlarm gAlarm, AlarmFields eFields)
        {
            try
            {
                ITagProperty prop = GetAlarmProperty(alarmType, "State");

                if (prop == null)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TAG, string.Format(StringTable.Alarm_PropertieNotFound,
                        ((AlarmFields)alarmType).ToString(),
                        this.TagName,
                        gAlarm.Name.Text,
                        gAlarm.ParentDocument.Name.ToString()));
                    return;
                }

                if (gAlarm.AlarmConfiguration.AlarmType.SelectedIndex == 0)
                {
                    if (prop.ValueInt != 4 && prop.ValueInt != 0)
                    {
                        if (prop.ValueInt == 3)
                        {
                            string AlarmEvent = System.Enum.Format(typeof(AlarmFields), alarmType, "g");
                            this.AckCommentary = gAlarm.GetCommentary(this.Name, AlarmEvent);
                        }
                        gAlarm.updateAlarm(this, alarmType, eFields, (bool)true);
                    }
                }
            }
            catch (Exception)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.TAG, string.Format(StringTable.Alarm_PropertieNotFound,
                        ((AlarmFields)alarmType).ToString(),
                        this.TagName,
                        gAlarm.Name.Text,
                        gAlarm.ParentDocument.Name.ToString()));
            }

            return;
        }

        public void Subscribe(IEventHandler handler, IEngine eng, bool activate, bool subscribeGroupProp)
        {
            // Created lazily so that a deactivate call before any activation still has an empty
            // map to walk.
            if (eventsByTagProperty == null)
            {
                eventsByTagProperty = new Dictionary<ITagProperty, IEvent>();
            }

            if (activate)
            {
                foreach (int alarmProp in alarmProperties.Keys)
                {
                    // subscribeAlarmPropEnable runs for every field, including ones IsPropEnabled
                    // then rejects. Only fields that pass the check get their alarm properties
                    // subscribed and their state pushed.
                    subscribeAlarmPropEnable(handler, eng, activate, alarmProp);
                    if (!IsPropEnabled(alarmProp))
                        continue;

                    SubscribeAlarmProperties(handler, eng, activate, alarmProp, subscribeGroupProp);
                    // Enum.ToObject turns the int into AlarmFields even if no member has that
                    // value. The handler is cast to GAlarm, so a handler of any other type throws
                    // InvalidCastException here.
                    if (alarmProp == 128 || alarmProp == 256)
                    {
                        updateBool(alarmProp, (GAlarm)handler, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmProp));
                    } else
                    {
                        update(alarmProp, (GAlarm)handler, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmProp));
                    }
                }
            }
            else
            {
                // Each stored pair is detached through Subscribe(event, false, false), and pairs
                // with a null key or value are skipped. Clearing afterwards makes the next
                // activation start from an empty map.
                foreach (KeyValuePair<ITagProperty, IEvent> entry in eventsByTagProperty)
                {
                    if (entry.Key != null && entry.Value != null)
                        entry.Key.Subscribe(entry.Value, false, false);
                }
                eventsByTagProperty.Clear();
            }
            // Records the requested state after either branch completes.
            isActive = activate;
            return;
        }

        public void UpdateAlarm(GAlarm alarm)
        {
            // With no alarm fields there is nothing to evaluate.
            if (alarmProperties == null)
            {
                return;
            }

            foreach (int alarmProp in alarmProperties.Keys)
            {
                // Unlike Subscribe, this path registers no events; it only re-reads the State of
                // each enabled field.
                if (!IsPropEnabled(alarmProp))
                    continue;

                if (alarmProp == 128 || alarmProp == 256)
                {
                    updateBool(alarmProp, alarm, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmProp));
                }
                else
                {
                    update(alarmProp, alarm, (AlarmFields)Enum.ToObject(typeof(AlarmFields), alarmProp));
                }
            }
        }
    }
}
