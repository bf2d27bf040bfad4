using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The runtime (004 App.Application_Startup) creates its engines and MainServer_ApplicationStartup runs each under
    /// EngType.ExternalProcess (standby SERVER/Runtime, failover SPLASH/Internal_1, restart Driver: the same mode).
    /// App is a WPF Application, so the engines are created here as it creates them.
    /// </summary>
    [Collection("TagManager")]
    public class RunTimeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));

        private readonly string projectPath = Paths.ProjectPath;

        private readonly List<IEngine> engines = new List<IEngine>();

        public RunTimeTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Integer");
        }

        public void Dispose()
        {
            for (int i = engines.Count - 1; i >= 0; i--)
                engines[i].Stop();
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void TheEnginesTheRuntimeCreatesStartUnderTheModeItsStartPasses()
        {
            engines.Add(new AlarmsEngine.AEngine());
            engines.Add(new HistoryEngine.HistoryEngine());
            engines.Add(new EventsEngine.EvEngine());
            engines.Add(new DriverEngine.DriverEngine());
            engines.Add(new OPCDAClientEngine.OPCDAEngine());
            engines.Add(new OPCUAClientEngine.OPCUAClientEngine());
            engines.Add(new OPCHDAClientEngine.OPCHDAEngine());
            engines.Add(new VXLEngine.VXLEngine());
            engines.Add(new DatabaseEngine.DBEngine());
            engines.Add(new SimulationEngine.SimEngine());
            engines.Add(new ScriptEngine.SEngine());
            engines.Add(new RecipeEngine.RecipeEngine());
            engines.Add(new TunnelingEngine.TunnelingEngine());
            engines.Add(new RuleBasedSystemEngine.RbsEngine());

            foreach (IEngine engine in engines)
                engine.Run(EngType.ExternalProcess);

            foreach (IEngine engine in engines)
                Assert.True(engine.Started, engine.EngineName);
        }
    }
}
