/*
 * Starts an MQTTnet broker on a free loopback port and points Paths.InstallPath at the runtime's
 * build folder and Paths.ProjectPath at a temp project. The test saves a driver document for one
 * MQTT device and binds two tags to topics. It then loads RunTime.dll by reflection to create its
 * single driver engine and run it. Messages injected into the broker act as a remote publisher,
 * and the broker's publish hook records what the engine sends. Dispose stops the engine before the
 * broker and restores Program.IsRuntime and both paths, which the rest of the TagManager
 * collection shares.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using DriverEditor;
using DriverEditor.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using MQTTnet;
using MQTTnet.Server;
using Xunit;
using Program = ConfigSuite.RuntimeConfiguration.Program;

namespace Engines.Tests
{
    /// <summary>
    /// The driver engine the runtime's start creates (004 App.StartDriversEngines, on an App of the RunTime.dll in the
    /// runtime's own folder build/bin/&lt;Configuration&gt;/net10.0-windows, its Paths.InstallPath; WpfStandIns gives
    /// App's base class), run as MainServer_ApplicationStartup runs it: a sheet of an MQTT device as the studio saves
    /// it and tags bound to topics; the engine loads TordaLinMqttLnx and the shipped DriversConfiguration/Mqtt.json from
    /// there, reads the broker's retained value into a tag, keeps the live values that follow (the document subscribes
    /// once) and publishes a tag's new value.
    /// </summary>
    [Collection("TagManager")]
    public class MqttDriverEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "mqttdriver-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly string installPath = Paths.InstallPath;
        /// <summary>
        /// Assigned only once the runtime's App has created it, so Dispose tolerates null if the
        /// test failed earlier.
        /// </summary>
        private IEngine engine;
        private readonly MqttServer broker;
        private readonly int port;

        public MqttDriverEngineTests()
        {
            // Binding port 0 makes the OS choose a free port; the listener is stopped at once so
            // the broker can bind that number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build());
            broker.StartAsync().Wait();

            // Walks up from the test output folder to the folder holding Directory.Build.props. It
            // then uses the output folder's parent name as the configuration, so an output under
            // Debug leads to build/bin/Debug/net10.0-windows.
            DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = output;
            while (!File.Exists(Path.Combine(root.FullName, "Directory.Build.props")))
                root = root.Parent;
            Paths.InstallPath = Path.Combine(root.FullName, "build", "bin", output.Parent.Name, "net10.0-windows") + Path.DirectorySeparatorChar;
            Paths.ProjectPath = Path.Combine(folder, "project") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Paths.ProjectPath);
            // Set before the engine is created and cleared again in Dispose.
            Program.IsRuntime = true;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
        }

        public void Dispose()
        {
            engine?.Stop();
            Thread.Sleep(500);
            broker.StopAsync().Wait();
            broker.Dispose();
            TagManager.Reset();
            Program.IsRuntime = false;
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

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
        }

        [Fact]
        public void ReadsATopicIntoItsTagAndPublishesTheTagsChange()
        {
            string published = null;
            // Registered before anything is injected, and it keeps only the latest payload seen on
            // the speed topic; the test later waits for 77 in particular.
            broker.InterceptingPublishAsync += e =>
            {
                if (e.ApplicationMessage.Topic == "plant/line1/speed")
                    published = e.ApplicationMessage.ConvertPayloadToString();
                return System.Threading.Tasks.Task.CompletedTask;
            };
            // Injected with the retain flag before the engine exists, so the broker hands 42 to
            // the engine when it subscribes.
            broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder()
                .WithTopic("plant/line1/speed").WithPayload("42").WithRetainFlag().Build())).Wait();

            DriverEditor.DriverEditor editor = new DriverEditor.DriverEditor();
            DriverDocument document = (DriverDocument)editor.DocFactory.Create();
            document.Editor = editor;
            // The sheet is written under the editor's Mqtt/Device1 folders; the tags below refer
            // to it by its FullNameDocument.
            document.Path = Path.Combine(editor.Path, "Mqtt", "Device1", "Sheet1." + editor.Extention);
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Ip", Type = "string", Value = "127.0.0.1" });
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Port", Type = "string", Value = port.ToString() });
            document.Enable = "TRUE";
            document.IsRefreshTimeRead = true;
            // At a 200 ms read period, the later 2 second wait spans about ten reads, which is
            // what shows that live values are not overwritten.
            document.RefreshTime = 200;
            document.IsTagChanged = true;
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            // The using blocks flush and close the writer and the file before the runtime reads
            // the document.
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(DriverDocument)).WriteObject(writer, document);
            TagManager.CreateTag("Tags", "Speed", "Integer");
            ITag speed = TagManager.GetITag("Speed");
            // The Comm value joins the editor's server, the document's name and the topic item
            // with CommURI.COMM_SEP; the item text is passed exactly as written.
            speed.Comm.Value = string.Join(CommURI.COMM_SEP, editor.Server, document.FullNameDocument, "plant/line1/speed¨1¨false");
            TagManager.CreateTag("Tags", "Load", "Integer");
            ITag load = TagManager.GetITag("Load");
            load.Comm.Value = string.Join(CommURI.COMM_SEP, editor.Server, document.FullNameDocument, "plant/line1/load¨1¨false");

            // RunTime.dll is loaded from InstallPath instead of being referenced, and
            // StartDriversEngines and _engines are private, so both are reached through
            // reflection. Assert.Single requires exactly one engine.
            object app = Activator.CreateInstance(Assembly.LoadFrom(Path.Combine(Paths.InstallPath, "RunTime.dll")).GetType("RunTime.App"));
            app.GetType().GetMethod("StartDriversEngines", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(app, null);
            engine = Assert.Single((IList<IEngine>)app.GetType().GetField("_engines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app));
            engine.Run(EngType.ExternalProcess);

            // WaitFor returns silently after 20 seconds, so the Assert that follows is what fails
            // when the value never arrives.
            WaitFor(() => Equals(speed.Value.Value?.ToString(), "42"));
            Assert.Equal("42", speed.Value.Value?.ToString());

            // Live values after the retained one, on two topics, stay over several read periods.
            foreach ((string topic, string payload) in new[] { ("plant/line1/speed", "1234"), ("plant/line1/load", "56") })
                broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder()
                    .WithTopic(topic).WithPayload(payload).Build())).Wait();
            WaitFor(() => Equals(load.Value.Value?.ToString(), "56"));
            Thread.Sleep(2000);
            Assert.Equal("1234", speed.Value.Value?.ToString());
            Assert.Equal("56", load.Value.Value?.ToString());

            // Writing the tag is what makes the engine publish, and the broker hook records the
            // payload.
            speed.Value.Value = 77;

            WaitFor(() => published == "77");
            Assert.Equal("77", published);
        }
    }
}
