using System.Runtime.Serialization;

namespace ConfigSuite.ProjectSettings.Classes
{
    /// <summary>
    /// One remote write permission rule of the project, as the broker dialog edits it. A rule
    /// names a connection ("*" for all) and a namespace pattern, and allows or denies writes there;
    /// it may also name the source and target roles and ISA-95 levels it applies to.
    /// </summary>
    [DataContract(Name = "DataExchangeWriteAclRule", Namespace = "ConfigSuite.Classes")]
    public class DataExchangeWriteAclRule
    {
        [DataMember(Name = "Enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "ConnectionName")]
        public string ConnectionName { get; set; }

        [DataMember(Name = "NamespacePattern")]
        public string NamespacePattern { get; set; }

        [DataMember(Name = "AllowWrite")]
        public bool AllowWrite { get; set; }

        [DataMember(Name = "Description")]
        public string Description { get; set; }

        [DataMember(Name = "SourceRole")]
        public string SourceRole { get; set; }

        [DataMember(Name = "TargetRole")]
        public string TargetRole { get; set; }

        [DataMember(Name = "IsaEnterpriseWildcard")]
        public string IsaEnterpriseWildcard { get; set; }

        [DataMember(Name = "IsaSiteWildcard")]
        public string IsaSiteWildcard { get; set; }

        [DataMember(Name = "IsaAreaWildcard")]
        public string IsaAreaWildcard { get; set; }

        [DataMember(Name = "IsaLineWildcard")]
        public string IsaLineWildcard { get; set; }

        [DataMember(Name = "IsaCellWildcard")]
        public string IsaCellWildcard { get; set; }

        [DataMember(Name = "IsaAssetWildcard")]
        public string IsaAssetWildcard { get; set; }

        /// <summary>
        /// When the rule last matched a write, in Unix seconds (UTC); 0 when never.
        /// </summary>
        [DataMember(Name = "LastSeenUtcUnix")]
        public long LastSeenUtcUnix { get; set; }

        public DataExchangeWriteAclRule()
        {
            Enabled = true;
            ConnectionName = "*";
            NamespacePattern = "*";
            Description = "";
        }

        /// <summary>
        /// A copy of every stored value, so the dialog can edit rules without touching the saved ones.
        /// </summary>
        public DataExchangeWriteAclRule Clone()
        {
            return (DataExchangeWriteAclRule)MemberwiseClone();
        }
    }
}
