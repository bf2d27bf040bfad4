using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using ConfigSuite.Internationalization;
using DriverEditor;
using DriverEditor.Objects.Properties;
using Drivers.Tests;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Xunit;
using Program = ConfigSuite.RuntimeConfiguration.Program;

namespace Engines.Tests
{
    /// <summary>
    /// The runtime's driver engine: a Modbus driver document saved in the project (002's DriverDocument) and a
    /// tag bound to one of its items; the engine, run as the runtime runs it, loads TordaLinModbusLnx from the
    /// install folder (the driver's build output and the driver configuration files, copied as an install does)
    /// and talks to the Modbus drivers' test server on a loopback port.
    /// </summary>
    [Collection("TagManager")]
    public class DriverEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "driverengine-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly string installPath = Paths.InstallPath;
        private readonly ModbusTestServer server = new ModbusTestServer();
        private readonly DriverEngine.DriverEngine engine = new DriverEngine.DriverEngine();
        private static bool resolving;

        public DriverEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = Path.Combine(folder, "project") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Paths.ProjectPath);
            Paths.InstallPath = Install(Path.Combine(folder, "install"));
            Program.IsRuntime = true;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
        }

        public void Dispose()
        {
            // A threaded engine stops on its own thread, where it reads the documents' names under the project path:
            // the path stays until it logs that it stopped.
            bool stopped = false;
            MessageData.RuntimeMessage logged = message => stopped |= message.m_sMessage == string.Format(StringTable.StoppedEngine, engine.EngineName);
            MessageData.RegisterOnRuntimeMessage(logged);
            bool running = engine.IsRunning;
            engine.Stop();
            for (int i = 0; i < 100 && running && !stopped; i++)
                Thread.Sleep(50);
            MessageData.UnregisterOnRuntimeMessage(logged);
            server.Dispose();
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

        /// <summary>
        /// The driver's build output and the driver configuration files, as the install folder holds them; the
        /// runtime's host resolves a driver's libraries from there.
        /// </summary>
        private static string Install(string target)
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = output;
            while (!File.Exists(Path.Combine(root.FullName, "Directory.Build.props")))
                root = root.Parent;
            string driver = Path.Combine(root.FullName, "build", "Drivers", "TordaLinModbus", "bin", output.Parent.Name, "net10.0");
            Directory.CreateDirectory(Path.Combine(target, "DriversConfiguration"));
            foreach (string file in Directory.GetFiles(driver))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            foreach (string file in Directory.GetFiles(Path.Combine(root.FullName, "002_DriverEditor", "DriversConfiguration")))
                File.Copy(file, Path.Combine(target, "DriversConfiguration", Path.GetFileName(file)));
            if (!resolving)
            {
                resolving = true;
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    string file = Path.Combine(Paths.InstallPath, new AssemblyName(e.Name).Name + ".dll");
                    return File.Exists(file) ? Assembly.LoadFrom(file) : null;
                };
            }
            return target;
        }

        /// <summary>
        /// A sheet of a Modbus device as the studio saves it: the device's address, read every 200 ms, changed
        /// tags written.
        /// </summary>
        private DriverDocument SaveDocument(int port, string enable = "TRUE")
        {
            DriverEditor.DriverEditor editor = new DriverEditor.DriverEditor();
            DriverDocument document = (DriverDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(editor.Path, "Modbus", "Device1", "Sheet1." + editor.Extention);
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Ip", Type = "string", Value = "127.0.0.1" });
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Port", Type = "string", Value = port.ToString() });
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Timeout", Type = "string", Value = "2000" });
            document.Enable = enable;
            document.IsRefreshTimeRead = true;
            document.RefreshTime = 200;
            document.IsTagChanged = true;
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(DriverDocument)).WriteObject(writer, document);
            return document;
        }

        /// <summary>A tag bound as the driver view binds it: the driver server, the document, the item's fields.</summary>
        private static ITag BoundTag(string name, DriverDocument document, string item)
        {
            TagManager.CreateTag("Tags", name, "Integer");
            ITag tag = TagManager.GetITag(name);
            tag.Comm.Value = string.Join(CommURI.COMM_SEP, new DriverEditor.DriverEditor().Server, document.FullNameDocument, item);
            return tag;
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
        }

        [Fact]
        public void ReadsAHoldingRegisterIntoItsTag()
        {
            server.HoldingRegisters[10] = 1234;
            DriverDocument document = SaveDocument(server.Port);
            ITag level = BoundTag("Level", document, "HoldingRegister¨11¨Word¨1");

            engine.Run(EngType.Threaded);

            WaitFor(() => Equals(level.Value.Value?.ToString(), "1234"));
            Assert.Equal("1234", level.Value.Value?.ToString());
            Assert.Equal(192, Convert.ToInt32(level.Quality.Value));
        }

        [Fact]
        public void WritesAChangedTagToItsRegister()
        {
            server.HoldingRegisters[10] = 1234;
            DriverDocument document = SaveDocument(server.Port);
            ITag level = BoundTag("Level", document, "HoldingRegister¨11¨Word¨1");
            engine.Run(EngType.Threaded);
            // Ready once the register is read into the tag: Run does not wait for the driver's connection, and a
            // new tag's quality is good already.
            WaitFor(() => Equals(level.Value.Value?.ToString(), "1234"));

            level.Value.Value = 77;

            WaitFor(() => server.HoldingRegisters[10] == 77);
            Assert.Equal(77, server.HoldingRegisters[10]);
        }

        [Fact]
        public void ADisabledDocumentIsNotRead()
        {
            server.HoldingRegisters[10] = 1234;
            DriverDocument document = SaveDocument(server.Port, "FALSE");
            ITag level = BoundTag("Level", document, "HoldingRegister¨11¨Word¨1");

            engine.Run(EngType.Threaded);
            Thread.Sleep(1500);

            Assert.NotEqual("1234", level.Value.Value?.ToString());
        }
    }
}
