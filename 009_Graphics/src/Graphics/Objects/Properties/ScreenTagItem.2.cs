/*
 * Holds one named, typed screen tag with an optional change script, exposed as data-contract
 * serializable and editable through property notifications and IDataErrorInfo validation. Renames
 * go through the Name setter, which asks subscribers of AcceptNameValueEvent to approve the new
 * value. The verdict and message are kept in m_bError and m_sError, and the indexer later reports
 * the message to a bound editor. Property setters call SetChanging before a change, unless
 * InUndoRedo is set, and always SetChanged afterwards. UpdateItemsEvent lets listeners refresh
 * after a name, type or script change.
 */
using Editors;
using GraphicsStructures;
using Kernel;
using Kernel.Tag;
using Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "ScreenTagItem")]
    public class ScreenTagItem : AbstractPropertyContainer, ICloneable, IDataErrorInfo
    {
        /// <summary>
        /// Returns true to accept the proposed name; the handler may write a message into the ref
        /// error string, which is stored directly in m_sError.
        /// </summary>
        public delegate bool AcceptNameValueHandler(ScreenTagItem item, string value, ref string m_sError);
        public event AcceptNameValueHandler AcceptNameValueEvent;
        public delegate void UpdateItems();
        public event UpdateItems UpdateItemsEvent;

        [DataMember(Name = "Name")]
        string m_name = "";
        [DataMember(Name = "Type")]
        string m_type = "Generic";
        [DataMember(Name = "OnChangeScript")]
        GLogic m_script = new GLogic();

        /// <summary>
        /// Message from the last name check. The Name setter clears it when the same name is
        /// assigned again.
        /// </summary>
        string m_sError;
        /// <summary>
        /// True when the last differing name was accepted and stored. It starts false and is read
        /// by the indexer to decide whether m_sError is reported.
        /// </summary>
        bool m_bError = false;

        /// <summary>
        /// A null or empty type becomes "Generic", and a null script is replaced by an empty
        /// GLogic, so m_type and m_script start non-null.
        /// </summary>
        public ScreenTagItem(string name = "", string type = "", GLogic script = null)
        {
            m_name = name;
            m_type = string.IsNullOrEmpty(type) ? "Generic" : type;
            m_script = script ?? new GLogic();
        }

        public string Name
        {
            get => m_name;
            set
            {
                if (m_name == value)
                {
                    m_sError = "";
                    return;
                }

                // With no handler registered, this default stays true, so any name without "#" is
                // accepted.
                m_bError = true;
                if(!InUndoRedo)
                    SetChanging("Name");
                if(AcceptNameValueEvent != null)
                    m_bError = AcceptNameValueEvent(this, value, ref m_sError);

                // A value containing "#" is rejected whatever the handler returned; for example,
                // "Tag#1" leaves m_name unchanged and sends no notifications.
                if (!string.IsNullOrEmpty(value) && value.Contains("#"))
                    m_bError = false;

                if(m_bError)
                {
                    m_name = value;
                    SetChanged("Name");
                    if (UpdateItemsEvent != null)
                        UpdateItemsEvent();
                }
            }
        }

        public string Type
        {
            get => m_type;
            set
            {
                if (m_type == value) return;
                if (!InUndoRedo)
                    SetChanging("Type");
                m_type = value;
                SetChanged("Type");
                if(UpdateItemsEvent != null)
                    UpdateItemsEvent();
            }
        }

        /// <summary>
        /// The setter has no equality check, so assigning the same script still raises
        /// notifications and UpdateItemsEvent.
        /// </summary>
        public GLogic OnChangeScript
        {
            get => m_script;
            set
            {
                if (!InUndoRedo)
                    SetChanging("OnChangeScript");
                m_script = value;
                SetChanged("OnChangeScript");
                if (UpdateItemsEvent != null)
                    UpdateItemsEvent();
                // Both brushes are computed from the script, so bindings are told to re-read them
                // whenever it is replaced.
                SetChanged("ScriptBackgroundColor");
                SetChanged("ScriptBorderColor");
            }
        }

        public Tuple<IEvent, ITagProperty> OnChangeScriptEvent { get; set; }
        /// <summary>
        /// Grey when there is no script or no code, red when the script reports an error, otherwise
        /// green. A new brush is created on each read.
        /// </summary>
        public Brush ScriptBackgroundColor
        {
            get
            {
                if (OnChangeScript == null || string.IsNullOrEmpty(OnChangeScript.Code))
                    return new SolidColorBrush(Color.FromRgb(221, 221, 221));
                else if (OnChangeScript.HasError)
                    return new SolidColorBrush(Color.FromRgb(255, 100, 100));
                else
                    return new SolidColorBrush(Color.FromRgb(100, 255, 100));
            }
        }

        public Brush ScriptBorderColor
        {
            get
            {
                if (OnChangeScript == null || string.IsNullOrEmpty(OnChangeScript.Code))
                    return new SolidColorBrush(Color.FromRgb(112, 112, 112));
                else if (OnChangeScript.HasError)
                    return new SolidColorBrush(Color.FromRgb(204, 8, 8));
                else
                    return new SolidColorBrush(Color.FromRgb(8, 204, 8));
            }
        }

        public ScreenTagItem SelfValue { get { return this; } }

        #region INotifyPropertyChanged implementation
        private PropertyChangedEventHandler m_propertyChanged;
        /// <summary>
        /// Add and remove use a compare-and-swap loop: if another thread replaced m_propertyChanged
        /// between the read and the exchange, the loop retries with the newer list, so neither
        /// subscription is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {

            add
            {
                PropertyChangedEventHandler localPropertyChanged;
                PropertyChangedEventHandler prevPropertyChanged;
                localPropertyChanged = m_propertyChanged;
                do
                {
                    prevPropertyChanged = localPropertyChanged;
                    PropertyChangedEventHandler newPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(prevPropertyChanged, value);
                    localPropertyChanged = System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, newPropertyChanged, prevPropertyChanged);
                }
                while (object.ReferenceEquals(localPropertyChanged, prevPropertyChanged) == false);
            }

            remove
            {
                PropertyChangedEventHandler localPropertyChanged;
                PropertyChangedEventHandler prevPropertyChanged;
                localPropertyChanged = m_propertyChanged;
                do
                {
                    prevPropertyChanged = localPropertyChanged;
                    PropertyChangedEventHandler newPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(prevPropertyChanged, value);
                    localPropertyChanged = System.Threading.Interlocked.CompareExchange(ref m_propertyChanged, newPropertyChanged, prevPropertyChanged);
                }
                while (object.ReferenceEquals(localPropertyChanged, prevPropertyChanged) == false);
            }
        }

        protected void SetChanged(string prop)
        {
            if (m_propertyChanged == null) return;

            m_propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Removes any existing subscriber with the same method before adding, so repeated
        /// registration leaves a single entry. The match is by method only, so a handler bound to
        /// another target with that method is removed too.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propertyChanged != null)
                UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (m_propertyChanged == null) return;
            var l = m_propertyChanged.GetInvocationList();
            for (int i = 0; i < l.Length; i++)
            {
                var item = l[i];
                if(item.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)item;
                }
            }
        }
    #endregion


        /// <summary>
        /// Copies name, type and a clone of the script, or a fresh GLogic when the script is null.
        /// Event subscribers are not carried over to the copy.
        /// </summary>
        public object Clone()
        {
            var ret = new ScreenTagItem { m_name = m_name, m_type = m_type, m_script = OnChangeScript != null ? OnChangeScript.Clone() as GLogic : new GLogic() };
            return ret;
        }

        /// <summary>
        /// DataContract deserialization does not run the constructor or field initializers, so
        /// m_script may be null here. Otherwise the script gets its Container back-reference to
        /// this item.
        /// </summary>
        [OnDeserialized]
        void PostSerializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            if(m_script != null)
                InitLogic(m_script);
        }
        public void InitLogic(GLogic l)
        {
            if (l == null) return;
            l.Container = this;
        }

        public string Error
        {
            get { return m_sError; }
        }

        /// <summary>
        /// Only "Name" is validated. It reports m_sError only while a handler is registered and the
        /// last differing name was rejected; every other case returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string ret = null;
                // validate property by property name and return the proper error string
                if (columnName == "Name")
                {
                    if(AcceptNameValueEvent != null)
                    {
                        try
                        {
                            if (!m_bError)
                            {
                                ret = m_sError;
                            }
                        }
                        catch (Exception e)
                        {
                            ret = e.Message;
                        }
                    }
                }

                return ret ?? "";
            }
        }

        /// <summary>
        /// Same replace-then-add rule as RegisterOnPropertyChanged: earlier subscribers with the
        /// same method are dropped first.
        /// </summary>
        public void RegisterAcceptNameValue(AcceptNameValueHandler handler)
        {
            if (AcceptNameValueEvent != null)
                UnregisterAcceptNameValue(handler);
            AcceptNameValueEvent += handler;
        }
        public void UnregisterAcceptNameValue(AcceptNameValueHandler handler)
        {
            if(AcceptNameValueEvent == null)
                return;
            var l = AcceptNameValueEvent.GetInvocationList();
            for (int i = 0; i < l.Length; i++)
            {
                var item = l[i];
                if (item.Method == handler.Method)
                {
                    AcceptNameValueEvent -= (AcceptNameValueHandler)item;
                }
            }
        }

        /// <summary>
        /// Removes existing subscribers whose method equals the handler's before adding, so one
        /// method receives UpdateItemsEvent at most once per registration.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                var l = UpdateItemsEvent.GetInvocationList();
                for (int i = 0; i < l.Length; i++)
                {
                    var item = l[i];
                    if (item.Method == handler.Method)
                    {
                        UpdateItemsEvent -= (UpdateItems)item;
                    }
                }
            }
            UpdateItemsEvent += handler;
        }

        /// <summary>
        /// Removes every subscriber sharing the handler's method; it does nothing when there are no
        /// subscribers.
        /// </summary>
        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent == null)
                return;
            var l = UpdateItemsEvent.GetInvocationList();
            for (int i = 0; i < l.Length; i++)
            {
                var item = l[i];
                if (item.Method == handler.Method)
                {
                    UpdateItemsEvent -= (UpdateItems)item;
                }
            }
        }

        /// <summary>
        /// After this m_script is null: OnChangeScript returns null, and the script brushes fall
        /// back to the grey no-script colours.
        /// </summary>
        public void Dispose()
        {
            m_script.Dispose();
            m_script = null;
        }
    }
}
