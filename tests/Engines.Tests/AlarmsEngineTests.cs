using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using AlarmsEditor;
using AlarmsEngine;
using ConfigSuite.ProjectSettings;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Npgsql;
using Xunit;
using Program = ConfigSuite.RuntimeConfiguration.Program;

namespace Engines.Tests
{
    /// <summary>
    /// The runtime's alarms engine (025's AEngine): an alarm document saved in the project (024's ADocument) keeps
    /// the history of a tag's alarm in the project's daily files or in a database connection of the project, the
    /// PostgreSQL that .ci/services starts (KERNEL_TEST_* settings); the engine is run as the runtime runs it. Each test has its own project folder and
    /// table suffix.
    /// </summary>
    [Collection("TagManager")]
    public class AlarmsEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "alarmsengine-" + Guid.NewGuid().ToString("N"));

        private readonly string suffix = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

        private readonly string projectPath = Paths.ProjectPath;

        private readonly AEngine engine = new AEngine();

        public AlarmsEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            Program.IsRuntime = true;
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
            // The positional settings of a connection: connection string, data source, provider, use of the
            // database name, table suffix.
            ProjectSettingsHandler.DataBaseConnections = new Dictionary<string, List<string>>
            {
                ["PostgreSQL"] = new List<string> { ConnectionString, "PostgreSQL", "PostgresSQL", "false", suffix },
            };
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
        }

        public void Dispose()
        {
            engine.Stop();
            Run($"DROP TABLE IF EXISTS alr_Plant_{suffix}");
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
            ProjectSettingsHandler.CloseProjectSettings(false);
            Program.IsRuntime = false;
            Paths.ProjectPath = projectPath;
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // The runtime log (RuntimeLogger, in the project's Logs folder) is written in the background.
            }
        }

        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        private static string ConnectionString =>
            $"Host=127.0.0.1;Port={Setting("KERNEL_TEST_PG_PORT", "5432")};Database={Setting("KERNEL_TEST_DB_NAME", "kernel_test")};" +
            $"Username={Setting("KERNEL_TEST_DB_USER", "kernel_test")};Password={Setting("KERNEL_TEST_DB_PASSWORD", "kernel_test")}";

        private static object Run(string sql)
        {
            using NpgsqlConnection connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            using NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            return command.ExecuteScalar();
        }

        /// <summary>
        /// The alarm document as the studio saves it in the project: the tag's alarm kinds, kept in the project's
        /// files or in the database.
        /// </summary>
        private static void SaveDocument(string name, string tag, AlarmFields fields, AlarmHistSaveType saveType)
        {
            AEditor editor = new AEditor();
            ADocument document = new ADocument { Editor = editor, Path = Path.Combine(editor.Path, name + ".alm") };
            document.AlarmType = (int)saveType;
            document.DatabaseConnection = "PostgreSQL";
            document.Alarms.Add(new AlarmItem { Tag = tag, Fields = fields, Days = 1 });
            // Written as AbstractDocument.Save writes it (Save itself reaches WPF's dispatcher and dialogs).
            Directory.CreateDirectory(editor.Path);
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(ADocument)).WriteObject(writer, document);
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
        }

        private AlarmHistItem[] History(DateTime start) => Rows(start, AlarmFields.Hi);

        [Theory]
        [InlineData(AlarmHistSaveType.database)]
        [InlineData(AlarmHistSaveType.file)]
        public void ATagCrossingItsLimitRaisesAnAlarmThatIsAcknowledgedAndKeptInItsHistory(AlarmHistSaveType saveType)
        {
            SaveDocument("Plant", "Level", AlarmFields.Hi, saveType);
            TagManager.CreateTag("Tags", "Level", "Float");
            TagManager.EnableHi("Level", 10);
            ITag level = TagManager.GetITag("Level");
            DateTime start = DateTime.Now.AddMinutes(-1);

            engine.Run(EngType.Threaded);
            level.Value.Value = 16.0;
            WaitFor(() => History(start).Length == 1);
            TagManager.Ack("Level", new List<string> { "Hi" });
            WaitFor(() => History(start).Length == 2);

            AlarmHistItem[] rows = History(start).OrderBy(r => r.AlarmStateEnum).ToArray();
            Assert.Equal(2, rows.Length);
            Assert.Equal(EnumAlarmState.Active, rows[0].AlarmStateEnum);
            Assert.Null(rows[0].AckTimeDate);
            Assert.Equal(EnumAlarmState.ActiveAck, rows[1].AlarmStateEnum);
            Assert.NotNull(rows[1].AckTimeDate);
            Assert.All(rows, r => Assert.Equal("Level", r.TagName));
        }

        [Fact]
        public void SwitchingAnAlarmKindOnRecordsTheTagsActiveMonitoredAlarmsOfTheirKind()
        {
            // The document named after the tags' manager, whose configuration a script's switch updates; the
            // tag is already in its LoLo alarm when the engine starts, so no change of state records it.
            SaveDocument("Tags", "Level", AlarmFields.LoLo, AlarmHistSaveType.file);
            TagManager.CreateTag("Tags", "Level", "Float");
            TagManager.EnableLoLo("Level", 5);
            DateTime start = DateTime.Now.AddMinutes(-1);
            engine.Run(EngType.Threaded);
            WaitFor(() => engine.IsRunning);

            TagManager.EnableHi("Level", 100);

            WaitFor(() => Rows(start, AlarmFields.LoLo).Length == 1);
            AlarmHistItem row = Assert.Single(Rows(start, AlarmFields.LoLo));
            Assert.Equal(EnumAlarmState.Active, row.AlarmStateEnum);
            Assert.Empty(Rows(start, AlarmFields.Hi));
        }

        private AlarmHistItem[] Rows(DateTime start, AlarmFields field) =>
            engine.getAlarmHistoryItems(new List<Tuple<string, AlarmFields>> { Tuple.Create("Level", field) },
                start, DateTime.Now.AddMinutes(1), new AlarmHistFilter(100));

        [Fact]
        public void MergingTheOtherServersAlarmsKeepsTheDailyFilesHistoryWhenItHoldsABlankLine()
        {
            // A day's file with a blank line in it (as the studio's merge of orphan files joins them) and the
            // standby server's copy of the same day, holding one more alarm.
            DateTime day = DateTime.Today.AddHours(8);
            string daily = Path.Combine(Paths.AlarmsPath, "PLANT_" + day.ToString("yyyyMMdd") + ".ALR");
            string active = new AlarmEngItem { TagName = "Level", AlarmStateEnum = EnumAlarmState.Active, Type = "Hi", GroupString = "Plant", StartTimeDate = day }.Serialize();
            string standby = new AlarmEngItem { TagName = "Level", AlarmStateEnum = EnumAlarmState.ActiveAck, Type = "Hi", GroupString = "Plant", StartTimeDate = day.AddMinutes(1) }.Serialize();
            File.WriteAllText(daily, active + "\n\n");
            File.WriteAllText(daily + "_redundancy", standby + "\n");

            new AlarmManager().ProcessAlarmHistoryRedundancyFileMerge();

            Assert.Equal(new[] { active, standby }, File.ReadAllLines(daily));
            Assert.False(File.Exists(daily + "_redundancy"));
        }

        [Fact]
        public void AnAlarmOnAListOfTagsIsNoLongerMonitoredOnceRemoved()
        {
            // An alarm whose tag is a list written "A, B", as the engine removes it when its document switches it off.
            AlarmManager manager = new AlarmManager();
            AlarmItem item = new AlarmItem { Tag = "Level, Pressure", Fields = AlarmFields.Hi, Group = "Plant", Days = 1 };
            manager.AddAlarmItem(item);
            Assert.True(manager.IsTagMonitored("Level,Pressure"));

            manager.RemoveAlarmItem(item);

            Assert.False(manager.IsTagMonitored("Level,Pressure"));
        }
    }
}
