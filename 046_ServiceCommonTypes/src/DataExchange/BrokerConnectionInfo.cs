/*
 * Carries one broker connection's settings as a plain property bag with no logic. Every string
 * starts empty rather than null, and every number and flag starts at zero or false, so a fresh
 * instance describes a disabled connection with no host or port.
 */
namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// The settings of one broker connection as the runtime uses them: passwords in plain text, taken from the protected project settings, and flags that tell whether they were protected there.
    /// </summary>
    public class BrokerConnectionInfo
    {
        public string Name { get; set; } = "";

        public string Host { get; set; } = "";

        public int Port { get; set; }

        public bool UseTls { get; set; }

        public bool Enabled { get; set; }

        public string Protocol { get; set; } = "";

        public string ClientId { get; set; } = "";

        public string GroupId { get; set; } = "";

        public string NodeId { get; set; } = "";

        public string DeviceId { get; set; } = "";

        public string UserName { get; set; } = "";

        public string Password { get; set; } = "";

        /// <summary>
        /// The QoS levels are plain integers; nothing here limits them to a range or ties the
        /// per-stream values to QoS.
        /// </summary>
        public int QoS { get; set; }

        public int DataQoS { get; set; }

        public int CommandQoS { get; set; }

        public int AckQoS { get; set; }

        public int KeepAliveSeconds { get; set; }

        public bool CleanStart { get; set; }

        /// <summary>
        /// This flag and the error flag below describe how Password was stored in the project
        /// settings; they do not change the text it holds.
        /// </summary>
        public bool PasswordProtectedAtRest { get; set; }

        public bool PasswordProtectionError { get; set; }

        public string MqttTlsServerValidationMode { get; set; } = "";

        public string MqttTlsCustomCaPath { get; set; } = "";

        public string MqttAuthenticationMode { get; set; } = "";

        public string MqttClientCertificateMode { get; set; } = "";

        public string MqttClientCertificatePath { get; set; } = "";

        /// <summary>
        /// The client certificate password has its own pair of protection flags, kept apart from
        /// the broker password's flags.
        /// </summary>
        public string MqttClientCertificatePassword { get; set; } = "";

        public bool MqttClientCertificatePasswordProtectedAtRest { get; set; }

        public bool MqttClientCertificatePasswordProtectionError { get; set; }
    }
}
