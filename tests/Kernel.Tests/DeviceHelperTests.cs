/*
 * Checks DeviceHelper.GetNextChannelName, which names a new device with the first unused number
 * after the localized device word. It counts only the folders for that server kind: the database
 * folder for SVDatabase, and the plugin's own subfolder of the driver folder for PLUGIN_FINDER.
 * The constructor points Paths.ProjectPath at a fresh temporary folder, and DatabasePath and
 * DriverPath are built from it.
 */
using System;
using System.IO;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// The name DorvaRex's Create and SVDatabase's CreateDatabase give a new device when the
    /// caller names none (DeviceHelper.GetNextChannelName).
    /// </summary>
    [Collection("TagManager")]
    public class DeviceHelperTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N"));

        public DeviceHelperTests()
        {
            Directory.CreateDirectory(folder);
            // The trailing separator is included so that paths built by appending to ProjectPath
            // land inside the folder.
            Paths.ProjectPath = folder + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NextChannelNameTakesTheFirstFreeNumberInTheFolderOfItsKind()
        {
            // The device word comes from the string table, so the expected names follow whatever
            // language is loaded.
            string device = StringTable.StudioTreeView_Device;
            Directory.CreateDirectory(Path.Combine(Paths.DatabasePath, device + "1"));
            Directory.CreateDirectory(Path.Combine(Paths.DatabasePath, device + "3"));
            Directory.CreateDirectory(Path.Combine(Paths.DriverPath, "Modbus", device + "1"));
            Directory.CreateDirectory(Path.Combine(Paths.DriverPath, "Modbus", device + "2"));

            // A gap is filled; each kind counts only its own folders.
            Assert.Equal(device + "2", DeviceHelper.GetNextChannelName(ServerType.SVDatabase, null));
            // Modbus has devices 1 and 2, so the next is 3; the database folders do not count.
            Assert.Equal(device + "3", DeviceHelper.GetNextChannelName(ServerType.PLUGIN_FINDER, "Modbus"));
            // No Siemens folder exists, so numbering starts at 1.
            Assert.Equal(device + "1", DeviceHelper.GetNextChannelName(ServerType.PLUGIN_FINDER, "Siemens"));
            // No folder is created for OPCUA, so its count starts at 1 as well.
            Assert.Equal(device + "1", DeviceHelper.GetNextChannelName(ServerType.OPCUA, null));
        }
    }
}
