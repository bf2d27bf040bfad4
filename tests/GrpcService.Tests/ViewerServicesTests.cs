/*
 * Tests the viewer and studio services of the runtime (security, database and logging) through the
 * shared gRPC server and the Kernel's client helpers. The constructor starts the server and
 * creates project settings in a unique temp folder. Dispose clears ViewerTagManager.IsRunning,
 * closes the settings and deletes the folder. The login test writes a user into the settings and
 * reloads them. The database test needs a reachable PostgreSQL server whose connection details
 * come from environment variables, with defaults. The logger test logs a unique message and finds
 * it again through the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using Npgsql;
using Xunit;

namespace GrpcService.Tests
{
    /// <summary>
    /// The services a viewer and the studio call on the runtime (Security, Dbconnection, Logger),
    /// through the runtime's server started by Program.Main and the Kernel's own client helpers.
    /// </summary>
    [Collection("GrpcServer")]
    public class ViewerServicesTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "viewerservices-" + Guid.NewGuid().ToString("N"));

        public ViewerServicesTests()
        {
            GrpcServerTests.StartServer();
            Directory.CreateDirectory(folder);
            ProjectSettingsHandler.newProjectSettings(Path.Combine(folder, "Project.xml"));
        }

        public void Dispose()
        {
            ViewerTagManager.IsRunning = false;
            ProjectSettingsHandler.CloseProjectSettings(false);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AViewerLoginChecksTheProjectUserThroughGetAllUsers()
        {
            string file = Path.Combine(folder, "Project.xml");
            // The profile is added before the user, so the user's profile list has an entry to
            // take.
            ProjectSettingsHandler.CurrentProjectSetting.AddNewProfile(new Profile("Operators"));
            var user = new User("Bob", "bob", "Garden42");
            // The user's active profile is the first one in its own profile list.
            user.UserProfile = user.ListOfUserProfiles[0];
            ProjectSettingsHandler.CurrentProjectSetting.AddNewUser(user);
            // The settings are saved and then reloaded from the file, so the login checks the user
            // as stored on disk.
            ProjectSettingsHandler.saveProjectSettings();
            SecurityHandler.init();
            Assert.True(ProjectSettingsHandler.initProjectSettings(file));
            // Failed-attempt counts from earlier logins are cleared so they cannot affect this
            // test's results.
            SecurityHandler.ResetFailedAttempts();
            try
            {
                // In the viewer the users come from the runtime (SecurityHandler.TryGetUser).
                ViewerTagManager.IsRunning = true;
                Assert.Equal(LoginError.SUCCESS, SecurityHandler.Login("bob", "Garden42", null, null, false));
                // A password that differs only in letter case is refused, so the comparison is
                // case-sensitive.
                Assert.Equal(LoginError.WRONG_PASSWORD, SecurityHandler.Login("bob", "garden42", null, null, false));
            }
            finally
            {
                ViewerTagManager.IsRunning = false;
                SecurityHandler.ResetFailedAttempts();
                // SecurityHandler's private started handler is found by reflection and
                // unregistered, so later settings loads do not call it.
                MethodInfo started = typeof(SecurityHandler).GetMethod("projectSettingsStartedHandler", BindingFlags.NonPublic | BindingFlags.Static);
                ProjectSettingsHandler.UnregisterProjectSettingsStarted((ProjectSettingsStartedHandler)Delegate.CreateDelegate(typeof(ProjectSettingsStartedHandler), started));
            }
        }

        /// <summary>
        /// Returns the environment variable when it is set and the fallback otherwise.
        /// </summary>
        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        [Fact]
        public void AViewerDataGridReadsATableOfTheRuntimeDatabase()
        {
            string connection = $"Host=127.0.0.1;Port={Setting("KERNEL_TEST_PG_PORT", "5432")};Database={Setting("KERNEL_TEST_DB_NAME", "kernel_test")};" +
                $"Username={Setting("KERNEL_TEST_DB_USER", "kernel_test")};Password={Setting("KERNEL_TEST_DB_PASSWORD", "kernel_test")}";
            // A unique table name ("grid_" followed by 10 hex digits) keeps concurrent runs
            // against the same database apart.
            string table = "grid_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            ProjectSettingsHandler.DataBaseConnections = new Dictionary<string, List<string>>
            {
                ["Plant"] = new List<string> { connection, "PostgreSQL", "PostgresSQL", "false", "" },
            };
            using var db = new NpgsqlConnection(connection);
            db.Open();
            // Creates the table and inserts two rows in a single command.
            using (var create = new NpgsqlCommand($"CREATE TABLE {table} (name text, level integer); INSERT INTO {table} VALUES ('Pump', 3), ('Tank', 7)", db))
                create.ExecuteNonQuery();
            try
            {
                // The read goes through the runtime's connection named "Plant", which is set on
                // the line above.
                List<List<object>> rows = DbConnectionClientHelper.ReadTable("Plant", $"SELECT name, level FROM {table} ORDER BY level", 2);

                Assert.Equal(new[] { "Pump", "Tank" }, rows.Select(r => (string)r[0]));
                // The integer column comes back as doubles, so 3 and 7 read as 3.0 and 7.0.
                Assert.Equal(new[] { 3.0, 7.0 }, rows.Select(r => (double)r[1]));
            }
            finally
            {
                // The table is dropped in finally, so it is removed even when an assertion fails.
                using var drop = new NpgsqlCommand($"DROP TABLE {table}", db);
                drop.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ARuntimeMessageReachesTheStudioThroughGetMessages()
        {
            // A Guid in the text makes it unique, so it can only match the message this test
            // logged.
            string text = "message " + Guid.NewGuid().ToString("N");
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.System, text);

            MessageData[] messages = LoggerServiceClientHelper.getMessages();

            Assert.Contains(messages, m => m.m_sMessage == text);
        }
    }
}
