/*
 * Adds the data exchange settings to the tag's data contract as optional members ordered 40 to 57,
 * written after members with lower Order values. Fields whose default differs from their type's
 * own default are nullable. An absent member leaves null, and the getter turns null into the
 * default. Strings read as empty rather than null. Setting a property stores a real value, which
 * is then saved even if it equals the default.
 */
using System.Runtime.Serialization;
using ServiceCommonTypes.DataExchange;

namespace Kernel.Tag
{
    /// <summary>
    /// The data exchange settings of ITag, saved with the tag. A document written before they
    /// existed reads back the defaults the tags editor's CSV import gives a tag without them:
    /// not published nor remote, publish every 1000 ms and on change with quality and timestamp,
    /// remote read-only with a 5000 ms timeout, marked bad on bad quality.
    /// </summary>
    public abstract partial class AbstractTag
    {
        /// <summary>
        /// IsRequired = false lets a document without this member deserialize; the field then keeps
        /// its type's default (false, null or the enum's zero value).
        /// </summary>
        [DataMember(Name = "PublishEnabled", Order = 40, IsRequired = false)]
        private bool publishEnabled;

        [DataMember(Name = "NamespacePath", Order = 41, IsRequired = false)]
        private string namespacePath;

        /// <summary>
        /// PublishAccess is not nullable and its getter adds no default, so an absent member reads
        /// as the enum's zero value.
        /// </summary>
        [DataMember(Name = "PublishAccess", Order = 42, IsRequired = false)]
        private PublishAccess publishAccess;

        /// <summary>
        /// Nullable so that an absent member can be told apart from a saved 0.
        /// </summary>
        [DataMember(Name = "PublishIntervalMs", Order = 43, IsRequired = false)]
        private int? publishIntervalMs;

        [DataMember(Name = "PublishOnChange", Order = 44, IsRequired = false)]
        private bool? publishOnChange;

        [DataMember(Name = "PublishDeadband", Order = 45, IsRequired = false)]
        private double? publishDeadband;

        [DataMember(Name = "PublishQuality", Order = 46, IsRequired = false)]
        private bool? publishQuality;

        [DataMember(Name = "PublishTimestamp", Order = 47, IsRequired = false)]
        private bool? publishTimestamp;

        /// <summary>
        /// A plain bool is enough where the intended default is false, the type's own default.
        /// </summary>
        [DataMember(Name = "IsRemoteTag", Order = 48, IsRequired = false)]
        private bool isRemoteTag;

        [DataMember(Name = "RemoteNamespacePath", Order = 49, IsRequired = false)]
        private string remoteNamespacePath;

        [DataMember(Name = "RemoteSourceApplicationName", Order = 50, IsRequired = false)]
        private string remoteSourceApplicationName;

        [DataMember(Name = "RemoteSourceAddress", Order = 51, IsRequired = false)]
        private string remoteSourceAddress;

        [DataMember(Name = "RemoteConnectionName", Order = 52, IsRequired = false)]
        private string remoteConnectionName;

        [DataMember(Name = "RemoteReadOnly", Order = 53, IsRequired = false)]
        private bool? remoteReadOnly;

        [DataMember(Name = "RemoteWriteEnabled", Order = 54, IsRequired = false)]
        private bool remoteWriteEnabled;

        [DataMember(Name = "RemoteFallbackValue", Order = 55, IsRequired = false)]
        private string remoteFallbackValue;

        [DataMember(Name = "RemoteTimeoutMs", Order = 56, IsRequired = false)]
        private int? remoteTimeoutMs;

        [DataMember(Name = "RemoteQualityBehavior", Order = 57, IsRequired = false)]
        private RemoteQualityBehavior? remoteQualityBehavior;

        public bool PublishEnabled { get { return publishEnabled; } set { publishEnabled = value; } }

        public string NamespacePath { get { return namespacePath ?? ""; } set { namespacePath = value; } }

        public PublishAccess PublishAccess { get { return publishAccess; } set { publishAccess = value; } }

        /// <summary>
        /// Example: a document without PublishIntervalMs reads 1000; after PublishIntervalMs = 250,
        /// the field holds 250 and 250 is written.
        /// </summary>
        public int PublishIntervalMs { get { return publishIntervalMs ?? 1000; } set { publishIntervalMs = value; } }

        public bool PublishOnChange { get { return publishOnChange ?? true; } set { publishOnChange = value; } }

        /// <summary>
        /// PublishDeadband stays nullable in the property too: null reaches callers unchanged, with
        /// no default substituted.
        /// </summary>
        public double? PublishDeadband { get { return publishDeadband; } set { publishDeadband = value; } }

        public bool PublishQuality { get { return publishQuality ?? true; } set { publishQuality = value; } }

        public bool PublishTimestamp { get { return publishTimestamp ?? true; } set { publishTimestamp = value; } }

        public bool IsRemoteTag { get { return isRemoteTag; } set { isRemoteTag = value; } }

        public string RemoteNamespacePath { get { return remoteNamespacePath ?? ""; } set { remoteNamespacePath = value; } }

        public string RemoteSourceApplicationName { get { return remoteSourceApplicationName ?? ""; } set { remoteSourceApplicationName = value; } }

        public string RemoteSourceAddress { get { return remoteSourceAddress ?? ""; } set { remoteSourceAddress = value; } }

        public string RemoteConnectionName { get { return remoteConnectionName ?? ""; } set { remoteConnectionName = value; } }

        /// <summary>
        /// RemoteReadOnly defaults to true while RemoteWriteEnabled defaults to false; the two are
        /// separate fields and are never set from each other here.
        /// </summary>
        public bool RemoteReadOnly { get { return remoteReadOnly ?? true; } set { remoteReadOnly = value; } }

        public bool RemoteWriteEnabled { get { return remoteWriteEnabled; } set { remoteWriteEnabled = value; } }

        public string RemoteFallbackValue { get { return remoteFallbackValue ?? ""; } set { remoteFallbackValue = value; } }

        public int RemoteTimeoutMs { get { return remoteTimeoutMs ?? 5000; } set { remoteTimeoutMs = value; } }

        /// <summary>
        /// Because the field is nullable, an absent member reads as MarkBad rather than the enum's
        /// zero value.
        /// </summary>
        public RemoteQualityBehavior RemoteQualityBehavior { get { return remoteQualityBehavior ?? RemoteQualityBehavior.MarkBad; } set { remoteQualityBehavior = value; } }
    }
}
