using System;
using System.Collections.Concurrent;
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
using VXLEditor;
using Xunit;

namespace Engines.Tests
{
    /// <summary>
    /// The VXL engine, run Threaded, links a VXL document saved in the project with its server, here a
    /// local TCP peer speaking the link's text protocol (Kernel.Tools.PhiTCPIPClientHandler).
    /// </summary>
    [Collection("TagManager")]
    public class VXLEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "vxl-" + Guid.NewGuid().ToString("N"));
        private readonly string projectPath = Paths.ProjectPath;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentDictionary<string, string> server = new ConcurrentDictionary<string, string>();
        private readonly VXLEngine.VXLEngine engine = new VXLEngine.VXLEngine();

        public VXLEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            TagManager.CreateTag("Tags", "Level", "Integer");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            engine.Stop();
            listener.Stop();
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

        /// <summary>The VXL server: READ answers the item's value, WRITE stores it.</summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using StreamReader reader = new StreamReader(client.GetStream());
                        using StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string[] request = line.Split('\t');
                            if (request[0] == "WRITE")
                            {
                                server[request[1]] = request[2];
                                writer.WriteLine("OK");
                            }
                            else
                                writer.WriteLine(server.TryGetValue(request[1], out string value) ? value : "ERR\tno item");
                        }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener stopped.
            }
        }

        /// <summary>A VXL document of the local peer, saved where the editor loads it, with tag Level on item Tank.Level.</summary>
        private void Save(Actions action)
        {
            VXL_Editor editor = new VXL_Editor();
            VXLDocument document = (VXLDocument)((IDocumentFactory)editor.DocFactory).Create();
            document.Editor = editor;
            document.Path = Path.Combine(folder, editor.DocDirectory, "Link1." + editor.Extention);
            document.ServerIP = "127.0.0.1";
            document.ServerPort = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            document.Enable = "true";
            document.Action = action;
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            using (FileStream file = File.Create(document.Path))
                new DataContractSerializer(typeof(VXLDocument)).WriteObject(file, document);
            // The link as the VXL view's tags grid writes it (the editor's server, the document, the item), read back.
            TagManager.GetITag("Level").Comm.Value = editor.Server + "\t" + document.FullName + "\tTank.Level";
            ICommURI link = TagManager.GetITag("Level").CommUri;
            Assert.Equal(new[] { editor.Server, document.FullName, "Tank.Level" }, new[] { link.Server, link.Group, link.Item });
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void ThePeersValueComesIntoTheTagAndTheTagsChangeGoesToThePeer()
        {
            server["Tank.Level"] = "42";
            Save(Actions.ReadWrite);

            engine.Run(EngType.Threaded);

            Assert.True(WaitFor(() => TagManager.GetITag("Level").Value.ValueInt == 42));
            TagManager.GetITag("Level").Value.Value = 7;
            Assert.True(WaitFor(() => server["Tank.Level"] == "7"));
        }
    }
}
