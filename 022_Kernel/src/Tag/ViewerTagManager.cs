/*
 * Wraps one shared TagsClientEngine in a static facade that a viewer process uses to reach the tag
 * server. Init prepares the tag dictionary, project path, security and project settings, and a
 * fresh Id. It then creates the engine, starts it threaded and fills the viewer tags. The accessor
 * methods forward to the engine and return a default (false, 0 or null) whenever it has not been
 * created. StopRemote reverses Init: it disposes the tags, drops the cached collections and timer,
 * and stops the engine, optionally with its servers.
 */
using System;

using ConfigSuite;
using ConfigSuite.ProjectSettings;

using ServiceCommonTypes;
using ServiceCommonTypes.Tags;


using Google.Protobuf.Collections;

using Kernel.Clients;
using Kernel.Security;
using Kernel.Tag.Retentive;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Kernel.Engine;

namespace Kernel.Tag
{
    public partial class ViewerTagManager
    {
        #region fields
        /// <summary>
        /// Null before Init and after StopRemote, which is why every accessor below checks it
        /// before forwarding.
        /// </summary>
        static TagsClientEngine m_oTagClient = null;
        /// <summary>
        /// Created lazily by Init; StopRemote disposes each value and sets the field back to null.
        /// </summary>
        static Dictionary<TagKey, ITagProperty> TagList = null;
        public static string CLEAR_LOCK_MUTEX_NAME = null;
        public const string m_cSystemTagsFolderName = "SystemTags";

        public static Guid Id;
        static HashSet<string> upserts = new HashSet<string>();

        static Dictionary<string, object> changedItems = null;
        static System.Timers.Timer aTimer = null;
        static RetentiveValue retentiveTags = null;
        static bool _isRunning = false;
        static bool _canRemoveViewAddition = false;

        static long countChanged = 0;
        static Dictionary<long, List<ChangedItemWithTypeServer>> CacheTagChanged = new Dictionary<long, List<ChangedItemWithTypeServer>>(); // key = tick average < 100 ms

        public static bool CanAddSubscriptions = true;
        static string lastSavedProject = "";
        static string lastIdentifier = "";
        static DateTime _lastFirstSavedTime = DateTime.MinValue;
        static DateTime _lastResetBracketTime = DateTime.MinValue;

        static TagBool newTag = null;
        static TagDateTime newDateTimeTag = null;
        static TagFloat newFloatTag = null;

        #endregion
        #region custom analisys

        #region ClientEngineAccess

        public static bool IsConnected
        {
            get
            {
                if (m_oTagClient == null)
                    return false;
                // The connection is queried for this process, identified by the ProcessGuid from
                // the runtime configuration.
                return m_oTagClient.IsConnected(ConfigSuite.RuntimeConfiguration.Program.ProcessGuid);
            }
        }

        /// <summary>
        /// Returns 0 when no engine exists; any other value comes straight from the engine.
        /// </summary>
        public static Int32 GetRedundantStatus()
        {
            if (m_oTagClient == null)
                return 0;

            return m_oTagClient.GetRedundantStatus();
        }

        public static bool CheckNumberOfViewers()
        {
            if (m_oTagClient == null)
                return false;
            return m_oTagClient.CheckNumberOfViewers();
        }

        public static bool PingView(string id, string ip)
        {
            if (m_oTagClient == null)
                return false;
            return m_oTagClient.ViewPing(id,ip);
        }
        public static bool RemoveViewer(string id)
        {
            if (m_oTagClient == null)
                return false;
            return m_oTagClient.RemoveViewer(id);
        }
        #endregion

        #region misc
        #region Initialization
        public static bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;

            }
        }

        public static bool CanRemoveViewSubscription
        {
            get
            {
                return _canRemoveViewAddition;
            }
            set
            {
                _canRemoveViewAddition = value;
            }
        }

        /// <summary>
        /// Returns false if any setup step throws, in which case the engine is not created.
        /// Otherwise it returns the result of starting the engine.
        /// </summary>
        public static bool Init( TagEventType eventType = TagEventType.Asynchronous)
        {
            try
            {
                if (TagList == null)
                {
                    TagList = new Dictionary<TagKey, ITagProperty>();
                }

                Kernel.Helpers.Paths.Project = HelpersServiceClients.GetProjectPath();
                TimeZoneInfo WaitRead = HelpersServiceClients.GetRTTimeZoneInfo();

                // Inizializzo anche i Security Settings
                // Se non lo faccio per problemi di sincronizzazione potrebbero risultare credenziali in memoria vuote
                SecurityHandler.init();
                // Project settings are loaded from the project path resolved two lines earlier, so
                // that assignment must come first.
                ProjectSettingsHandler.initProjectSettings(Helpers.Paths.Project, new AppClient.RStream(Helpers.Paths.Project, null, false));
                // A new Id is generated on every successful Init, so calling it again changes the
                // identity.
                Id = Guid.NewGuid();
            }
            catch (Exception ex)
            {
                Helpers.Logger.Log(LogLevel.MessageSeverity.Error, ex);
                return false;
            }

            m_oTagClient = new TagsClientEngine(eventType);

            // IsRunning reads true while Run is in progress, then takes Run's actual result.
            IsRunning = true;

            bool running = m_oTagClient.Run(EngType.Threaded);

            IsRunning = running;

            // Runs whether or not the engine started, so viewer tags are filled even when Init
            // returns false.
            FillViewerTags();

            return running;
        }

        /// <summary>
        /// Blocks the caller for one second before shutting down. Afterwards the engine, tag list,
        /// change cache, timer and retentive values are all null until Init is called again.
        /// </summary>
        public static void StopRemote(bool stopServers = true)
        {
            Thread.Sleep(1000);

            IsRunning = false;

            if (TagList != null)
            {
                foreach (KeyValuePair<TagKey, ITagProperty> item in TagList)
                {
                    // Each tag property is disposed before the dictionary is cleared, so no tag is
                    // dropped without being released.
                    item.Value.Dispose();
                }
                TagList.Clear();
                TagList = null;
            }

            if (upserts != null)
            {
                upserts.Clear();
                upserts = null;
            }

            if (changedItems != null)
            {
                changedItems.Clear();
                changedItems = null;
            }

            if (aTimer != null)
            {
                aTimer.Dispose();
                aTimer = null;
            }

            if (retentiveTags != null)
            {
                retentiveTags = null;
            }

            if (m_oTagClient != null)
            {
                // With stopServers false, only this client engine is stopped and the servers are
                // left running.
                if (stopServers == true)
                {
                    m_oTagClient.StopServers();
                }
                // Stop is called after StopServers, and the reference is cleared so the accessors
                // fall back to their defaults.
                m_oTagClient.Stop();

                m_oTagClient = null;
            }
        }

        /// <summary>
        /// Only halts the engine's communication-check timer; the engine, tags and IsRunning are
        /// left as they are.
        /// </summary>
        public static void Disconnecting()
        {
            if (m_oTagClient != null)
            {
                m_oTagClient.StopCheckCommunicationTimer();
            }
        }
        #endregion

        #endregion

        #region public methods
        public static string GetTagNameFromScreenTagName(string screenName)
        {
            // Returns null when no engine exists; otherwise the lookup is delegated to the engine.
            if (m_oTagClient == null) return null;
            return m_oTagClient.GetTagNameFromScreenTagName(screenName);
        }

        #endregion
        #endregion
    }
}
