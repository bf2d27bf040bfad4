using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EventEngine.CalendarSchedules;
using EventEngines;
using EventsEditor;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using StringTable = ConfigSuite.Internationalization.StringTable;

namespace EventsEngine
{
    /// <summary>
    /// The runtime's events engine ("Trigger", the name AbstractEngine.Pause gives it): loads the
    /// project's events documents (030 Events_Editor), creates each event's engine through
    /// EventEngineFactory, loads their logic from the events library ("Triggers", EventsDocument.BuildDll)
    /// and subscribes each document's enable and each event's trigger to the tags they read. A tag
    /// trigger runs its action on the engine's thread when its tag changes, an interval on its own
    /// timer, a condition when it becomes true (checked on its tags' changes and on each cycle), a
    /// calendar event at its time of the days it is due. Run it Threaded: the tag events are queued
    /// and processed by its timer.
    /// </summary>
    public class EvEngine : AbstractEngine
    {
        /// <summary>The events library: every document's enable and every event's logic and trigger.</summary>
        public static ILogicalCompiler Logics;

        /// <summary>The condition events whose condition holds (ConditionEventEngine.CheckCondition).</summary>
        public static List<IEventEngine> ConditionTrue = new List<IEventEngine>();

        /// <summary>When the runtime started the engine; interval events count their periods from it.</summary>
        public static DateTime RuntimeDate;

        private readonly List<EventsDocument> documents = new List<EventsDocument>();
        private readonly List<IEventEngine> engines = new List<IEventEngine>();
        private readonly CalendarScheduler calendar = new CalendarScheduler();
        private bool reloading;

        public override string EngineName => "Trigger";

        protected override string WatchedDirectory => new Events_Editor().DocDirectory;

        protected override void Starting()
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.UserEvents, string.Format(StringTable.StartingEngine, EngineName));

            // A reload keeps the start date, so the intervals keep their phase.
            if (!reloading)
                RuntimeDate = DateTime.Now;

            documents.AddRange(new Events_Editor().LoadAllDocuments().OfType<EventsDocument>());

            // The studio builds the library when an events document is saved; a project without
            // one gets it here, from all its documents.
            if (documents.Count > 0)
                documents[0].BuildDll(true);

            Logics = new LogicalFactory().CreateCompiler(true);
            Logics.EditorType = "Trigger";
            Logics.Name = "Triggers";
            Logics.Path = Paths.EventsPath;

            foreach (EventsDocument document in documents)
            {
                Logics.Units.Add(document.EnableLogic);
                for (int i = 0; i < document.eventsList.EventsSerialization.Count; i++)
                {
                    IEventEngine engine = EventEngineFactory.CreateEngine(document.eventsList.EventsSerialization[i], document, i, reloading);
                    if (engine == null)
                        continue;
                    engine.AddLogics();
                    engines.Add(engine);
                }
            }

            Logics.Load();

            // The enable's tags send the document (Id 2) to OnEvent; this stores its first result.
            foreach (EventsDocument document in documents)
            {
                document.Subscribe(this, true);
                document.EnableChanged();
            }

            for (int i = 0; i < engines.Count; i++)
            {
                engines[i].Subscribe(this, engines[i], i, true);
                if (engines[i].Ev is IEventConditionTrigger)
                    CheckCondition(engines[i]);
            }

            ScheduleCalendars();

            base.Starting();

            RuntimeLogger.Log(LogLevel.MessageSeverity.Local, RuntimeSource.UserEvents, string.Format(StringTable.StartedEngine, EngineName));
        }

        protected override void Reloading()
        {
            reloading = true;
            base.Reloading();
            reloading = false;
        }

        protected override void Stopping()
        {
            calendar.DisposeTimers();

            for (int i = 0; i < engines.Count; i++)
            {
                engines[i].Subscribe(this, engines[i], i, false);
                engines[i].RemoveLogics();
                engines[i].StopEngine();
            }
            engines.Clear();

            foreach (EventsDocument document in documents)
                document.Subscribe(this, false);
            documents.Clear();

            lock (ConditionTrue)
                ConditionTrue.Clear();

            // A library rebuilt by the studio is read again on the next start.
            if (Logics != null)
                LogicalCompiler.RemoveAssemblyFromCache(Logics.CompilerFile);

            base.Stopping();
        }

        public override void OnEvent(Kernel.Tag.IEvent ev)
        {
            if (ev.Info is EventsDocument document)
                document.EnableChanged();
            else if (ev.Info is IEventEngine engine && engine.Ev is IEventConditionTrigger)
                CheckCondition(engine);
            else if (ev.Info is IEventEngine trigger)
                trigger.Execute();
        }

        /// <summary>
        /// The conditions are checked on each cycle too, for those that read no tag.
        /// </summary>
        public override void ProcessTasks()
        {
            base.ProcessTasks();

            if (s_ePause != EnginePauseState.Running && s_pausedEngines.Contains(EngineName))
                return;

            foreach (IEventEngine engine in engines.ToArray())
            {
                if (engine.Ev is IEventConditionTrigger)
                    CheckCondition(engine);
            }
        }

        /// <summary>
        /// Runs a condition event's action when its condition becomes true (it joins ConditionTrue).
        /// </summary>
        private static void CheckCondition(IEventEngine engine)
        {
            lock (ConditionTrue)
            {
                bool held = ConditionTrue.Contains(engine);
                if (engine.CheckCondition() && !held)
                    engine.Execute();
            }
        }

        /// <summary>
        /// A timer for each calendar event due today at a time still to come, and one at midnight
        /// that schedules the next day.
        /// </summary>
        private void ScheduleCalendars()
        {
            calendar.DisposeTimers();

            foreach (IEventEngine engine in engines.Where(e => e.Ev is IEventCalendarTrigger))
            {
                TimeSpan at = CalendarScheduler.GetNextRunDelay(engine.Ev) - DateTime.Now.TimeOfDay;
                if (at > TimeSpan.Zero)
                    calendar.RegisterTimer(new Timer(_ => engine.Execute(), null, at, Timeout.InfiniteTimeSpan));
            }

            calendar.RegisterTimer(new Timer(_ => ScheduleCalendars(), null, DateTime.Today.AddDays(1) - DateTime.Now, Timeout.InfiniteTimeSpan));
        }
    }
}
