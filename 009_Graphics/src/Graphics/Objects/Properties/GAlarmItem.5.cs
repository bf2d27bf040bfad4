/*
 * Links alarm flags to tag properties and manages the event subscriptions for them. Each alarm
 * kind is a single-bit flag value (1, 2, 4 … 512). subscribeAlarmPropEnable and
 * SubscribeAlarmProperties find the tag properties for a flag through ViewerTagManager, keyed by
 * tagFullName, and pass each one to SubscribeTagProperty. SubscribeTagProperty stores every event
 * it creates in propertySubscriptions, keyed by the property, so a later call with activate false
 * can find and cancel that same event. tagFullName must be current (see UpdateTagFullName) before
 * these lookups, since all of them key on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using Kernel.Helpers;

namespace Graphics.Objects.Properties
{
    public partial class GAlarmItem : INotifyPropertyChanging, INotifyPropertyChanged, ICloneable, IComparable, IDisposable, ScreenTagDic
    {
        #region Private method IsPropEnabled

        /// <summary>
        /// Maps one alarm flag to its nullable enable property. A combined value such as 3, or any
        /// value outside the ten flags, returns false.
        /// </summary>
        private bool IsPropEnabled(int prop)
        {
            bool? propEnable = null;

            switch (prop)
            {
                case 1:
                    propEnable = LoLo;
                    break;

                case 2:
                    propEnable = Lo;
                    break;

                case 4:
                    propEnable = Hi;
                    break;

                case 8:
                    propEnable = HiHi;
                    break;

                case 16:
                    propEnable = Deviation;
                    break;

                case 32:
                    propEnable = Freeze;
                    break;

                case 64:
                    propEnable = WatchDog;
                    break;

                case 128:
                    propEnable = True;
                    break;

                case 256:
                    propEnable = False;
                    break;

                case 512:
                    propEnable = Enumeration;
                    break;

                default:
                    return false;
            }

            // A null enable property means the setting is unset, and it is reported as disabled.
            if (propEnable != null)
                return (bool)propEnable;
            else
                return false;
        }


        #endregion Private method IsPropEnabled

        #region Public method UnsubscribeAlarmViewer
        /// <summary>
        /// Metoda uklanja sve alarme iz liste alarma koje se prikazuju u alarm viewer-u za
        /// alarmType(Deviation, Toleranca, Enumeration).
        /// </summary>
        /// <param name="alarmType">Tip alarma koji se u trenutku poziva uklanja iz viewera.</param>
        public void UnsubscribeAlarmViewer(int alarmType)
        {
            // A type with no entry in alarmProperties removes nothing. Each TagKey is built from
            // tagFullName and the property's Index cast to a byte.
            if (this.alarmProperties.ContainsKey(alarmType))
            {
                foreach (GAlarmTagProperty elem in this.alarmProperties[alarmType])
                {
                    ViewerTagManager.RemoveSubscription(new TagKey(tagFullName, (byte)elem.Index));
                }
            }
        }
        #endregion Public method UnsubscribeAlarmViewer

        #region Public method subscribeAlarmPropEnable

        /// <summary>
        /// Method participates subscription and unsubscription of property is property enable.
        /// </summary>
        /// <param name="handler">Handler</param>
        /// <param name="eng">Engine</param>
        /// <param name="activate">(<i>bool</i>) Determines whether to activate subscription</param>
        /// <param name="alarmIndex">Property index of analog tag properties</param>
        public void subscribeAlarmPropEnable(IEventHandler handler, IEngine eng, bool activate, int alarmIndex)
        {
            int i;
            string aux;
            ITagProperty p;
            // Each flag selects the index of its Enable_ property on the tag and the name passed
            // as event info. For example, 16 resolves to property 58 and "Enable_Deviation". Any
            // unlisted value falls back to the LoLo mapping.
            switch (alarmIndex)
            {
                case 1:
                    i = 13;
                    aux = "Enable_LoLo";
                    break;
                case 2:
                    i = 24;
                    aux = "Enable_Lo";
                    break;
                case 4:
                    i = 35;
                    aux = "Enable_Hi";
                    break;
                case 8:
                    i = 46;
                    aux = "Enable_HiHi";
                    break;
                case 16:
                    i = 58;
                    aux = "Enable_Deviation";
                    break;
                case 32:
                    i = 71;
                    aux = "Enable_Freeze";
                    break;
                case 64:
                    i = 83;
                    aux = "Enable_WatchDog";
                    break;
                case 128:
                    i = 94;
                    aux = "Enable_True";
                    break;
                case 256:
                    i = 104;
                    aux = "Enable_False";
                    break;
                case 512:
                    i = 118;
                    aux = "Enable_Enumeration";
                    break;
                default:
                    i = 13;
                    aux = "Enable_LoLo";
                    break;
            }
            // The event gets id -1, the enable name as optional info and the flag as Aux text,
            // such as "16". If the property is not found, p is null and SubscribeTagProperty does
            // nothing.
            p = ViewerTagManager.GetTagProperty(tagFullName, i, true);
            SubscribeTagProperty(handler, p, eng, activate, -1, aux, alarmIndex.ToString());
        }

        /// <summary>
        /// Subscribes or unsubscribes every property listed for alarmType. The list is read with
        /// the indexer, so alarmType must already be a key of alarmProperties.
        /// </summary>
        private void SubscribeAlarmProperties(IEventHandler handler, IEngine eng, bool activate, int alarmType, bool includeGroup)
        {
            ITagProperty p;
            List<GAlarmTagProperty> h = this.alarmProperties[alarmType];
            string type = ViewerTagManager.GetTagType(tagFullName);
            ITagProperty desp = ViewerTagManager.GetTagProperty(tagFullName, 2, true);
            // For non-Boolean tags, tagDescription is refreshed from tag property 2. It becomes
            // null when that property is not found.
            if (!type.Equals("Boolean"))
            {
                tagDescription = desp?.ValueString;
            }
            foreach (GAlarmTagProperty alarm in h)
            {
                p = ViewerTagManager.GetTagProperty(tagFullName, alarm.Index, true);
                // A property is skipped when the tag lacks it or its Subscribe flag is off. Group
                // properties are included only when includeGroup is true. The event id passed on
                // is alarmType.
                if (p != null && alarm.Subscribe)
                {
                    if (!alarm.IsGroupProperty || includeGroup)
                    {
                        SubscribeTagProperty(handler, p, eng, activate, alarmType, alarm.Name, null);
                    }
                }
            }
        }

        #endregion Public method subscribeAlarmPropEnable

        #region Private method subscribe

        /// <summary>
        /// Method participates subscription and unsubscription of property.
        /// </summary>
        /// <param name="handler">handler</param>
        /// <param name="tagProp">tag property</param>
        /// <param name="eng">engine</param>
        /// <param name="activate">activate subscription</param>
        /// <param name="id">Event id</param>
        /// <param name="optional">Optional info</param>
        /// <param name="aux">Optional auxiliary info</param>
        private void SubscribeTagProperty(IEventHandler handler, ITagProperty tagProp, IEngine eng, bool activate, int id, string optional, string aux = null)
        {
            IEvent i;
            if (tagProp != null)
            {
                // propertySubscriptions holds at most one event per property. A second activate
                // for the same property is ignored, and a deactivate for a property that is not
                // subscribed does nothing, so repeated calls have no extra effect. A null tagProp
                // is ignored entirely.
                if (!propertySubscriptions.ContainsKey(tagProp))
                {
                    if (!activate)
                    {
                        return;
                    }
                    // For every id except -2, Info is an array of the id, the optional text and
                    // this item, so the handler can reach the owning GAlarmItem. With id -2, Info
                    // is the optional text alone.
                    if (id != -2)
                    {
                        object[] optObj = new object[3];

                        optObj[0] = id;
                        optObj[1] = optional;
                        optObj[2] = this;

                        i = eng.CreateEvent(EngEventType.EVENT_EXECUTE, TagEventType.Asynchronous);
                        i.Handler = handler;

                        i.Id = id;
                        i.Info = optObj;
                        i.Aux = aux;
                    }
                    else
                    {
                        i = eng.CreateEvent(EngEventType.EVENT_EXECUTE, TagEventType.Asynchronous);
                        i.Handler = handler;

                        i.Info = optional;
                        i.Id = id;
                        i.Aux = aux;
                    }
                    tagProp.Subscribe(i, activate, false);
                    // The event is recorded so that the same instance can be handed back when
                    // unsubscribing.
                    propertySubscriptions.Add(tagProp, i);
                }
                else
                {
                    if (activate)
                    {
                        return;
                    }
                    else
                    {
                        // Unsubscribing passes the stored event instance with activate false. It
                        // then removes the entry, so a later activate can subscribe again.
                        IEvent ps = propertySubscriptions[tagProp];
                        tagProp.Subscribe(ps, activate, false);
                        propertySubscriptions.Remove(tagProp);
                    }
                }
            }
        }

        #endregion Private method subscribe

        #region Metoda UpdateTagFullName

        /// <summary>
        /// Refreshes the cached name used by every ViewerTagManager lookup and TagKey in this
        /// class. Call it whenever Tag's name changes, before subscribing or unsubscribing.
        /// </summary>
        public void UpdateTagFullName()
        {
            tagFullName = Tag.Name.ValueString;
        }
        #endregion Metoda UpdateTagFullName

        #region Metoda UpdateTagDescription

        public void UpdateTagDescription()
        {
            // Copies the tag's Description value as text into tagDescription, the same field
            // SubscribeAlarmProperties sets for non-Boolean tags.
            tagDescription = Tag.Description.Value.ToString();
        }
        #endregion Metoda UpdateTagDescription

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether all properties of analog tag are used for add tag.
        /// </summary>
        public bool? AllSelectedAux
        {
            // Reads and writes alarmState directly. Null is kept as a third state alongside true
            // and false.
            get
            {
                return alarmState;
            }

            set
            {
                alarmState = value;
            }
        }

        #endregion Properties
    }
}
