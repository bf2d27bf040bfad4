using System.IO;
using ConfigSuite.Internationalization;

namespace Kernel.Helpers
{
    /// <summary>
    /// The devices (channels) of the driver-as-device documents. Each device is a folder under the
    /// folder of its kind, holding its channel document: Driver\Database\Dev1\Dev1.chnl,
    /// Driver\OPC DA Client\Dev1\..., Driver\OPC UA Client\Dev1\..., Driver\&lt;type&gt;\Dev1\... for
    /// the drivers.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// The name a new device gets when none is given: the device word
        /// (StringTable.StudioTreeView_Device) followed by the first number from 1 on whose folder
        /// does not exist yet under the folder of the server type (and driver type).
        /// </summary>
        public static string GetNextChannelName(ServerType serverType, string type)
        {
            string root = GetDevicesPath(serverType, type);
            string prefix = StringTable.StudioTreeView_Device;

            int index = 1;
            while (Directory.Exists(Path.Combine(root, prefix + index)))
                index++;

            return prefix + index;
        }

        /// <summary>
        /// The folder that holds the device folders of a server type: the database, OPC DA client
        /// and OPC UA client folders for those kinds, the driver type's folder under the driver
        /// folder for the others.
        /// </summary>
        private static string GetDevicesPath(ServerType serverType, string type)
        {
            switch (serverType)
            {
                case ServerType.SVDatabase:
                case ServerType.Database:
                case ServerType.DATABASE:
                case ServerType.DataBase:
                case ServerType.DatabaseClient:
                    return Paths.DatabasePath;

                case ServerType.OpcDA:
                case ServerType.OPCDA:
                case ServerType.OpcDa:
                case ServerType.OPC_DA:
                case ServerType.DA:
                case ServerType.DAClient:
                case ServerType.OPCDACLIENT:
                case ServerType.OPCDaClient:
                case ServerType.OpcDaClient:
                case ServerType.OPC_DA_CLIENT:
                case ServerType.OPC_DA_Client:
                    return Paths.OPCDAClientPath;

                case ServerType.OPCUA:
                case ServerType.OpcUa:
                case ServerType.OPC_UA:
                case ServerType.UAClient:
                case ServerType.OPCUACLIENT:
                case ServerType.OPCUAClient:
                case ServerType.OPCUaClient:
                case ServerType.OpcUaClient:
                case ServerType.OPC_UA_CLIENT:
                case ServerType.OPC_UA_Client:
                    return Paths.OPCUAClientPath;

                default:
                    return string.IsNullOrEmpty(type) ? Paths.DriverPath : Path.Combine(Paths.DriverPath, type);
            }
        }
    }
}
