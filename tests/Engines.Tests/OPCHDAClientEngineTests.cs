using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using OPCHDA.NET;
using OPCHDAClientEditor;
using OPCHDAClientEngine;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The OPC HDA client engine ("OPC HDA Client", 040) over 084's wrapper SvOpcHDA.Runtime, which 039's
    /// OpcHdaDllHelper loads by file from the install folder (here the test's output) and which reaches the
    /// OPC HDA library's stand-in: a history the test hands to it, or none. The engine reads the project's
    /// document as the runtime does (the editor's LoadAllDocuments over the file the editor's contract
    /// writes); a change of the document's trigger tag reads the history into the tags or writes them to it.
    /// </summary>
    [Collection("TagManager")]
    public class OPCHDAClientEngineTests : IDisposable
    {
        private const string ProgId = "Plant.Historian";

        private static readonly DateTime Start = new DateTime(2024, 3, 1, 8, 0, 0);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "opchda-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly string installPath = Paths.InstallPath;
        private readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
        private readonly MessageData.RuntimeMessage logged;

        /// <summary>The historian's item Tank1.Level: 10, 20, 30, 40 a minute apart from Start.</summary>
        private readonly SortedList<DateTime, object> level = new SortedList<DateTime, object>
        {
            [Start] = 10.0, [Start.AddMinutes(1)] = 20.0, [Start.AddMinutes(2)] = 30.0, [Start.AddMinutes(3)] = 40.0
        };

        public OPCHDAClientEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            Paths.InstallPath = AppContext.BaseDirectory;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            ProjectSettingsHandler.LogLevel = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info;
            logged = message => log.Enqueue(message.m_sMessage);
            MessageData.RegisterOnRuntimeMessage(logged);
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            TagManager.CreateTag("Tags", "Trigger", "Integer");
            TagManager.CreateTag("Tags", "Level", "Float");
        }

        public void Dispose()
        {
            OpcHDAServer.Unregister(ProgId);
            MessageData.UnregisterOnRuntimeMessage(logged);
            TagManager.Reset();
            ProjectSettingsHandler.CloseProjectSettings(false);
            Paths.ProjectPath = projectPath;
            Paths.InstallPath = installPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log is written in the background.
            }
        }

        /// <summary>
        /// The project's client document Plant of the historian, triggered by tag Trigger, and tag Level on
        /// its item Tank1.Level from Start over four minutes, as the editor's view addresses it.
        /// </summary>
        private void Document(string action, string sync = "Synchronous", string itemType = "Raw", int values = 1)
        {
            OPCHDA_Contract contract = new OPCHDA_Contract();
            contract.OPCHDASerialization.Server = ProgId;
            contract.OPCHDASerialization.RemotePC = "";
            contract.OPCHDASerialization.Trigger = "Trigger";
            contract.OPCHDASerialization.Action = action;
            contract.OPCHDASerialization.Enable = "True";
            string path = Path.Combine(new OPCHDAEditor().Path, "Plant.opchda");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            contract.Save(path);

            HdaURI address = new HdaURI("");
            address.Server = ServerType.OPC_HDA.ToString();
            address.Group = "Plant";
            address.ItemHda = "Tank1.Level";
            address.StartTime = Start;
            address.EndTime = Start.AddMinutes(4);
            address.NumberOfValues = values;
            address.Sync = sync;
            address.ItemType = itemType;
            address.InitialTag = "Level";
            TagManager.GetITag("Level").Comm.Value = address.Uri;
        }

        private OPCHDAEngine Run()
        {
            OPCHDAEngine engine = new OPCHDAEngine();
            engine.Run(EngType.Threaded);
            Assert.True(WaitFor(() => engine.Started));
            return engine;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        private void Stop(OPCHDAEngine engine)
        {
            engine.Stop();
            Assert.True(WaitFor(() => log.Contains(string.Format(StringTable.StoppedEngine, "OPC HDA Client"))));
        }

        [Fact]
        public void TriggerReadsTheHistoryIntoTheTag()
        {
            OpcHDAServer.Register(ProgId, new Dictionary<string, SortedList<DateTime, object>> { ["Tank1.Level"] = level });
            Document("Read");
            OPCHDAEngine engine = Run();

            TagManager.GetITag("Trigger").Value.Value = 1;

            Assert.True(WaitFor(() => Equals(TagManager.GetITag("Level").Value.Value, 10.0)));
            Stop(engine);
        }

        /// <summary>
        /// An asynchronous read comes back through the wrapper's DataChangedEvent into the engine's handler;
        /// a processed item names its aggregate as the editor lists it ("Average").
        /// </summary>
        [Fact]
        public void AsynchronousAverageComesBackThroughTheWrappersEvent()
        {
            OpcHDAServer.Register(ProgId, new Dictionary<string, SortedList<DateTime, object>> { ["Tank1.Level"] = level });
            Document("Read", "Asynchronous", "Average");
            OPCHDAEngine engine = Run();

            TagManager.GetITag("Trigger").Value.Value = 1;

            Assert.True(WaitFor(() => Equals(TagManager.GetITag("Level").Value.Value, 25.0)));
            Stop(engine);
        }

        [Fact]
        public void TriggerWritesTheTagIntoTheHistory()
        {
            OpcHDAServer.Register(ProgId, new Dictionary<string, SortedList<DateTime, object>> { ["Tank1.Level"] = level });
            Document("Write");
            ITag tag = TagManager.GetITag("Level");
            tag.Value.Value = 55.5;
            DateTime stamp = tag.Timestamp.ValueDateTime;
            OPCHDAEngine engine = Run();

            TagManager.GetITag("Trigger").Value.Value = 1;

            Assert.True(WaitFor(() => level.ContainsKey(stamp)));
            Assert.Equal(55.5, Convert.ToDouble(level[stamp]));
            Stop(engine);
        }

        /// <summary>
        /// A historian this machine doesn't have: the wrapper's error is logged at the start, and a trigger
        /// marks the tag not connected.
        /// </summary>
        [Fact]
        public void ConnectErrorIsLoggedAndTheTagMarkedNotConnected()
        {
            Document("Read");
            OPCHDAEngine engine = Run();

            Assert.Contains(string.Format(StringTable.OPCHDAEditor_BrowseItemError, "Class not registered"), log);

            TagManager.GetITag("Trigger").Value.Value = 1;

            Assert.True(WaitFor(() => TagManager.GetITag("Level").Quality.ValueInt == 8));
            Stop(engine);
        }

        /// <summary>
        /// The editor's check of an item type (OPCHDAView's combo): raw is always read, an aggregate only
        /// when the server computes it.
        /// </summary>
        [Fact]
        public void ItemTypeIsImplementedWhenTheServerComputesItsAggregate()
        {
            OpcHDAServer.Register(ProgId, new Dictionary<string, SortedList<DateTime, object>> { ["Tank1.Level"] = level });
            using (OpcHdaDllHelper helper = new OpcHdaDllHelper())
            {
                Assert.Equal("", helper.Connect("", ProgId));
                Assert.True(helper.CheckItemTypeImplemented("Raw"));
                Assert.True(helper.CheckItemTypeImplemented("Average"));
                Assert.False(helper.CheckItemTypeImplemented("StDev"));
            }
        }

        /// <summary>
        /// The editor's browse (OPCHDAView): the server's item IDs fill the Windows Forms tree, one node a
        /// part of the dotted ID. The tree is made from the helper's parameter: this project doesn't reference Windows Forms.
        /// </summary>
        [Fact]
        public void BrowseFillsTheTreeWithTheServersItems()
        {
            OpcHDAServer.Register(ProgId, new Dictionary<string, SortedList<DateTime, object>>
            {
                ["Tank1.Level"] = level, ["Tank1.Flow"] = new SortedList<DateTime, object>(), ["Pump"] = new SortedList<DateTime, object>()
            });
            MethodInfo browse = typeof(OpcHdaDllHelper).GetMethod("Browse");
            dynamic tree = Activator.CreateInstance(browse.GetParameters()[0].ParameterType);
            using (OpcHdaDllHelper helper = new OpcHdaDllHelper())
            {
                Assert.Equal("", helper.Connect("", ProgId));
                Assert.Same(tree, browse.Invoke(helper, new object[] { tree }));
            }

            Assert.Equal(2, tree.Nodes.Count);
            Assert.Equal("Pump", tree.Nodes[0].Text);
            Assert.Equal("Tank1", tree.Nodes[1].Text);
            Assert.Equal(new[] { "Flow", "Level" }, new[] { (string)tree.Nodes[1].Nodes[0].Text, (string)tree.Nodes[1].Nodes[1].Text });
        }
    }
}
