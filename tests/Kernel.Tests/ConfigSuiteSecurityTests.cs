/*
 * Checks user passwords, the Crypt round trip and the project's password and login rules. The
 * constructor opens a new project and sets the rules in its SecuritySettings, and User and
 * SecurityHelper read those rules through the static handler. Tests share the
 * ProjectSettingsHandler collection so that no other test class swaps the open project mid-test.
 */
using System;
using System.IO;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Xunit;

namespace Kernel.Tests
{
    [Collection("ProjectSettingsHandler")]
    public class ConfigSuiteSecurityTests : IDisposable
    {
        /// <summary>
        /// A unique temp file per test instance, deleted in Dispose after the handler is closed.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "cfgsuite-" + Guid.NewGuid().ToString("N") + ".xml");

        public ConfigSuiteSecurityTests()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            SecuritySettings rules = ProjectSettingsHandler.SecuritySettings;
            // Rules used below: passwords need at least 8 characters and a digit, none of the last
            // 3 passwords may be reused, and login is blocked at 3 failed tries.
            rules.HasPasswordMinLength = true;
            rules.PasswordMinLength = 8;
            rules.HasPasswordNumbers = true;
            rules.HasRepeatPasswordLast = true;
            rules.RepeatPasswordLast = 3;
            rules.HasLoginBlocked = true;
            rules.LoginBlockedTries = 3;
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            File.Delete(_file);
        }

        [Fact]
        public void UserPasswordIsChecked()
        {
            User user = new User("Bob", "bob", "Garden42");

            Assert.True(user.IsPasswordCorrect("Garden42"));
            // Only the case of the first letter differs, so the comparison is case-sensitive.
            Assert.False(user.IsPasswordCorrect("garden42"));
        }

        [Fact]
        public void CryptRoundTrip()
        {
            Crypt crypt = new Crypt();

            string secret = crypt.Encrypt("engineering");

            Assert.NotEqual("engineering", secret);
            Assert.Equal("engineering", crypt.Decrypt(secret));
        }

        [Fact]
        public void NewPasswordMustFollowTheProjectRules()
        {
            User user = new User("Bob", "bob", "Garden42");

            // "short1" has 6 characters, below the minimum of 8, and "NoDigitsHere" has no digit,
            // so both return the strong-password error text.
            Assert.Equal(StringTable.ChangePassword_StrongPasswordError, user.setNewPassword("short1"));
            Assert.Equal(StringTable.ChangePassword_StrongPasswordError, user.setNewPassword("NoDigitsHere"));
            // An empty string means the new password was accepted, and IsPasswordCorrect then
            // matches it.
            Assert.Equal("", user.setNewPassword("Orchard77"));
            Assert.True(user.IsPasswordCorrect("Orchard77"));
            Assert.False(string.IsNullOrEmpty(StringTable.ChangePassword_StrongPasswordError));
        }

        [Fact]
        public void RecentPasswordCannotBeUsedAgain()
        {
            User user = new User("Bob", "bob", "Garden42");
            // The encoded new password is recorded the way a completed change would record it,
            // which puts Garden42 among the recent passwords.
            user.UpdatePasswordSettings(user.EncodePassword("Orchard77"));

            Assert.Equal(StringTable.ChangePassword_RepeatPasswordError, user.setNewPassword("Garden42"));
        }

        [Fact]
        public void LoginIsBlockedAfterTheAllowedTries()
        {
            // With a limit of 3, two failed tries still allow login (true) and a third blocks it
            // (false).
            Assert.True(SecurityHelper.CheckBlockLoginTries(2));
            Assert.False(SecurityHelper.CheckBlockLoginTries(3));
        }
    }
}
