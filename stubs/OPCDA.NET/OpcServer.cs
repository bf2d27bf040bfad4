// Stand-in for the OPC DA client library's OpcServer (see OPCDA.NET.csproj): a connection to one
// server of this machine. The servers are the address spaces handed to Register under a ProgID; any
// other name, or a server on another host, can't be reached and Connect returns the error of an
// unregistered class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using OPC;
using OPCDA;

namespace OPCDA.NET
{
    public partial class OpcServer
    {
        private static readonly ConcurrentDictionary<string, IDictionary<string, object>> servers =
            new ConcurrentDictionary<string, IDictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        private readonly List<OpcGroup> groups = new List<OpcGroup>();

        private string browsePosition = "";

        /// <summary>
        /// Makes an address space (item ID to value; item IDs dotted, "Tank.Level") reachable as the
        /// server progId of this machine. The groups read and write its values.
        /// </summary>
        public static void Register(string progId, IDictionary<string, object> items)
        {
            servers[progId] = items;
        }

        public static void Unregister(string progId)
        {
            servers.TryRemove(progId, out _);
        }

        internal static string[] ProgIds => servers.Keys.ToArray();

        /// <summary>
        /// True for a host name that is this machine.
        /// </summary>
        internal static bool IsLocalHost(string host)
        {
            return string.IsNullOrEmpty(host) || host == "." || host == "127.0.0.1"
                || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public string ServerName { get; private set; }

        public bool ErrorsAsExecptions { get; set; }

        public bool DeclareV2 { get; set; }

        internal DataBindCallbackErrorEventHandler CallbackError { get; set; }

        /// <summary>
        /// The items of the server connected to while it is still there, else null.
        /// </summary>
        internal IDictionary<string, object> Items
        {
            get
            {
                if (ServerName == null)
                    return null;
                servers.TryGetValue(ServerName, out IDictionary<string, object> items);
                return items;
            }
        }

        internal bool IsConnected => Items != null;

        /// <summary>
        /// Connects to a server named "ProgID", "ProgID:host" or "\\host\ProgID".
        /// </summary>
        public int Connect(string serverName)
        {
            string progId = serverName ?? "";
            string host = "";
            if (progId.StartsWith(@"\\"))
            {
                int slash = progId.IndexOf('\\', 2);
                host = slash < 0 ? progId.Substring(2) : progId.Substring(2, slash - 2);
                progId = slash < 0 ? "" : progId.Substring(slash + 1);
            }
            else if (progId.Contains(':'))
            {
                host = progId.Substring(progId.LastIndexOf(':') + 1);
                progId = progId.Substring(0, progId.LastIndexOf(':'));
            }
            if (!IsLocalHost(host))
                return HRESULTS.RPC_S_SERVER_UNAVAILABLE;
            if (!servers.ContainsKey(progId))
                return HRESULTS.REGDB_E_CLASSNOTREG;
            ServerName = progId;
            browsePosition = "";
            return HRESULTS.S_OK;
        }

        public void Disconnect()
        {
            lock (groups)
            {
                foreach (OpcGroup group in groups)
                    group.Close();
                groups.Clear();
            }
            ServerName = null;
        }

        public static string ErrorText(int hr)
        {
            switch (hr)
            {
                case HRESULTS.S_OK:
                    return "The operation completed successfully.";
                case HRESULTS.S_FALSE:
                    return "The operation succeeded for some items only.";
                case HRESULTS.E_FAIL:
                    return "Unspecified error";
                case HRESULTS.REGDB_E_CLASSNOTREG:
                    return "Class not registered";
                case HRESULTS.RPC_S_SERVER_UNAVAILABLE:
                    return "The RPC server is unavailable.";
                case HRESULTS.CONNECT_E_NOCONNECTION:
                    return "The server is not connected.";
                case HRESULTS.OPC_E_INVALIDHANDLE:
                    return "The value of the handle is invalid.";
                case HRESULTS.OPC_E_UNKNOWNITEMID:
                    return "The item ID is not defined in the server address space.";
                case HRESULTS.OPC_E_INVALIDITEMID:
                    return "The item ID does not conform to the server's syntax.";
                default:
                    return string.Format("Error 0x{0:X8}", hr);
            }
        }

        /// <summary>
        /// localeId is ignored, so the text is always ErrorText's fixed English wording, whereas
        /// OPC DA has the server itself supply the text for the given locale.
        /// </summary>
        public string GetErrorString(int hr, int localeId)
        {
            return ErrorText(hr);
        }

        public OpcGroup AddGroup(string groupName, bool setActive, int requestedUpdateRate, int clientHandle)
        {
            if (!IsConnected)
            {
                if (ErrorsAsExecptions)
                    throw new OPCException(HRESULTS.CONNECT_E_NOCONNECTION);
                return null;
            }
            OpcGroup group = new OpcGroup(this, groupName, requestedUpdateRate, clientHandle);
            lock (groups)
                groups.Add(group);
            group.Active = setActive;
            return group;
        }

        /// <summary>
        /// force is ignored, so the group is always removed and closed; in OPC DA it asks the
        /// server to remove the group even while references to it remain.
        /// </summary>
        public void RemoveGroup(OpcGroup group, bool force)
        {
            lock (groups)
                groups.Remove(group);
            group.Close();
        }

        public void ChangeBrowsePosition(OPCBROWSEDIRECTION direction, string name)
        {
            switch (direction)
            {
                case OPCBROWSEDIRECTION.OPC_BROWSE_TO:
                    browsePosition = name ?? "";
                    break;
                case OPCBROWSEDIRECTION.OPC_BROWSE_DOWN:
                    browsePosition = Join(browsePosition, name);
                    break;
                case OPCBROWSEDIRECTION.OPC_BROWSE_UP:
                    int dot = browsePosition.LastIndexOf('.');
                    browsePosition = dot < 0 ? "" : browsePosition.Substring(0, dot);
                    break;
            }
        }

        /// <summary>
        /// The names of the branches or items under the current browse position, or every item ID
        /// (flat). The access rights and data type are not checked: every item is read-write.
        /// </summary>
        public int BrowseOPCItemIDs(OPCBROWSETYPE browseType, string filterCriteria, Type dataTypeFilter, OPCACCESSRIGHTS accessRightsFilter, out string[] ids)
        {
            IDictionary<string, object> items = Items;
            if (items == null)
            {
                ids = null;
                return HRESULTS.CONNECT_E_NOCONNECTION;
            }
            // filterCriteria is not applied either, so every name at the position comes back,
            // where an OPC DA server keeps only the names matching that pattern.
            if (browseType == OPCBROWSETYPE.OPC_FLAT)
                ids = items.Keys.ToArray();
            else
                ids = Children(items, browsePosition)
                    .Where(child => browseType == OPCBROWSETYPE.OPC_BRANCH ? child.HasChildren : child.IsItem)
                    .Select(child => child.Name).ToArray();
            return HRESULTS.S_OK;
        }

        /// <summary>
        /// The elements under itemId (null or empty: the root), at most maxElements at a time: the
        /// continuation point says where the next call goes on.
        /// </summary>
        public BrowseElement[] Browse(string itemId, ref string continuationPoint, int maxElements, browseFilter filter, string elementNameFilter, string vendorFilter,
            bool returnAllProperties, bool returnPropertyValues, int[] propertyIds, out bool moreElements)
        {
            moreElements = false;
            IDictionary<string, object> items = Items;
            if (items == null)
            {
                if (ErrorsAsExecptions)
                    throw new OPCException(HRESULTS.CONNECT_E_NOCONNECTION);
                return null;
            }
            // elementNameFilter, vendorFilter and the property arguments are ignored: elements
            // carry only a name, an item ID and the two flags, with no properties, where an OPC DA
            // 3.0 server filters by them and returns the requested properties.
            List<BrowseElement> elements = Children(items, itemId ?? "")
                .Where(e => filter == browseFilter.all || (filter == browseFilter.branch ? e.HasChildren : e.IsItem)).ToList();
            // The continuation point here is the decimal index of the next element, and one that
            // doesn't parse starts at 0; an OPC DA server's point is an opaque string of its own.
            // Example: with 5 elements, maxElements 2 and point "2", elements 2 and 3 come back
            // with point "4".
            int start = int.TryParse(continuationPoint, out int offset) ? offset : 0;
            int count = maxElements > 0 ? Math.Min(maxElements, elements.Count - start) : elements.Count - start;
            continuationPoint = start + count < elements.Count ? (start + count).ToString() : "";
            return elements.Skip(start).Take(Math.Max(count, 0)).ToArray();
        }

        private static string Join(string path, string name)
        {
            return string.IsNullOrEmpty(path) ? name ?? "" : path + "." + name;
        }

        private static IEnumerable<BrowseElement> Children(IDictionary<string, object> items, string path)
        {
            string prefix = string.IsNullOrEmpty(path) ? "" : path + ".";
            return items.Keys.Where(id => id.StartsWith(prefix) && id.Length > prefix.Length)
                .Select(id => id.Substring(prefix.Length).Split('.')[0]).Distinct()
                .Select(name => new BrowseElement
                {
                    Name = name,
                    ItemID = prefix + name,
                    HasChildren = items.Keys.Any(id => id.StartsWith(prefix + name + ".")),
                    IsItem = items.ContainsKey(prefix + name)
                });
        }
    }
}
