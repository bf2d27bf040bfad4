using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using OPCDA.NET;
using OPCDAClientEditor;
using OPCDAClientEngine;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The OPC DA client engine ("OPC Client") over 083's wrapper WelriTo.Runtime, which it loads by file
    /// from the install folder (here the test's output) and which reaches the OPC DA library's stand-in:
    /// a server the test hands to it, or none. The engine's documents are made here, as the editor's
    /// LoadAllDocuments can't read them on Linux (DataContractSerializer over an AbstractDocument needs WPF).
    /// </summary>
    [Collection("TagManager")]
    public class OPCDAClientEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "opcda-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly string installPath = Paths.InstallPath;
        private readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
        private readonly MessageData.RuntimeMessage logged;

        public OPCDAClientEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            Paths.InstallPath = AppContext.BaseDirectory;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            // The engine's start and stop are logged as information.
            ProjectSettingsHandler.LogLevel = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info;
            logged = message => log.Enqueue(message.m_sMessage);
            MessageData.RegisterOnRuntimeMessage(logged);
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            foreach (string tag in new[] { "Level", "Link" })
                TagManager.CreateTag("Tags", tag, "Integer");
        }

        public void Dispose()
        {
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

        /// <summary>The engine over the documents given, as if it had read them from the project.</summary>
        private class Engine : OPCDAEngine
        {
            private readonly IList<IDocument> documents;

            public Engine(params IDocument[] documents)
            {
                this.documents = documents;
            }

            protected override IList<IDocument> LoadDocuments() => documents;
        }

        /// <summary>A client document of server progId, its status in tag Link, and tag Level on its item Tank.Level.</summary>
        private static OPCDADocument Document(string progId, Actions action = Actions.ReadWrite)
        {
            OPCDAEditor editor = new OPCDAEditor();
            OPCDADocument document = (OPCDADocument)((IDocumentFactory)editor.DocFactory).Create();
            document.Editor = editor;
            document.Path = Path.Combine(Paths.OPCDAClientPath, "Chan1", "Client." + editor.Extention);
            document.Server = progId;
            document.Status = "Link";
            document.Action = action;
            TagManager.GetITag("Level").Comm.Value = ServerType.Opcda + "\t" + document.FullNameDocument + "\tTank.Level";
            return document;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        private void Stop(OPCDAEngine engine)
        {
            engine.Stop();
            Assert.True(WaitFor(() => log.Contains("Stopped engine: OPC Client")));
        }

        [Fact]
        public void EngineStartsAndReportsTheWrappersConnectionError()
        {
            Engine engine = new Engine(Document("Plant.Absent"));

            engine.Run(EngType.Threaded);

            Assert.True(engine.Started);
            // The wrapper's text for a server this machine doesn't have.
            Assert.Contains("Opcda server not register: Plant.Absent:localhost, Class not registered", log);
            Assert.Equal(-1, TagManager.GetITag("Link").Value.ValueInt);
            Stop(engine);
        }

        /// <summary>
        /// The server's value comes into the tag (and is not written back); the tag's change is
        /// written to the server unless the document only reads.
        /// </summary>
        [Theory]
        [InlineData(Actions.ReadWrite, 7)]
        [InlineData(Actions.Read, 42)]
        public void ServersValueComesIntoTheTagAndTheTagsChangeIsWrittenAsTheDocumentSays(Actions action, int written)
        {
            var server = new ConcurrentDictionary<string, object>();
            server["Tank.Level"] = 42;
            OpcServer.Register("Plant.Sim", server);
            try
            {
                Engine engine = new Engine(Document("Plant.Sim", action));
                engine.Run(EngType.Threaded);

                Assert.Equal(0, TagManager.GetITag("Link").Value.ValueInt);
                Assert.True(WaitFor(() => TagManager.GetITag("Level").Value.ValueInt == 42));
                Assert.Equal(42, server["Tank.Level"]);

                TagManager.GetITag("Level").Value.Value = 7;
                Assert.Equal(written, server["Tank.Level"]);
                Stop(engine);
            }
            finally
            {
                OpcServer.Unregister("Plant.Sim");
            }
        }
    }
}
