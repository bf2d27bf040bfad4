using System.Runtime.Serialization;

namespace ConfigSuite.ProjectSettings.Classes
{
    /// <summary>
    /// One Data Exchange connection of the project: the broker it reaches (gRPC or MQTT), its
    /// identity, QoS and security settings. Passwords are kept in protected form
    /// (DataExchangeCredentialProtector); Password only holds the plain text of older projects
    /// until it is migrated. The contract Name and Namespace are the stored keys.
    /// </summary>
    [DataContract(Name = "DataExchangeConnection", Namespace = "ConfigSuite.Classes")]
    public class DataExchangeConnection
    {
        [DataMember(Name = "Name")]
        public string Name { get; set; }

        [DataMember(Name = "Host")]
        public string Host { get; set; }

        [DataMember(Name = "Port")]
        public int Port { get; set; }

        [DataMember(Name = "Enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "UseTls")]
        public bool UseTls { get; set; }

        [DataMember(Name = "IsDefault")]
        public bool IsDefault { get; set; }

        [DataMember(Name = "Protocol")]
        public string Protocol { get; set; }

        [DataMember(Name = "ClientId")]
        public string ClientId { get; set; }

        [DataMember(Name = "GroupId")]
        public string GroupId { get; set; }

        [DataMember(Name = "NodeId")]
        public string NodeId { get; set; }

        [DataMember(Name = "DeviceId")]
        public string DeviceId { get; set; }

        [DataMember(Name = "UserName")]
        public string UserName { get; set; }

        [DataMember(Name = "Password")]
        public string Password { get; set; }

        [DataMember(Name = "ProtectedPassword")]
        public string ProtectedPassword { get; set; }

        [DataMember(Name = "ProtectedPasswordVersion")]
        public int ProtectedPasswordVersion { get; set; }

        [DataMember(Name = "QoS")]
        public int QoS { get; set; }

        [DataMember(Name = "DataQoS")]
        public int DataQoS { get; set; }

        [DataMember(Name = "CommandQoS")]
        public int CommandQoS { get; set; }

        [DataMember(Name = "AckQoS")]
        public int AckQoS { get; set; }

        [DataMember(Name = "KeepAliveSeconds")]
        public int KeepAliveSeconds { get; set; }

        [DataMember(Name = "CleanStart")]
        public bool CleanStart { get; set; }

        [DataMember(Name = "PublishEnabled")]
        public bool PublishEnabled { get; set; }

        [DataMember(Name = "MqttTlsServerValidationMode")]
        public string MqttTlsServerValidationMode { get; set; }

        [DataMember(Name = "MqttTlsCustomCaPath")]
        public string MqttTlsCustomCaPath { get; set; }

        [DataMember(Name = "MqttAuthenticationMode")]
        public string MqttAuthenticationMode { get; set; }

        [DataMember(Name = "MqttClientCertificateMode")]
        public string MqttClientCertificateMode { get; set; }

        [DataMember(Name = "MqttClientCertificatePath")]
        public string MqttClientCertificatePath { get; set; }

        [DataMember(Name = "MqttClientCertificateProtectedPassword")]
        public string MqttClientCertificateProtectedPassword { get; set; }

        [DataMember(Name = "MqttClientCertificateProtectedPasswordVersion")]
        public int MqttClientCertificateProtectedPasswordVersion { get; set; }

        /// <summary>
        /// Whether remote values are read (consumed) through this connection. Stored inverted, so
        /// that a connection saved before the setting existed reads as true.
        /// </summary>
        public bool ReadEnabled
        {
            get { return !_readDisabled; }
            set { _readDisabled = !value; }
        }

        [DataMember(Name = "ReadDisabled")]
        private bool _readDisabled;

        // Other names the callers use for the same settings.
        public string ConnectionName
        {
            get { return Name; }
        }

        public bool IsIn
        {
            get { return ReadEnabled; }
        }

        public bool PublishTarget
        {
            get { return PublishEnabled; }
        }

        public bool HasProtectedPassword
        {
            get { return !string.IsNullOrWhiteSpace(ProtectedPassword); }
        }

        public bool HasAnyPassword
        {
            get { return HasProtectedPassword || !string.IsNullOrEmpty(Password); }
        }

        public bool HasProtectedMqttClientCertificatePassword
        {
            get { return !string.IsNullOrWhiteSpace(MqttClientCertificateProtectedPassword); }
        }

        /// <summary>
        /// The row was edited in the dialog and not saved yet. Not stored.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The last connection state shown for the row (for example "Testing"), its label and
        /// message. Not stored.
        /// </summary>
        public string ConnectionState { get; private set; }

        public string ConnectionStateLabel { get; private set; }

        public string ConnectionStateMessage { get; private set; }

        public void SetConnectionState(string status, string label, string message)
        {
            ConnectionState = status ?? "";
            ConnectionStateLabel = label ?? "";
            ConnectionStateMessage = message ?? "";
        }
    }
}
