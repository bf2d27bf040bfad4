/*
 * Exercises DBDocument and DBQuery from DatabaseEditor against live PostgreSQL and MariaDB
 * servers, each theory running once per entry in Servers. A test calls CreateTable to make and
 * fill a randomly named table over a raw provider connection. It then builds a document with
 * Document and a table query with TableQuery and checks what the document reads back; Dispose
 * drops the table. The last two tests need no server: they cover renaming queries and checking the
 * enable expression.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DatabaseEditor;
using Kernel.Messages;
using MySqlConnector;
using Npgsql;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// The database document (001) runs its queries on the provider chosen, against the PostgreSQL and
    /// MariaDB servers that .ci/services starts for the Kernel tests (KERNEL_TEST_* settings, same
    /// defaults). Each test fills a table of its own and drops it.
    /// </summary>
    public class DatabaseEditorTests : IDisposable
    {
        /// <summary>
        /// Each name feeds one run of every Theory below, and the same string picks the provider in
        /// ConnectionString, Connect and Document.
        /// </summary>
        public static TheoryData<string> Servers => new TheoryData<string> { "PostgreSQL", "MariaDB" };

        /// <summary>
        /// Ten hex characters from a new Guid give every test instance its own table, so runs
        /// against the same database do not meet.
        /// </summary>
        private readonly string table = "dbdoc_" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Stays null until CreateTable runs, so Dispose drops a table only for tests that made
        /// one.
        /// </summary>
        private string server;

        /// <summary>
        /// The fallback applies only when the variable is unset; a variable set to an empty value
        /// is used as it is.
        /// </summary>
        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        private static string ConnectionString(string server)
        {
            string db = Setting("KERNEL_TEST_DB_NAME", "kernel_test");
            string user = Setting("KERNEL_TEST_DB_USER", "kernel_test");
            string password = Setting("KERNEL_TEST_DB_PASSWORD", "kernel_test");
            // The providers use different keywords: Npgsql takes Host and Username, MySqlConnector
            // takes Server and User ID.
            return server == "PostgreSQL"
                ? $"Host=127.0.0.1;Port={Setting("KERNEL_TEST_PG_PORT", "5432")};Database={db};Username={user};Password={password}"
                : $"Server=127.0.0.1;Port={Setting("KERNEL_TEST_MYSQL_PORT", "3306")};Database={db};User ID={user};Password={password}";
        }

        private static IDbConnection Connect(string server)
        {
            IDbConnection connection = server == "PostgreSQL"
                ? new NpgsqlConnection(ConnectionString(server))
                : new MySqlConnection(ConnectionString(server));
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Opens a fresh connection for each statement and disposes it afterwards.
        /// </summary>
        private static void Run(string server, string sql)
        {
            using IDbConnection connection = Connect(server);
            using IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// A table of three rows made behind the document's back.
        /// </summary>
        private void CreateTable(string server)
        {
            // Recorded before the CREATE, so Dispose still tries to drop the table if a later
            // statement fails.
            this.server = server;
            Run(server, $"CREATE TABLE {table} (tagkey VARCHAR(40), tagvalue INTEGER)");
            Run(server, $"INSERT INTO {table} (tagkey, tagvalue) VALUES ('Pump1', 1), ('Pump2', 2), ('Valve7', 7)");
        }

        public void Dispose()
        {
            // IF EXISTS keeps Dispose from failing when the CREATE never went through.
            if (server != null)
                Run(server, $"DROP TABLE IF EXISTS {table}");
        }

        /// <summary>
        /// A document set up as the view sets it: the provider chosen and its connection string.
        /// </summary>
        private static DBDocument Document(string server)
        {
            DBDocument doc = new DBDocument();
            doc.SelectedProvider = server == "PostgreSQL" ? DBProvider.PostgresSQL : DBProvider.MySQL;
            doc.ConnectionString = ConnectionString(server);
            return doc;
        }

        private static DBQuery TableQuery(DBDocument doc, string table)
        {
            DBQuery query = new DBQuery(doc) { Name = "Query1" };
            doc.AddQuery(query);
            query.Table = table;
            // tagkey is the column whose values GetKeys returns in the tests below.
            query.ConfigColumn1 = "tagkey";
            return query;
        }

        [Theory]
        [MemberData(nameof(Servers))]
        public void TableQueryReadsTheKeyOfEveryRow(string server)
        {
            CreateTable(server);
            DBDocument doc = Document(server);

            // Row order is not guaranteed, so the keys are sorted before the comparison.
            string[] keys = TableQuery(doc, table).GetKeys();

            Assert.Equal(new[] { "Pump1", "Pump2", "Valve7" }, keys.OrderBy(k => k).ToArray());
        }

        [Theory]
        [MemberData(nameof(Servers))]
        public void DocumentListsItsTablesAndAQueryItsColumns(string server)
        {
            CreateTable(server);
            DBDocument doc = Document(server);

            // Tables may list other tables in the database too, so only this one is required.
            Assert.Contains(table, doc.Tables);
            // The columns are compared in the order the table was created with, not sorted.
            Assert.Equal(new[] { "tagkey", "tagvalue" }, TableQuery(doc, table).DBColumns);
        }

        [Theory]
        [MemberData(nameof(Servers))]
        public void FreeQueryRunsAsGivenAndAFailedOneReadsNothing(string server)
        {
            CreateTable(server);
            DBDocument doc = Document(server);
            DBQuery query = TableQuery(doc, table);
            // Outside table mode, GetKeys runs SQLQuery as written.
            query.IsTableQuery = false;

            // A query on a missing table yields an empty array instead of an exception.
            query.SQLQuery = "SELECT tagkey FROM missing_" + table;
            Assert.Empty(query.GetKeys());

            // tagvalue > 1 keeps Pump2 (2) and Valve7 (7) and drops Pump1 (1).
            query.SQLQuery = $"SELECT tagkey FROM {table} WHERE tagvalue > 1";
            Assert.Equal(new[] { "Pump2", "Valve7" }, query.GetKeys().OrderBy(k => k).ToArray());
        }
        [Fact]
        public void RenamedQueryIsListedOnceUnderItsNewName()
        {
            DBDocument doc = new DBDocument();
            DBQuery query = new DBQuery(doc) { Name = "Query1" };
            doc.AddQuery(query);
            doc.AddQuery(new DBQuery(doc) { Name = "Query2" });

            // Queries is keyed by name; the rename replaces Query1's key, so there are still two
            // entries.
            doc.RenameQuery(query, "Pumps");
            Assert.Equal(new[] { "Pumps", "Query2" }, doc.Queries.Keys.OrderBy(k => k).ToArray());

            // A name in use is refused.
            doc.RenameQuery(query, "Query2");
            // The keys and the query's own Name are both left as they were.
            Assert.Equal(new[] { "Pumps", "Query2" }, doc.Queries.Keys.OrderBy(k => k).ToArray());
            Assert.Equal("Pumps", query.Name);
        }

        [Fact]
        public void QuickValidationCompilesTheEnableLogic()
        {
            DBEditor editor = new DBEditor();
            // Path places the document in the editor's folder, and the Enable value TRUE is a
            // valid expression.
            DBDocument doc = new DBDocument { Editor = editor, Path = System.IO.Path.Combine(editor.Path, "Plant.db"), Enable = "TRUE" };
            doc.AddQuery(new DBQuery(doc) { Name = "Query1" });
            List<MessageData> errors = new List<MessageData>();

            // errors is passed by ref and collects messages; it must stay empty when validation
            // passes.
            bool valid = doc.Validate(ref errors, false);
            Assert.Empty(errors.Select(e => e.m_sMessage));
            Assert.True(valid);

            // "1 +" lacks its second operand, so it cannot compile.
            doc.Enable = "1 +";
            // The same errors list is reused; it was empty before, so whatever is in it now comes
            // from this check.
            Assert.False(doc.Validate(ref errors, false));
            Assert.NotEmpty(errors);
        }
    }
}
