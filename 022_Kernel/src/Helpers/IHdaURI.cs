using System;

namespace Kernel.Helpers
{
    /// <summary>
    /// Communication address of a historical-data (OPC HDA) tag: the request fields that
    /// <see cref="HdaURI"/> packs into <see cref="ICommURI.Item"/>.
    /// </summary>
    public interface IHdaURI : ICommURI
    {
        string ItemHda { get; set; }

        int IndexStartDate { get; set; }

        DateTime StartTime { get; set; }

        int IndexEndDate { get; set; }

        DateTime EndTime { get; set; }

        int NumberOfValues { get; set; }

        bool Bounds { get; set; }

        string Sync { get; set; }

        string ItemType { get; set; }

        string InitialTag { get; set; }

        string StartDateTagName { get; set; }

        string EndDateTagName { get; set; }
    }
}
