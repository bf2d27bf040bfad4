/*
 * Keeps a shared table that maps PLC type names to integer codes, seeded from
 * Constants.PlcTypesDic and optionally extended.
 */
using ConfigSuite;
using System.Collections.Generic;

namespace Kernel.Helpers.Drivers
{
    public class DriverHelper
    {
        static Dictionary<string, int> _PlcTypes;
        public static Dictionary<string, int> PlcTypes
        {
            get
            {
                // Built lazily on first read as a copy, so later additions never alter the
                // constant table.
                if (_PlcTypes == null)
                    _PlcTypes = new Dictionary<string, int>(Constants.PlcTypesDic);
                return _PlcTypes;
            }
        }

        public static void UpdatePlcTypes(Dictionary<string, int> newValues)
        {
            _PlcTypes = new Dictionary<string, int>(Constants.PlcTypesDic);
            if (newValues != null)
                foreach (var item in newValues)
                    _PlcTypes.Add(item.Key, item.Value);
        }
    }
}
