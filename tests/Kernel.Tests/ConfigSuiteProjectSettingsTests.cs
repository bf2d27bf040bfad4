using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// ProjectSettingsHandler keeps the open project in static fields: every test class that opens
    /// one joins this collection so that they never run at the same time.
    /// </summary>
    [CollectionDefinition("ProjectSettingsHandler")]
    public class ProjectSettingsHandlerCollection
    {
    }

    [Collection("ProjectSettingsHandler")]
    public class ConfigSuiteProjectSettingsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cfgsuite-" + Guid.NewGuid().ToString("N"));
        private readonly string _file;

        public ConfigSuiteProjectSettingsTests()
        {
            Directory.CreateDirectory(_dir);
            _file = Path.Combine(_dir, "project.xml");
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SettingsSavedAreLoadedBack()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            ProjectSettingsHandler.ShowTooltip = false;
            ProjectSettingsHandler.WebPort = 9100;
            ProjectSettingsHandler.CurrentProjectSetting.AddNewUser(new User("Ann", "ann", "Secret1!"));
            ProjectSettingsHandler.saveProjectSettings();
            ProjectSettingsHandler.CloseProjectSettings(false);

            Assert.True(ProjectSettingsHandler.initProjectSettings(_file));

            Assert.False(ProjectSettingsHandler.ShowTooltip);
            Assert.Equal(9100, ProjectSettingsHandler.WebPort);
            User ann = ProjectSettingsHandler.Users.Single(u => u.Login == "ann");
            Assert.True(ann.IsPasswordCorrect("Secret1!"));
        }

        [Fact]
        public void ProjectOfNewerVersionIsNotOverwritten()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            ProjectSettingsHandler.CurrentProjectSetting.JalleTixVersion = "99.0.0.0";
            ProjectSettingsHandler.ShowTooltip = false;
            ProjectSettingsHandler.CloseProjectSettings(false);

            Assert.True(ProjectSettingsHandler.initProjectSettings(_file));

            Assert.True(ProjectSettingsHandler.ShowTooltip);
        }

        [Fact]
        public void OldProjectIsMovedToTheNewWebPort()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            ProjectSettingsHandler.WebPort = 80;
            ConfigSuite.Configuration.Version.JalleTixOldVersion = "4.0.1.0";
            List<string> logs = new List<string>();

            ConfigSuite.Configuration.Version.UpgradeVersionProjectSettings(logs);

            Assert.Equal(9003, ProjectSettingsHandler.WebPort);
            Assert.Contains("9003", Assert.Single(logs));
        }

        [Fact]
        public void FileThatHoldsNoSettingsIsNotLoaded()
        {
            File.WriteAllText(_file, "<Other />");

            Assert.False(ProjectSettingsHandler.initProjectSettings(_file));
            Assert.Null(ProjectSettingsHandler.CurrentProjectSetting);
        }

        /// <summary>
        /// The studio's engineering password dialog stores the password and turns the access on; the hash written with
        /// them is the one ValidateHashCode checks (the access dialog and the document protection), after reopening too.
        /// </summary>
        [Fact]
        public void EngineeringPasswordSetThenValidates()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            ProjectSettingsHandler.EngineeringAccessPassword = PermissionConfig._crypt.Encrypt("ADISRASV" + "Valve7");
            ProjectSettingsHandler.HasEngineeringAccess = true;
            Assert.True(ProjectSettingsHandler.ValidateHashCode());
            ProjectSettingsHandler.CloseProjectSettings(false);

            Assert.True(ProjectSettingsHandler.initProjectSettings(_file));
            Assert.True(ProjectSettingsHandler.HasEngineeringAccess);
            Assert.True(ProjectSettingsHandler.ValidateHashCode());
        }

        /// <summary>
        /// A settings file that is neither XML nor decryptable is not loaded, and is left as it was on disk.
        /// </summary>
        [Fact]
        public void UnreadableSettingsFileIsKept()
        {
            string content = Convert.ToBase64String(new byte[32]);
            File.WriteAllText(_file, content);

            ProjectSettingsHandler.initProjectSettings(_file);

            Assert.Equal(content, File.ReadAllText(_file));
        }

        /// <summary>
        /// A settings file whose time format is empty: the culture still takes the date settings,
        /// and keeps its own long time pattern.
        /// </summary>
        [Fact]
        public void EmptyTimeFormatStillUpdatesTheCulture()
        {
            string timeFormat = ConfigSuite.Configuration.Config.GetConfigurationValue("TimeFormat");
            ConfigSuite.Configuration.Config.SetConfigurationValue("TimeFormat", "");
            try
            {
                var culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
                string longTime = culture.DateTimeFormat.LongTimePattern;

                Exception error = Record.Exception(() => ConfigSuite.Configuration.Environment.DateTimeSetting.CultureDateTimeChanges(culture));

                Assert.Null(error);
                Assert.Equal(longTime, culture.DateTimeFormat.LongTimePattern);
            }
            finally
            {
                ConfigSuite.Configuration.Config.SetConfigurationValue("TimeFormat", timeFormat);
            }
        }
    }
}
