/*
 * Wraps a gRPC MasterListener client for talking to a peer server: setting the master, stopping
 * redundancy, querying status and version, and exchanging the project settings file and tag
 * values. The client is built lazily from the stored host and port. Each method that calls the
 * peer catches any failure, sets the cached client to null so the next access builds a fresh
 * channel, and returns a fallback value instead of throwing. GetOtherServerIP picks the peer's
 * address from the current project settings. Static properties hold handler callbacks for history,
 * alarm and event items, shared by all instances.
 */
using ConfigSuite.ProjectSettings;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Google.Protobuf;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        #region Fields and Properties

        private string m_IPConn;
        /// <summary>
        /// Set from configuration when the object is created; the one-argument constructor assigns
        /// the same value again, and the two-argument constructor overrides it.
        /// </summary>
        public int Port = ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort;

        /// <summary>
        /// A null value here means a channel has to be built; every catch block resets it so a
        /// broken channel is not reused.
        /// </summary>
        GrpcProto.Protos.MasterListener.MasterListenerClient _masterClient;
        public GrpcProto.Protos.MasterListener.MasterListenerClient Client
        {
            get
            {
                // The channel is only built on first access, so changing Port afterwards has no
                // effect until a failure resets the client.
                if (_masterClient is null)
                {
                    var channel = GrpcCertificateHelper.CreateGrpcChannel("https://" + m_IPConn + ":" + Port);
                    _masterClient = new GrpcProto.Protos.MasterListener.MasterListenerClient(channel);
                }
                return _masterClient;
            }
        }        
        #endregion

        #region Constructors

        public MasterListenerClientHelper(string IPConn)
        {
            m_IPConn = IPConn;

            Port = ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort;
        }

        public MasterListenerClientHelper(string IPConn, int port)
        {
            m_IPConn = IPConn;
            Port = port;
        }
        #endregion

        #region Methods
        /// <summary>
        /// If any local address equals Server1, this machine is taken to be Server1 and Server2 is
        /// returned. In every other case, including when the machine matches neither, Server1 is
        /// returned. Returns "" when no settings are loaded or the lookup throws.
        /// </summary>
        public static string GetOtherServerIP()
        {
            try
            {
                if (ProjectSettingsHandler.CurrentProjectSetting != null)
                {
                    var ips = NetworkHelper.GetLocalIpAddresses();
                    if (ips.Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1))
                        return ProjectSettingsHandler.CurrentProjectSetting.Server2;
                    else
                        return ProjectSettingsHandler.CurrentProjectSetting.Server1;
                }
            }
            catch
            {

            }
            return "";
        }

        /// <summary>
        /// Copies name, version and id into the proto message, with the id sent as its string form.
        /// Failures are swallowed after the client is reset, so callers get no signal that the call
        /// failed.
        /// </summary>
        public void SetMasterServer(ProjectInfo.ProjectInfo project, string masterIP, int masterPort)
        {
            try
            {
                var projInfo = new ProjectInfoProto();
                projInfo.ProjectVersion = project.ProjectVersion;
                projInfo.ProjectName = project.ProjectName;
                projInfo.ProjectId = project.ProjectID.ToString();

                Client.SetMasterServer(new SetMasterServerRequest()
                {
                    Project = projInfo,
                    MasterIP = masterIP,
                    MasterPort = masterPort
                });
            }
            #region Catch-Finally
            catch
            {
                this._masterClient = null;
            }
            #endregion
        }

        /// <summary>
        /// A DateTime with zero ticks is the failure sentinel; callers can only tell failure from
        /// success by comparing against it.
        /// </summary>
        public DateTime StopRedundancyServer(bool clearRedundancy = false)
        {
            var dateStop = new DateTime(0);

            try
            {
                var response = Client.StopRedundancyServer(new StopRedundancyServerRequest() { ClearRedundancy = clearRedundancy });

                dateStop = response.DateTimeStopped.ToDateTime();
                // The protobuf timestamp converts to a UTC DateTime, which is then shifted to
                // local time for the caller.
                dateStop = dateStop.ToLocalTime();
            }
            #region Catch-Finally
            catch
            {
                dateStop = new DateTime(0);
                this._masterClient = null;
            }
            #endregion

            return dateStop;
        }

        /// <summary>
        /// If the map has several entries, only the last one enumerated is kept. An empty map, or a
        /// key that does not parse as a Guid, yields default, meaning Guid.Empty and 0. A parse
        /// failure also resets the client.
        /// </summary>
        public KeyValuePair<Guid, int> HasMasterConfigured()
        {
            try
            {
                KeyValuePair<Guid, int> kvp = default;
                var response = Client.HasMasterConfigured(new HasMasterConfiguredRequest());
                foreach(var pair in response.MasterConfig)
                {
                    kvp = new KeyValuePair<Guid, int>(new Guid(pair.Key), pair.Value);
                }
                return kvp;
            }
            #region Catch-Finally
            catch
            {
                this._masterClient = null;
            }
            #endregion

            #region return default
            return default;
            #endregion
        }
        /// <summary>
        /// Uploads the whole settings file in one message. If the file does not exist, nothing is
        /// sent and no error is raised.
        /// </summary>
        public void SendProjectSettings()
        {
            try
            {
                if (File.Exists(ProjectSettingsHandler.ProjectSettingsPath))
                {
                    byte[] file = File.ReadAllBytes(ProjectSettingsHandler.ProjectSettingsPath);
                    Client.SendProjectSettings(new SendProjectSettingsRequest()
                    {
                        File = ByteString.CopyFrom(file)
                    });
                }
            }
            #region Catch-Finally
            catch (Exception ex)
            {
                this._masterClient = null;
            }
            #endregion
        }
        /// <summary>
        /// The file is only overwritten once the response has arrived, so a failed call leaves the
        /// local settings untouched.
        /// </summary>
        public void GetProjectSettings()
        {
            try
            {
                var response = Client.GetProjectSettings(new GetProjectSettingsRequest());
                var bytes = response.File.ToByteArray();
                // FileMode.Create truncates an existing file, so the downloaded bytes replace it
                // completely.
                using (System.IO.FileStream stream = new FileStream(ProjectSettingsHandler.ProjectSettingsPath, FileMode.Create,
                    FileAccess.Write))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                // Reloading runs after the using block has closed the stream, so the whole file
                // has been written before it is read.
                ProjectSettingsHandler.initProjectSettings(ProjectSettingsHandler.ProjectSettingsPath);
            }
            #region Catch-Finally
            catch (Exception ex)
            {
                this._masterClient = null;
            }
            #endregion
        }
        /// <summary>
        /// A false result means either a non-Linux peer or a failed call; the two cannot be told
        /// apart.
        /// </summary>
        public bool IsRedundancyServerLinux()
        {
            try
            {
                return Client.IsRedundancyServerLinux(new IsRedundancyServerLinuxRequest()).Ret;
            }
            #region Catch-Finally
            catch (Exception ex)
            {
                this._masterClient = null;
            }
            #endregion
            #region return default
            return false;
            #endregion
        }

        /// <summary>
        /// deadline is in milliseconds and becomes an absolute UTC deadline; with the default, a
        /// call at time T expires at T plus 10 seconds. The protobuf enum is cast by number to
        /// StatusOfServer, so the two enums' numeric values must match.
        /// </summary>
        public RedundancyHelper.StatusOfServer ServerStatus(double deadline=10000)
        {
            try
            {
                return (RedundancyHelper.StatusOfServer)Client.ServerStatus(new ServerStatusRequest(), deadline: DateTime.UtcNow.AddMilliseconds(deadline)).ServerStatus;
            }
            #region Catch-Finally
            catch (Exception ex)
            {
                this._masterClient = null;
                // A timeout or any other failure is reported as NotAvailable.
                return RedundancyHelper.StatusOfServer.NotAvailable;
            }
            #endregion
        }

        public string GetServerVersion()
        {
            try
            {
                return Client.GetServerVersion(new GetServerVersionRequest()).Version;
            }
            #region Catch-Finally
            catch(Exception ex)
            {
                this._masterClient = null;
                return "";
            }
            #endregion
        }
        /// <summary>
        /// Nothing is sent while the other server's status is NotAvailable, so updates made during
        /// that time are not forwarded by this method.
        /// </summary>
        public void SynchronizeTagValue(string tagName, int propIndex, string newValue, DateTime timestamp)
        {
            try
            {
                if (RedundancyHelper.OtherServerStatus != RedundancyHelper.StatusOfServer.NotAvailable)
                {
                    Client.SynchronizeTagValue(new SynchronizeTagValueRequest()
                    {
                        TagName = tagName,
                        PropIndex = propIndex,
                        NewValue = newValue,
                        Timestamp = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(timestamp.ToUniversalTime())
                    });
                }
            }
            #region Catch-Finally
            catch
            {
                this._masterClient = null;
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// Rebuilds the response as nested dictionaries: outer key to a map of the inner key/value
        /// items.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> SendTagValues()
        {
            var retv = new Dictionary<string, Dictionary<string, string>>();
            try
            {
                var res = Client.SendTagValues(new SendTagValuesRequest());

                foreach(var pair in res.TagValues)
                {
                    var tns = new Dictionary<string, string>();
                    foreach(var item in pair.Value.List)
                    {
                        // Dictionary.Add throws on a duplicate key, which lands in the catch
                        // block.
                        tns.Add(item.Key, item.Value);
                    }

                    retv.Add(pair.Key, tns);
                }
                return retv;
            }
            #region Catch-Finally
            catch
            {
                this._masterClient = null;
            }
            #endregion
            // On failure the same retv instance is returned, so it may already hold the entries
            // added before the exception.
            return retv;
        }
        #region IMasterListenerClientHelper Members

        /// <summary>
        /// The handler backing fields are static, so a value set through any instance, or through
        /// the class, applies everywhere.
        /// </summary>
        private static OnProcessHistItemRedundancyHandler _ProcessHistItemRedundancyHandler;
        public static OnProcessHistItemRedundancyHandler ProcessHistItemRedundancyHandler
        {
            get { return _ProcessHistItemRedundancyHandler; }
            set { _ProcessHistItemRedundancyHandler = value; }
        }
        private static OnProcessAlarmItemRedundancyHandler _ProcessAlarmItemRedundancyHandler;
        public static OnProcessAlarmItemRedundancyHandler ProcessAlarmItemRedundancyHandler
        {
            get { return _ProcessAlarmItemRedundancyHandler; }
            set { _ProcessAlarmItemRedundancyHandler = value; }
        }
        private static OnProcessEventItemRedundancyHandler _ProcessEventItemRedundancyHandler;
        public static OnProcessEventItemRedundancyHandler ProcessEventItemRedundancyHandler
        {
            get { return _ProcessEventItemRedundancyHandler; }
            set { _ProcessEventItemRedundancyHandler = value; }
        }

        #endregion
    }
}
