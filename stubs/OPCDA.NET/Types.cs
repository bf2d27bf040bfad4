// Stand-in for the OPC DA client library (see OPCDA.NET.csproj): result codes, browse enums, item
// definitions, results, states and the callbacks' arguments, as 083's WelriTo.Runtime uses them.
using System;
using System.Runtime.InteropServices;

namespace OPC
{
    /// <summary>
    /// The result codes of OPC DA calls (HRESULTs): negative is a failure, 0 success, 1 (S_FALSE) a
    /// success in which some item failed.
    /// </summary>
    public static class HRESULTS
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
        public const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706BA);
        public const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);
        public const int OPC_E_INVALIDHANDLE = unchecked((int)0xC0040001);
        public const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);
        public const int OPC_E_INVALIDITEMID = unchecked((int)0xC0040008);

        public static bool Failed(int hr) => hr < 0;

        public static bool Succeeded(int hr) => hr >= 0;
    }

    /// <summary>
    /// Thrown in place of a failed result when the server's ErrorsAsExecptions is set.
    /// </summary>
    public class OPCException : Exception
    {
        public OPCException(int hr) : this(hr, OPCDA.NET.OpcServer.ErrorText(hr))
        {
        }

        public OPCException(int hr, string message) : base(message)
        {
            HResult = hr;
        }

        public int Result => HResult;
    }
}

namespace OPCDA
{
    public enum OPCBROWSEDIRECTION
    {
        OPC_BROWSE_UP = 1,
        OPC_BROWSE_DOWN = 2,
        OPC_BROWSE_TO = 3
    }

    public enum OPCBROWSETYPE
    {
        OPC_BRANCH = 1,
        OPC_LEAF = 2,
        OPC_FLAT = 3
    }

    [Flags]
    public enum OPCACCESSRIGHTS
    {
        OPC_READABLE = 1,
        OPC_WRITEABLE = 2
    }
}

namespace OPCDA.NET
{
    public enum browseFilter
    {
        all,
        branch,
        item
    }

    /// <summary>
    /// One element of a browse: a branch (HasChildren) or an item (IsItem), or both.
    /// </summary>
    public class BrowseElement
    {
        public string Name { get; set; }

        public string ItemID { get; set; }

        public bool HasChildren { get; set; }

        public bool IsItem { get; set; }
    }

    /// <summary>
    /// An item to add to a group; the client handle comes back in its states and write results.
    /// </summary>
    public class OPCItemDef
    {
        public OPCItemDef(string itemID, bool active, int handleClient, VarEnum requestedDataType)
        {
            ItemID = itemID;
            Active = active;
            HandleClient = handleClient;
            RequestedDataType = requestedDataType;
        }

        public string ItemID { get; set; }

        public bool Active { get; set; }

        public int HandleClient { get; set; }

        public VarEnum RequestedDataType { get; set; }
    }

    /// <summary>
    /// The result of adding one item: its handle on the server, or the error that refused it.
    /// </summary>
    public class OPCItemResult
    {
        public int HandleServer { get; set; }

        public int Error { get; set; }
    }

    /// <summary>
    /// The state of one item as a data change reports it. Quality is the OPC quality word (192
    /// good, 0 bad); TimeStamp a file time (UTC).
    /// </summary>
    public class OPCItemState
    {
        public const short QualityGood = 0xC0;
        public const short QualityBad = 0;

        public int HandleClient { get; set; }

        public object DataValue { get; set; }

        public short Quality { get; set; }

        public long TimeStamp { get; set; }

        public int Error { get; set; }
    }

    /// <summary>
    /// The outcome of one item of an asynchronous write.
    /// </summary>
    public class OPCWriteResult
    {
        public int HandleClient { get; set; }

        public int Error { get; set; }
    }

    public class DataChangeEventArgs : EventArgs
    {
        public int transactionID;
        public OPCItemState[] sts;
    }

    public class WriteCompleteEventArgs : EventArgs
    {
        public int transactionID;
        public OPCWriteResult[] res;
    }

    public delegate void DataChangeEventHandler(object sender, DataChangeEventArgs e);

    public delegate void WriteCompleteEventHandler(object sender, WriteCompleteEventArgs e);

    public delegate void DataBindCallbackErrorEventHandler(object sender, Exception exception);
}
