/*
 * Holds one screen tag entry, made of a name, a type string and an on-change script, and
 * serializes the three with DataContract. Setting a property calls SetChanging and then
 * SetChanged, which raises PropertyChanged, and it then fires UpdateItemsEvent so that subscribers
 * can refresh. A rename is checked first by the AcceptNameValueEvent handler. Any error text that
 * handler writes is shown through the IDataErrorInfo indexer. The brush properties turn the
 * script's state into colours, and the Register methods add a handler only after removing any
 * handler that shares its target method.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Editors;
using System.ComponentModel;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "ScreenTagItem")]
    public class ScreenTagItem : AbstractPropertyContainer, ICloneable, IDataErrorInfo
    {
        /// <summary>
        /// Returns true to accept the proposed name. The handler may write a message into the ref
        /// string, which the Name indexer later reports.
        /// </summary>
        public delegate bool AcceptNameValueHandler(ScreenTagItem item, string value, ref string m_sError);

        public delegate void UpdateItems();

        public event AcceptNameValueHandler AcceptNameValueEvent;

        public event UpdateItems UpdateItemsEvent;

        [DataMember(Name = "Name")]
        private string m_sName = "";

        [DataMember(Name = "Type")]
        private string m_sType = "Generic";

        [DataMember(Name = "OnChangeScript")]
        private GLogic m_tOnChangeScript = new GLogic();

        /// <summary>
        /// Error text for the last rejected rename. The accept handler fills it through its ref
        /// parameter, and the Name setter clears it when the same name is set again.
        /// </summary>
        private string m_sError = "";

        /// <summary>
        /// Despite its name, this is true when the last proposed name was accepted and false when
        /// it was rejected, or when no name has been set yet.
        /// </summary>
        private bool m_bError;

        /// <summary>
        /// Plain runtime storage with no DataMember attribute, so it is not serialized and starts
        /// null after deserialization.
        /// </summary>
        private Tuple<IEvent, ITagProperty> m_tOnChangeScriptEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty or null type falls back to "Generic", and a null script is replaced by a fresh
        /// GLogic, so a constructed item always has a script.
        /// </summary>
        public ScreenTagItem(string name = "", string type = "", GLogic script = null)
        {
            m_sName = name;
            m_sType = (string.IsNullOrEmpty(type) ? "Generic" : type);
            m_tOnChangeScript = (script != null ? script : new GLogic());
        }

        /// <summary>
        /// DataContractSerializer does not run constructors or field initializers, so this hook
        /// restores the script's back-reference to this container once the fields are read.
        /// </summary>
        [OnDeserialized]
        private void InitVars(StreamingContext context)
        {
            InitLogic(m_tOnChangeScript);
        }

        public void InitLogic(GLogic l)
        {
            if (l != null)
            {
                l.Container = this;
            }
        }

        public string Name
        {
            get => m_sName;
            // Acceptance is decided in order: the flag starts true, a registered handler's result
            // replaces it, and any name containing '#' is then rejected no matter what the handler
            // said. For example, with no handler "A#1" is rejected, while "A1" is stored and
            // raises Name. A rejected name leaves m_sName unchanged, but SetChanging has already
            // been called.
            set
            {
                if (m_sName != value)
                {
                    m_bError = true;

                    if (!InUndoRedo)
                    {
                        SetChanging("Name");
                    }

                    if (AcceptNameValueEvent != null)
                    {
                        m_bError = AcceptNameValueEvent(this, value, ref m_sError);
                    }

                    if (!string.IsNullOrEmpty(value))
                    {
                        if (value.Contains("#"))
                        {
                            m_bError = false;
                        }
                    }

                    if (m_bError)
                    {
                        m_sName = value;
                        SetChanged("Name");

                        if (UpdateItemsEvent != null)
                        {
                            UpdateItemsEvent();
                        }
                    }
                }
                else
                {
                    m_sError = "";
                }
            }
        }

        public string Type
        {
            get => m_sType;
            set
            {
                if (m_sType != value)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Type");
                    }

                    m_sType = value;
                    SetChanged("Type");

                    if (UpdateItemsEvent != null)
                    {
                        UpdateItemsEvent();
                    }
                }
            }
        }

        public GLogic OnChangeScript
        {
            get => m_tOnChangeScript;
            // Unlike Name and Type, there is no equality check, so assigning the same script still
            // raises change notifications.
            set
            {
                if (!InUndoRedo)
                {
                    SetChanging("OnChangeScript");
                }

                m_tOnChangeScript = value;
                SetChanged("OnChangeScript");
                if (UpdateItemsEvent != null)
                {
                    UpdateItemsEvent();
                }
                // The two brush properties depend on the script, so they are raised too and bound
                // colours refresh.
                SetChanged("ScriptBackgroundColor");
                SetChanged("ScriptBorderColor");
            }
        }

        public Tuple<IEvent, ITagProperty> OnChangeScriptEvent { get => m_tOnChangeScriptEvent; set => m_tOnChangeScriptEvent = value; }
        /// <summary>
        /// Grey when there is no script or its Code is empty, red when the script reports HasError,
        /// and green otherwise. A new brush is created on every read.
        /// </summary>
        public Brush ScriptBackgroundColor
        {
            get
            {
                if (OnChangeScript != null)
                {
                    if (!string.IsNullOrEmpty(OnChangeScript.Code))
                    {
                        if (OnChangeScript.HasError)
                        {
                            return new SolidColorBrush(Color.FromRgb(255, 100, 100));
                        }
                        else
                        {
                            return new SolidColorBrush(Color.FromRgb(100, 255, 100));
                        }
                    }
                }
                return new SolidColorBrush(Color.FromRgb(221, 221, 221));
            }
        }
        /// <summary>
        /// Follows the same three cases as ScriptBackgroundColor, using darker shades for the
        /// border.
        /// </summary>
        public Brush ScriptBorderColor
        {
            get
            {
                if (OnChangeScript != null)
                {
                    if (!string.IsNullOrEmpty(OnChangeScript.Code))
                    {
                        if (OnChangeScript.HasError)
                        {
                            return new SolidColorBrush(Color.FromRgb(204, 8, 8));
                        }
                        else
                        {
                            return new SolidColorBrush(Color.FromRgb(8, 204, 8));
                        }
                    }
                }
                return new SolidColorBrush(Color.FromRgb(112, 112, 112));
            }
        }

        /// <summary>
        /// Exposes the item itself as a property value.
        /// </summary>
        public ScreenTagItem SelfValue
        {
            get
            {
                return this;
            }
        }

        protected void SetChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Removes any existing handler that shares this method before adding it, so repeated
        /// registration leaves one subscription instead of several.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] invocationList = PropertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate @delegate = invocationList[i];

                    // Matching is by Method only, so a handler of the same method on a different
                    // target instance is also removed.
                    if (@delegate.Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the name, the type and a clone of the script. Event subscriptions, error state
        /// and OnChangeScriptEvent are not carried over, and InitLogic is not called on the cloned
        /// script.
        /// </summary>
        public object Clone()
        {
            return new ScreenTagItem()
            {
                m_sName = m_sName,
                m_sType = m_sType,
                m_tOnChangeScript = OnChangeScript != null ? OnChangeScript.Clone() as GLogic : new GLogic()
            };
        }

        public string Error { get => m_sError; }
        /// <summary>
        /// Only "Name" can report an error, and only while an accept handler is registered. After a
        /// rejected rename it returns the handler's message; in every other case it returns an
        /// empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Name")
                {
                    if (AcceptNameValueEvent != null)
                    {
                        string error = null;
                        try
                        {
                            if (!m_bError)
                            {
                                error = m_sError;
                            }
                        }
                        catch (Exception ex)
                        {
                            error = ex.Message;
                        }

                        if (error != null)
                        {
                            return error;
                        }
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Works like RegisterOnPropertyChanged: any handler with the same method is removed before
        /// the new one is added.
        /// </summary>
        public void RegisterAcceptNameValue(AcceptNameValueHandler handler)
        {
            if (AcceptNameValueEvent != null)
            {
                Delegate[] invocationList = AcceptNameValueEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; ++i)
                {
                    Delegate item = invocationList[i];

                    if (item.Method == handler.Method)
                    {
                        AcceptNameValueEvent -= (AcceptNameValueHandler)item;
                    }
                }

            }

            AcceptNameValueEvent += handler;
        }

        public void UnregisterAcceptNameValue(AcceptNameValueHandler handler)
        {
            if (AcceptNameValueEvent != null)
            {
                Delegate[] invocationList = AcceptNameValueEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; ++i)
                {
                    Delegate item = invocationList[i];
                    if (item.Method == handler.Method)
                    {
                        AcceptNameValueEvent -= (AcceptNameValueHandler)item;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one subscription per method, using the same remove-then-add pattern as the
        /// other Register methods.
        /// </summary>
        public void RegisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                Delegate[] invocationList = UpdateItemsEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; ++i)
                {
                    Delegate item = invocationList[i];

                    if (item.Method == handler.Method)
                    {
                        UpdateItemsEvent -= (UpdateItems)item;
                    }
                }

            }

            UpdateItemsEvent += handler;
        }

        public void UnregisterUpdateItemsEvent(UpdateItems handler)
        {
            if (UpdateItemsEvent != null)
            {
                Delegate[] invocationList = UpdateItemsEvent.GetInvocationList();

                for (int i = 0; i < invocationList.Length; ++i)
                {
                    Delegate item = invocationList[i];
                    if (item.Method == handler.Method)
                    {
                        UpdateItemsEvent -= (UpdateItems)item;
                    }
                }
            }
        }


        /// <summary>
        /// After disposal the script is null, so the brush getters fall back to grey and Clone
        /// gives the copy a new GLogic.
        /// </summary>
        public void Dispose()
        {
            if (m_tOnChangeScript != null)
            {
                m_tOnChangeScript.Dispose();
                m_tOnChangeScript = null;
            }
        }
    }
}
