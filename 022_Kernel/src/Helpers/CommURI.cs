/*
 * Holds a three-part address made of a server name, a group and an item, and reads or writes it as
 * one tab-separated text through Uri. Setting Server resets the group and item, so the Uri setter
 * must assign Server before Group and Item. Each property setter raises a change event for itself
 * and then one for Uri, through SetChanged. Clone copies the three fields directly, and Dispose
 * clears the fields and all listeners.
 */
using System;
using System.ServiceModel;
using System.ComponentModel;


namespace Kernel.Helpers
{
    public class CommURI : ICommURI, IDisposable, ICloneable, INotifyPropertyChanged
    {
        #region Constructors

        public CommURI()
            : base()
        {
        }

        public CommURI(String uri) : base()
        {
            Uri = uri;
        }

        #endregion Constructors

        #region Server properties

        /// <summary>
        /// Lists the names of every ServerType value, for use as server choices.
        /// </summary>
        public static string[] Servers
        {
            get
            {
                return Enum.GetNames(typeof(ServerType));
            }
        }

        /// <summary>
        /// Separates the server, the group and the item in the Uri text.
        /// </summary>
        public const char COMM_SEP = '\t';

        private string mServer;
        public virtual string Server
        {
            get
            {
                return mServer;
            }
            set
            {
                // Group and Item are cleared through their fields rather than their setters, so
                // changing the server raises events only for Server and Uri.
                if (mServer != value)
                {
                    mServer = value;
                    mGroup = "";
                    mItem = "";
                    SetChanged("Server");
                }
            }
        }

        private string mGroup;
        public virtual string Group
        {
            get
            {
                return mGroup;
            }
            set
            {
                // A null current value always counts as a change. Assigning null over a non-null
                // value also counts, because CompareTo(null) on a string returns a positive
                // number.
                if ((mGroup == null) || (mGroup.CompareTo(value) != 0))
                {
                    mGroup = value;
                    SetChanged("Group");
                }
            }
        }

        private string mItem;
        public virtual string Item
        {
            get
            {
                return mItem;
            }
            set
            {
                if ((mItem == null) || (mItem.CompareTo(value) != 0))
                {
                    mItem = value;
                    SetChanged("Item");
                }
            }
        }


        public String Uri
        {
            get
            {
                // A null server still yields both separators, so the group and item keep their
                // positions. For example, Server "PI", Group "G" and Item "I" give "PI\tG\tI".
                if (mServer == null)
                    return "\t" + mGroup + "\t" + mItem;
                else
                    return mServer.ToString() + "\t" + mGroup + "\t" + mItem;
            }
            set
            {
                try
                {
                    // The first element is matched to a ServerType name without regard to case and
                    // is stored as the enum's own spelling. Parsing "pi" stores "PI".
                    string vsmName = StringLine.GetElement(value, 0, COMM_SEP);

                    if (String.IsNullOrEmpty(vsmName))
                    {
                        Server = ServerType.None.ToString();
                        Group = "";
                        Item = "";
                    }
                    else
                    {
                        Server = ((ServerType)Enum.Parse(typeof(ServerType), vsmName, true)).ToString();
                        Group = StringLine.GetElement(value, 1, COMM_SEP);
                        Item = StringLine.GetElement(value, 2, COMM_SEP);
                    }
                }
                catch (Exception)
                {
                    Server = ServerType.None.ToString();
                    Group = "";
                    Item = "";
                }
            }
        }

        public void SetServerFromEditorName(string name)
        {
            // The comparison is case-sensitive, so "opc client" matches nothing. An unmatched
            // name, including null, throws InvalidCastException and leaves the server unchanged.
            if (string.Compare(name, "PI") == 0)
                Server = ServerType.PI.ToString();
            else if (string.Compare(name, "Driver") == 0)
                Server = ServerType.Driver.ToString();
            else if (string.Compare(name, "OPC Client") == 0)
                Server = ServerType.OpcDA.ToString();
            else if (string.Compare(name, "OPC HDA Client") == 0)
                Server = ServerType.OpcHDA.ToString();
            else if (string.Compare(name, "Database") == 0)
                Server = ServerType.Database.ToString();
            else if (string.Compare(name, "None") == 0)
                Server = ServerType.None.ToString();
            else
                throw new InvalidCastException();
        }

        #endregion  // server properties

        #region Notification

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string p)
        {
            // The handler list is checked before each raise, so an object with no listeners does
            // nothing here.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            // Every property except "EndDateVisibility" is followed by a Uri notification. A
            // single Uri assignment can therefore raise up to six events.
            if (PropertyChanged != null && p != "EndDateVisibility")
                PropertyChanged(this, new PropertyChangedEventArgs("Uri"));
        }

        #endregion  // Notification

        #region INotifyPropertyChanged Members

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // A handler is registered at most once: any handler with the same method and target is
            // removed first, so repeated registration does not fire it twice.
            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
                return;
            }
            UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                var invocationList = PropertyChanged.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    var handlersInInvocationList = invocationList[i];
                    // Matching is by method and target, so handlers of the same method on other
                    // target objects are kept.
                    if (handlersInInvocationList.Method == handler.Method && Equals(handlersInInvocationList.Target, handler.Target))
                        PropertyChanged -= (PropertyChangedEventHandler)handlersInInvocationList;
                }
            }
            return;
        }

        #endregion

        #region IDisposable Members

        private bool mDisposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Repeated calls do nothing after the first. With disposing false, nothing is cleared, but
        /// the object is still marked as disposed.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                if (disposing)
                {
                    mServer = null;
                    PropertyChanged = null;
                    mGroup = null;
                    mItem = null;
                }
            }
            mDisposed = true;
        }

        #endregion  // IDisposable Members

        #region ICloneable Members

        public object Clone()
        {
            // The copy is made through the runtime type's constructor that takes the address
            // text, the one every derived class has; listeners are not copied and the copy starts
            // without notifications.
            CommURI o = (Activator.CreateInstance(GetType(), Uri)) as CommURI;
            // Assigning the fields directly keeps the source's values exactly, even ones the Uri
            // parser would change, such as a null server that parsing would turn into "None". It
            // also raises no events.
            o.mServer = mServer;
            o.mGroup = mGroup;
            o.mItem = mItem;
            return o;
        }

        #endregion  // ICloneable Members
    }
}
