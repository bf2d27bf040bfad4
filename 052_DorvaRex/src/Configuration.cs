/*
 * Holds the broker connection settings as plain read-write properties with no validation or
 * defaults, so every value is whatever the caller last assigned: null strings, port 0, false flags
 * and QoS 0 until set.
 */
using System;

namespace DorvaRex
{
    /// <summary>
    /// Connection settings of the MQTT driver: the broker's address and port, the client id and
    /// credentials, an optional client certificate (which switches to TLS) and the last-will
    /// message.
    /// </summary>
    public class Configuration
    {
        private string _ip;
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        /// <summary>
        /// Any int is accepted; nothing here limits it to the TCP port range.
        /// </summary>
        private int _port;
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }

        private string _client_id;
        public string ClientId
        {
            get { return _client_id; }
            set { _client_id = value; }
        }

        private string _user;
        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Kept as a plain string in memory, as is ClientCertPassword.
        /// </summary>
        private string _password;
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private string _client_cert;
        public string ClientCert
        {
            get { return _client_cert; }
            set { _client_cert = value; }
        }

        private string _client_cert_password;
        public string ClientCertPassword
        {
            get { return _client_cert_password; }
            set { _client_cert_password = value; }
        }

        private bool _will_enabled;
        public bool WillEnabled
        {
            get { return _will_enabled; }
            set { _will_enabled = value; }
        }

        private bool _will_retain;
        public bool WillRetain
        {
            get { return _will_retain; }
            set { _will_retain = value; }
        }

        /// <summary>
        /// Stored as given; nothing here limits it to the MQTT QoS levels 0 to 2.
        /// </summary>
        private byte _will_qos_level;
        public byte WillQosLevel
        {
            get { return _will_qos_level; }
            set { _will_qos_level = value; }
        }

        /// <summary>
        /// WillTopic and WillMessage are kept even when WillEnabled is false, since no property
        /// clears another.
        /// </summary>
        private string _will_topic;
        public string WillTopic
        {
            get { return _will_topic; }
            set { _will_topic = value; }
        }

        private string _will_message;
        public string WillMessage
        {
            get { return _will_message; }
            set { _will_message = value; }
        }
    }
}
