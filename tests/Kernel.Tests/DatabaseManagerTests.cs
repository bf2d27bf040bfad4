/*
 * Runs DatabaseManager against live PostgreSQL and MariaDB servers using alarm history and goal
 * history tables. The constructor creates a new project settings file and registers three named
 * connections, each with a table suffix unique to this test instance. Open builds a manager for
 * one connection, records it and creates the alarm table, named from the prefix, an underscore and
 * that suffix. Dispose drops that table through each recorded manager, closes it, then closes the
 * settings and deletes the file. Theories run once per server. The facts use a connection with a
 * wrong password to check that failures are reported rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ConfigSuite.ProjectSettings;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// DatabaseManager against the PostgreSQL and MariaDB servers that .ci/services starts on
    /// 127.0.0.1. The settings come from KERNEL_TEST_* variables with the defaults of .ci/services.
    /// Each test works on tables of its own (a fresh suffix) and drops them afterwards.
    /// </summary>
    [Collection("ProjectSettingsHandler")]
    public class DatabaseManagerTests : IDisposable
    {
        /// <summary>
        /// With the suffix this gives the alarm table name, e.g. "alarms" + "_" + "t0123456789" is
        /// "alarms_t0123456789", which ReadAlarm and DropTable are given directly.
        /// </summary>
        private const string Prefix = "alarms";

        /// <summary>
        /// The settings file path is unique per test instance, and Dispose deletes it.
        /// </summary>
        private readonly string _file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dbm-" + Guid.NewGuid().ToString("N") + ".xml");

        /// <summary>
        /// "t" plus the first 10 hex digits of a GUID gives an 11-character suffix that starts with
        /// a letter whatever the GUID begins with. It goes into every table name and into each
        /// connection's fifth setting.
        /// </summary>
        private readonly string _suffix = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Only managers for reachable servers are added, so Dispose never drops or closes through
        /// the WrongPassword managers.
        /// </summary>
        private readonly List<DatabaseManager> _managers = new List<DatabaseManager>();

        /// <summary>
        /// Each value must be a key of DataBaseConnections, since it is passed both as the
        /// connection name and as the server argument of CreateTable and SaveItem.
        /// </summary>
        public static TheoryData<string> Servers => new TheoryData<string> { "PostgreSQL", "MariaDB" };

        /// <summary>
        /// The ?? operator only replaces null, so a variable that is set but empty stays empty
        /// instead of taking the fallback.
        /// </summary>
        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        public DatabaseManagerTests()
        {
            string db = Setting("KERNEL_TEST_DB_NAME", "kernel_test");
            string user = Setting("KERNEL_TEST_DB_USER", "kernel_test");
            string password = Setting("KERNEL_TEST_DB_PASSWORD", "kernel_test");
            string pgPort = Setting("KERNEL_TEST_PG_PORT", "5432");
            string myPort = Setting("KERNEL_TEST_MYSQL_PORT", "3306");

            // The "not-" prefix on the third connection's password keeps it different from the
            // real password, whatever the variable holds.
            ProjectSettingsHandler.newProjectSettings(_file);
            // The positional settings of a connection: connection string, data source, provider,
            // use of the database name, table suffix.
            ProjectSettingsHandler.DataBaseConnections = new Dictionary<string, List<string>>
            {
                ["PostgreSQL"] = new List<string> { $"Host=127.0.0.1;Port={pgPort};Database={db};Username={user};Password={password}", "PostgreSQL", "PostgresSQL", "false", _suffix },
                ["MariaDB"] = new List<string> { $"Server=127.0.0.1;Port={myPort};Database={db};User ID={user};Password={password}", "MySQL", "MySQL", "false", _suffix },
                ["WrongPassword"] = new List<string> { $"Host=127.0.0.1;Port={pgPort};Database={db};Username={user};Password=not-{password}", "PostgreSQL", "PostgresSQL", "false", _suffix },
            };
        }

        public void Dispose()
        {
            // Each recorded manager drops the alarm table name even if its test never created that
            // table. The goal test adds its manager here too.
            foreach (DatabaseManager manager in _managers)
            {
                manager.DropTable(Prefix + "_" + _suffix);
                manager.Close();
            }

            ProjectSettingsHandler.CloseProjectSettings(false);
            System.IO.File.Delete(_file);
        }

        /// <summary>
        /// Creating the table here gives each theory an empty table, so row counts and ids start
        /// fresh.
        /// </summary>
        private DatabaseManager Open(string server)
        {
            var manager = new DatabaseManager(server);
            _managers.Add(manager);
            manager.CreateTable(AlarmColumns(), Prefix, server);
            return manager;
        }

        /// <summary>
        /// The columns of an alarm history table, as the alarm engine creates it.
        /// </summary>
        private static List<DataBaseItems> AlarmColumns() => new List<DataBaseItems>
        {
            new DataBaseItems("tagName", "", "VARCHAR", DbType.String),
            new DataBaseItems("alarmState", "", "INTEGER", DbType.Int32),
            new DataBaseItems("lastAlarmState", "", "INTEGER", DbType.Int32),
            new DataBaseItems("type", "", "VARCHAR", DbType.String),
            new DataBaseItems("priorityInt", "", "INTEGER", DbType.Int32),
            new DataBaseItems("messageString", "", "VARCHAR", DbType.String),
            new DataBaseItems("groupString", "", "VARCHAR", DbType.String),
            new DataBaseItems("ts", "", "DECIMAL", DbType.Decimal),
            new DataBaseItems("ackTimeDate", "", "DECIMAL", DbType.Decimal),
            new DataBaseItems("returnTimeDate", "", "DECIMAL", DbType.Decimal),
            new DataBaseItems("tagDescription", "", "VARCHAR", DbType.String),
            new DataBaseItems("tagValue", "", "VARCHAR", DbType.String),
            new DataBaseItems("commentary", "", "VARCHAR", DbType.String),
        };

        /// <summary>
        /// The ts column stores UTC ticks of start. The apostrophes in the tag name, message and
        /// description check that quoting survives the round trip.
        /// </summary>
        private static List<DataBaseItems> AlarmRow(string tagName, AlarmFields type, int priority, string message, DateTime start) => new List<DataBaseItems>
        {
            new DataBaseItems("tagName", tagName, "VARCHAR", DbType.String),
            new DataBaseItems("alarmState", (int)EnumAlarmState.Active, "INTEGER", DbType.Int32),
            new DataBaseItems("lastAlarmState", 0, "INTEGER", DbType.Int32),
            new DataBaseItems("type", type.ToString(), "VARCHAR", DbType.String),
            new DataBaseItems("priorityInt", priority, "INTEGER", DbType.Int32),
            new DataBaseItems("messageString", message, "VARCHAR", DbType.String),
            new DataBaseItems("groupString", "Area 1", "VARCHAR", DbType.String),
            new DataBaseItems("ts", start.ToUniversalTime().Ticks, "DECIMAL", DbType.Decimal),
            new DataBaseItems("ackTimeDate", 0L, "DECIMAL", DbType.Decimal),
            new DataBaseItems("returnTimeDate", 0L, "DECIMAL", DbType.Decimal),
            new DataBaseItems("tagDescription", "Level of tank 'A'", "VARCHAR", DbType.String),
            new DataBaseItems("tagValue", "42.5", "VARCHAR", DbType.String),
            new DataBaseItems("commentary", "", "VARCHAR", DbType.String),
        };

        [Theory]
        [MemberData(nameof(Servers))]
        public void AlarmRowIsWrittenAndReadBack(string server)
        {
            DatabaseManager manager = Open(server);
            // A Local kind makes ToUniversalTime in AlarmRow shift by the machine's offset, so the
            // later check on local ticks proves that ReadAlarm converts back.
            var start = new DateTime(2026, 3, 4, 10, 20, 30, DateTimeKind.Local);

            Assert.True(manager.SaveItem("", AlarmRow("Pump'1", AlarmFields.Hi, 2, "It's high", start), Prefix, server));

            // Asserted fields sit one past their AlarmColumns position: tagName 0 → 1, type 3 → 4,
            // priority 4 → 5, message 5 → 6, ts 7 → 8, description 10 → 11.
            List<object[]> rows = manager.ReadAlarm(Prefix + "_" + _suffix, null, null, true);
            object[] row = Assert.Single(rows);
            Assert.Equal("Pump'1", row[1]);
            Assert.Equal(AlarmFields.Hi.ToString(), row[4]);
            Assert.Equal(2, row[5]);
            Assert.Equal("It's high", row[6]);
            // ts was saved as UTC ticks, so equality with local start.Ticks holds only after
            // ReadAlarm converts the value back to local time.
            Assert.Equal(start.Ticks, row[8]);
            Assert.Equal("Level of tank 'A'", row[11]);
        }

        [Theory]
        [MemberData(nameof(Servers))]
        public void AlarmHistFilterSelectsTagsPriorityAndPage(string server)
        {
            DatabaseManager manager = Open(server);
            var start = new DateTime(2026, 3, 4, 10, 0, 0, DateTimeKind.Local);
            manager.SaveItem("", AlarmRow("Pump'1", AlarmFields.Hi, 1, "first", start), Prefix, server);
            manager.SaveItem("", AlarmRow("Pump'1", AlarmFields.Hi, 2, "second", start.AddMinutes(1)), Prefix, server);
            manager.SaveItem("", AlarmRow("Valve", AlarmFields.Hi, 1, "third", start.AddMinutes(2)), Prefix, server);
            manager.SaveItem("", AlarmRow("Valve", AlarmFields.Lo, 1, "fourth", start.AddMinutes(3)), Prefix, server);
            manager.SaveItem("", AlarmRow("Motor", AlarmFields.Hi, 1, "late", start.AddHours(2)), Prefix, server);
            // "pump'1" differs in case from the saved "Pump'1" yet still selects "first", so tag
            // matching is expected to ignore case. Motor is listed so that "late" is excluded only
            // by the time window.
            var items = new List<Tuple<string, AlarmFields>>
            {
                Tuple.Create("pump'1", AlarmFields.Hi),
                Tuple.Create("Valve", AlarmFields.Hi),
                Tuple.Create("Motor", AlarmFields.Hi),
            };

            var filter = new AlarmHistFilter(10);
            // Restricting priority to 1 drops "second" (priority 2) even though its tag and type
            // match.
            filter.Filters["Priority"] = new List<object> { 1 };
            // The window runs from one minute before start to one hour after it, so "late", at
            // start plus two hours, falls outside it.
            List<object[]> page = manager.ReadAlarm(Prefix + "_" + _suffix, items, start.AddMinutes(-1), start.AddHours(1), true, filter);
            // Newest first: tag, type and priority pick "third" and "first"; "second" has
            // priority 2, "fourth" is a Lo alarm, "late" is after the end.
            Assert.Equal(new[] { "third", "first" }, page.ConvertAll(r => (string)r[6]));

            // With limit 1 and offset 1 the newest match "third" is skipped and only "first" is
            // returned.
            filter.Limit = 1;
            filter.Offset = 1;
            page = manager.ReadAlarm(Prefix + "_" + _suffix, items, start.AddMinutes(-1), start.AddHours(1), true, filter);
            Assert.Equal(new[] { "first" }, page.ConvertAll(r => (string)r[6]));
        }

        [Fact]
        public void WrongPasswordSavesNothingAndReportsTheError()
        {
            // This manager is not added to _managers, so Dispose never calls DropTable or Close on
            // it.
            var manager = new DatabaseManager("WrongPassword");

            // The failed connection shows up as a false return and a non-empty ConnectionError,
            // not an exception.
            Assert.False(manager.SaveItem("", AlarmRow("Pump", AlarmFields.Hi, 1, "x", DateTime.Now), Prefix, "WrongPassword"));
            Assert.False(string.IsNullOrEmpty(manager.ConnectionError));
        }

        [Fact]
        public void TruncateAndRenameWithoutAConnectionReturnQuietly()
        {
            // The goal editor's clear history (NewGoalDlg) and the alarm editor's rename of an old
            // table (ADocument.TryRenameOldTable), while no connection can be made.
            var manager = new DatabaseManager("WrongPassword");

            // Record.Exception returns null when the delegate completes without throwing, which
            // the asserts below rely on.
            Exception truncate = Record.Exception(() => manager.TruncateTable(Prefix + "_" + _suffix));
            Exception rename = Record.Exception(() => manager.RenameTable(Prefix, "", _suffix));

            Assert.Null(truncate);
            Assert.Null(rename);
            Assert.False(string.IsNullOrEmpty(manager.ConnectionError));
        }

        [Theory]
        [MemberData(nameof(Servers))]
        public void GoalHistoryInsertReturnsTheNewRowsId(string server)
        {
            string table = "rbs_" + _suffix + "GoalHistory";
            var manager = new DatabaseManager(server);
            _managers.Add(manager);
            // Unlike Open, this test connects explicitly before CreateTable and fails at once if
            // the server is unreachable.
            Assert.True(manager.TryConnect(3));
            manager.CreateTable(table, new DataBaseItems("id", "", "INTEGER", DbType.Int32, true, true), "", new List<DataBaseItems>
            {
                new DataBaseItems("goalId", "", "VARCHAR", DbType.String),
                new DataBaseItems("timestamp", "", "VARCHAR", DbType.String),
                new DataBaseItems("ticks", "", "BIGINT", DbType.Int64),
                new DataBaseItems("isSuccessful", "", "Boolean", DbType.Boolean),
            });
            try
            {
                int first = manager.InsertGoalHistories(table, "Goal1", "2026-03-04 10:00:00", 1L, true);
                int second = manager.InsertGoalHistories(table, "Goal1", "2026-03-04 10:01:00", 2L, false);

                // The table is new and its id column is declared with the two true flags, so the
                // inserts are expected to get generated ids 1 and 2 in order.
                Assert.Equal((1, 2), (first, second));
            }
            finally
            {
                // Dispose only names the alarm table, so the goal table is dropped here, and the
                // finally block does this even when an assertion fails.
                manager.DropTable(table);
            }
        }
    }
}
