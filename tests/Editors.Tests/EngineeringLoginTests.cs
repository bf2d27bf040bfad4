using System;
using System.IO;
using System.Reflection;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors.Controls;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 003 EngineeringLogin: the studio keeps a project's engineering access password encrypted behind its prefix
    /// (005 Main.InitializeProject.cs on opening a project, and the settings dialog that sets it); the login lets in the
    /// password that was set, and not the stored form typed whole.
    /// </summary>
    [Collection("TagManager")]
    public class EngineeringLoginTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "login-" + Guid.NewGuid().ToString("N") + ".xml");

        public EngineeringLoginTests()
        {
            ProjectSettingsHandler.newProjectSettings(file);
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            File.Delete(file);
        }

        [Fact]
        public void TheLoginTakesThePasswordThatWasSet()
        {
            ProjectSettingsHandler.EngineeringAccessPassword = PermissionConfig._crypt.Encrypt("ADISRASV" + "Valve7");
            MethodInfo isProjectPassword = typeof(EngineeringLogin).GetMethod("IsProjectPassword", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.True((bool)isProjectPassword.Invoke(null, new object[] { "Valve7" }));
            Assert.False((bool)isProjectPassword.Invoke(null, new object[] { "ADISRASVValve7" }));
            Assert.False((bool)isProjectPassword.Invoke(null, new object[] { "valve7" }));
        }
    }
}
