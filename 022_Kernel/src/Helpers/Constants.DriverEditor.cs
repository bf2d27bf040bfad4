using System.Collections.Generic;

namespace Kernel.Helpers
{
    public static partial class Constants
    {
        /// <summary>
        /// The drivers the program ships, by the folder name their documents stand in below the
        /// driver folder (Paths.DriverPath): the driver engine loads "TordaLin" + that name (the
        /// document's DriverType), so these are the names of the TordaLin driver assemblies. Other
        /// folders there are drivers only when a configuration file of that name is in
        /// Paths.DriverConfigPath (002 DriverEditor.CanRenameFolder, 005 StudioTreeNode).
        /// </summary>
        public static readonly List<string> SupportedDrivers = new List<string>
        {
            "Bacnet",
            "Mitsubishi",
            "Modbus",
            "Modbus-Schneider",
            "Mqtt",
            "Siemens-TIA",
            "Siemens-TIA-TLS",
            "Snmp",
            "TxRx"
        };
    }
}
