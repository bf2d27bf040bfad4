// Stand-in for the OPC HDA client library (see OPCHDA.NET.csproj): result codes, aggregates, times,
// the items a read gives and the callbacks' arguments, as 084's SvOpcHDA.Runtime uses them.
using System;

namespace OPC
{
    /// <summary>
    /// The result codes of OPC HDA calls (HRESULTs): negative is a failure, 0 success, 1 (S_FALSE) a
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
        public const int OPC_E_INVALIDAGGREGATE = unchecked((int)0xC0041004);

        public static bool Failed(int hr) => hr < 0;

        public static bool Succeeded(int hr) => hr >= 0;
    }
}

namespace OPCHDA
{
    /// <summary>
    /// The standard OPC HDA aggregates, by their IDs.
    /// </summary>
    public enum OPCHDA_AGGREGATE
    {
        OPCHDA_NOAGGREGATE = 0,
        OPCHDA_INTERPOLATIVE = 1,
        OPCHDA_TOTAL = 2,
        OPCHDA_AVERAGE = 3,
        OPCHDA_TIMEAVERAGE = 4,
        OPCHDA_COUNT = 5,
        OPCHDA_STDEV = 6,
        OPCHDA_MINIMUMACTUALTIME = 7,
        OPCHDA_MINIMUM = 8,
        OPCHDA_MAXIMUMACTUALTIME = 9,
        OPCHDA_MAXIMUM = 10,
        OPCHDA_START = 11,
        OPCHDA_END = 12,
        OPCHDA_DELTA = 13,
        OPCHDA_REGSLOPE = 14,
        OPCHDA_REGCONST = 15,
        OPCHDA_REGDEV = 16,
        OPCHDA_VARIANCE = 17,
        OPCHDA_RANGE = 18,
        OPCHDA_DURATIONGOOD = 19,
        OPCHDA_DURATIONBAD = 20,
        OPCHDA_PERCENTGOOD = 21,
        OPCHDA_PERCENTBAD = 22,
        OPCHDA_WORSTQUALITY = 23,
        OPCHDA_ANNOTATIONS = 24
    }

    /// <summary>
    /// The quality of a history value: the OPC DA quality in the low word, where the value came from
    /// in the high word.
    /// </summary>
    public static class OPCHDA_QUALITY
    {
        public const int GOOD = 0xC0;
        public const int BAD = 0x00;
        public const int OPCHDA_INTERPOLATED = 0x00020000;
        public const int OPCHDA_RAW = 0x00040000;
        public const int OPCHDA_CALCULATED = 0x00080000;
        public const int OPCHDA_NODATA = 0x00200000;
    }

    /// <summary>
    /// A bound of a read's time range.
    /// </summary>
    public class OPCHDAtime
    {
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// The values of one item a read gives: parallel arrays of values, qualities and timestamps, the
    /// aggregate they were computed with (OPCHDA_NOAGGREGATE for raw values) and the item's client handle.
    /// </summary>
    public class OPCHDAitem
    {
        public int Client { get; set; }

        public int Aggregate { get; set; }

        public object[] DataValues { get; set; }

        public int[] Qualities { get; set; }

        public DateTime[] TimeStamps { get; set; }
    }
}

namespace OPCHDA.NET
{
    using OPCHDA;

    public class ReadCompleteEventArgs : EventArgs
    {
        public int TransactionID { get; set; }

        public int Result { get; set; }

        public OPCHDAitem[] Values { get; set; }
    }

    public delegate void ReadCompleteEventHandler(object sender, ReadCompleteEventArgs e);

    public class UpdateCompleteEventArgs : EventArgs
    {
        public int TransactionID { get; set; }

        public int Result { get; set; }

        public int[] ClientHandles { get; set; }

        public int[] Errors { get; set; }
    }

    public delegate void UpdateCompleteEventHandler(object sender, UpdateCompleteEventArgs e);

    /// <summary>
    /// The completions of a server's asynchronous reads and inserts.
    /// </summary>
    public class HDACallbackHandler
    {
        public event ReadCompleteEventHandler ReadComplete;

        public event UpdateCompleteEventHandler UpdateComplete;

        internal void OnReadComplete(object sender, ReadCompleteEventArgs e)
        {
            ReadComplete?.Invoke(sender, e);
        }

        internal void OnUpdateComplete(object sender, UpdateCompleteEventArgs e)
        {
            UpdateComplete?.Invoke(sender, e);
        }
    }
}
