/*
 * Holds one email account's sending settings (addresses, credentials, display name, SMTP host and
 * port) as a data contract whose private fields are what gets serialized. The constructor sets the
 * port to 587, and a deserialization hook turns a missing user name into an empty string. Only
 * IsSender raises PropertyChanged, whose handler list is updated by compare-and-swap loops. Clone
 * copies the serialized values into a new instance.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Net.Mail;
using System.Net.NetworkInformation;

namespace ConfigSuite.Notifications
{
    [DataContractAttribute(Name = "EmailSetting", Namespace = "ConfigSuite.Notifications")]
    public class EmailSetting : INotifyPropertyChanged
    {
        /// <summary>
        /// Default port that the constructor applies to every new instance.
        /// </summary>
        public const int DefaultSmtpClientPort = 587;

        //Local variables
        [DataMember(Name="Alias")]
        private string _alias;
        [DataMember(Name = "Email")]
        private string _email;
        [DataMember(Name = "UserName")]
        private string _UserName;
        [DataMember(Name = "Password")]
        private string _password;
        [DataMember(Name="DisplayName")]
        private string _displayName;
        [DataMember(Name = "SmtpClientHost")]
        private string _smtpClientHost;
        [DataMember(Name = "SmtpClientPort")]
        private int _smtpClientPort;

        /// <summary>
        /// Not a DataMember, so it is not serialized and reads false on a deserialized or cloned
        /// instance.
        /// </summary>
        private bool _isSender;
        /// <summary>
        /// Backing delegate for PropertyChanged; it is null while nothing is subscribed.
        /// </summary>
        private PropertyChangedEventHandler mPropertyChanged;

        #region Properties

        public string Alias
        {
            get
            {
                return _alias;
            }
            set
            {
                _alias = value;
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                // Returns early on an equal value; this setter raises no PropertyChanged in any
                // case.
                if (_email == value)
                    return;

                _email = value;
            }
        }

        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                if (_UserName == value)
                    return;

                _UserName = value;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password == value)
                    return;

                _password = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public string SmtpClientHost
        {
            get { return _smtpClientHost; }
            set { _smtpClientHost = value; }
        }

        public int SmtpClientPort
        {
            get { return _smtpClientPort; }
            set { _smtpClientPort = value; }
        }


        public bool IsSender
        {
            get { return _isSender; }
            set
            {
                _isSender = value;
                // The only notifying setter, and it raises the event even when the value is
                // unchanged.
                OnPropertyChanged("IsSender");
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler, compareHandler;
                do
                {
                    // Snapshot, combine, then store only if the field still holds the snapshot; if
                    // another thread changed it meanwhile, CompareExchange returns that newer list
                    // and the loop retries, so neither subscriber is lost.
                    handler = mPropertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                    compareHandler = System.Threading.Interlocked.CompareExchange(ref mPropertyChanged, newHandler, handler);
                }
                while (handler != compareHandler);
            }

            remove
            {
                PropertyChangedEventHandler handler, compareHandler;
                do
                {
                    handler = mPropertyChanged;
                    // Delegate.Remove yields null once the last handler goes, which returns the
                    // field to its empty state.
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                    compareHandler = System.Threading.Interlocked.CompareExchange(ref mPropertyChanged, newHandler, handler);
                }
                while (handler != compareHandler);
            }
        }

        /// <summary> Create a new instance of this class. </summary>
        public EmailSetting()
        {
            SmtpClientPort = DefaultSmtpClientPort;
        }

        /// <summary>
        /// Event raised upon object deserialization 
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext c)
        {
            // Runs after the fields are filled; a stored setting without UserName gets "" instead
            // of null, while the other strings keep whatever was read.
            if (this._UserName == null) this._UserName = "";
        }

        private void OnPropertyChanged(string pPropertyName)
        {
            if (mPropertyChanged != null)
                mPropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
        }

        #region Public Methods


        public object Clone()
        {
            // Copies the seven serialized values through the setters; IsSender and subscribers are
            // not carried over, and callers must cast the object result.
            EmailSetting newInstance = new()
            {
                Alias = this.Alias,
                Email = this.Email,
                UserName = this.UserName,
                Password = this.Password,
                DisplayName = this.DisplayName,
                SmtpClientHost = this.SmtpClientHost,
                SmtpClientPort = this.SmtpClientPort,
            };
            return newInstance;
        }

        #endregion
    }
}
