using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.Configuration;
using Engines.Tests;
using Grpc.Core;
using GrpcProto.Protos;
using GrpcService.Services;
using Kernel.Alarm;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using Xunit;

namespace GrpcService.Tests
{
    /// <summary>
    /// The runtime's gRPC server started as the runtime starts it (GrpcService.Program.Main) on a free
    /// port, with the certificates its Kestrel options and the clients' channel read from the install
    /// folder; the Kernel's own clients read and write the runtime's TagManager through it.
    /// </summary>
    [Collection("GrpcServer")]
    public class GrpcServerTests : IDisposable
    {
        private static readonly object serverLock = new object();
        private static bool started;
        private static readonly string installPath = Path.Combine(Path.GetTempPath(), "GrpcServerTests-" + Guid.NewGuid().ToString("N"));
        private readonly string folder = Path.Combine(Path.GetTempPath(), "GrpcServerTags-" + Guid.NewGuid().ToString("N"));

        // Self-signed, with the name and e-mail the server and the clients check
        // (GrpcCertificateHelper.ValidateCertificate).
        private static byte[] Certificate(string password)
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=Quamelin, E=info@quamelin.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            return certificate.Export(X509ContentType.Pfx, password);
        }

        // One server for the process, as the runtime has: Program keeps its host in a static field.
        internal static void StartServer()
        {
            lock (serverLock)
            {
                if (started)
                    return;
                Directory.CreateDirectory(Path.Combine(installPath, "certs"));
                File.WriteAllBytes(Path.Combine(installPath, "certs", "SmartViewGrpcServer.pfx"), Certificate("CERTIFICATE_PASSWORD_PLACEHOLDER"));
                File.WriteAllBytes(Path.Combine(installPath, "certs", "SmartViewGrpcClient.pfx"), Certificate("<certificate-password>"));
                Paths.InstallPath = installPath + Path.DirectorySeparatorChar;

                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                SmartViewPorts.GrpcServerPort = port;
                ConfigSuite.RuntimeConfiguration.Program.RemoteIP = "127.0.0.1";
                GrpcCertificateHelper.CloseGrpcChannel();

                GrpcService.Program.Main(new string[0]);
                // Main does not wait for the host; the port answers once Kestrel listens.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (var client = new TcpClient())
                        {
                            client.Connect(IPAddress.Loopback, port);
                            break;
                        }
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                started = true;
            }
        }

        public GrpcServerTests()
        {
            StartServer();
            TagManager.Reset();
            TagManager doc = TagManager.CreateManager("Plant", false);
            doc.FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Float");
        }

        public void Dispose()
        {
            TagManager.Reset();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void TagsAreReadAndWrittenThroughTheTagsClient()
        {
            ITag level = TagManager.GetITag("Level");
            level.Value.Value = 12.5;
            var engine = new TagsClientEngine();
            try
            {
                engine.RunServers();

                ServiceCommonTypes.Tags.ChangedItemWithTypeServer item = engine.GetPropertyFromTag("Level", level.Value.Index);
                Assert.Equal(12.5, Convert.ToDouble(item.Value));

                engine.ChangeTagProperty("Level", 7.25);
                Assert.Equal(7.25, level.Value.ValueReal);

                // An unknown tag is answered with an item that has no key (GetChangedItemWithType).
                ServiceCommonTypes.Tags.ChangedItemWithTypeServer unknown = engine.GetPropertyFromTag("Missing", level.Value.Index);
                Assert.True(string.IsNullOrEmpty(unknown?.Key));
            }
            finally
            {
                engine.StopServers();
            }
        }

        [Fact]
        public void AnAlarmIsAcknowledgedThroughTheTagsClient()
        {
            TagManager.EnableHi("Level", 10);
            ITag level = TagManager.GetITag("Level");
            level.Value.Value = 16.0;
            Assert.Equal("Active", TagManager.GetTagAlarmStatus("Level", "Hi"));
            var engine = new TagsClientEngine();
            try
            {
                engine.RunServers();

                engine.Ack("Level", new List<string> { "Hi" });

                Assert.Equal("ActiveAck", TagManager.GetTagAlarmStatus("Level", "Hi"));
            }
            finally
            {
                engine.StopServers();
            }
        }

        // The viewer's and DataWatcher's live values: ViewerTagManager subscribes the row's value
        // (TagsService.Subscribe, one Immediate event of TagsEngine a tag key), a change on the runtime
        // comes back on the client's change stream, and the value the user types reaches the tag
        // under the key the client sends ("LEVEL;0").
        [Fact]
        public async Task ARuntimeChangeReachesTheViewerAndItsWriteReachesTheTag()
        {
            ITag level = TagManager.GetITag("Level");
            level.Value.Value = 1.5;
            Assert.True(ViewerTagManager.Init(default(TagEventType)));
            try
            {
                ITagProperty value = ViewerTagManager.GetTagProperty("Level", level.Value.Index, true);
                for (int i = 0; i < 100 && value.ValueReal != 1.5; i++)
                    await Task.Delay(100);
                Assert.Equal(1.5, value.ValueReal);

                // A change made before the client's change stream has opened is queued for no one
                // (CheckTagsChangedStream registers its client on its first pass): the runtime
                // changes the tag once a second until the viewer has the value.
                double changed = 0;
                for (int i = 0; i < 200 && value.ValueReal != changed; i++)
                {
                    if (i % 10 == 0)
                        level.Value.Value = changed = 20.0 + i / 10;
                    await Task.Delay(100);
                }
                Assert.Equal(changed, value.ValueReal);

                // DataWatcher.UpdateTagValue: the row's tag key gives the property, the text is
                // written through ValueScript.
                ViewerTagManager.GetTagProperty(value.Tag.ToString(), false).ValueScript = (ScriptVar)"12.5";
                for (int i = 0; i < 100 && level.Value.ValueReal != 12.5; i++)
                    await Task.Delay(100);
                Assert.Equal(12.5, level.Value.ValueReal);
            }
            finally
            {
                ViewerTagManager.StopRemote(true);
            }
        }

        [Fact]
        public async Task ADeletedTagReachesTheOpenChangeStream()
        {
            var client = new Tags.TagsClient(GrpcCertificateHelper.CreateGrpcChannel());
            using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            using var call = client.CheckTagsChangedStream(new CheckTagsChangedStreamRequest { Id = "viewer-1" }, cancellationToken: cancel.Token);
            // The stream registers its client on its first pass; a change is queued only for
            // registered clients.
            await Task.Delay(500);

            DeleteTagReply deleted = client.DeleteTag(new DeleteTagRequest { TagName = "Level" });

            Assert.True(deleted.HasDeleted);
            Assert.True(await call.ResponseStream.MoveNext(cancel.Token));
            StateInfoWithTypeServerProto state = Assert.Single(call.ResponseStream.Current.Info);
            Assert.Equal("Level", Assert.Single(state.TagsData).Key);
            cancel.Cancel();
        }

        // The studio attached to the runtime (SuiteMainWindow.OnPollingTick) registers its reload
        // callback on its own client (RegisterProjectClient), and a viewer has the size of a
        // dynamic vector subscribed: an element the runtime removes tells the studio the file of
        // the tag document and the vector to reload.
        [Fact]
        public async Task TheStudioIsToldToReloadADynamicVectorTheRuntimeResized()
        {
            Assert.True(TagManager.CreateDynamicTag("Plant", "Queue", "Integer"));
            DynamicVector queue = TagManager.GetDynamicVector("Queue");
            queue.Add();
            queue.Add();
            var reloaded = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var callback = new ServiceCommonTypes.Tags.TagChangedCallback();
            callback.RegisterOnReloadChangedTagsCallback((path, name) => reloaded.TrySetResult(path + " " + name));
            var studio = new TagsClientEngine(TagEventType.TagConfigured);
            try
            {
                studio.RegisterReloadTagsClient(callback);
                var viewer = new Tags.TagsClient(GrpcCertificateHelper.CreateGrpcChannel());
                viewer.Subscribe(new SubscribeRequest { Tags = { "PLANT/QUEUE" }, Properties = Google.Protobuf.ByteString.CopyFrom(queue.Size1.Index) });
                // The registration reaches the server on the client's own task.
                await Task.Delay(1000);

                Assert.True(TagManager.RemoveTagFromDynamicVector("Queue", 0));

                Assert.Same(reloaded.Task, await Task.WhenAny(reloaded.Task, Task.Delay(20000)));
                Assert.Equal(Path.Combine(folder, "Plant.tg") + " QUEUE", reloaded.Task.Result);
            }
            finally
            {
                studio.UnregisterReloadTagsClient();
            }
        }

        [Fact]
        public void AServiceRunThroughTheServicesClientRuns()
        {
            TagManager.CreateTag("Plant", "Target", "Integer");
            // Fill runs only by its name here: its trigger tag does not change.
            using (new RunningServices(() => ServiceDocuments.Save("Fill", "@Target = 7;", d => { d.STypeIndex = 1; d.Tag = "Level"; })))
            {
                // A name no service has is answered with the empty reply.
                Assert.NotNull(RunServiceClientHelper.Client.RunService(new RunServiceRequest { SServiceName = "Missing" }));

                // As screen scripts and the generated service stubs call it.
                RunServiceClientHelper.RunServiceClient("Fill");

                Assert.True(ServiceDocuments.Eventually(() => Convert.ToInt32(TagManager.GetITag("Target").Value.Value) == 7));
            }
        }

        /// <summary>
        /// The redundancy's history-files rpc (MasterListenerService.HistoryRest.cs): a standby's request, as the runtime's
        /// SyncronizeHistoryFiles sends it through the Kernel's client, is answered with the records of the primary's
        /// history file, read by the history engine through the handler the runtime registers.
        /// </summary>
        [Fact]
        public async Task TheHistoryFilesRpcAnswersWithTheRecordsOfTheFile()
        {
            string projectPath = Paths.ProjectPath;
            string project = Path.Combine(Path.GetTempPath(), "MasterListenerTests-" + Guid.NewGuid().ToString("N"));
            Paths.ProjectPath = project + Path.DirectorySeparatorChar;
            var engine = new HistoryEngine.HistoryEngine();
            // The runtime's handler (App.GetDiscrepantHistory): the engine's records of the range as history items.
            GetDiscrepantHistoryHandler history = (names, start, end) => engine.getHistoryData(names, start, end).ToDictionary(
                p => p.Key, p => p.Value.Select(i => new HistoryItem { Value = i.Value, Quality = i.Quality, Timestamp = i.TimeFormatted }).ToList());
            try
            {
                engine.Manager.AddHistoryItem("Level", new HistoryEditor.HistoryItem { TagName = "Level", IsOnTagChanged = true });
                ITag level = TagManager.GetITag("Level");
                Directory.CreateDirectory(Paths.HistoryPath);
                // The day's file as the engine writes it: length-prefixed protobuf-net records.
                using (FileStream file = File.Create(Path.Combine(Paths.HistoryPath, string.Format("LEVEL_{0:yyyyMMdd}.HF", DateTime.Now))))
                {
                    foreach (double value in new[] { 10.5, 20.25 })
                    {
                        level.Value.Value = value;
                        ProtoBuf.Serializer.SerializeWithLengthPrefix(file, new HistoryEngItem(level), ProtoBuf.PrefixStyle.Base128);
                    }
                }
                MasterListenerService.RegisterOnGetDiscrepantHistory(history);

                var received = new TaskCompletionSource<Dictionary<string, HistoryItem[]>>();
                var client = new MasterListenerClientHelper("127.0.0.1");
                // The standby's tick asks the peer's status first (the primary runs); the download goes over the same client.
                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Running;
                Assert.Equal(RedundancyHelper.StatusOfServer.Running, client.ServerStatus(5000));
                client.RegisterOnProcessHistItemRedundancyEvent(items => received.TrySetResult(items));
                client.DownloadHistoryFiles(new Dictionary<string, long> { { "LEVEL", DateTime.Today.AddDays(-1).Ticks } });

                Dictionary<string, HistoryItem[]> answer = await received.Task.WaitAsync(TimeSpan.FromSeconds(20));
                Assert.Equal(new[] { "10.5", "20.25" }, answer["LEVEL"].Select(i => i.Value.Replace(',', '.')));
            }
            finally
            {
                MasterListenerService.UnregisterOnGetDiscrepantHistory(history);
                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.NotAvailable;
                Paths.ProjectPath = projectPath;
                if (Directory.Exists(project))
                    Directory.Delete(project, true);
            }
        }

        // A viewer that stops pinging is released by the runtime (LicenseInfo.tryRemoveViewerConnected):
        // the tag's event leaves its property, and the next viewer that subscribes the tag gets a
        // new event (TagsService.RemoveEventReply), so the runtime's changes reach it.
        [Fact]
        public async Task AViewerSubscribingATagAnotherViewerLeftGetsItsChanges()
        {
            TagManager.CreateTag("Plant", "Flow", "Float");
            ITag flow = TagManager.GetITag("Flow");
            var property = Google.Protobuf.ByteString.CopyFrom((byte)flow.Value.Index);
            var client = new Tags.TagsClient(GrpcCertificateHelper.CreateGrpcChannel());
            client.Subscribe(new SubscribeRequest { Tags = { "FLOW" }, Properties = property, ViewerId = "viewer-a" });
            TagManager.UnsubscribeFromViewerClosed("viewer-a");

            using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            using var call = client.CheckTagsChangedStream(new CheckTagsChangedStreamRequest { Id = "viewer-b" }, cancellationToken: cancel.Token);
            // The stream registers its client on its first pass.
            await Task.Delay(500);
            client.Subscribe(new SubscribeRequest { Tags = { "FLOW" }, Properties = property, ViewerId = "viewer-b" });

            flow.Value.Value = 3.5;

            bool received = false;
            try
            {
                while (!received && await call.ResponseStream.MoveNext(cancel.Token))
                    received = call.ResponseStream.Current.Info.SelectMany(i => i.TagsData).Any(d => d.Key.ToUpper() == "FLOW" && d.Value.Replace(',', '.') == "3.5");
            }
            catch (RpcException) when (cancel.IsCancellationRequested)
            {
            }
            Assert.True(received);
            cancel.Cancel();
        }

        // A chart serie on a vector element whose index is another tag, whose tag names the viewer
        // asks the runtime for (ViewerTagManager.GetChartValuesName): the index is that tag's value.
        [Fact]
        public void AChartSerieIndexedByATagNamesTheElementTheTagPointsAt()
        {
            Assert.True(TagManager.CreateArray("Plant", "Speeds", "Float", 4, 0, 0));
            TagManager.CreateTag("Plant", "Idx", "Integer");
            TagManager.GetITag("Idx").Value.Value = 2;
            var engine = new TagsClientEngine();
            try
            {
                engine.RunServers();

                string[] names = engine.GetChartValuesName("@Speeds[@Idx]", 0, "Serie1");

                Assert.Equal(new[] { "Plant/Speeds[2]" }, names);
            }
            finally
            {
                engine.StopServers();
            }
        }
    }
}
