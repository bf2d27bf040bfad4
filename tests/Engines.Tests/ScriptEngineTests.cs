/*
 * Tests the script service engine in a fresh temporary project folder. Each test saves service
 * documents with ServiceDocuments.Save, runs the engine Threaded, then writes TagManager tags and
 * polls for the values the scripts write. The constructor points the static Paths.ProjectPath at
 * the new folder and resets TagManager to five Integer tags. Dispose stops the engine before the
 * reset and restores the previous path. The "TagManager" collection keeps these tests from running
 * in parallel with others that share this static state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EventsEditor;
using EventsEditor.EventKernel;
using EventsEngine;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ScriptEditor;
using ScriptEngine;
using Xunit;
using static Engines.Tests.ServiceDocuments;

namespace Engines.Tests
{
    /// <summary>
    /// ScriptEngine: the service engine, created and run Threaded as the runtime starts it, loads the
    /// project's script documents (067) and runs each on its trigger, writing TagManager tags.
    /// </summary>
    [Collection("TagManager")]
    public class ScriptEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Captured before the constructor changes it, so Dispose can put back the path other test
        /// classes see.
        /// </summary>
        private readonly string projectPath = Paths.ProjectPath;

        private readonly SEngine engine = new SEngine();

        public ScriptEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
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

        private static int Value(string tag) => Convert.ToInt32(TagManager.GetITag(tag).Value.Value);

        /// <summary>
        /// Polls every 20 ms for up to 10 seconds. The last check after the loop reports the
        /// condition's state at timeout, so the caller's Assert fails only if it never held.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(20);
            return condition();
        }

        [Fact]
        public void StartupRunsAtStartAndATriggerServiceRunsWhenItsTagChanges()
        {
            Save("Startup", "@Target = 1;");
            // STypeIndex 1 with Tag "Level" is the setting the test gives a service that runs when
            // Level changes.
            Save("Double", "@Target = @Level * 2;", d => { d.STypeIndex = 1; d.Tag = "Level"; });

            engine.Run(EngType.Threaded);
            // Checked without waiting, so Startup must already have run by the time Run returns.
            Assert.Equal(1, Value("Target"));

            TagManager.GetITag("Level").Value.Value = 21;
            // 21 × 2 = 42, written by the Double service on the engine's thread.
            Assert.True(Eventually(() => Value("Target") == 42));
        }

        [Fact]
        public void ARestartByItsNameRunsTheRebuiltServicesWithoutRunningStartupAgain()
        {
            Save("Startup", "@Counter = @Counter + 1;");
            Save("Double", "@Target = @Level * 2;", d => { d.STypeIndex = 1; d.Tag = "Level"; });
            engine.Run(EngType.Threaded);
            Assert.Equal(1, Value("Counter"));

            // The studio saves the edited service and rebuilds the library (SDocument.Save).
            Save("Double", "@Target = @Level * 3;", d => { d.STypeIndex = 1; d.Tag = "Level"; }).BuildDll(false);
            // ReloadPending is set by the restart and cleared once the engine has reloaded.
            // Waiting for it means the next Level change reaches the rebuilt service, not the old
            // one.
            AbstractEngine.OnRestartEngine("Service");
            Assert.True(engine.ReloadPending);
            Assert.True(Eventually(() => !engine.ReloadPending));

            TagManager.GetITag("Level").Value.Value = 7;
            // 7 × 3 = 21 shows the rebuilt logic ran, and Counter staying at 1 shows Startup did
            // not run again.
            Assert.True(Eventually(() => Value("Target") == 21));
            Assert.Equal(1, Value("Counter"));
        }

        [Fact]
        public void AConditionServiceRunsEveryIntervalOnlyWhileItIsEnabledAndItsConditionHolds()
        {
            Save("Count", "@Counter = @Counter + 1;", d => { d.Enable = "@Enabled == 1"; d.Expression = "@Run == 1"; d.Interval = 50; });
            TagManager.GetITag("Run").Value.Value = 1;

            engine.Run(EngType.Threaded);
            // With Enabled still 0, six 50 ms intervals pass without a run even though Run is 1.
            Thread.Sleep(300);
            Assert.Equal(0, Value("Counter"));

            TagManager.GetITag("Enabled").Value.Value = 1;
            Assert.True(Eventually(() => Value("Counter") >= 3));

            TagManager.GetITag("Run").Value.Value = 0;
            // The 200 ms lets any run under way finish before the count is taken. The count must
            // then stay fixed for 300 ms.
            Thread.Sleep(200);
            int counted = Value("Counter");
            Thread.Sleep(300);
            Assert.Equal(counted, Value("Counter"));
        }

        [Fact]
        public void AnEventsServiceActionRunsTheServiceOfThatName()
        {
            // Fill runs only by its name here: its trigger tag does not change.
            Save("Fill", "@Target = 7;", d => { d.STypeIndex = 1; d.Tag = "Run"; });
            // The event on Level carries a Service action naming Fill. Fill's own trigger tag,
            // Run, never changes, so Target can reach 7 only through that action.
            EventTagTrigger trigger = new EventTagTrigger { ActionTypeIndex = (int)EventActionTypes.Service, Service = "Fill", TagTrigger = "Level" };
            EventEngineTests.Save("true", trigger);
            EvEngine events = new EvEngine();
            // As the runtime's start hands the events' service action on (004 App.Application_Startup).
            AbstractEventEngine.RunService += engine.RunService;
            try
            {
                engine.Run(EngType.Threaded);
                events.Run(EngType.Threaded);

                TagManager.GetITag("Level").Value.Value = 1;
                Assert.True(Eventually(() => Value("Target") == 7));
            }
            finally
            {
                // RunService is static, so the handler is removed even when an assert fails.
                // Otherwise later events would be handed to this stopped engine.
                AbstractEventEngine.RunService -= engine.RunService;
                events.Stop();
            }
        }
    }
}
