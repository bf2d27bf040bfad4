// Written from its callers (AppPlugin, OpcUaEngine): the base class the OPC DA server host (not in this
// repository) gives its plugin. A plain stand-in: it keeps the items the plugin adds and updates in a cache by
// handle and name; with no host there are no clients to send them to or to disconnect on ShutDownRequest.
using System;
using System.Collections.Generic;
using _Kernel.Misc;

namespace QuaveTo
{
    public class GenericServer
    {
        private readonly Dictionary<int, CacheItemInfo> itemsByHandle = new Dictionary<int, CacheItemInfo>();
        private readonly Dictionary<string, CacheItemInfo> itemsByName = new Dictionary<string, CacheItemInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Asks the host to shut the server down and disconnect its clients.</summary>
        public static void ShutDownRequest(string reason)
        {
        }

        public int AddItem(int handle, string name, short accessRights, object value, short quality, DateTime timestamp, int signalTime)
        {
            CacheItemInfo info = new CacheItemInfo { Handle = handle, AccessRights = accessRights, Value = value, Quality = quality, Timestamp = timestamp };
            lock (itemsByHandle)
            {
                itemsByHandle[handle] = info;
                itemsByName[name] = info;
            }
            return HRESULTS.S_OK;
        }

        public int SetItemValue(int handle, object value, short quality, DateTime timestamp)
        {
            lock (itemsByHandle)
            {
                if (!itemsByHandle.TryGetValue(handle, out CacheItemInfo info))
                    return HRESULTS.E_FAIL;
                info.Value = value;
                info.Quality = quality;
                info.Timestamp = timestamp;
            }
            return HRESULTS.S_OK;
        }

        public int GetItemInfo(string name, out CacheItemInfo info)
        {
            lock (itemsByHandle)
                return itemsByName.TryGetValue(name, out info) ? HRESULTS.S_OK : HRESULTS.E_FAIL;
        }
    }
}
