using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using DatabaseEditor;
using DatabaseEngine;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Npgsql;
using Xunit;
using Program = ConfigSuite.RuntimeConfiguration.Program;

// The document's library (its enable expressions, compiled at run time) imports the function library and the
// language editor, installed beside the program; on Linux the compiler references the test host's assemblies,
// so these stand in for them.
namespace ZentaDex.Libs
{
    internal static class DatabaseEngineTestsLibrary
    {
    }
}

namespace LanguageEditor
{
    internal static class DatabaseEngineTestsLanguage
    {
    }
}

namespace Engines.Tests
{
    /// <summary>
    /// The runtime's database engine: a database document saved in the project (001's DBDocument, a table
    /// query on a table of the PostgreSQL that .ci/services starts, KERNEL_TEST_* settings) and the tags bound
    /// to its query and keys; the engine is created and run as the runtime runs it and fills the tags, or
    /// writes them back. Each test makes its own project folder and table.
    /// </summary>
    [Collection("TagManager")]
    public class DatabaseEngineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dbengine-" + Guid.NewGuid().ToString("N"));

        private readonly string table = "dbengine_" + Guid.NewGuid().ToString("N").Substring(0, 10);

        private readonly string projectPath = Paths.ProjectPath;

        private readonly DBEngine engine = new DBEngine();

        public DatabaseEngineTests()
        {
            Directory.CreateDirectory(folder);
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
            Program.IsRuntime = true;
            TagManager.Reset();
            TagManager.CreateManager("Tags", false).FilePath = Path.Combine(folder, "Tags.tg");
            Run($"CREATE TABLE {table} (tagkey VARCHAR(40), tagvalue INTEGER)");
            Run($"INSERT INTO {table} (tagkey, tagvalue) VALUES ('Pump1', 11), ('Pump2', 22)");
        }

        public void Dispose()
        {
            engine.Stop();
            Run($"DROP TABLE IF EXISTS {table}");
            Thread.Sleep(500); // lets the engine's cycle under way end: after the reset it would reload the stopped engine
            TagManager.Reset();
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
        /// The document as the studio saves it in the project: PostgreSQL, one table query on the key and value columns.
        /// </summary>
        private DBDocument SaveDocument(string name, Actions action, string enable = "TRUE")
        {
            DBEditor editor = new DBEditor();
            DBDocument document = new DBDocument { Editor = editor, Path = Path.Combine(editor.Path, name + ".db") };
            document.SelectedProvider = DBProvider.PostgresSQL;
            document.ConnectionString = ConnectionString;
            document.Action = action;
            document.Enable = enable;
            DBQuery query = new DBQuery(document) { Name = "Query1" };
            document.AddQuery(query);
            query.Table = table;
            query.ConfigColumn1 = "tagkey";
            query.ConfigColumn2 = "tagvalue";
            // Written as AbstractDocument.Save writes it (Save itself reaches WPF's dispatcher and dialogs).
            Directory.CreateDirectory(editor.Path);
            using (FileStream stream = File.Create(document.Path))
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(stream))
                new DataContractSerializer(typeof(DBDocument)).WriteObject(writer, document);
            return document;
        }

        /// <summary>
        /// A tag bound as the document's grid binds it: its editor's server, the document's group, "query/key".
        /// </summary>
        private static ITag BoundTag(string name, string group, string item)
        {
            TagManager.CreateTag("Tags", name, "Integer");
            ITag tag = TagManager.GetITag(name);
            tag.Comm.Value = string.Join(CommURI.COMM_SEP, new DBEditor().Server, group, item);
            return tag;
        }

        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(100);
        }

        private int RowValue(string key) => (int)Run($"SELECT tagvalue FROM {table} WHERE tagkey = '{key}'");

        [Fact]
        public void ReadDocumentFillsItsTagsFromItsQuery()
        {
            SaveDocument("Plant", Actions.Read);
            ITag pump1 = BoundTag("Pump1", @"Database\Plant", "Query1/Pump1");
            // The grid's group may hold either separator.
            ITag pump2 = BoundTag("Pump2", "Database/Plant", "Query1/Pump2");

            engine.Run(EngType.Threaded);
            WaitFor(() => pump1.Value.ValueInt == 11 && pump2.Value.ValueInt == 22);

            Assert.Equal(11, pump1.Value.ValueInt);
            Assert.Equal(22, pump2.Value.ValueInt);
        }

        [Fact]
        public void ReadDocumentKeepsTheDatabaseValueAndADisabledDocumentReadsNothing()
        {
            SaveDocument("Plant", Actions.Read);
            SaveDocument("Spare", Actions.Read, enable: "FALSE");
            ITag pump1 = BoundTag("Pump1", @"Database\Plant", "Query1/Pump1");
            ITag spare = BoundTag("Spare", @"Database\Spare", "Query1/Pump2");
            engine.Run(EngType.Threaded);
            WaitFor(() => pump1.Value.ValueInt == 11);

            // Changed elsewhere, the tag of a reading document is not written: the next read restores it.
            pump1.Value.Value = 99;
            WaitFor(() => pump1.Value.ValueInt == 11);

            Assert.Equal(11, pump1.Value.ValueInt);
            Assert.Equal(11, RowValue("Pump1"));
            Assert.Equal(0, spare.Value.ValueInt);
        }

        [Fact]
        public void WriteDocumentWritesTheTagChangedElsewhereThroughItsQuery()
        {
            SaveDocument("Plant", Actions.Write);
            ITag pump1 = BoundTag("Pump1", @"Database\Plant", "Query1/Pump1");
            engine.Run(EngType.Threaded);

            pump1.Value.Value = 42;
            WaitFor(() => RowValue("Pump1") == 42);

            Assert.Equal(42, RowValue("Pump1"));
            Assert.Equal(22, RowValue("Pump2"));
        }
    }
}
