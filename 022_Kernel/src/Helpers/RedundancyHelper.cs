/*
 * Keeps the process-wide redundancy state in static members: this server's status, the redundancy
 * status, the other server's status, project-transfer flags and file-processing flags. Path, IP
 * and port settings are read from and written to the appSettings section of the configuration file
 * that belongs to the loaded Kernel.dll, and each property access opens that file again. Status
 * changes made through SetRedundancyServerStatusAndLog build a localized message from the old and
 * new status, log it, and only then store the new status. SetRemoteIPBasedOnRedundancy parses the
 * comma-separated redundancy reply from the service client and decides which configured address is
 * local and which is remote.
 */
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Kernel.Clients;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;

namespace Kernel.Helpers
{
    public abstract partial class RedundancyHelper
    {
        /// <summary>
        /// Stays false until code sets it; the static constructor also sets it to false. It decides
        /// whether a status change also goes to the runtime logger.
        /// </summary>
        private static bool mIsRedundancyServer;
        private static MasterInfo redundancyMasterInfo;

        /// <summary>
        /// Values are compared by name as well as by number: Localize(string) recognises only
        /// Stopped, Waiting, StandBy and Active, and returns null for every other name.
        /// </summary>
        public enum StatusOfRedundancy
        {
            Stopped,
            Waiting,
            StandBy,
            Active,
            // The redundancy server window's states (064 RedundancyServerWindow), after the values
            // above so that their numbers stay as they were.
            NotSet,
            Running,
            Local,
            Primary,
            Standby,
            DISCONNECTED,
            UNDEFINED,
            SAVING,
            MAINTENANCE,
            BALANCED,
            // The states 087's redundancy converters (EnumToBrushConverter,
            // EnumToConnectStringConverter) read, after the values above.
            Idle,
            MonitoringActive,
            Synchronized,
            // The state the redundancy service (033) sets on activation, after the values above.
            WaitingForPeer,
            // The states the studio's remote tools dialog (005) shows for a target's server, after the values above.
            Building,
            AloneWithoutLogger,
            Redundant,
            Party,
            // The states the runtime (004, 047) sets, after the values above.
            InactivatedByTimeOut,
            ServerOffline,
            Error,
        }

        /// <summary>
        /// Running is the only name SetRemoteIPBasedOnRedundancy compares against the reply's
        /// status field. Localize(StatusOfServer) has its own text for NotAvailable, Waiting,
        /// Running and StandBy only.
        /// </summary>
        public enum StatusOfServer
        {
            NotConfigured,
            VersionConflit,
            NotAvailable,
            Starting,
            Waiting,
            Switching,
            StandBy,
            Running,
            // The redundancy server window's states (064 RedundancyServerWindow), after the values
            // above so that their numbers, which the server status reply carries, stay as they were.
            Failed,
            Listening,
            InitError,
            // The states the gRPC services (033) set and report by name, after the values above.
            NOT_CONNECTED,
            Deactivated,
            ReceivedTags,
            Active,
            Server1Inactive,
            // The states the history engine (035) tests before writing history, after the values above.
            BackupOfflineStatus,
            BackupOnlineStatus,
            OFFDUTY,
            ONDUTY,
            ONEIGHBOUR,
            ChangingToInactive,
            Inactivating,
            // The states the alarms engine (025) tests before writing history, after the values above.
            BackupInactive,
            PrimaryInactive,
            Synchronizing,
            SERVER_STANDBY,
            SERVER_TRANSITION_STANDBY,
            SERVER_STANDBY_TRANSITION,
            // The states the studio's remote tools dialog (005) reads from a target's master listener, after the values above.
            MasterSleeping,
            MasterAlone,
            Phantom,
            Master,
            Loading,
            // The states the studio's redundancy indicator reads (005 SuiteMainWindow, Main.Ribbon.cs), after the values above.
            Single,
            RedundantMaster,
            RedundantTransitive,
            Offline,
            // The states the runtime (004, 047) sets and compares, after the values above.
            ActivateWithoutMaster,
            Alone,
            Secondary,
            Disabled,
            EnabledSync,
        }

        /// <summary>
        /// Public and writable, so code that assigns this field directly bypasses the ServerStatus
        /// property.
        /// </summary>
        public static StatusOfServer serverStatus = StatusOfServer.NotAvailable;
        public static StatusOfRedundancy redundancyStatus = StatusOfRedundancy.Stopped;

        /// <summary>
        /// With no initializer this starts as the enum's first value, NotConfigured.
        /// </summary>
        private static StatusOfServer otherServerStatus;

        private static bool m_requestRedundancyProject = false;

        private static bool mNeedToSendRedundancyProject = false;

        private static readonly object syncRoot = new object();

        public static string RedundancyLoggerPath
        {
            get
            {
                string value = GetConfigValue("RedundancyLoggerPath");

                // The fallback is used both when the key is absent and when the stored folder does
                // not exist on this machine, so a value saved by the setter can still read back as
                // the install-path folder.
                if (String.IsNullOrEmpty(value) || !Directory.Exists(value))
                {
                    return Path.Combine(Paths.InstallPath, "RedundancyLogger");
                }
                else
                {
                    return value;
                }
            }
            set
            {
                // Stores the raw string without checking it. The getter applies the existence
                // check on the next read.
                SetConfigValue("RedundancyLoggerPath", value);
            }
        }

        public static string RedundancyIP1
        {
            get
            {
                // GetConfigValue returns an empty string, not null, when the key is absent or the
                // configuration file is missing.
                string value = GetConfigValue("RedundancyIP1");
                return value;
            }
            set
            {
                SetConfigValue("RedundancyIP1", value);
            }
        }

        public static string RedundancyIP2
        {
            get
            {
                string value = GetConfigValue("RedundancyIP2");
                return value;
            }
            set
            {
                SetConfigValue("RedundancyIP2", value);
            }
        }

        public static string RedundancyPort
        {
            get
            {
                string value = GetConfigValue("RedundancyPort");
                // An empty or absent setting falls back to the configured gRPC server port, so
                // this getter does not return an empty string.
                if (String.IsNullOrEmpty(value))
                {
                    return ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort.ToString();
                }
                else
                {
                    return value;
                }
            }
            set
            {
                SetConfigValue("RedundancyPort", value);
            }
        }

        /// <summary>
        /// The three file flags start true, so processing is requested until other code clears
        /// them. The static constructor sets them to true again.
        /// </summary>
        private static bool mHasHFFileToProcess = true;

        public static bool HasHFFileToProcess
        {
            get { return mHasHFFileToProcess; }
            set { mHasHFFileToProcess = value; }
        }

        private static bool mHasALRFileToProcess = true;

        public static bool HasALRFileToProcess
        {
            get { return mHasALRFileToProcess; }
            set { mHasALRFileToProcess = value; }
        }

        private static bool mHasEVFileToProcess = true;

        public static bool HasEVFileToProcess
        {
            get { return mHasEVFileToProcess; }
            set { mHasEVFileToProcess = value; }
        }

        public static string RedundancyProjectsPath
        {
            get
            {
                string value = GetConfigValue("RedundancyProjectsPath");
                // Same fallback rule as RedundancyLoggerPath, pointing at a RedundancyProjects
                // folder under the install path.
                if (String.IsNullOrEmpty(value) || !Directory.Exists(value))
                {
                    return Path.Combine(Paths.InstallPath, "RedundancyProjects");
                }
                else
                {
                    return value;
                }
            }
            set
            {
                SetConfigValue("RedundancyProjectsPath", value);
            }
        }

        public static string RedundancyLastProject
        {
            get
            {
                string value = GetConfigValue("RedundancyLastProject");
                return value;
            }
            set
            {
                SetConfigValue("RedundancyLastProject", value);
            }
        }

        public static bool IsRedundancyServer
        {
            get { return mIsRedundancyServer; }
            set { mIsRedundancyServer = value; }
        }

        public static MasterInfo MasterInfo { get => redundancyMasterInfo; set => redundancyMasterInfo = value; }
        public static StatusOfServer OtherServerStatus { get => otherServerStatus; set => otherServerStatus = value; }
        public static bool RequestRedundancyProject { get => m_requestRedundancyProject; set => m_requestRedundancyProject = value; }
        public static bool NeedToSendRedundancyProject { get => mNeedToSendRedundancyProject; set => mNeedToSendRedundancyProject = value; }
        public static StatusOfServer ServerStatus
        {
            get
            {
                return serverStatus;
            }
            set
            {
                // Skips the store when the value is unchanged. Nothing else runs in this setter.
                if (serverStatus == value)
                {
                    return;
                }
                serverStatus = value;
            }
        }

        public static StatusOfRedundancy RedundancyStatus
        {
            get
            {
                return redundancyStatus;
            }
            set
            {
                if (redundancyStatus == value)
                {
                    return;
                }
                redundancyStatus = value;
            }
        }
        /// <summary>
        /// Repeats the field initializers, so every flag and status has a defined starting value
        /// before the first static member is used.
        /// </summary>
        static RedundancyHelper()
        {
            serverStatus = StatusOfServer.NotAvailable;
            redundancyStatus = StatusOfRedundancy.Stopped;
            m_requestRedundancyProject = false;
            HasHFFileToProcess = true;
            HasALRFileToProcess = true;
            HasEVFileToProcess = true;
            NeedToSendRedundancyProject = false;
            IsRedundancyServer = false;
            MasterInfo = null;
        }

        /// <summary>
        /// Takes a dynamic key, so the Settings indexer is bound at run time. Every call loads
        /// Kernel.dll from the install path and reopens its configuration file, so a value saved by
        /// SetConfigValue is visible on the next read.
        /// </summary>
        private static string GetConfigValue(dynamic node)
        {
            var value = "";
            var exeConfigPath = Assembly.LoadFrom(Paths.AppendInstallPath("Kernel.dll"))?.Location;

            // Returns an empty string when the assembly location does not point to an existing
            // file.
            if (File.Exists(exeConfigPath) == false) return value;

            var configFile = ConfigurationManager.OpenExeConfiguration(exeConfigPath);

            // Returns an empty string, not null, for a missing key. Callers test with
            // IsNullOrEmpty.
            if (configFile.AppSettings.Settings[node] == null)
            {
                return value;
            }

            value = configFile.AppSettings.Settings[node].Value;

            return value;
        }

        private static void SetConfigValue(string key, string value)
        {
            try
            {

                // Uses the same assembly-location lookup as GetConfigValue, so reads and writes go
                // to the same Kernel.dll.config file.
                var exeConfigPath = Assembly.LoadFrom(Paths.AppendInstallPath("Kernel.dll"))?.Location; ;

                if (exeConfigPath != null)
                {
                    // On Linux the .config file beside the assembly is made writable for all users
                    // before it is opened and saved.
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        LinuxHelper.GrantAllUsersWriteFilePermission($"{exeConfigPath}.config");
                    }

                    var configFile = ConfigurationManager.OpenExeConfiguration(exeConfigPath);

                    if (configFile.AppSettings.Settings[key] != null)
                    {
                        configFile.AppSettings.Settings[key].Value = value;
                    }
                    else
                    {
                        // A missing key is first added with an empty value and then set, so adding
                        // a key and updating an existing key both end in the same assignment.
                        configFile.AppSettings.Settings.Add(key, "");
                        configFile.AppSettings.Settings[key].Value = value;
                    }

                    // Modified mode writes only the changed settings. RefreshSection makes later
                    // ConfigurationManager reads in this process load the file again.
                    configFile.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Compares against the enum names exactly, with case. For example, "Active" maps to the
        /// active text, while "active" or "Running" returns null.
        /// </summary>
        public static string Localize(string status)
        {
            if (status == StatusOfRedundancy.Waiting.ToString())
            {
                return StringTable.RedundancyServer_WaitingStatus;
            }
            else if (status == StatusOfRedundancy.StandBy.ToString())
            {
                return StringTable.RedundancyServer_StandByStatus;
            }
            else if (status == StatusOfRedundancy.Active.ToString())
            {
                return StringTable.RedundancyServer_ActiveStatus;
            }
            else if (status == StatusOfRedundancy.Stopped.ToString())
            {
                return StringTable.RedundancyServer_StoppedStatus;
            }
            return null;
        }


        /// <summary>
        /// Only four values have their own text. Every other value, such as Starting or Switching,
        /// falls to the default branch and shows the version-conflict text.
        /// </summary>
        public static string Localize(StatusOfServer status)
        {
            string localizedString = "";
            switch (status)
            {
                case StatusOfServer.NotAvailable:
                    localizedString = StringTable.RedundancyServer_StoppedStatus;
                    break;
                case StatusOfServer.Waiting:
                    localizedString = StringTable.RedundancyServer_WaitingStatus;
                    break;
                case StatusOfServer.Running:
                    localizedString = StringTable.RedundancyServer_ActiveStatus;
                    break;
                case StatusOfServer.StandBy:
                    localizedString = StringTable.RedundancyServer_StandByStatus;
                    break;
                case StatusOfServer.VersionConflit:
                default:
                    localizedString = StringTable.RedundancyServer_VersionConflit;
                    break;
            }
            return localizedString;
        }

        /// <summary>
        /// The message is built before the new status is stored, so its first argument is still the
        /// old status. The status is assigned outside the try block, so it changes even when
        /// building or writing the log message throws.
        /// </summary>
        public static void SetRedundancyServerStatusAndLog(StatusOfRedundancy newStatus)
        {
            try
            {
                var logMessage = GetRedundancyServerStatusChangedLogMessage(newStatus);

                // Only a process marked as redundancy server sends the change to the runtime
                // logger. The redundancy log file is written in every case.
                if (IsRedundancyServer)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Important, RuntimeSource.RedundancyIHM, logMessage);
                }

                WriteToRedundancyLogFile(logMessage);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RedundancyIHM, ex);
            }

            RedundancyStatus = newStatus;
        }

        private static string GetRedundancyServerStatusChangedLogMessage(StatusOfRedundancy newStatus)
        {
            // Both statuses go through Localize(string), which returns null for names other than
            // the four basic states, so string.Format receives null for those.
            return string.Format(StringTable.RedundancyServer_StatusChange, Localize(RedundancyStatus.ToString()), Localize(newStatus.ToString()));
        }

        public static void WriteToRedundancyLogFile(string message)
        {

            try
            {
                var logItem = new RedundancyLoggerItem(message);
                // Each path through the loop ends in a break, so it makes at most one pass. An
                // exception thrown while writing passes through the finally block, which releases
                // the lock, and is then caught by the outer catch.
                while (true)
                {
                    bool lockWasTaken = false;
                    // RedundancyLoggerPath is read again on each use, and each read reopens the
                    // configuration file.
                    if (string.IsNullOrEmpty(RedundancyLoggerPath))
                    {
                        break;
                    }
                    else
                    {
                        try
                        {
                            // syncRoot serializes writers inside this process, so two status
                            // changes cannot append to the file at the same time.
                            Monitor.Enter(syncRoot, ref lockWasTaken);
                            if (!Directory.Exists(RedundancyLoggerPath))
                            {
                                Directory.CreateDirectory(RedundancyLoggerPath);
                            }
                            // Append mode creates RedundancyLogger.txt if it is missing and adds
                            // one serialized item per line.
                            using (var w = new FileStream(Paths.FormPath(RedundancyLoggerPath, "RedundancyLogger.txt"), FileMode.Append, FileAccess.Write))
                            {
                                using (StreamWriter sw = new StreamWriter(w))
                                {
                                    sw.WriteLine(logItem.Serialize());
                                }
                            }
                            break;
                        }
                        finally
                        {
                            if (lockWasTaken)
                            {
                                Monitor.Exit(syncRoot);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RedundancyIHM, ex);
            }
        }

        public static string GetRedundancyInfo()
        {
            // The client is closed right after the single call, so each call to this method goes
            // through the client again.
            var redConfig = HelpersServiceClients.GetRedundancyInfo();
            HelpersServiceClients.Close();
            return redConfig;
        }

        private static bool IsRedundancyConfigured(dynamic redConfig)
        {
            // Field 0 must equal "true", ignoring case; values like "True" or "TRUE" also pass.
            return ((string)redConfig[0]).Equals("true", StringComparison.CurrentCultureIgnoreCase);
        }

        private static bool AreIPAddressesDefined(dynamic redConfig)
        {
            bool isConfigValid = false;
            for (int i = 1; i < 3; i++)
            {
                if (redConfig.Length > i && !String.IsNullOrEmpty(redConfig[i]))
                {
                    isConfigValid = true;
                }
            }
            return isConfigValid;
        }

        public static (string local, string remote) SetRemoteIPBasedOnRedundancy()
        {
            // Both values start as the current Program.RemoteIP, so an empty reply or a failed
            // check returns that address as both local and remote, and the setting stays
            // unchanged.
            dynamic currentLocalIP = ConfigSuite.RuntimeConfiguration.Program.RemoteIP;
            dynamic currentRemoteIP = ConfigSuite.RuntimeConfiguration.Program.RemoteIP;

            var response = GetRedundancyInfo();
            if (!string.IsNullOrEmpty(response))
            {
                // The reply is read as configured flag, IP1, IP2, server status and server ID,
                // separated by commas.
                var redConfig = response.Split(',');
                {
                    // The two checks only need fields 0 to 2, but the lines below also read fields
                    // 3 and 4. A field missing from a shorter reply is read as an empty string.
                    if (IsRedundancyConfigured(redConfig) && AreIPAddressesDefined(redConfig))
                    {
                        var serverIP1 = redConfig[1];
                        var serverIP2 = redConfig.ElementAtOrDefault(2) ?? string.Empty;

                        var currentServerStatus = redConfig.ElementAtOrDefault(3) ?? string.Empty;
                        var currentServerID = redConfig.ElementAtOrDefault(4) ?? string.Empty;

                        if (currentServerStatus.Equals(StatusOfServer.Running.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            currentLocalIP = serverIP1;
                            currentRemoteIP = serverIP2;
                        }
                        else
                        {
                            currentLocalIP = serverIP2;
                            currentRemoteIP = serverIP1;
                        }

                        // Only the chosen local address is written back to Program.RemoteIP. The
                        // remote address is returned to the caller but not stored.
                        ConfigSuite.RuntimeConfiguration.Program.RemoteIP = currentLocalIP;
                    }
                }
            }
            return (currentLocalIP, currentRemoteIP);
        }
    }
}
