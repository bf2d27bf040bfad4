using System;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// One item of an OPC HDA client document: the server item read or written for a tag, over a
    /// time range (a date, a tag or now at each end), raw or processed (ItemType), synchronously or
    /// not. The members AbstractOPCHDAItem.Clone copies and the view reads (Id).
    /// </summary>
    public interface IOPCHDAItem
    {
        string Tag { get; set; }

        string Item { get; set; }

        string StartTime { get; set; }

        string EndTime { get; set; }

        string ItemType { get; set; }

        int NumValues { get; set; }

        string Bounds { get; set; }

        string Sync { get; set; }

        Guid Id { get; set; }

        DateTime StartTimeDate { get; set; }

        DateTime EndTimeDate { get; set; }

        int StartTimeIndex { get; set; }

        int EndTimeIndex { get; set; }
    }
}
