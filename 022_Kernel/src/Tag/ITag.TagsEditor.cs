using ServiceCommonTypes.DataExchange;

namespace Kernel.Tag
{
    /// <summary>
    /// A tag's data exchange settings: published to the broker under NamespacePath, or a proxy of
    /// a remote value read from RemoteNamespacePath. The tags editor (its property page, its CSV
    /// import and export) and the studio's data exchange dialog read and write them.
    /// </summary>
    public partial interface ITag
    {
        bool PublishEnabled { get; set; }

        string NamespacePath { get; set; }

        PublishAccess PublishAccess { get; set; }

        int PublishIntervalMs { get; set; }

        bool PublishOnChange { get; set; }

        double? PublishDeadband { get; set; }

        bool PublishQuality { get; set; }

        bool PublishTimestamp { get; set; }

        bool IsRemoteTag { get; set; }

        string RemoteNamespacePath { get; set; }

        string RemoteSourceApplicationName { get; set; }

        string RemoteSourceAddress { get; set; }

        string RemoteConnectionName { get; set; }

        bool RemoteReadOnly { get; set; }

        bool RemoteWriteEnabled { get; set; }

        string RemoteFallbackValue { get; set; }

        int RemoteTimeoutMs { get; set; }

        RemoteQualityBehavior RemoteQualityBehavior { get; set; }
    }
}
