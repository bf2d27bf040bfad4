/*
 * Checks SecurityHandler logins against a project file the constructor builds. The file sets a
 * block after 3 failed tries for 5 minutes and holds one user Bob with login "bob" and password
 * "Garden42". After saving, SecurityHandler.init registers its handler, and only then is the file
 * opened with initProjectSettings, so the handler reads the users. The failed-attempt counter is
 * static and is reset at the start and end of each test. Dispose removes the registered handler
 * and closes the project, so later projects are not read by it.
 */
using System;
using System.IO;
using System.Reflection;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Kernel.Security;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// Logins through SecurityHandler against the users of a project it has read on opening.
    /// </summary>
    [Collection("ProjectSettingsHandler")]
    public class SecurityTests : IDisposable
    {
        /// <summary>
        /// A unique temporary settings file per test instance; Dispose deletes it.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N") + ".xml");

        public SecurityTests()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            SecuritySettings rules = ProjectSettingsHandler.SecuritySettings;
            rules.HasLoginBlocked = true;
            rules.LoginBlockedTries = 3;
            rules.LoginBlockedTime = 5;
            ProjectSettingsHandler.CurrentProjectSetting.AddNewProfile(new Profile("Operators"));
            var user = new User("Bob", "bob", "Garden42");
            // Gives Bob the first profile in his own list as his active profile.
            user.UserProfile = user.ListOfUserProfiles[0];
            ProjectSettingsHandler.CurrentProjectSetting.AddNewUser(user);
            ProjectSettingsHandler.saveProjectSettings();

            SecurityHandler.init();
            Assert.True(ProjectSettingsHandler.initProjectSettings(_file));
            SecurityHandler.ResetFailedAttempts();
        }

        public void Dispose()
        {
            SecurityHandler.ResetFailedAttempts();
            // The handler SecurityHandler.init registered reads the users of every project opened.
            MethodInfo started = typeof(SecurityHandler).GetMethod("projectSettingsStartedHandler", BindingFlags.NonPublic | BindingFlags.Static);
            // A delegate made from the same private static method compares equal to the one init
            // registered, so unregistering finds and removes it.
            ProjectSettingsHandler.UnregisterProjectSettingsStarted((ProjectSettingsStartedHandler)Delegate.CreateDelegate(typeof(ProjectSettingsStartedHandler), started));
            ProjectSettingsHandler.CloseProjectSettings(false);
            File.Delete(_file);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // Passwords are compared case-sensitively: "garden42" is refused and counts as one
            // failure, and then the exact "Garden42" succeeds.
            Assert.Equal(LoginError.WRONG_PASSWORD, SecurityHandler.Login("bob", "garden42", null, null));
            Assert.Equal(1, SecurityHandler.FailedLoginAttempts);
            Assert.Equal(LoginError.SUCCESS, SecurityHandler.Login("bob", "Garden42", null, null, false));
        }

        [Fact]
        public void LoginIsBlockedAfterTheAllowedFailures()
        {
            // Three failures reach LoginBlockedTries = 3.
            SecurityHandler.Login("bob", "wrong1", null, null);
            SecurityHandler.Login("bob", "wrong2", null, null);
            SecurityHandler.Login("bob", "wrong3", null, null);

            // Blocked for LoginBlockedTime minutes, even with the right password; the block ends
            // once that time is over.
            Assert.Equal(LoginError.MAX_ATTEMPTS, SecurityHandler.Login("bob", "Garden42", null, null));
            // Setting the block time to 0 makes the block already over, so the right password is
            // accepted again.
            ProjectSettingsHandler.SecuritySettings.LoginBlockedTime = 0;
            Assert.Equal(LoginError.SUCCESS, SecurityHandler.Login("bob", "Garden42", null, null, false));
        }

        [Fact]
        public void AnUnknownUserAtTheLimitIsAWrongUserCountedOnce()
        {
            // Two failures with an unknown login, then a third at the limit of 3: the test expects
            // WRONG_USER rather than MAX_ATTEMPTS, and a counter of 3, not 4.
            SecurityHandler.Login("alice", "Garden42", null, null);
            SecurityHandler.Login("alice", "Garden42", null, null);

            Assert.Equal(LoginError.WRONG_USER, SecurityHandler.Login("alice", "Garden42", null, null));
            Assert.Equal(3, SecurityHandler.FailedLoginAttempts);
        }
    }
}
