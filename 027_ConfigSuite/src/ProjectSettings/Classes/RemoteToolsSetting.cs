/*
 * Holds the connection and transfer settings for a remote target as plain strings, stored and
 * restored through data contract serialization. Each private field is serialized under its own
 * member name and exposed through a pass-through property. The constructor sets starting values,
 * including a default port of 9004.
 */
using System.Runtime.Serialization;

namespace ConfigSuite.ProjectSettings.Classes
{
    /// <summary>
    /// The contract name, the namespace and each DataMember name fix the serialized form. Renaming
    /// a field or property keeps stored data readable, but changing these strings does not.
    /// </summary>
    [DataContract(Name = "RemoteToolsSetting", Namespace = "ConfigSuite.Classes")]
    public class RemoteToolsSetting
    {
        /// <summary>
        /// The attributes sit on the private fields, so the serializer reads and writes the fields
        /// directly and skips the property accessors.
        /// </summary>
        [DataMember(Name = "TargetHost")] private string m_targetHost;

        /// <summary>
        /// Kept as text rather than a number, so any string round-trips. Callers that need a number
        /// must parse it.
        /// </summary>
        [DataMember(Name = "TargetPort")] private string m_targetPort;

        [DataMember(Name = "TargetUser")] private string m_targetUser;

        [DataMember(Name = "TargetPassword")] private string m_targetPassword;

        [DataMember(Name = "InstallLogPath")] private string m_installLogPath;

        [DataMember(Name = "UploadLocalPath")] private string m_uploadLocalPath;

        [DataMember(Name = "UploadTargetPath")] private string m_uploadTargetPath;

        [DataMember(Name = "RedundancyTargetProjectPath")] private string m_redundancyTargetProjectPath;

        [DataMember(Name = "RedundancyTargetLoggerPath")] private string m_redundancyTargetLoggerPath;

        [DataMember(Name = "UploadSendFilesPath")] private string m_uploadSendFilesPath;

        [DataMember(Name = "DownloadLocalPath")] private string m_downloadLocalPath;

        [DataMember(Name = "DownloadTargetPath")] private string m_downloadTargetPath;

        [DataMember(Name = "DownloadGetFilesPath")] private string m_downloadGetFilesPath;

        public string TargetHost
        {
            get => m_targetHost;
            set => m_targetHost = value;
        }

        public string TargetPort
        {
            get => m_targetPort;
            set => m_targetPort = value;
        }

        public string TargetUser
        {
            get => m_targetUser;
            set => m_targetUser = value;
        }

        public string TargetPassword
        {
            get => m_targetPassword;
            set => m_targetPassword = value;
        }

        public string InstallLogPath
        {
            get => m_installLogPath;
            set => m_installLogPath = value;
        }

        public string UploadLocalPath
        {
            get => m_uploadLocalPath;
            set => m_uploadLocalPath = value;
        }

        public string UploadTargetPath
        {
            get => m_uploadTargetPath;
            set => m_uploadTargetPath = value;
        }

        public string UploadSendFilesPath
        {
            get => m_uploadSendFilesPath;
            set => m_uploadSendFilesPath = value;
        }

        public string DownloadLocalPath
        {
            get => m_downloadLocalPath;
            set => m_downloadLocalPath = value;
        }

        public string DownloadTargetPath
        {
            get => m_downloadTargetPath;
            set => m_downloadTargetPath = value;
        }

        public string DownloadGetFilesPath
        {
            get => m_downloadGetFilesPath;
            set => m_downloadGetFilesPath = value;
        }

        public string RedundancyTargetProjectPath
        {
            get => m_redundancyTargetProjectPath;
            set => m_redundancyTargetProjectPath = value;
        }

        public string RedundancyTargetLoggerPath
        {
            get => m_redundancyTargetLoggerPath;
            set => m_redundancyTargetLoggerPath = value;
        }

        /// <summary>
        /// Data contract deserialization does not run this constructor, so a member absent from
        /// stored data comes back null instead of the value set here.
        /// </summary>
        public RemoteToolsSetting()
        {
            // Empty strings let callers read these settings on a new instance without null checks.
            m_targetHost = "";
            // Yields the text "9004", the port used until another is set.
            m_targetPort = 9004.ToString();
            m_targetUser = "";
            m_targetPassword = "";
            m_installLogPath = "";
            m_uploadTargetPath = "";
            m_redundancyTargetProjectPath = "";
            m_redundancyTargetLoggerPath = "";
            m_uploadSendFilesPath = "";
            m_downloadLocalPath = "";
            m_downloadTargetPath = "";
            m_downloadGetFilesPath = "";
        }
    }
}
