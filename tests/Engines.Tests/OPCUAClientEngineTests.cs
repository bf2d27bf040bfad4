/*
 * Runs the OPC UA client engine against a LibUA server on a free loopback port and checks both
 * directions of data flow. The constructor builds a fresh project folder and the tag Level, then
 * starts DoublingServer, which serves the variable level and a Tank.Double method. Save writes the
 * client document where the editor loads it and points Level's Comm at the variable. Each test
 * sets the server's value, saves, then runs the engine Threaded and polls with WaitFor, because
 * the engine works on its own thread. Dispose stops the engine before the server and waits before
 * it resets the tags.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using LibUA.Core;
using LibUA.Server;
using OPCUAClientEditor;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The OPC UA client engine, run Threaded, connects an OPC UA client document saved in the project to its server,
    /// here LibUA's Master serving one variable, through Editors' SVClientUaWrapper.
    /// </summary>
    [Collection("TagManager")]
    public class OPCUAClientEngineTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so runs don't share documents or tag files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "opcua-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so that Dispose can restore the global path the constructor overwrites.
        /// </summary>
        private readonly string projectPath = Paths.ProjectPath;
        /// <summary>
        /// The node allows both reading and writing, because the first test writes the tag's change
        /// back into it.
        /// </summary>
        private readonly NodeVariable level = new NodeVariable(new NodeId(2, "Tank.Level"), new QualifiedName(2, "Level"), new LocalizedText("Level"),
            new LocalizedText(""), new NodeId(6), AccessLevel.CurrentRead | AccessLevel.CurrentWrite);
        private readonly DoublingServer application = new DoublingServer();
        private readonly Master server;
        private readonly int port;
        private readonly OPCUAClientEngine.OPCUAClientEngine engine = new OPCUAClientEngine.OPCUAClientEngine();

        public OPCUAClientEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            TagManager.CreateTag("Tags", "Level", "Integer");

            // Binding port 0 lets the OS pick a free port; the listener is stopped right away so
            // that Master can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            application.AddNode(level);
            server = new Master(application, port, 10, 30, 10, null, 1 << 20);
            server.Start();
        }

        public void Dispose()
        {
            engine.Stop();
            server.Stop();
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            ProjectSettingsHandler.CloseProjectSettings(false);
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log is written in the background.
            }
        }

        /// <summary>A client document of the local server in channel Line1, saved where the editor loads it, with tag Level on its variable.</summary>
        private void Save()
        {
            // The document is made through the editor's own factory and serialized with
            // DataContractSerializer, as the editor makes it.
            OPCUAEditor editor = new OPCUAEditor();
            OPCUADocument document = (OPCUADocument)((IDocumentFactory)editor.DocFactory).Create();
            document.Editor = editor;
            document.Path = Path.Combine(folder, editor.DocDirectory, "Line1", "Tank." + editor.Extention);
            document.Target = "127.0.0.1";
            document.Port = port;
            document.IsAnonymous = true;
            document.Enable = "TRUE";
            document.Action = Actions.ReadWrite;
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            using (FileStream file = File.Create(document.Path))
                new DataContractSerializer(typeof(OPCUADocument)).WriteObject(file, document);
            // Comm holds the server type, the document's full name and the node id, joined by
            // tabs; ns=2;s=Tank.Level matches the NodeId given to level.
            TagManager.GetITag("Level").Comm.Value = ServerType.Butano + "\t" + document.FullName + "\tns=2;s=Tank.Level";
        }

        /// <summary>A server whose object Tank has a method Double (one Int32 in, twice it out).</summary>
        private sealed class DoublingServer : Application
        {
            public readonly NodeObject Tank = new NodeObject(new NodeId(2, "Tank"), new QualifiedName(2, "Tank"), new LocalizedText("Tank"));
            public readonly NodeMethod Double = new NodeMethod(new NodeId(2, "Tank.Double"), new QualifiedName(2, "Double"), new LocalizedText("Double"));

            public DoublingServer()
            {
                AddNode(Tank);
                AddChild(Tank, Double, UAConst.HasComponent);
                // The input and output arguments are properties of the method node, and each holds
                // one encoded argument.
                AddChild(Double, Arguments("InputArguments", "value"), UAConst.HasProperty);
                AddChild(Double, Arguments("OutputArguments", "twice"), UAConst.HasProperty);
            }

            private static NodeVariable Arguments(string name, string argument)
            {
                // The argument's name is encoded before its type id, and the bytes become the
                // single element of the property's array value.
                Encoder e = new Encoder();
                e.String(argument);
                e.NodeId(new NodeId(6));
                return new NodeVariable(new NodeId(2, "Tank.Double." + name), new QualifiedName(0, name), new LocalizedText(name), null,
                    new NodeId(296), AccessLevel.CurrentRead, 1) { Value = new[] { e.ToArray() } };
            }

            public override CallMethodResult HandleCallRequest(object session, CallMethodRequest request)
            {
                // Any call other than Tank.Double falls through to LibUA's default handling.
                if (!request.ObjectId.Equals(Tank.Id) || !request.MethodId.Equals(Double.Id))
                    return base.HandleCallRequest(session, request);
                // Returns twice the first input: an input of 21 gives an output of 42.
                return new CallMethodResult(StatusCode.Good, new object[] { 2 * (int)request.InputArguments[0] });
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Polls for up to 200 × 50 ms, about 10 s, then checks once more so the result
            // reflects the final state.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void TheServersValueComesIntoTheTagAndTheTagsChangeGoesToTheServer()
        {
            // The server holds 42 before the engine starts, so the first read must bring 42 into
            // Level; setting the tag to 7 afterwards checks the write direction.
            level.Value = 42;
            Save();

            engine.Run(EngType.Threaded);

            Assert.True(WaitFor(() => TagManager.GetITag("Level").Value.ValueInt == 42));
            TagManager.GetITag("Level").Value.Value = 7;
            Assert.True(WaitFor(() => Equals(level.Value, 7)));
        }

        [Fact]
        public void ATagWhoseItemNamesAMethodCallsItWithItsInputsAndPutsTheOutputsIntoTags()
        {
            TagManager.CreateTag("Tags", "Start", "Integer");
            TagManager.CreateTag("Tags", "Result", "Integer");
            level.Value = 1;
            Save();
            ITag start = TagManager.GetITag("Start");
            // Start's item names the method on the same document's group: "21" is its input, and
            // Result, after the last #, is the output tag. Once Start changes, Result becomes 42,
            // twice 21.
            start.Comm.Value = ServerType.Butano + "\t" + TagManager.GetITag("Level").CommUri.Group + "\tns=2;s=Tank.Double#\"21\"#Result";

            engine.Run(EngType.Threaded);
            // Waiting for Level's first read shows that the engine has connected before Start is
            // changed.
            Assert.True(WaitFor(() => TagManager.GetITag("Level").Value.ValueInt == 1));
            start.Value.Value = 1;

            Assert.True(WaitFor(() => TagManager.GetITag("Result").Value.ValueInt == 42));
        }
    }
}
