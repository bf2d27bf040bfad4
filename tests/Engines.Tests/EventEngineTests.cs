/*
 * These tests check the threaded events engine against a temporary project. Each test saves one
 * events document under Paths.ProjectPath, runs the engine, changes tags, and polls the tags that
 * the action writes. Paths.ProjectPath and TagManager are static, so the "TagManager" collection
 * keeps these classes from running in parallel. The order matters: the constructor sets the path
 * and tags, then the test saves and runs, and Dispose stops the engine, waits, and resets.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using EventsEditor;
using EventsEditor.EventKernel;
using EventsEngine;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// EventEngine (031): the events engine, created and run Threaded as the runtime starts it, loads
    /// the project's events documents (030), saved as the editor saves them, and runs each event's
    /// action on its trigger, writing TagManager tags.
    /// </summary>
    [Collection("TagManager")]
    public class EventEngineTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" format makes the folder unique to each test instance, so runs never
        /// share documents or tag files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "events-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// This is captured by the field initializer before the constructor replaces it, so Dispose
        /// can restore the process-wide path.
        /// </summary>
        private readonly string projectPath = Paths.ProjectPath;

        private readonly EvEngine engine = new EvEngine();

        public EventEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            // The tag file sits in the temporary folder and is deleted with it.
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            // These five integer tags start at 0, which the tests rely on before their first Set.
            foreach (string tag in new[] { "Level", "Target", "Enabled", "Run", "Counter" })
                TagManager.CreateTag("Plant", tag, "Integer");
        }

        public void Dispose()
        {
            engine.Stop();
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        /// <summary>
        /// An events document of the project's Events folder, written as it saves itself: its library built, its
        /// events list written (EventsList_Contract.Save shows its errors in a WPF box, which does not load here).
        /// </summary>
        internal static void Save(string enable, params AbstractEvent[] events)
        {
            Events_Editor editor = new Events_Editor();
            EventsDocument document = (EventsDocument)editor.DocFactory.Create();
            document.Editor = editor;
            // The document goes in the project's events folder, where the engine looks for
            // documents when it loads.
            document.Path = Path.Combine(Paths.EventsPath, "Plant." + editor.Extention);
            document.HasFile = true;
            document.Enable = enable;
            document.eventsList.EventsSerialization.AddRange(events);
            // The library is built from the events already added, before the list is written.
            document.BuildDll(false);
            using (FileStream file = File.Create(document.Path))
                new DataContractSerializer(typeof(EventsList_Contract)).WriteObject(file, document.eventsList);
        }

        /// <summary>
        /// Every event's action is an expression. With the default dead band of 0, the only limit
        /// on a tag trigger is its tag changing.
        /// </summary>
        private static T Event<T>(string action, double deadBand = 0) where T : AbstractEvent, new()
        {
            return new T { ActionTypeIndex = (int)EventActionTypes.Expression, Expression = action, DeadBand = deadBand };
        }

        /// <summary>
        /// Convert.ToInt32 turns the tag's boxed value into an int for comparison.
        /// </summary>
        private static int Value(string tag) => Convert.ToInt32(TagManager.GetITag(tag).Value.Value);

        private static void Set(string tag, int value) => TagManager.GetITag(tag).Value.Value = value;

        /// <summary>
        /// This polls every 20 ms for up to 10 s, then tests the condition once more, so a late
        /// success still counts. A timeout returns false instead of hanging the test.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public void ATagTriggerRunsItsActionWhenItsTagChanges()
        {
            // With Level set to 21, the action writes 21 * 2 = 42 into Target.
            EventTagTrigger trigger = Event<EventTagTrigger>("@Target = @Level * 2;");
            trigger.TagTrigger = "Level";
            Save("true", trigger);

            engine.Run(EngType.Threaded);
            Set("Level", 21);
            Assert.True(Eventually(() => Value("Target") == 42));
        }

        [Fact]
        public void ATagTriggerFiresOnlyOnAChangeOfAtLeastItsDeadBandFromTheLastReading()
        {
            EventTagTrigger trigger = Event<EventTagTrigger>("@Counter = @Counter + 1;", 5);
            // The tag is named with "@" here and without it at the first tag-trigger test, and
            // both tests expect the trigger to fire.
            trigger.TagTrigger = "@Level";
            Save("true", trigger);
            engine.Run(EngType.Threaded);

            Set("Level", 3);
            Thread.Sleep(400);
            // 0 to 3 is a change of 3, under the dead band of 5.
            Assert.Equal(0, Value("Counter"));

            // 3 to 7 is under the dead band, though 0 to 7 is not: the last reading counts.
            Set("Level", 7);
            Thread.Sleep(400);
            Assert.Equal(0, Value("Counter"));

            // 7 to 12 is a change of exactly 5, equal to the dead band, so the action runs once.
            Set("Level", 12);
            Assert.True(Eventually(() => Value("Counter") == 1));
        }

        [Fact]
        public void AnIntervalEventRunsItsActionEachInterval()
        {
            EventInterval interval = Event<EventInterval>("@Counter = @Counter + 1;");
            // At a 100 ms interval, three runs should come well inside Eventually's 10 s.
            interval.IntervalTrigger = TimeSpan.FromMilliseconds(100);
            Save("true", interval);

            engine.Run(EngType.Threaded);
            Assert.True(Eventually(() => Value("Counter") >= 3));
        }

        [Fact]
        public void TheDocumentsEnableHoldsItsEventsBackUntilItHolds()
        {
            EventInterval interval = Event<EventInterval>("@Counter = @Counter + 1;");
            interval.IntervalTrigger = TimeSpan.FromMilliseconds(100);
            // Enabled starts at 0, so for 500 ms, about five intervals, the action must not run.
            Save("@Enabled == 1", interval);

            engine.Run(EngType.Threaded);
            Thread.Sleep(500);
            Assert.Equal(0, Value("Counter"));

            Set("Enabled", 1);
            Assert.True(Eventually(() => Value("Counter") >= 3));
        }

        [Fact]
        public void AConditionEventRunsOnceEachTimeItsConditionBecomesTrue()
        {
            EventCondition condition = Event<EventCondition>("@Counter = @Counter + 1;");
            condition.ConditionTrigger = "@Run == 1";
            Save("true", condition);
            engine.Run(EngType.Threaded);

            Set("Run", 1);
            Assert.True(Eventually(() => Value("Counter") == 1));
            // Run staying at 1 does not fire the action again, because it runs only when the
            // condition turns true.
            Thread.Sleep(500);
            Assert.Equal(1, Value("Counter"));

            Set("Run", 0);
            Thread.Sleep(300);
            // Going from 0 back to 1 is a new rise, so the counter reaches 2.
            Set("Run", 1);
            Assert.True(Eventually(() => Value("Counter") == 2));
        }

        [Fact]
        public void ADailyCalendarEventRunsAtItsTimeOfDay()
        {
            DateTime at = DateTime.Now.AddSeconds(2);
            // Near midnight the time two seconds ahead falls on tomorrow, so the test returns
            // early instead of waiting a day.
            if (at.Date != DateTime.Today)
                return;
            EventCalendar calendar = Event<EventCalendar>("@Counter = @Counter + 1;");
            // A start three days back with a three-day recurrence makes today a recurrence day.
            // For example, with a start of Monday 10:00:02, the event fires Thursday at 10:00:02.
            calendar.CalendarTrigger = at.AddDays(-3);
            calendar.evWrapper = new EventDailyCalendar { RecurEvery_Days = 3 };
            Save("true", calendar);

            engine.Run(EngType.Threaded);
            // Right after Run the time of day is still ahead, so nothing has run yet.
            Assert.Equal(0, Value("Counter"));
            Assert.True(Eventually(() => Value("Counter") == 1));
        }

        [Fact]
        public void AOneOffCalendarEventRunsOnceAtItsTime()
        {
            DateTime at = DateTime.Now.AddSeconds(2);
            if (at.Date != DateTime.Today)
                return;
            // No recurrence: the editor's one-off calendar event (EventCalendarWrapper clears evWrapper).
            EventCalendar calendar = Event<EventCalendar>("@Counter = @Counter + 1;");
            calendar.CalendarTrigger = at;
            Save("true", calendar);

            engine.Run(EngType.Threaded);
            Assert.Equal(0, Value("Counter"));
            Assert.True(Eventually(() => Value("Counter") == 1));
            // The extra 1.5 s shows that the one-off event does not run a second time.
            Thread.Sleep(1500);
            Assert.Equal(1, Value("Counter"));
        }
    }
}
