/*
 * Holds one WhatsApp contact's sending settings (alias, phone number and Twilio account SID and
 * auth token) as a data contract serialized from its private fields. The constructor starts every
 * string field as empty rather than null. Only IsSender notifies subscribers, through a handler
 * list kept in one delegate field and changed by lock-free compare-and-swap loops. Clone builds a
 * fresh instance and copies the four serialized strings across.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace ConfigSuite.Notifications
{
    [DataContractAttribute(Name = "WhatsappSetting", Namespace = "ConfigSuite.Notifications")]
    public class WhatsAppSetting : INotifyPropertyChanged
    {
        //Local variables
        [DataMember(Name="Alias")]
        private string _alias;
        [DataMember(Name = "Phone")]
        private string _Phone;
        [DataMember(Name = "TwilioAccountSID")]
        private string _twilioAccountSID;
        [DataMember(Name = "TwilioAuthToken")]
        private string _twilioAuthToken;

        /// <summary>
        /// Not a DataMember, so it is neither saved nor restored and starts false.
        /// </summary>
        private bool _isSender;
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
                // An equal value returns early; like the other string setters it never raises
                // PropertyChanged.
                if (_alias == value)
                    return;

                _alias = value;
            }
        }

        public string Phone
        {
            get
            {
                return _Phone;
            }
            set
            {
                if (_Phone == value)
                    return;

                _Phone = value;
            }
        }

        public string TwilioAccountSID
        {
            get
            {
                return _twilioAccountSID;
            }
            set
            {
                if (_twilioAccountSID == value)
                    return;

                _twilioAccountSID = value;
            }
        }

        public string TwilioAuthToken
        {
            get
            {
                return _twilioAuthToken;
            }
            set
            {
                if (_twilioAuthToken == value)
                    return;

                _twilioAuthToken = value;
            }
        }

        public bool IsSender
        {
            get { return _isSender; }
            set
            {
                _isSender = value;
                // Raised on every assignment, including one that repeats the current value.
                OnPropertyChanged("IsSender");
            }
        }
        #endregion

        public object Clone()
        {
            // The new instance starts with empty strings from the constructor, then takes this
            // one's values; IsSender stays false and no subscribers are copied.
            WhatsAppSetting newInstance = new();
            newInstance.Alias = this.Alias;
            newInstance.Phone = this.Phone;
            newInstance.TwilioAccountSID = this.TwilioAccountSID;
            newInstance.TwilioAuthToken = this.TwilioAuthToken;
            return newInstance;
        }
        #region private Methods

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler, compareHandler;
                do
                {
                    // Retries until no other thread has replaced the list between the read and the
                    // swap: CompareExchange returns the field's value at swap time, and a mismatch
                    // with the snapshot means the combine must be redone on the newer list.
                    handler = mPropertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(handler, value);
                    compareHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref mPropertyChanged, newHandler, handler);
                }
                while (handler != compareHandler);
            }

            remove
            {
                PropertyChangedEventHandler handler, compareHandler;
                do
                {
                    handler = mPropertyChanged;
                    // Removing the last handler makes Delegate.Remove return null, so the field
                    // goes back to having no subscribers.
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(handler, value);
                    compareHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref mPropertyChanged, newHandler, handler);
                }
                while (handler != compareHandler);
            }
        }

        private void OnPropertyChanged(string pPropertyName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (mPropertyChanged != null)
                mPropertyChanged(this, new PropertyChangedEventArgs(pPropertyName));
        }

        #endregion

        public WhatsAppSetting()
        {
            // Ensures a newly constructed setting never exposes null strings through its getters.
            _alias = "";
            _Phone = "";
            _twilioAccountSID = "";
            _twilioAuthToken = "";
        }
    }
}
