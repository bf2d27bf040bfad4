using System.Collections.Generic;

namespace Kernel.Helpers
{
    public static partial class Constants
    {
        /// <summary>
        /// The PLC data types a driver structure member can have (the Siemens type names the
        /// driver editor knows, DriverDocument.updateOldSiemensItems) and their size in bytes:
        /// DriverStructureItem takes its Length from here when its PlcType is set
        /// (DriverHelper.PlcTypes, which adds the user's own structures).
        /// </summary>
        public static readonly Dictionary<string, int> PlcTypesDic = new Dictionary<string, int>
        {
            { "Bool", 1 },
            { "Byte", 1 },
            { "SInt", 1 },
            { "USInt", 1 },
            { "Int", 2 },
            { "Word", 2 },
            { "Date", 2 },
            { "DInt", 4 },
            { "UDInt", 4 },
            { "DWord", 4 },
            { "Real", 4 },
            { "LReal", 8 }
        };
    }
}
