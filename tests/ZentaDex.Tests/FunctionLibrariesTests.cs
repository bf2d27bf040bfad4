/*
 * Exercises the script function libraries on a temp project: the constructor points
 * Paths.ProjectPath at a new folder and rebuilds the static TagManager with one "Plant" manager
 * and seven tags, and Dispose closes the project settings, resets the tags, restores both paths
 * and deletes the folder. Several tests call library functions directly and check tags, files or
 * alarm state; one compiles a script with the Kernel compiler, then loads, subscribes and executes
 * it; others save documents with DataContractSerializer as the studio does and read them through
 * DorvaRex or the library editor. Mail goes to an SmtpListener whose port the mail settings name.
 * The "TagManager" collection keeps these tests from running in parallel with other classes in
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using ConfigSuite.Notifications;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using DriverEditor;
using DriverEditor.Objects.Properties;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Xunit;
using ZentaDex;
using ZentaDex.Libs;

namespace ZentaDex.Tests
{
    /// <summary>
    /// 057's function libraries as a script calls them where no viewer runs (the runtime): compiled by
    /// the Kernel's compiler, whose generated source imports ZentaDex.Libs, on tags of a TagManager,
    /// with the project's mail settings pointed at a local SMTP listener; and the studio's listing of
    /// the libraries (PHIFunctionLibraryEditor), without its WPF view.
    /// </summary>
    [Collection("TagManager")]
    public class FunctionLibrariesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zentadex-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Captured before a test changes the static paths, so Dispose can put them back.
        /// </summary>
        private readonly string projectPath = Paths.ProjectPath;

        private readonly string installPath = Paths.InstallPath;

        public FunctionLibrariesTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            // Reset drops the previous test's tags; the new manager's file lives in this test's
            // folder.
            TagManager.Reset();
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "Root", "Float");
            TagManager.CreateTag("Plant", "Copy", "Float");
            TagManager.CreateTag("Plant", "Count", "Integer");
            TagManager.CreateTag("Plant", "Name", "String");
            TagManager.CreateTag("Plant", "Recipient", "String");
            TagManager.CreateTag("Plant", "Sent", "Boolean");
        }

        public void Dispose()
        {
            // Closes the settings that MailSettings or a test opened, so the next test starts
            // without them.
            ProjectSettingsHandler.CloseProjectSettings(false);
            TagManager.Reset();
            Paths.ProjectPath = projectPath;
            Paths.InstallPath = installPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        /// <summary>
        /// The smallest concrete engine a script can subscribe to; it supplies only a name.
        /// </summary>
        private class LogicEngine : AbstractEngine
        {
            public override string EngineName => "Logic";
        }

        /// <summary>
        /// Returns the raw object; callers convert it because the stored type follows the tag's
        /// type.
        /// </summary>
        private static object Value(string tag) => TagManager.GetITag(tag).Value.Value;

        /// <summary>The project's mail settings with one account, "Plant", sending through the listener.</summary>
        private void MailSettings(SmtpListener listener)
        {
            // Settings are created in the folder before Emails is set; the account is found by its
            // alias, so "Plant" sends and an alias such as "Other" does not.
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "project.xml"));
            ProjectSettingsHandler.Emails = new List<EmailSetting>
            {
                new EmailSetting { Alias = "Plant", Email = "plant@example.com", Password = "secret", DisplayName = "Plant", SmtpClientHost = "127.0.0.1", SmtpClientPort = listener.Port },
            };
        }

        [Fact]
        public void AScriptCallsTheLibrariesOnTheTagsAndSendsAnEmail()
        {
            using SmtpListener listener = new SmtpListener();
            MailSettings(listener);
            // Sqrt(16) gives 4 for Root, and Count 7 becomes "7" and then "007" for Name.
            TagManager.GetITag("Level").Value.Value = 16.0;
            TagManager.GetITag("Count").Value.Value = 7;
            // An "@" in the script's text is a tag reference, so the address comes from a tag.
            TagManager.GetITag("Recipient").Value.Value = "ops@example.com";

            ILogicalUnit script = new LogicalFactory().CreateUnit("Report", false);
            // Statements run in order: Name is built from Count 7 before ChangeTagProperty sets
            // Count to 8, so the subject reads "Report 007"; Copy reads 16 back; Level 16 is above
            // the Hi limit of 10; the file holds "Level 16", which is read back as the mail body.
            script.SourceCode =
                "@Root = SVMath.Sqrt(@Level);\n" +
                "@Name = SVString.PadLeft(SVString.Concat(@Count), 3, '0');\n" +
                "SVTags.ChangeTagProperty(\"Count\", 8);\n" +
                "@Copy = (double)SVTags.GetValue(\"Level\");\n" +
                "SVAlarms.EnableHi(\"Level\", 10, \"Level high\", 3);\n" +
                "SVFile.Create(\"report.txt\");\n" +
                "SVFile.Write(\"report.txt\", \"Level \" + @Level);\n" +
                "@Sent = SVApplications.SendEmail(\"Plant\", @Recipient, \"Report \" + @Name, SVFile.ReadBuffer(\"report.txt\"));\n";
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = "Service";
            compiler.Path = folder;
            compiler.Units.Add(script);
            compiler.AdditionalSourceCode.Add("namespace LanguageEditor { }");

            // The compiler's errors, one per line, become the failure message.
            Assert.True(compiler.Compile(false), string.Join("\n", compiler.Errors.Select(e => e.Error)));
            Assert.True(compiler.Load());
            // The unit is subscribed to an engine before Execute runs it.
            script.Subscribe(new LogicEngine(), null, 1, true);
            script.Execute();

            Assert.Equal(4.0, Convert.ToDouble(Value("Root")));
            Assert.Equal("007", Value("Name"));
            Assert.Equal(8, Convert.ToInt32(Value("Count")));
            Assert.Equal(16.0, Convert.ToDouble(Value("Copy")));
            Assert.Equal("Active", TagManager.GetTagAlarmStatus("Level", "Hi"));
            Assert.Equal("Level 16", File.ReadAllText(Path.Combine(folder, "report.txt")));
            Assert.True((bool)Value("Sent"));
            // The listener records each received mail; the recipient is kept in angle brackets, as
            // SMTP sends an address.
            SmtpListener.Mail mail = Assert.Single(listener.Mails);
            Assert.Equal("Report 007", mail.Subject);
            Assert.Contains("<ops@example.com>", mail.Recipients);
        }

        [Fact]
        public void MathAndStringFunctionsGiveTheirValuesAndAnAreaOfABadSideIsMinusOne()
        {
            Assert.Equal(3.0, SVMath.Sqrt(9));
            Assert.Equal(12.0, SVMath.TriangleArea(4, 6));
            // A negative, NaN or infinite side gives -1 rather than an area.
            Assert.Equal(-1, SVMath.SquareArea(-2));
            Assert.Equal(-1, SVMath.SquareArea(double.NaN));
            Assert.Equal(-1, SVMath.TriangleArea(double.PositiveInfinity, 0));

            // Elements are joined without a separator, so 1.5 and 2 give "1.52".
            Assert.Equal("123", SVString.Concat(new[] { 1, 2, 3 }));
            Assert.Equal("1.52", SVString.Concat(new List<double> { 1.5, 2 }));
            Assert.Equal("00042", SVString.PadLeft("42", 5, '0'));
        }

        [Fact]
        public void TagsAreReadWrittenCopiedAndTheirDynamicVectorsGrowAndShrinkByName()
        {
            // Queue is a dynamic tag and starts with no elements.
            TagManager.CreateDynamicTag("Plant", "Queue", "Float");
            TagManager.GetITag("Level").Value.Value = 2.5;

            SVTags.ChangeTagProperty("Count", 12);
            // Keys take the form "Tag.Property", here Level's Description.
            SVTags.ChangeTagPropertyUserFunction(new Dictionary<string, object> { { "Level.Description", "Tank level" } });
            Assert.Equal(12, Convert.ToInt32(SVTags.GetValue("Count")));
            Assert.Equal("Tank level", TagManager.GetITag("Level").Description.Value);
            // A name no tag has gives null.
            Assert.Null(SVTags.GetValue("Missing"));

            // Float to Float copies 2.5; Float to String leaves Name empty.
            SVTags.CopyDataTypes("Level", "Copy");
            SVTags.CopyDataTypes("Level", "Name");
            Assert.Equal(2.5, Convert.ToDouble(Value("Copy")));
            Assert.Equal("", Convert.ToString(Value("Name")));

            // The return is the new element's index: 0 for the first, whose Value is set to 4.5,
            // then 1.
            Assert.Equal(0, SVTags.AddDynamicTag("Queue", "Value", 4.5));
            Assert.Equal(1, SVTags.AddDynamicTag("Queue"));
            Assert.Equal(2, SVTags.DynamicLength("Queue"));
            Assert.Equal(4.5, Convert.ToDouble(TagManager.GetPropertyFromName("Queue[0]").Value));
            // Elements are named by their index in brackets.
            Assert.Equal(new[] { "Queue[0]", "Queue[1]" }, TagManager.GetTagAllMembers("Queue"));
            // Removing index 0 leaves one element; clearing leaves none.
            SVTags.RemoveDynamicTag("Queue", 0);
            Assert.Equal(1, SVTags.DynamicLength("Queue"));
            SVTags.ClearDynamicTag("Queue");
            Assert.Equal(0, SVTags.DynamicLength("Queue"));
            // Level is not dynamic, so adding to it gives -1.
            Assert.Equal(-1, SVTags.AddDynamicTag("Level"));
        }

        [Fact]
        public void AlarmsFollowTheValueAndTheirTagsAreFoundByStateUntilDisabled()
        {
            // Level gets a Hi limit of 10 with a text and 3; Count gets a Lo limit of 0 and is set
            // to 5, so only Level goes into alarm.
            SVAlarms.EnableHi("Level", 10, "Level high", 3);
            SVAlarms.EnableLo("Count", 0);
            TagManager.GetITag("Count").Value.Value = 5;

            TagManager.GetITag("Level").Value.Value = 16.0;
            // Tags are listed as manager/tag; filtering for Lo with 0 finds none, since only Hi is
            // active.
            Assert.Equal(new[] { "Plant/Level" }, SVAlarms.GetAllAlarmedTags());
            Assert.Empty(SVAlarms.GetAllAlarmedTags(null, new List<string> { "Lo" }, 0));
            Assert.Equal(new[] { "Hi" }, SVAlarms.GetTagAlarmsByState("Level", (int)EnumAlarmState.Active));
            Assert.Empty(SVAlarms.GetAllAcknowledgedTags());

            // Acknowledging Hi moves it to ActiveAck, counted both as acknowledged and as alarmed.
            SVAlarms.Ack("Level", new List<string> { "Hi" });
            Assert.Equal("ActiveAck", SVAlarms.GetTagAlarmStatus("Level", "Hi"));
            Assert.Equal(1, SVAlarms.GetAcknowledgedTagsNumber());
            Assert.Equal(1, SVAlarms.GetAlarmedTagsNumber());

            // 5 is below 10, so nothing is alarmed and Level is listed as normalized.
            TagManager.GetITag("Level").Value.Value = 5.0;
            Assert.Equal(0, SVAlarms.GetAlarmedTagsNumber());
            Assert.Equal(new[] { "Plant/Level" }, SVAlarms.GetAllNormalizedTags());
            // GetAlarmInfo joins the alarm kind, 3 and the text with ";".
            Assert.Contains("Hi;3;Level high", SVTags.GetAlarmInfo("Level"));

            // Disabling removes the alarm: its status becomes empty and Level leaves the
            // normalized list.
            SVAlarms.DisableHi("Level");
            Assert.Equal("", SVAlarms.GetTagAlarmStatus("Level", "Hi"));
            Assert.Empty(SVAlarms.GetAllNormalizedTags());
        }

        [Fact]
        public void AnUnknownAccountOrAMissingAttachmentSendsNothing()
        {
            using SmtpListener listener = new SmtpListener();
            MailSettings(listener);

            // An alias with no settings and an attachment path with no file both return false; so
            // does SendWhatsApp with these settings.
            Assert.False(SVApplications.SendEmail("Other", "ops@example.com", "Report", "Text"));
            Assert.False(SVApplications.SendEmail("Plant", "ops@example.com", "Report", "Text", Path.Combine(folder, "missing.pdf")));
            Assert.False(SVApplications.SendWhatsApp("Plant", "+15550100", "Text"));
            // None of the three calls delivered a mail to the listener.
            Assert.Empty(listener.Mails);
        }

        [Fact]
        public void TheStudioListsALibraryWithItsFunctionsAndTheirHelpTexts()
        {
            PHIFunctionLibraryEditor editor = new PHIFunctionLibraryEditor();

            // The document is built from the library name in the file name under the editor's
            // path.
            PHIFunctionLibraryDocument math = (PHIFunctionLibraryDocument)editor.CreateDocument(Path.Combine(editor.Path, "SVMath.plb"));

            // Signatures match exactly; each element's Code carries its help text.
            PHIFunctionLibraryElement sqrt = Assert.Single(math.FunctionLibraryElements, e => e.Signature == "double Sqrt(double d)");
            Assert.Contains("Phi function library phi math sqrt", sqrt.Code);
            Assert.Contains("double Sqrt(double d)", math.SourceCode);
            // The numeric library's functions are listed only while a project uses it.
            Assert.DoesNotContain(math.FunctionLibraryElements, e => e.Signature.StartsWith("Matrix "));
            // A name no library has gives null.
            Assert.Null(editor.CreateDocument(Path.Combine(editor.Path, "SVNothing.plb")));
        }

        [Fact]
        public void AScriptReadsTheHeaderOfAModbusDriverDocument()
        {
            // The install folder's driver configurations, and a sheet of a Modbus device as the studio saves it.
            Paths.InstallPath = Path.Combine(folder, "install");
            Directory.CreateDirectory(Paths.DriverConfigPath);
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binaries to the folder that holds Directory.Build.props,
            // where the studio's driver configurations are kept.
            while (!File.Exists(Path.Combine(root.FullName, "Directory.Build.props")))
                root = root.Parent;
            File.Copy(Path.Combine(root.FullName, "002_DriverEditor", "DriversConfiguration", "Modbus.json"), Path.Combine(Paths.DriverConfigPath, "Modbus.json"));
            DriverEditor.DriverEditor editor = new DriverEditor.DriverEditor();
            // The editor's factory creates the document; its path is driver, device, then sheet
            // with the editor's extension.
            DriverDocument document = (DriverDocument)editor.DocFactory.Create();
            document.Editor = editor;
            document.Path = Path.Combine(editor.Path, "Modbus", "Device1", "Sheet1." + editor.Extention);
            // These are the values the header checks look for: 1502 among its items, Enable first,
            // and the trigger's switch right before Level.
            document.PropsDocument.Add(new DriverDocumentProperty { Name = "Port", Type = "string", Value = "1502" });
            document.Enable = "TRUE";
            document.IsTriggerRead = true;
            document.TriggerRead = "Level";
            Directory.CreateDirectory(Path.GetDirectoryName(document.Path));
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(DriverDocument)).WriteObject(writer, document);

            // Read only: the functions that change a document save it through WPF's dispatcher, which does not load here.
            List<string> header = DorvaRex.GetDriverHeader("Device1/Sheet1", "Modbus");
            // Enable was saved as "TRUE" and comes back in lower case.
            Assert.Equal("true", header[0]);
            Assert.Contains("1502", header);
            // The read trigger's switch and tag follow the driver's own properties.
            Assert.Equal("true", header[header.IndexOf("Level") - 1]);

            // A configuration under one of the supported driver names finds the same driver's documents.
            File.Copy(Path.Combine(Paths.DriverConfigPath, "Modbus.json"), Path.Combine(Paths.DriverConfigPath, "ModbusTCP.json"));
            // The same configuration under ModbusTCP gives an equal header for the same document
            // path.
            Assert.Equal(header, DorvaRex.GetDriverHeader("Device1/Sheet1", "ModbusTCP"));
        }

        [Fact]
        public void AScriptOpensTheDataWatcherOnThePortTheRuntimeServes()
        {
            // A project as the studio makes it names no port: the runtime serves the gRPC default.
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "project.xml"));
            // The install folder's DataWatcher.exe, here a script that writes the arguments it is started with.
            Paths.InstallPath = Path.Combine(folder, "install");
            Directory.CreateDirectory(Paths.InstallPath);
            string arguments = Path.Combine(folder, "arguments.txt");
            string watcher = Paths.AppendInstallPath("DataWatcher.exe");
            // The script writes a .tmp file and renames it, so the polling loop never reads a
            // half-written file.
            File.WriteAllText(watcher, $"#!/bin/sh\necho \"$@\" > '{arguments}.tmp' && mv '{arguments}.tmp' '{arguments}'\n");
            // SetUnixFileMode makes the script executable; it works only on Unix-like systems.
            File.SetUnixFileMode(watcher, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            SVApplications.OpenDataWatcher();

            // Waits up to 100 polls of 100 ms, 10 s in all, since OpenDataWatcher only starts the
            // process.
            for (int i = 0; i < 100 && !File.Exists(arguments); i++)
                System.Threading.Thread.Sleep(100);
            // Two arguments, address and port, connect the DataWatcher to that runtime (028 App.Application_Startup).
            Assert.Equal("localhost " + ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort, File.ReadAllText(arguments).Trim());
        }

        [Fact]
        public void AScriptListsTheTagsOfADatabaseDocumentAndAppendsOneAsItsEditorBindsThem()
        {
            // A database document as the studio saves it, and a tag its grid bound: the editor's server, the document's group.
            DBEditor editor = new DBEditor();
            DBDocument document = new DBDocument { Editor = editor, Path = Path.Combine(editor.Path, "Tank.db") };
            Directory.CreateDirectory(editor.Path);
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(DBDocument)).WriteObject(writer, document);
            // The Comm value joins the server, "Database/Tank" and "Query1/Level" with COMM_SEP,
            // binding Level to this document as its editor does.
            TagManager.GetITag("Level").Comm.Value = string.Join(CommURI.COMM_SEP, editor.Server, "Database/Tank", "Query1/Level");

            // Tags are found by document name and driver, and listed as manager/tag.
            Assert.Equal(new[] { "Plant/Level" }, DorvaRex.GetDriverTagsList("Tank", "Database"));

            // A tag the script appends is bound to the server the editor's documents and the database engine look for.
            Dictionary<string, string> address = new Dictionary<string, string> { { "Item", "Query1/Copy" } };
            // Maps each tag name to its address fields, here an Item.
            Assert.True(DorvaRex.AppendTags("Tank", "Database", new Dictionary<string, Dictionary<string, string>> { { "Copy", address } }));
            // Parsing Copy's Comm back through CommURI gives the editor's server.
            Assert.Equal(editor.Server, new CommURI(TagManager.GetITag("Copy").Comm.ValueString).Server);
        }

        [Fact]
        public void ALibraryKeepsTheSourceTextItIsSavedWith()
        {
            // The CRLF line ends and the trailing blank line are part of the expected text.
            PHIFunctionLibraryDocument library = new PHIFunctionLibraryDocument { SourceCode = "int twice(int a)\r\n{return 2 * a;};\r\n\r\n" };
            DataContractSerializer serializer = new DataContractSerializer(typeof(PHIFunctionLibraryDocument));
            using MemoryStream stream = new MemoryStream();
            serializer.WriteObject(stream, library);
            stream.Position = 0;

            PHIFunctionLibraryDocument read = (PHIFunctionLibraryDocument)serializer.ReadObject(stream);
            Assert.Equal("int twice(int a)\r\n{return 2 * a;};\r\n\r\n", read.SourceCode);
        }

        [Fact]
        public void AJsonObjectWithANullValueGivesAllItsProperties()
        {
            // The null value still yields a key; Unit's value is not checked.
            Dictionary<string, string> values = SVIntegration.JsonParseToDictionary("{\"Level\":16,\"Unit\":null,\"Name\":\"Tank\"}");

            // Keys come back in the order they appear in the JSON.
            Assert.Equal(new[] { "Level", "Unit", "Name" }, values.Keys);
            Assert.Equal("Tank", values["Name"]);
        }
    }
}
