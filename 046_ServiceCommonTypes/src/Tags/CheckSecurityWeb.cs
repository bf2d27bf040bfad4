/*
 * Plain data contract of public fields with no behaviour, each written under its own field name.
 * Unlike the tag item types, it has no Serializable attribute, so only data-contract serialization
 * is declared for it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "CheckSecurityWeb", Namespace = "ServiceCommonTypes.Tags")]
    public class CheckSecurityWeb
    {
        [DataMember(Name = "CheckProject")]
        public bool CheckProject;

        [DataMember(Name = "CanOpenGraphic")]
        public int CanOpenGraphic;

        [DataMember(Name = "ObjectsIsEnabled")]
        public Dictionary<string, string[]> ObjectsIsEnabled;

        [DataMember(Name = "CurrentUser")]
        public string CurrentUser;

        [DataMember(Name = "ActivatedTime")]
        public string ActivatedTime;

        [DataMember(Name = "CanLogoff")]
        public bool CanLogoff;

        [DataMember(Name = "IsDisconnected")]
        public bool IsDisconnected;
    }
}
