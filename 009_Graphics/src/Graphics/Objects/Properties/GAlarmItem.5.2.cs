/*
 * Ties alarm kinds, given as single-bit flags from 1 to 512, to tag properties that
 * ViewerTagManager looks up by the item's tag full name. Subscriptions for alarm properties and
 * for their enable flags all pass through SubscribeTagEvent. It keeps one event per tag property
 * in eventsByTagProperty, so activating again adds nothing and deactivating removes the stored
 * event. The tag full name and description are copied from Tag on request, and the lookups use
 * whichever name was copied last.
 */
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Tag.Utility;
using ServiceCommonTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable,ScreenTagDic
    {
        /// <summary>
        /// Reads the nullable enable flag for one alarm bit. A value outside the ten listed cases,
        /// or a flag with no value, counts as disabled. For example, 4 reads Hi, while 3 matches no
        /// case and gives false.
        /// </summary>
        private bool IsPropEnabled(int prop)
        {
            System.Nullable<bool> en = null;
            switch (prop)
            {
                case 1:
                    en = this.LoLo;
                    break;

                case 2:
                    en = this.Lo;
                    break;

                case 4:
                    en = this.Hi;
                    break;

                case 8:
                    en = this.HiHi;
                    break;

                case 16:
                    en = this.Deviation;
                    break;

                case 32:
                    en = this.Freeze;
                    break;

                case 64:
                    en = this.WatchDog;
                    break;

                case 128:
                    en = this.True;
                    break;

                case 256:
                    en = this.False;
                    break;

                case 512:
                    en = this.Enumeration;
                    break;
            }
            if (en != null)
            {
                if (en.HasValue)
                {
                    return en.Value;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Drops the viewer subscription of each property listed for the alarm type, keyed by the
        /// tag name and the property index cast to a byte. An alarm type that is not in
        /// alarmProperties does nothing.
        /// </summary>
        public void UnsubscribeAlarmViewer(int alarmType)
        {
            if (alarmProperties.ContainsKey(alarmType))
            {
                foreach (GAlarmTagProperty a in alarmProperties[alarmType])
                {
                    ViewerTagManager.RemoveSubscription(new TagKey(tagFullName, (byte)a.Index));
                }
            }
        }

        /// <summary>
        /// Subscribes to the tag property that holds one alarm kind's enable flag. For example,
        /// alarmIndex 8 picks property 46 named Enable_HiHi, and the event gets id -1 with Aux set
        /// to "8".
        /// </summary>
        public void subscribeAlarmPropEnable(IEventHandler handler, IEngine eng, bool activate, int alarmIndex)
        {
            int profIndex = 0;
            ITagProperty _prop;
            string propName;
            switch (alarmIndex)
            {
                case 2:
                    profIndex = 24;
                    propName = "Enable_Lo";
                    break;
                case 4:
                    profIndex = 35;
                    propName = "Enable_Hi";
                    break;
                case 8:
                    profIndex = 46;
                    propName = "Enable_HiHi";
                    break;
                case 16:
                    profIndex = 58;
                    propName = "Enable_Deviation";
                    break;
                case 32:
                    profIndex = 71;
                    propName = "Enable_Freeze";
                    break;
                case 64:
                    profIndex = 83;
                    propName = "Enable_WatchDog";
                    break;
                case 128:
                    profIndex = 94;
                    propName = "Enable_True";
                    break;
                case 256:
                    profIndex = 104;
                    propName = "Enable_False";
                    break;
                case 512:
                    profIndex = 118;
                    propName = "Enable_Enumeration";
                    break;
                // Bit 1 and any value not listed above fall back to the LoLo enable property at
                // index 13.
                case 1:
                default:
                    profIndex = 13;
                    propName = "Enable_LoLo";
                    break;

            }
            _prop = ViewerTagManager.GetTagProperty(tagFullName, profIndex, true);
            SubscribeTagEvent(handler, _prop, eng, activate, -1, propName, alarmIndex.ToString());

        }

        /// <summary>
        /// Subscribes or unsubscribes the properties of one alarm type. It skips those whose tag
        /// property is not found or whose Subscribe flag is off, and it includes group properties
        /// only when includeGroupProperties is set.
        /// </summary>
        private void SubscribeAlarmProperties(IEventHandler handler, IEngine engine, bool activate, int alarmType, bool includeGroupProperties)
        {
            var alarms = this.alarmProperties[alarmType];
            string type = ViewerTagManager.GetTagType(tagFullName);
            ITagProperty valueProperty = ViewerTagManager.GetTagProperty(tagFullName, 2, true);
            // For any tag type other than Boolean, the description is replaced by the value string
            // of property 2, or by null when that property is not found.
            if (!type.Equals("Boolean"))
                this.tagDescription = valueProperty?.ValueString;
            foreach (GAlarmTagProperty alarmProperty in alarms)
            {
                ITagProperty tagProperty = ViewerTagManager.GetTagProperty(tagFullName, alarmProperty.Index, true);
                if (tagProperty != null)
                {
                    if (alarmProperty.Subscribe)
                    {
                        if (alarmProperty.IsGroupProperty)
                        {
                            if (includeGroupProperties)
                                SubscribeTagEvent(handler, tagProperty, engine, activate, alarmType, alarmProperty.Name);
                        }
                        else
                            SubscribeTagEvent(handler, tagProperty, engine, activate, alarmType, alarmProperty.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes one tag property, using eventsByTagProperty as the record of
        /// live events.
        /// </summary>
        private void SubscribeTagEvent(IEventHandler handler, ITagProperty tagProperty, IEngine engine, bool activate, int id, string name, string aux = null)
        {
            IEvent tagEvent;
            if (tagProperty == null)
                return;
            // When the property is already recorded and activate is false, it is unsubscribed with
            // its stored event and forgotten. When activate is true, it is left as it is, so no
            // second event is made.
            if (eventsByTagProperty.ContainsKey(tagProperty))
            {
                if (!activate)
                {
                    IEvent toRemove = eventsByTagProperty[tagProperty];
                    tagProperty.Subscribe(toRemove, activate, false);
                    eventsByTagProperty.Remove(tagProperty);
                    if (!activate)
                        return;
                }
                else
                    return;
            }
            // Deactivating a property with no recorded event has nothing to undo.
            if (!activate)
                return;
            tagEvent = engine.CreateEvent(EngEventType.Cyclic, TagEventType.Subscribe);
            // An id of -2 puts only the name in Info, and any other id gets an array of id, name
            // and this item. SubscribeAlarmProperties passes the alarm type and
            // subscribeAlarmPropEnable passes -1, so both take the array form.
            if (id == -2)
                tagEvent.Info = name;
            else
            {
                object[] info = new object[3];
                info[0] = id;
                info[1] = name;
                info[2] = this;
                tagEvent.Info = info;
            }
            tagEvent.Id = id;
            tagEvent.Aux = aux;
            tagEvent.Handler = handler;
            tagProperty.Subscribe(tagEvent, activate, false);
            // Recording the event lets a later call with activate false find it and unsubscribe
            // it.
            eventsByTagProperty.Add(tagProperty, tagEvent);
        }

        /// <summary>
        /// Every ViewerTagManager lookup in this class uses this copied name, not Tag itself.
        /// </summary>
        public void UpdateTagFullName()
        {
            tagFullName = Tag.Name.ValueString;
        }

        /// <summary>
        /// SubscribeAlarmProperties can overwrite this value for non-Boolean tags.
        /// </summary>
        public void UpdateTagDescription()
        {
            tagDescription = Tag.Description.Value.ToString();
        }

        /// <summary>
        /// Stores and returns alarmState unchanged, so null is kept as a third state beside true
        /// and false.
        /// </summary>
        public System.Nullable<bool> AllSelectedAux
        {
            get
            {
                return alarmState;
            }

            set
            {
                alarmState = value;
            }
        }
    }
}
