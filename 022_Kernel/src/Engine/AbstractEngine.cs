using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Timers;

using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Kernel.Engine
{
    /// <summary>
    /// Base class for the engines like Driver, OPC Client, Database or any of the additional engines.
    /// It encapsulates the logic of handling the events and a watcher for watching a particular file in the project directory.
    /// </summary>
    public abstract partial class AbstractEngine : IEngine
    {
        #region Engine events

        //Event container
        protected LinkedList<IEvent> _receivedEvents;
        //The thread where the engine is running
        protected Thread _thread;
        //Execution mode of the engine
        protected EngType _type;
        //Timer to support the execution by another thread
        private System.Timers.Timer timer;
        protected bool _started;

        #endregion

        #region Watcher

        //Watcher that is looking for the changes in the specific file in the project directory
        private FileSystemWatcher watcher;
        protected bool _reloadPending;
        protected bool _tagListChanged;
        private bool stdLoader;

        protected bool m_bIsRunning;
        protected bool m_bStarted;

        #endregion
        public bool IsStartingOPCDA;
        public bool IsStartingOPCUA;

        protected readonly AutoResetEvent _signal;
        protected string m_sWatchedExtension = "*.*";
        //Version of the saved tag configuration seen at the last (re)start
        private int _savedTagVersion;
        #region Delegates definition

        //Start engine delegate
        public static StartEngineDelegate StartEngine;
        //Stop engine delegate
        public static StopEngineDelegate StopEngine;
        //Restart engine delegate
        public static RestartEngineDelegate RestartEngine;
        //Stop the entire app
        public static StopAppDelegate StopApp;
        //Update events delegate
        public static UpdateEventsDelegate UpdateEventsEvent;

        #endregion

        #region Engine pause

        //Pause engines
        protected static EnginePauseState s_ePause = EnginePauseState.Running;

        //This list is used to let the engine know that it has been paused by another engine.
        //The goal here is to allow engine X to continue its execution until engine Y is ready to pause as well.
        //Example: The services and the SQL triggers tasks are executed in the Database engine. If some other engine pauses the Database engine,
        //then the execution of both services and SQL triggers must be paused. The paused state of each is tracked by this list.
        protected static List<string> s_pausedEngines = new List<string>();

        public static bool AllEnginesStarted = false;

        #endregion

        protected bool m_bIsStarting = true;

        //Represents the information at the engine level (not just a specific tag).
        private IListenerRule m_listenerRule;

        private bool _loadDataTypesFiles;

        public abstract string EngineName { get; }

        public EnginePauseState EnginePauseState
        {
            get
            {
                return s_ePause;
            }
        }

        #region Init engine

        /// <summary>
        /// Init the engine
        /// </summary>
        public AbstractEngine() : this(false, true) { }

        public AbstractEngine(bool remote, bool loadDataTypesFiles)
        {
            _receivedEvents = new LinkedList<IEvent>();
            watcher = new FileSystemWatcher();
            _signal = new AutoResetEvent(false);

            _loadDataTypesFiles = loadDataTypesFiles;
            stdLoader = false;
            m_bIsRunning = false;

            if (remote)
            {
                TagManager.Init(remote, _loadDataTypesFiles);
            }

            // The handler is added to a static delegate, so every engine receives each restart
            // request and checks the name itself.
            RestartEngine += RestartEngineHandler;
        }

        #endregion

        #region Processing Events

        protected void Log(string msg)
        {
        }
        /// <summary>
        /// Add new Event to the list of received events
        /// </summary>
        /// <param name="ev">New event</param>
        /// <returns>Check if the event was added</returns>
        public virtual bool SetEvent(IEvent ev)
        {
            try
            {
                lock (_receivedEvents)
                {
                    _receivedEvents.AddLast(ev);
                }
            }
            catch
            {
                //problem
            }
            return true;
        }

        /// <summary>
        /// Pass each event throught the router and call OnEvent() method for each of them
        /// </summary>
        public virtual void ProcessEvents()
        {
            //Copy the received events to the another container and import them in the same cycle
            if (s_ePause != EnginePauseState.Running && s_pausedEngines.Contains(EngineName))
            {
                return;
            }
            LinkedList<IEvent> pevents = _receivedEvents;
            bool lockTaken = false;
            List<IEvent> revents;
            try
            {
                // The queue is swapped out under the lock and handled outside it, so SetEvent
                // callers never wait on OnEvent; events added during processing run on the next
                // cycle.
                Monitor.Enter(pevents, ref lockTaken);
                revents = new(_receivedEvents);
                _receivedEvents.Clear();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(pevents);
            }

            //Go through all events
            for (int i = 0; i < revents.Count; ++i)
            {
                // Each event has its own try block so one failing handler is logged and the rest
                // of the batch still runs.
                try
                {
                    IEvent ev = revents[i];
                    if (ev != null)
                    {
                        ev.Clear();
                        OnEvent(ev);
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(ex, TrueEngineName));
                }
            }
            revents.Clear();
        }


        #endregion

        /// <summary>
        /// Function for the thread that will be executed
        /// </summary>
        /// <param name="param">Some generic parameter</param>
        protected virtual void ThreadFunc(object param)
        {
            System.Globalization.CultureInfo cInfo;

            // The AppClient engine always uses en-US; other engines take the project culture with
            // the configured date and time formats.
            if (EngineName == "AppClient")
                cInfo = new System.Globalization.CultureInfo("en-US");
            else
                cInfo = ConfigSuite.Internationalization.InternationalizationHelper.GetCulture();

            if (cInfo != null && ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator))
                {
                    cInfo.DateTimeFormat.DateSeparator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator;
                }

                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat))
                {
                    cInfo.DateTimeFormat.ShortDatePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat;
                }

                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat))
                {
                    cInfo.DateTimeFormat.LongTimePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat;
                }

                Thread.CurrentThread.CurrentCulture = cInfo;
                Thread.CurrentThread.CurrentUICulture = cInfo;
            }

            m_bIsRunning = true;
            m_bIsStarting = true;
            Starting();
            // Run polls this flag, so it must be set only after Starting has finished.
            _started = true;

            timer = new System.Timers.Timer();

            timer.Elapsed += new ElapsedEventHandler(TimerFunc);
            // In threaded mode the thread itself only waits; the real work runs on timer callbacks
            // every 100 ms, unlike the 1000 ms used in timed mode.
            timer.Interval = 100;

            timer.Enabled = true;

            //Wait for the stop signal
            _signal.WaitOne();

            if (timer != null)
            {
                timer.Enabled = false;
                timer.Elapsed -= new ElapsedEventHandler(TimerFunc);

                timer = null;
            }

            Stopping();
        }

        private void TimerFunc(object c, ElapsedEventArgs d)
        {
            ProcessEvents();
            ProcessTasks();
        }

        /// <summary>
        /// Override this function to implement any specific engine started logic
        /// </summary>
        protected virtual void Starting()
        {
            m_bIsRunning = true;
            _savedTagVersion = TagManager.SavedVersion;

            // The watcher is set up only when a directory is given and the viewer is not running;
            // a missing directory is created first.
            if (WatchedDirectory.Length != 0 && !ViewerTagManager.IsRunning)
            {
                string dir = Kernel.Helpers.Paths.AppendProjectPath(WatchedDirectory);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (watcher == null)
                {
                    watcher = new FileSystemWatcher();

                }

                watcher.Path = dir;
                watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size;
                watcher.IncludeSubdirectories = true;
                watcher.Filter = m_sWatchedExtension;

                // Stopping drops the watcher, and a new one is created on the next Starting, so
                // the handler is attached once per watcher.
                watcher.Changed += ConfigChanged;
                watcher.EnableRaisingEvents = true;
            }

            m_bStarted = true;
        }

        /// <summary>
        /// Override this function to watch for any improtant parameters change
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">Enent parameters</param>
        protected virtual void ConfigChanged(object sender, FileSystemEventArgs e)
        {
            while (true)
            {
                // While an OPC client is still starting, file changes are ignored so a
                // half-started engine is not reloaded.
                if (EngineName.Equals("OPC Client"))
                {
                    if (IsStartingOPCDA)
                        break;
                }
                else if (EngineName.Equals("OPC UA Client"))
                {
                    if (IsStartingOPCUA)
                        break;
                }

                //Resolve the situation when the tags were changed by the user
                if (s_ePause == EnginePauseState.Running || !s_pausedEngines.Contains(EngineName))
                {
                    _reloadPending = true;
                }
                break;
            }
        }

        /// <summary>
        /// Override this function to reload the engine with the new parameters
        /// </summary>
        protected virtual void Reloading()
        {
            // Reloading is a full Stopping followed by Starting, which resets the listener rule
            // and recreates the watcher.
            Stopping();
            Starting();
        }

        /// <summary>
        /// Override this function to implement any specific engine stopped logic
        /// </summary>
        protected virtual void Stopping()
        {
            try
            {
                m_listenerRule = null;

                // The watcher is only released when a directory is set, matching the condition
                // under which Starting set it up.
                if (!string.IsNullOrEmpty(WatchedDirectory) && watcher != null)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Changed -= ConfigChanged;
                    watcher = null;
                }

                m_bIsRunning = false;
            }
            catch { }
        }

        public virtual void ProcessTasks()
        {
            if (s_pausedEngines != null)
            {
                EnginePauseState pauseState = s_ePause;

                if (pauseState == EnginePauseState.Paused)
                {
                    //Do not execute the tasks, the engine is paused
                    if (s_pausedEngines.Contains(EngineName))
                        return;
                }
                else if (pauseState == EnginePauseState.Unpausing)
                {
                    if (s_pausedEngines.Contains(EngineName))
                    {
                        // The first unpause after a start only clears the starting flag; later
                        // ones request a reload if the save manager is running, so tag edits made
                        // during the pause are applied.
                        if (m_bIsStarting)
                        {
                            m_bIsStarting = false;
                        }
                        else if (TagManager.IsSaveManagerRunning)
                        {
                            _reloadPending = true;
                        }

                        lock (s_pausedEngines)
                        {
                            s_pausedEngines.Remove(EngineName);
                        }
                    }

                    // Count is read outside the lock, so another engine may be removing itself at
                    // the same moment; the state is still set to Running only once the list is
                    // empty.
                    if (s_pausedEngines.Count == 0)
                    {
                        s_ePause = EnginePauseState.Running;
                    }
                }
            }

            // A reload request or a changed saved tag version runs Reloading. Either way the flag
            // is cleared and the version recorded, so the same change is not seen twice.
            if (_reloadPending || (_savedTagVersion != TagManager.SavedVersion && EnableReloadOnTagChange))
            {
                if (_reloadPending || EnableReloadOnTagChange)
                {
                    Reloading();
                }

                _reloadPending = false;
                _savedTagVersion = TagManager.SavedVersion;
            }

            if (_tagListChanged)
            {
                Reloading();
                _tagListChanged = false;
            }

            // This runs after _reloadPending was cleared above, so it only takes effect when a
            // reload is requested again while this method runs.
            if (_reloadPending && stdLoader)
            {
                TagManager.Reset();
                TagManager.Init(true, _loadDataTypesFiles);
            }
        }

        /// <summary>
        /// By default, most engines will restart when the engine's tag list is changed.
        /// </summary>
        protected virtual bool EnableReloadOnTagChange
        {
            get { return true; }
        }

        /// <summary>
        /// Override this function to return a valid project path to watch for the changes or return an empty string
        /// </summary>
        protected virtual string WatchedDirectory
        {
            get { return ""; }
        }

        #region Engine states

        /// <summary>
        /// Get the name of this engine.
        /// </summary>
        public virtual string TrueEngineName
        {
            get => EngineName;
        }

        /// <summary>
        /// Run the engine in passive or threaded mode
        /// </summary>
        /// <param name="type">Engine type</param>
        /// <returns>Check if the engine started in the correct mode</returns>
        public virtual bool Run(EngType type)
        {
            // Calling Run on a running engine does nothing, so a second timer or thread is never
            // created.
            if (IsRunning)
            {
                return true;
            }

            try
            {
                switch (type)
                {
                    //Timed execution
                    case EngType.Timed:
                        {
                            m_bIsRunning = true;

                            timer = new System.Timers.Timer();
                            timer.Interval = 1000;
                            timer.Elapsed += new ElapsedEventHandler(TimerFunc);
                            timer.Enabled = true;

                            m_bIsStarting = true;
                            Starting();
                            break;
                        }
                    //Threaded execution
                    case EngType.Threaded:
                        {
                            m_bIsRunning = true;

                            _thread = new Thread(new ParameterizedThreadStart(ThreadFunc));
                            _thread.Name = EngineName;
                            if (OperatingSystem.IsWindows())
                            {
                                _thread.SetApartmentState(ApartmentState.STA);
                            }
                            _thread.IsBackground = true;

                            _thread.Start();

                            //Wait until the engine thread has started
                            System.Diagnostics.Stopwatch sw = new();
                            sw.Start();

                            // Waits up to 120000 ms, checking every 100 ms, for ThreadFunc to
                            // finish Starting; e.g. a stuck Starting makes Run throw after about
                            // 120 seconds.
                            while (!_started && sw.ElapsedMilliseconds < 120000)
                            {
                                Thread.Sleep(100);
                            }

                            sw.Stop();

                            if (!_started)
                            {
                                // The exception is caught below and only logged; Run still returns
                                // true.
                                throw new Exception($"The runtime tried to start the {EngineName} engine within {sw.ElapsedMilliseconds / 1000:F2} seconds but failed due to an unexpected error.");
                            }
                            break;
                        }
                    //Passive execution
                    case EngType.Passive:
                        {
                            m_bIsStarting = true;
                            Starting();
                            break;
                        }
                }

                // The mode is recorded so Stop can undo the matching setup.
                _type = type;
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.System, e);
            }

            return true;
        }


        /// <summary>
        /// Stop the engine
        /// </summary>
        public virtual void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            //Firstly, stop the execution
            switch (_type)
            {
                //Timed execution
                case EngType.Timed:
                    {
                        timer.Enabled = false;
                        timer.Elapsed -= new ElapsedEventHandler(TimerFunc);
                        timer = null;

                        Stopping();
                        break;
                    }
                //Threaded execution
                case EngType.Threaded:
                    {
                        // For a threaded engine Stopping is not called here; it runs on the engine
                        // thread once the signal wakes it.
                        if (_thread != null)
                        {
                            _signal.Set();
                            _thread = null;
                            _started = false;
                        }
                        break;
                    }
                //Passive execution
                case EngType.Passive:
                    {
                        Stopping();
                        break;
                    }
            }

            // Set here as well because in threaded mode Stopping runs later on another thread.
            m_bIsRunning = false;
        }

        #endregion

        public virtual void OnEvent(IEvent ev)
        {
            if (ev.Handler != null)
            {
                ev.Handler.ProcessEvent(ev);
            }
        }

        #region Creating events

        /// <summary>
        /// Return an instance to the IEvent guy
        /// </summary>
        /// <returns></returns>
        public virtual IEvent CreateEvent(EngEventType type, TagEventType tagEventType = TagEventType.Asynchronous)
        {
            switch (type)
            {
                case EngEventType.Simple:
                    {
                        return new SimpleTagEvent(this, tagEventType);
                    }
                // Accumulated events are created the same way as simple ones, and so is every other
                // kind the callers ask (the runtime's tag subscriptions, the screen objects' events).
                case EngEventType.Accumulated:
                    {
                        return new SimpleTagEvent(this, tagEventType);
                    }
                default:
                    break;
            }

            return new SimpleTagEvent(this, tagEventType);
        }

        #endregion

        /// <summary>
        /// Check if this engine is running
        /// </summary>
        /// <returns>The engine state</returns>
        public bool IsRunning
        {
            get
            {
                return m_bIsRunning;
            }
        }

        /// <summary>
        /// Same as IsRunning but active sooner
        /// </summary>
        public bool Started
        {
            get { return m_bStarted; }
        }

        public bool ReloadPending
        {
            get { return _reloadPending; }
        }

        public bool IsCommEngine()
        {
            return (EngineName == "OPC Client" || EngineName == "OPC UA Client" || EngineName == "Database" || EngineName == "Driver");
        }

        /// <summary>
        /// Override this property to control whther each engine supports sync data updates.
        /// </summary>
        public virtual bool IsSyncUpdate
        {
            get { return false; }
        }

        #region Delegates for start/stop engine

        public static void OnStartEngine(string engine)
        {
            if (StartEngine != null)
            {
                StartEngine(engine);
            }
        }

        public static void OnStopEngine(string engine)
        {
            if (StopEngine != null)
            {
                StopEngine(engine);
            }
        }

        public static void OnRestartEngine(string engine)
        {
            if (RestartEngine != null)
            {
                RestartEngine(engine);
            }
        }

        public static void OnStopApp(string message)
        {
            if (StopApp != null)
            {
                StopApp(message);
            }
        }

        #endregion

        protected virtual void RestartEngineHandler(string engine)
        {
            // Either the engine name or its true name matches; the reload then happens on the next
            // ProcessTasks.
            if (engine == EngineName || engine == TrueEngineName)
            {
                _reloadPending = true;
            }
        }

        public static void Pause()
        {
            // Pausing all engines picks the list by mode: viewer engines when the viewer is
            // running, server engines otherwise; names already listed are not added twice.
            lock (s_pausedEngines)
            {
                s_ePause = EnginePauseState.Paused;

                if (ViewerTagManager.IsRunning)
                {
                    if (!s_pausedEngines.Contains("AppClient")) { s_pausedEngines.Add("AppClient"); }
                    if (!s_pausedEngines.Contains("Graphics")) { s_pausedEngines.Add("Graphics"); }
                }
                else
                {
                    if (!s_pausedEngines.Contains("Service")) { s_pausedEngines.Add("Service"); }
                    if (!s_pausedEngines.Contains("Tunneling")) { s_pausedEngines.Add("Tunneling"); }
                    if (!s_pausedEngines.Contains("Trigger")) { s_pausedEngines.Add("Trigger"); }
                    if (!s_pausedEngines.Contains("OPC Client")) { s_pausedEngines.Add("OPC Client"); }
                    if (!s_pausedEngines.Contains("History")) { s_pausedEngines.Add("History"); }
                    if (!s_pausedEngines.Contains("Simulation")) { s_pausedEngines.Add("Simulation"); }
                    if (!s_pausedEngines.Contains("Database")) { s_pausedEngines.Add("Database"); }
                }
            }
        }


        /// <summary>
        /// Adds one engine to the paused list and sets the global paused state, which affects every
        /// engine's checks.
        /// </summary>
        public static void Pause(string engineName)
        {
            lock (s_pausedEngines)
            {
                if (!s_pausedEngines.Contains(engineName))
                {
                    s_pausedEngines.Add(engineName);
                }
                s_ePause = EnginePauseState.Paused;
            }
        }

        public static void Unpause()
        {
            lock (s_pausedEngines)
            {
                // Only AppClient is removed here; other listed engines remove themselves in
                // ProcessTasks while the state is Unpausing.
                s_ePause = EnginePauseState.Unpausing;

                if (Kernel.Tag.ViewerTagManager.IsRunning && AbstractEngine.s_pausedEngines.Contains("AppClient"))
                {
                    s_pausedEngines.Remove("AppClient");
                }
            }
        }

        public virtual bool ListensTagManagerChanges
        {
            get { return false; }
        }

        /// <summary>
        /// This property provides information about the state of each engine.
        /// when the engine is initially loaded, it provides basic data about
        /// what data is being listened by this engine. Each engine is responsible for
        /// implementing this feature.
        /// </summary>
        public virtual IListenerRule ListenerRule
        {
            get
            {
                // Created lazily and reset by Stopping, so a new rule is built after each stop or
                // reload.
                if (m_listenerRule == null)
                {
                    m_listenerRule = new AbstractListenerRule(EngineName.ToString(), "");
                }

                return m_listenerRule;
            }
        }
    }
}
