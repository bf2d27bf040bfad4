using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml;
using AlarmsEditor;
using AlarmsEngine;
using ConfigSuite.ProjectSettings;
using Engines.Tests;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;

namespace WebAppServerApi.Tests
{
    /// <summary>
    /// The runtime's web API started as the runtime starts it (WebAppServerApi.Program.Main, then
    /// WebApiServer.InitWebApiServer) on a free port of this machine, called over HTTP with the JSON bodies
    /// the web viewer sends.
    /// </summary>
    public class WebApiServerTests : IDisposable
    {
        private static readonly object serverLock = new object();
        private static HttpClient client;
        private static readonly string projectFolder = Path.Combine(Path.GetTempPath(), "WebApiServerTests-" + Guid.NewGuid().ToString("N"));
        private readonly string folder = Path.Combine(Path.GetTempPath(), "WebApiServerTags-" + Guid.NewGuid().ToString("N"));

        // One server for the process, as the runtime has: Program keeps its host in a static field.
        private static void StartServer()
        {
            lock (serverLock)
            {
                if (client != null)
                    return;
                Directory.CreateDirectory(projectFolder);
                ProjectSettingsHandler.newProjectSettings(Path.Combine(projectFolder, "Plant.svprj"));
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                ProjectSettingsHandler.WebPort = port;

                WebAppServerApi.Program.Main(new string[0]);
                WebApiServer.InitWebApiServer();
                // Main does not wait for the host; the port answers once Kestrel listens.
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        using (var probe = new TcpClient())
                        {
                            probe.Connect(IPAddress.Loopback, port);
                            break;
                        }
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
                client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/") };
            }
        }

        private static HttpResponseMessage Post(string route, string json)
        {
            return client.PostAsync(route, new StringContent(json, Encoding.UTF8, "application/json")).Result;
        }

        private static string PostForText(string route, string json)
        {
            HttpResponseMessage response = Post(route, json);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public WebApiServerTests()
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
        public void SVMathAndSVStringActionsAnswerComputedValues()
        {
            Assert.Equal("1024", PostForText("SVMath/Pow", "{\"value\": 2, \"value2\": 10}"));
            Assert.Equal("2.5", PostForText("SVMath/Abs", "{\"value\": -2.5}"));
            // The quotient as text and the remainder that DivRem hands back through its out argument.
            Assert.Equal("{\"Value\":\"3\",\"Result\":2}", PostForText("SVMath/DivRem", "{\"a\": 17, \"b\": 5}"));

            Assert.Equal("0", PostForText("SVString/Compare2", "{\"strA\": \"pump\", \"strB\": \"PUMP\", \"ignoreCase\": true}"));
            // The arguments arrive as JSON elements and are unwrapped (JsonHelper.GetValue) before formatting.
            Assert.Equal("Pump-7", PostForText("SVString/Format2", "{\"format\": \"{0}-{1}\", \"arg0\": \"Pump\", \"arg1\": 7}"));
        }

        [Fact]
        public void ATagWrittenThroughTheTagControllerReadsBackThroughTheTagManager()
        {
            ITag level = TagManager.GetITag("Level");
            level.Value.Value = 1.5;
            // The page subscribes first (the subscription is what writeTag looks the property up by) and gets
            // the current value with the tag's type.
            string subscribed = PostForText("Tag/subscribeWithType", "{\"pageGuid\": \"page1\", \"tags\": \"['Level']\", \"properties\": \"[0]\"}");
            Assert.Contains("\"Key\":\"LEVEL;0\"", subscribed);
            Assert.Contains("\"Value\":\"1.5\"", subscribed);

            PostForText("Tag/writeTag", "{\"property\": \"LEVEL;0\", \"value\": \"7.25\", \"pageGuid\": \"page1\"}");

            Assert.Equal(7.25, level.Value.ValueReal);
        }

        [Fact]
        public void ABadRequestGetsTheControllersStatus()
        {
            // A body that does not bind to the action's model is refused by the controller ([ApiController]).
            HttpResponseMessage response = Post("SVMath/Pow", "{\"value\": \"two\"}");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            // A division by zero is answered "null", without calling the library.
            Assert.Equal("null", PostForText("SVMath/DivRem", "{\"a\": 17, \"b\": 0}"));
        }

        [Fact]
        public void AServicePostedByItsNameRuns()
        {
            TagManager.CreateTag("Plant", "Target", "Integer");
            // Fill runs only by its name here: its trigger tag does not change.
            using (new RunningServices(() => ServiceDocuments.Save("Fill", "@Target = 7;", d => { d.STypeIndex = 1; d.Tag = "Level"; })))
            {
                // A name no service has is answered as a run one: the action returns nothing.
                Assert.Equal(HttpStatusCode.OK, Post("Service/executeService", "{\"serviceName\": \"Missing\"}").StatusCode);
                Assert.Equal(HttpStatusCode.OK, Post("Service/executeService", "{\"serviceName\": \"Fill\"}").StatusCode);

                Assert.True(ServiceDocuments.Eventually(() => Convert.ToInt32(TagManager.GetITag("Target").Value.Value) == 7));
            }
        }

        [Fact]
        public void APollingPageKeepsReceivingTagChangesAcrossTheLivenessTick()
        {
            TagManager.CreateTag("Plant", "Pressure", "Float");
            string poll = "{\"pageGuid\": \"poller\", \"DocumentName\": \"Main\", \"screenPath\": \"/\"}";
            Assert.Equal("true", PostForText("Security/registerViewer", "{\"pageGuid\": \"poller\", \"graphicName\": \"Main\", \"screenPath\": \"/\"}"));
            PostForText("Tag/subscribeWithType", "{\"pageGuid\": \"poller\", \"DocumentName\": \"Main\", \"tags\": \"['Pressure']\", \"properties\": \"[0]\"}");
            for (int i = 0; i < 3; i++)
                PostForText("Tag/CheckData", poll);
            // The tag changes after the page's last poll; the liveness tick (what the 30 s timer of
            // InitWebApiServer calls) comes before its next one.
            TagManager.GetITag("Pressure").Value.Value = 4.5;
            WebApiServer.CheckViewer(null);

            Assert.Contains("\"Key\":\"PRESSURE;0\",\"Value\":\"4.5\"", PostForText("Tag/CheckData", poll));
            Assert.Equal("true", PostForText("Security/CheckServer", "{\"pageGuid\": \"poller\"}"));
            // A tick that finds no check-in since the last one drops the page.
            WebApiServer.CheckViewer(null);
            WebApiServer.CheckViewer(null);
            Assert.Equal("false", PostForText("Security/CheckServer", "{\"pageGuid\": \"poller\"}"));
        }

        [Fact]
        public void AnAlarmsHistoryIsListedAsOneRowPerAlarm()
        {
            string projectPath = Paths.ProjectPath;
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            ConfigSuite.RuntimeConfiguration.Program.IsRuntime = true;
            AEngine engine = new AEngine();
            try
            {
                // The alarm document as the studio saves it: the tag's Hi alarm kept in the project's files.
                AEditor editor = new AEditor();
                ADocument document = new ADocument { Editor = editor, Path = Path.Combine(editor.Path, "PlantAlarms.alm") };
                document.AlarmType = (int)AlarmHistSaveType.file;
                document.Alarms.Add(new AlarmItem { Tag = "Level", Fields = AlarmFields.Hi, Days = 1 });
                Directory.CreateDirectory(editor.Path);
                using (FileStream stream = File.Create(document.Path))
                using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                    new DataContractSerializer(typeof(ADocument)).WriteObject(writer, document);
                TagManager.EnableHi("Level", 10);
                const string format = "yyyy-MM-dd HH:mm:ss";
                string query = "{\"tagNames\": [\"Level\"], \"fieldsList\": [[\"Hi\"]], \"isAbsolut\": true, \"dateFormat\": \"" + format +
                    "\", \"start\": \"" + DateTime.Now.AddMinutes(-1).ToString(format) + "\", \"end\": \"" + DateTime.Now.AddMinutes(5).ToString(format) + "\", \"GroupHistItems\": ";
                Func<bool, JsonElement> rows = grouped => JsonDocument.Parse(PostForText("Tag/GetAlarmHistoryBatch", query + (grouped ? "true}" : "false}"))).RootElement;

                engine.Run(EngType.Threaded);
                TagManager.GetITag("Level").Value.Value = 16.0;
                Assert.True(ServiceDocuments.Eventually(() => rows(false).GetArrayLength() == 1));
                // Acknowledged in a later second than it started (the rows' times are written to the second).
                Thread.Sleep(1100);
                TagManager.Ack("Level", new List<string> { "Hi" });
                Assert.True(ServiceDocuments.Eventually(() => rows(false).GetArrayLength() == 2));

                JsonElement row = Assert.Single(rows(true).EnumerateArray());
                Assert.Equal((int)EnumAlarmState.ActiveAck, row.GetProperty("AlarmState").GetInt32());
                Assert.NotEqual("", row.GetProperty("AckTime").GetString());
            }
            finally
            {
                engine.Stop();
                ConfigSuite.RuntimeConfiguration.Program.IsRuntime = false;
                Paths.ProjectPath = projectPath;
            }
        }

        [Fact]
        public void AUserFunctionWithAFloatParameterIsCalled()
        {
            string projectPath = Paths.ProjectPath;
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            try
            {
                // The function library as the project keeps it: SmartView.CustomLogic.UserFunction.dll in its
                // FunctionLibrary folder, its classes in the SmartView namespace.
                ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
                compiler.Name = "UserFunction";
                compiler.Path = Paths.FunctionLibraryPath;
                compiler.Units.Add(new LogicalFactory().CreateUnitWithoutFunctionHeader());
                compiler.AdditionalSourceCode.Add("namespace ZentaDex.Libs { } namespace LanguageEditor { } " +
                    "namespace SmartView { public class Pumps { public static float Half(float flow) { return flow / 2; } } }");
                Assert.True(compiler.Compile(false));

                Assert.Equal("{\"returnValue\":2.5}", PostForText("UserFunction/executeUserFunction",
                    "{\"libName\": \"Pumps\", \"functionName\": \"Half\", \"parameters\": [\"5\"]}"));
            }
            finally
            {
                Paths.ProjectPath = projectPath;
            }
        }

        [Fact]
        public void SVStringGetTypeAnswersTheTypeOfTheSource()
        {
            Assert.Equal("System.String", PostForText("SVString/GetType", "{\"source\": \"pump\"}"));
        }
    }
}
