/*
 * Presents a numeric tag's watchdog alarm as four editable property objects: an enabled flag, a
 * time, a message and a priority. Values are kept in step in both directions. Edits to the
 * property objects are written into the tag's alarm through OnSubPropertyChanged, and changes
 * raised by the alarm are copied back through OnAlarmPropertyChanged and OnAlarmPropertyChanging.
 * GetAlarm returns the alarm only while the tag exists and its watchdog flag is set, so every
 * write to the alarm is skipped in any other state. SetAllEvents and RemoveAllEvent attach or
 * detach this wiring when the enabled flag turns on or off, and Dispose unhooks the handlers from
 * the alarm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Editors.ControlUse.CommonProperty;
using Editors.ControlUse.CommonProperty.ManualEventUse;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Alarm;
using Kernel.Tag;
using System.Linq;

namespace TagsEditor.PropertyObjects
{
    public class TPropertyWatchDogAlarm : INotifyPropertyChanged, INotifyPropertyChanging, IEnabledProperties, ICloneable, IComparable, ICommonTagProperty, IDisposable
    {
        /// <summary>
        /// The tag whose watchdog alarm is edited; it stays null for instances built with the
        /// parameterless constructor, such as clones, so those never touch an alarm.
        /// </summary>
        private ITagNumeric m_portItem;
        private PropEditIntEnabled m_oWatchDogTime;
        private PropEditEnabled m_oWatchDogMessage;
        private PropEditIntEnabled m_oWatchDogPriority;
        #region INotifyPropertyChanged Membres
        /// <summary>
        /// Drives the editability of the other three property objects and whether the tag's
        /// watchdog alarm is enabled.
        /// </summary>
        private PropBool m_bIsWatchDogEnabled;

        [OrderAttribute(0), AttributeDisplayName("DisplayName_IsEnabled"), AttributeDescription("Description_IsEnabled")]
        public PropBool IsWatchDogEnabled
        {
            get
            {
                return m_bIsWatchDogEnabled;
            }
            // Stores the new object and copies its value into the alarm when one is active; the
            // old object's PropertyChanged subscription is not moved to the new one.
            set
            {
                m_bIsWatchDogEnabled = value;

                if (GetAlarm() != null)
                    GetAlarm().IsEnabled.ValueBool = value.Value;

                SetChanged("IsWatchDogEnabled");
            }
        }

        [OrderAttribute(1), AttributeDisplayName("DisplayName_Time"), AttributeDescription("Description_Time")]
        public PropEditIntEnabled WatchDogTime
        {
            get
            {
                return m_oWatchDogTime;
            }
            set
            {
                m_oWatchDogTime = value;

                if (GetAlarm() != null)
                    GetAlarm().Time.ValueInt = value.Value;

                SetChanged("WatchDogTime");
            }
        }

        [AttributeDisplayName("DisplayName_Message"), AttributeDescription("Description_Message")]
        public PropEditEnabled WatchDogMessage
        {
            get
            {
                return m_oWatchDogMessage;
            }
            set
            {
                m_oWatchDogMessage = value;

                if (GetAlarm() != null)
                    GetAlarm().Message.ValueString = value.Text;

                SetChanged("WatchDogMessage");
            }
        }

        [AttributeDisplayName("DisplayName_Priority"), AttributeDescription("Description_Priority")]
        public PropEditIntEnabled WatchDogPriority
        {
            get
            {
                return m_oWatchDogPriority;
            }
            set
            {
                m_oWatchDogPriority = value;

                if (GetAlarm() != null)
                    GetAlarm().Priority.ValueInt = value.Value;

                SetChanged("WatchDogPriority");
            }
        }

        /// <summary>
        /// Without a tag, GetAlarm returns null, so SetAllEvents only creates empty property
        /// objects and leaves them disabled because the flag starts false.
        /// </summary>
        public TPropertyWatchDogAlarm()
        {
            m_bIsWatchDogEnabled = new PropBool();

            SetAllEvents();

            m_bIsWatchDogEnabled.PropertyChanged += OnSubPropertyChanged;
        }

        /// <summary>
        /// Reads the enabled state from the alarm only when the tag's watchdog is on; SetAllEvents
        /// then loads time, message and priority from that alarm, because the three fields are
        /// still null at this point.
        /// </summary>
        public TPropertyWatchDogAlarm(ITagNumeric tag)
        {
            if (tag == null)
                throw new ArgumentException("tag");

            m_portItem = tag;

            m_bIsWatchDogEnabled = new PropBool();

            if (m_portItem != null)
            {
                if (m_portItem.IsWatchDogAlarmEnabled == true)
                    m_bIsWatchDogEnabled.Value = GetAlarm().IsEnabled.ValueBool;
            }

            SetAllEvents();

            m_bIsWatchDogEnabled.PropertyChanged += OnSubPropertyChanged;
        }

        /// <summary>
        /// Always returns null and ignores assignments.
        /// </summary>
        [Browsable(false)]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        #endregion



        #region INotifyPropertyChanged Membres

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when any handler is attached; it has no
        /// effect otherwise.
        /// </summary>
        protected void SetChanged(string prop)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        //action d'enregistrement d'un delegue sur les changements de proprietes de maniere unique
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
                UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }
        //action de désenregistrement de delegue sur les changements de proprietes
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            foreach (Delegate handlertemp in PropertyChanged.GetInvocationList())
            {
                if (handlertemp.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)handlertemp;
                    return;
                }
            }
        }
        #endregion

        #region INotifyPropertyChanging Membres
        public event PropertyChangingEventHandler PropertyChanging;
        protected void SetChanging(string prop)
        {
            if (PropertyChanging == null)
                return;

            PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// Unlike RegisterOnPropertyChanged, this removes every delegate with a matching Method
        /// before adding the new one.
        /// </summary>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] arrHandler = PropertyChanging.GetInvocationList();
                foreach (Delegate handlertemp in arrHandler)
                {
                    if (handlertemp.Method == handler.Method)
                        PropertyChanging -= (PropertyChangingEventHandler)handlertemp;
                }
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes every delegate whose Method matches, not just the first.
        /// </summary>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
                return;

            foreach (Delegate handlertemp in PropertyChanging.GetInvocationList())
            {
                if (handlertemp.Method == handler.Method)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)handlertemp;
                }
            }
        }
        #endregion


        #region ICloneable Membres

        /// <summary>
        /// Activator uses the parameterless constructor of the runtime type, so the clone has no
        /// tag and no alarm wiring; only the four displayed values are copied.
        /// </summary>
        public object Clone()
        {
            var oClone = Activator.CreateInstance(GetType());

            ((TPropertyWatchDogAlarm)oClone).IsWatchDogEnabled.Value = IsWatchDogEnabled.Value;
            ((TPropertyWatchDogAlarm)oClone).WatchDogTime.Value = WatchDogTime.Value;
            ((TPropertyWatchDogAlarm)oClone).WatchDogMessage.Text = WatchDogMessage.Text;
            ((TPropertyWatchDogAlarm)oClone).WatchDogPriority.Value = WatchDogPriority.Value;

            return oClone;
        }



        #endregion

        #region IComparable Membres

        /// <summary>
        /// Acts only as an equality test: it returns 0 when all four values compare equal and 1 for
        /// any difference or for an argument that is null or of another type, never a negative
        /// number.
        /// </summary>
        public int CompareTo(object obj)
        {
            TPropertyWatchDogAlarm oObject = obj as TPropertyWatchDogAlarm;

            if (oObject == null)
                return 1;

            if (oObject.WatchDogPriority.CompareTo(WatchDogPriority) != 0)
                return 1;

            if (oObject.IsWatchDogEnabled.CompareTo(IsWatchDogEnabled) != 0)
                return 1;

            if (oObject.WatchDogMessage.CompareTo(WatchDogMessage) != 0)
                return 1;

            if (oObject.WatchDogTime.CompareTo(WatchDogTime) != 0)
                return 1;

            return 0;
        }

        #endregion

        #region ICommonTagProperty Membres
        /// <summary>
        /// modifie les propriétés avec les valeurs des propriétés présente dans newValue
        /// </summary>
        /// <param name="newValue">élément contenat les nouvelles valeur</param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            TPropertyWatchDogAlarm oCommonProperty = newValue as TPropertyWatchDogAlarm;

            switch (propertyName)
            {
                case "IsWatchDogEnabled":
                    {
                        if (oCommonProperty == null)
                            return;

                        m_bIsWatchDogEnabled.SetValue(oCommonProperty.IsWatchDogEnabled, "Value");

                        break;
                    }
                case "WatchDogTime":
                    {
                        if (oCommonProperty == null)
                            return;

                        m_oWatchDogTime.SetValue(oCommonProperty.WatchDogTime, "Value");

                        break;
                    }

                case "WatchDogMessage":
                    {
                        if (oCommonProperty == null)
                            return;

                        m_oWatchDogMessage.SetValue(oCommonProperty.WatchDogMessage, "Text");

                        break;
                    }
                case "WatchDogPriority":
                    {
                        if (oCommonProperty == null)
                            return;

                        m_oWatchDogPriority.SetValue(oCommonProperty.WatchDogPriority, "Value");

                        break;
                    }
            }
        }

        //renseigne sur l'etat de la propriété commune
        private bool equalProperty = true;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return equalProperty;
            }
            // Raises IsCommonPropertyEqual only when the value actually changes, so assigning the
            // same value twice sends one notification.
            set
            {
                if (equalProperty == value)
                    return;

                equalProperty = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        //renseigne si la propriété doit etre representé dans l'éditeur de propriété de l'application ou non
        private bool sampleProperty = false;
        [Browsable(false)]
        public virtual bool IsSampleProperty
        {
            get
            {
                return sampleProperty;
            }
            set
            {
                sampleProperty = value;
            }
        }

        /// <summary>
        /// Uses reflection on the runtime type, so properties added by a derived class are included
        /// when their type implements IEnabledEditing.
        /// </summary>
        public List<string> GetPropertiesNamesToEnabled()
        {
            return GetType().GetProperties()
                            .Cast<System.Reflection.PropertyInfo>()
                            .Where(oProperty => oProperty.PropertyType.GetInterfaces().Contains(typeof(IEnabledEditing)))
                            .Select(oProperty => oProperty.Name)
                            .ToList();
        }

        /// <summary>
        /// Returns the name only when exactly one public property is of type PropBool; in this
        /// class that is IsWatchDogEnabled, because IsEnabled is a plain bool. Adding a second
        /// PropBool property in a derived class makes it return an empty string.
        /// </summary>
        public virtual string GetIsEnabledPropertyName()
        {
            List<string> oList = GetType().GetProperties()
                                .Cast<System.Reflection.PropertyInfo>()
                                .Where(oProperty => oProperty.PropertyType == typeof(PropBool))
                                .Select(oProperty => oProperty.Name).ToList();

            if (oList.Count == 1)
                return oList[0];

            return "";
        }

        #endregion

        //indique si le declencheur doit etre actif ou non
        [Browsable(false)]
        public bool IsEnabled
        {
            get
            {
                return m_bIsWatchDogEnabled.Value;
            }
            // Sets the flag and then makes the message, time and priority editable or read-only to
            // match it.
            set
            {
                m_bIsWatchDogEnabled.Value = value;

                if (m_bIsWatchDogEnabled.Value)
                {
                    WatchDogMessage.IsEnabled = true;
                    WatchDogTime.IsEnabled = true;
                    WatchDogPriority.IsEnabled = true;
                }
                else
                {
                    WatchDogMessage.IsEnabled = false;
                    WatchDogTime.IsEnabled = false;
                    WatchDogPriority.IsEnabled = false;
                }
            }
        }

        #region IDisposable Membres

        //implementatrion du pattern redispose
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// For each of priority, message and time: a null field is created and loaded from the
        /// alarm, while an existing field is pushed into the alarm. On the first call the alarm
        /// therefore supplies the values; after the flag is re-enabled, the editor's values
        /// overwrite the alarm.
        /// </summary>
        private void SetAllEvents()
        {
            if (m_oWatchDogPriority == null)
            {
                m_oWatchDogPriority = new PropEditIntEnabled();

                if (GetAlarm() != null)
                {
                    if (GetAlarm().Priority != null)
                        m_oWatchDogPriority.Value = GetAlarm().Priority.ValueInt;
                }
            }
            else
            {
                if (GetAlarm() != null)
                {
                    if (GetAlarm().Priority != null)
                        GetAlarm().Priority.ValueInt = m_oWatchDogPriority.Value;
                }
            }

            if (m_oWatchDogMessage == null)
            {
                m_oWatchDogMessage = new PropEditEnabled();
                // Reserved words are allowed in the message on both the creation and the reuse
                // paths.
                m_oWatchDogMessage.AcceptReservedWords = true;

                if (GetAlarm() != null)
                {
                    if (GetAlarm().Message != null)
                        m_oWatchDogMessage.Text = GetAlarm().Message.ValueString;
                }
            }
            else
            {
                m_oWatchDogMessage.AcceptReservedWords = true;

                if (GetAlarm() != null && GetAlarm().Message != null)
                    GetAlarm().Message.ValueString = m_oWatchDogMessage.Text;
            }

            if (m_oWatchDogTime == null)
            {
                m_oWatchDogTime = new PropEditIntEnabled();

                if (GetAlarm() != null && GetAlarm().Time != null)
                    m_oWatchDogTime.Value = GetAlarm().Time.ValueInt;
            }
            else
            {
                if (GetAlarm() != null && GetAlarm().Time != null)
                    GetAlarm().Time.ValueInt = m_oWatchDogTime.Value;
            }

            // These subscriptions are added on every call without removing earlier ones;
            // RemoveAllEvent removes one subscription per object.
            m_oWatchDogPriority.PropertyChanged += OnSubPropertyChanged;
            m_oWatchDogTime.PropertyChanged += OnSubPropertyChanged;
            m_oWatchDogMessage.PropertyChanged += OnSubPropertyChanged;

            // Alarm handlers are hooked only while GetAlarm returns an alarm: time and enabled
            // changes go through the changing callback, and other alarm properties go through the
            // changed callback.
            if (GetAlarm() != null)
            {
                GetAlarm().Time.RegisterOnChanging(OnAlarmPropertyChanging);
                GetAlarm().RegisterOnChanged(OnAlarmPropertyChanged);
                GetAlarm().IsEnabled.RegisterOnChanging(OnAlarmPropertyChanging);
            }

            if (m_bIsWatchDogEnabled.Value)
            {
                m_oWatchDogMessage.IsEnabled = true;
                m_oWatchDogPriority.IsEnabled = true;
                m_oWatchDogTime.IsEnabled = true;
            }
            else
            {
                m_oWatchDogMessage.IsEnabled = false;
                m_oWatchDogPriority.IsEnabled = false;
                m_oWatchDogTime.IsEnabled = false;
            }

            // CanPush is turned off while the three notifications are raised and restored
            // afterwards, so handlers reacting to them run while the alarm has CanPush set to
            // false.
            if (GetAlarm() != null)
                GetAlarm().CanPush = false;

            SetChanged("WatchDogTime");
            SetChanged("WatchDogMessage");
            SetChanged("WatchDogPriority");

            if (GetAlarm() != null)
                GetAlarm().CanPush = true;
        }

        /// <summary>
        /// Detaches the sub-property handlers, makes the three values read-only and re-announces
        /// them. It does not unregister the alarm callbacks added by SetAllEvents.
        /// </summary>
        private void RemoveAllEvent()
        {
            if (m_oWatchDogPriority != null)
                m_oWatchDogPriority.PropertyChanged -= OnSubPropertyChanged;

            if (m_oWatchDogTime != null)
                m_oWatchDogTime.PropertyChanged -= OnSubPropertyChanged;

            if (m_oWatchDogMessage != null)
                m_oWatchDogMessage.PropertyChanged -= OnSubPropertyChanged;

            // These lines dereference the fields without the null checks used above; they rely on
            // SetAllEvents having created all three objects.
            m_oWatchDogPriority.IsEnabled = false;
            m_oWatchDogTime.IsEnabled = false;
            m_oWatchDogMessage.IsEnabled = false;

            if (GetAlarm() != null)
                GetAlarm().CanPush = false;

            SetChanged("WatchDogTime");
            SetChanged("WatchDogMessage");
            SetChanged("WatchDogPriority");

            if (GetAlarm() != null)
                GetAlarm().CanPush = true;
        }

        #region gestion des alarms
        //evenement sur changement des propriétés
        private void OnSubPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications about IsCommonPropertyEqual coming from sub-properties are ignored, so
            // they never reach the alarm or this object's listeners.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == m_bIsWatchDogEnabled)
            {
                SetChanged("IsWatchDogEnabled");

                if (m_bIsWatchDogEnabled.Value)
                {
                    if (m_portItem != null)
                    {
                        // The tag flag is set before SetAllEvents so that GetAlarm already returns
                        // the alarm there; that is what makes the existing editor values be pushed
                        // into it.
                        m_portItem.IsWatchDogAlarmEnabled = true;
                        m_portItem.WatchDogAlarm.IsEnabled.ValueBool = true;
                    }

                    SetAllEvents();
                }
                else
                {
                    // When the tag's watchdog is already off there is nothing to detach, so the
                    // disable path stops here.
                    if (m_portItem != null && !m_portItem.IsWatchDogAlarmEnabled)
                        return;

                    // RemoveAllEvent runs while the tag flag is still true, so GetAlarm still
                    // returns the alarm and the CanPush toggling inside it reaches that alarm.
                    RemoveAllEvent();

                    if (m_portItem != null)
                    {
                        m_portItem.IsWatchDogAlarmEnabled = false;

                        if (m_portItem.WatchDogAlarm != null)
                            m_portItem.WatchDogAlarm.IsEnabled.ValueBool = false;
                    }
                }
            }
            else if (sender == m_oWatchDogTime)
            {
                SetChanged("WatchDogTime");

                if (GetAlarm() != null)
                    GetAlarm().Time.ValueInt = m_oWatchDogTime.Value;
            }
            else if (sender == m_oWatchDogPriority)
            {
                SetChanged("WatchDogPriority");

                if (GetAlarm() != null)
                    GetAlarm().Priority.ValueInt = m_oWatchDogPriority.Value;
            }
            else if (sender == m_oWatchDogMessage)
            {
                SetChanged("WatchDogMessage");

                if (GetAlarm() != null)
                    GetAlarm().Message.ValueString = m_oWatchDogMessage.Text;
            }
        }

        //fonction d'evenement sur les changement de proprietes de l'alarme
        private bool OnAlarmPropertyChanged(AbstractAlarm oSender, string propertyName, object value)
        {
            switch (propertyName)
            {
                case "Message":
                    {
                        // value.ToString() is called on whatever the alarm passes; a null value
                        // would throw here.
                        m_oWatchDogMessage.Text = value.ToString();
                        break;
                    }
                case "Priority":
                    {
                        // Convert.ToInt32 turns the boxed value into the priority; a value that
                        // cannot be converted throws.
                        m_oWatchDogPriority.Value = Convert.ToInt32(value);
                        break;
                    }
            }
            return true;
        }

        //evenement sur changement des propriétés
        private bool OnAlarmPropertyChanging(ITagProperty sender, int propertyindex, object value)
        {
            if (GetAlarm() == null)
                return true;

            if (sender == GetAlarm().IsEnabled)
            {
                // Assigning the flag value raises the PropBool's own change notification, which
                // can lead back into OnSubPropertyChanged and its enable or disable handling.
                m_bIsWatchDogEnabled.Value = Convert.ToBoolean(value);
            }
            else if (sender == GetAlarm().Time)
            {
                m_oWatchDogTime.Value = Convert.ToInt32(value);
            }
            return true;
        }

        /// <summary>
        /// Returns null when there is no tag or when the tag's watchdog flag is off, even if the
        /// tag still holds an alarm object.
        /// </summary>
        private IWatchDogAlarm GetAlarm()
        {
            if (m_portItem == null)
                return null;

            if (!m_portItem.IsWatchDogAlarmEnabled)
                return null;

            return m_portItem.WatchDogAlarm;
        }
        #endregion

        #region implementation du pattern redispose
        //Objet stockant l'etat de l'objet (false non diposé , true disposé)
        private bool isDisposed = false;

        //fonction redefinissable permetant l'implementation rentrante du pattern Redispose
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            //Appel du code de nettoyage des variables objet uniquement si l'appel à la fonction n'est pas initiée par le GC
            if (disposing)
            {
                // Reads the tag's alarm directly instead of through GetAlarm, so the handlers are
                // unregistered even when the watchdog flag is currently off.
                if (m_portItem != null && m_portItem.WatchDogAlarm != null)
                {
                    m_portItem.WatchDogAlarm.Time.UnregisterOnChanging(OnAlarmPropertyChanging);
                    m_portItem.WatchDogAlarm.UnregisterOnChanged(OnAlarmPropertyChanged);
                    m_portItem.WatchDogAlarm.IsEnabled.UnregisterOnChanging(OnAlarmPropertyChanging);
                }

                //relachement de toute reference aux objet pour permetre au GC de disposer de l'objet
                m_bIsWatchDogEnabled.Dispose();
                m_bIsWatchDogEnabled = null;
                m_oWatchDogTime.Dispose();
                m_oWatchDogTime = null;
                m_oWatchDogPriority.Dispose();
                m_oWatchDogPriority = null;
                m_oWatchDogMessage.Dispose();
                m_oWatchDogMessage = null;
            }

            // Set on both paths, so a later call does nothing whether or not managed cleanup ran.
            isDisposed = true;
        }

        #endregion
    }//enclass
}//enamespace
