/*
 * Keeps the name, ID and version of the current project and persists them as DataContract XML in a
 * ProjectInfo folder inside the project's directory. Save writes this instance and, by default,
 * bumps the version first. Open reads such a file and copies its three fields into this instance
 * rather than replacing it. Close clears the project path and name. Save and Open log errors
 * instead of throwing, so callers see no failure. CanSwitchOver compares this machine's address
 * with the configured default main server.
 */
using System;
using System.IO;
using System.Xml;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.ProjectInfo
{
    /// <summary>
    /// The serializer matches XML elements by these contract and member names, so renaming them
    /// stops existing files from loading. Order fixes the element sequence in the written XML.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "ProjectInfo", Namespace = "Kernel.ProjectInfo")]
    public class ProjectInfo : IProjectInfo
    {
        [System.Runtime.Serialization.DataMember(Name = "ProjectName", Order = 1)]
        private string _projectName;

        [System.Runtime.Serialization.DataMember(Name = "ProjectID", Order = 2)]
        private Guid _projectID;

        [System.Runtime.Serialization.DataMember(Name = "ProjectVersion", Order = 3)]
        private int _projectVersion;

        public static ProjectInfo Info;

        public string ProjectName
        {
            get
            {
                return _projectName;
            }
        }

        public Guid ProjectID
        {
            get
            {
                return _projectID;
            }
        }

        public int ProjectVersion
        {
            get
            {
                return _projectVersion;
            }
        }

        /// <summary>
        /// This returns false when no default main server is configured. Otherwise it is true only
        /// when the configured string equals the local address.
        /// </summary>
        public bool CanSwitchOver
        {
            get
            {
                if (string.IsNullOrEmpty(ProjectSettingsHandler.DefaultMainServer))
                {
                    return false;
                }
                return NetworkHelper.LocalIPAddress.Equals(ProjectSettingsHandler.DefaultMainServer);
            }
        }

        /// <summary>
        /// A new project gets a fresh random GUID, version 0, and its name from Paths.ProjectFile.
        /// </summary>
        public ProjectInfo()
        {
            _projectName = "ProjetoQUAMELINSmartView";
            _projectID = Guid.NewGuid();
            _projectVersion = 0;
            _projectName = Paths.ProjectFile;
        }

        /// <summary>
        /// This rebuilds a project from stored values. new Guid(id) throws FormatException for a
        /// malformed string and ArgumentNullException for null.
        /// </summary>
        public ProjectInfo(string id, string name, int version)
        {
            _projectName = "ProjetoQUAMELINSmartView";
            _projectID = new Guid(id);
            _projectVersion = version;
            _projectName = name;
        }

        public void Save(bool incrementVersion = true)
        {
            try
            {
                // The name is refreshed from the current project file on every save, so the stored
                // name follows Paths.ProjectFile.
                _projectName = Paths.ProjectFile;
                string text = Path.GetDirectoryName(Paths.Project);
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                // The target file becomes the project directory, then ProjectInfo, then
                // ProjectInfo.proj. Each missing directory level is created first.
                text = text + Path.DirectorySeparatorChar + "ProjectInfo";
                if (!Directory.Exists(text))
                {
                    Directory.CreateDirectory(text);
                }
                // The version is raised before writing, so the file holds the new number. For
                // example, version 4 saved with the default argument writes 5, while passing false
                // rewrites 4.
                if (incrementVersion)
                {
                    _projectVersion++;
                }
                // FileMode.Create truncates an existing file, so each save fully replaces the
                // previous contents.
                FileStream fileStream = new FileStream(text + Path.DirectorySeparatorChar + "ProjectInfo.proj", FileMode.Create);
                XmlDictionaryWriter xmlDictionaryWriter = XmlDictionaryWriter.CreateTextWriter(fileStream);
                new System.Runtime.Serialization.DataContractSerializer(GetType()).WriteObject(xmlDictionaryWriter, this);
                xmlDictionaryWriter.Close();
                xmlDictionaryWriter = null;
                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception exception)
            {
                // The error is logged and swallowed. Because the version increment happens before
                // the write, a failed save can still leave the in-memory version raised.
                MessageData ject = new MessageData(string.Format("Um erro occoreu ao tentar salvar o projeto: {0}", exception.Message), exception, "");
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ject);
            }
        }

        public void Open(string path)
        {
            Stream stream = null;
            XmlDictionaryReader xmlDictionaryReader = null;
            try
            {
                stream = Paths.GetStream(path, FileMode.OpenOrCreate);
                // The quotas cap nesting depth at 1024, string content at 1048576 characters (1024
                // × 1024), and arrays at 4194304 elements (4 × 1024 × 1024).
                XmlDictionaryReaderQuotas xmlDictionaryReaderQuotas = new XmlDictionaryReaderQuotas();
                xmlDictionaryReaderQuotas.MaxDepth = 1024;
                xmlDictionaryReaderQuotas.MaxStringContentLength = 1048576;
                xmlDictionaryReaderQuotas.MaxArrayLength = 4194304;
                xmlDictionaryReader = XmlDictionaryReader.CreateTextReader(stream, xmlDictionaryReaderQuotas);
                ProjectInfo projectInfo = new System.Runtime.Serialization.DataContractSerializer(GetType()).ReadObject(xmlDictionaryReader) as ProjectInfo;
                xmlDictionaryReader.Close();
                xmlDictionaryReader = null;
                stream.Close();
                stream.Dispose();
                stream = null;
                // Fields are copied only after the whole read has succeeded, so any failure leaves
                // the current name, ID and version unchanged.
                _projectName = projectInfo.ProjectName;
                _projectID = projectInfo.ProjectID;
                _projectVersion = projectInfo.ProjectVersion;
            }
            catch (Exception exception)
            {
                MessageData ject = new MessageData(string.Format("Um erro occoreu ao tentar abrir o projeto {0}: {1}", Paths.GetNameFromPath(path), exception.Message), exception, "");
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ject);
            }
            finally
            {
                // Cleanup only touches objects that the try block did not already close, because
                // those are set to null right after closing.
                if (xmlDictionaryReader != null && xmlDictionaryReader.ReadState != ReadState.Closed)
                {
                    xmlDictionaryReader.Close();
                    xmlDictionaryReader = null;
                }
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
            }
        }

        /// <summary>
        /// The ID and version are left as they are, so a later Save writes them with an
        /// empty-then-refreshed name.
        /// </summary>
        public void Close()
        {
            Paths.Project = "";
            _projectName = "";
        }
    }
}
