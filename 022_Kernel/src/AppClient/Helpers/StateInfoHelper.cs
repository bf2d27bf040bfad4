/*
 * Defines data-contract types for a state snapshot: a reload flag plus an array of indexed, typed
 * string values.
 */
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Kernel.AppClient.Helpers
{
    /// <summary>
    /// The Name and Namespace given here, and the Name on each DataMember, set the serialized
    /// names, so renaming the C# members leaves the serialized form unchanged.
    /// </summary>
    [DataContract(Name = "ChangedItemWithType", Namespace = "Kernel.AppClient.Helpers")]
    public class ChangedItemWithType
    {
        [DataMember(Name = "Index")]
        public int Index;
        [DataMember(Name = "Value")]
        public string Value;
        [DataMember(Name = "Type")]
        public int Type;
    }

    [DataContract(Name = "StateInfoWithType", Namespace = "Kernel.AppClient.Helpers")]
    public class StateInfoWithType
    {
        private bool _needsReload;
        /// <summary>
        /// Nothing assigns a default, so TagsData stays null until it is set or deserialized.
        /// </summary>
        private ChangedItemWithType[] _tagsData;

        [DataMember(Name = "NeedsReload")]
        public bool NeedsReload { get { return (_needsReload); } set { _needsReload = value; } }

        [DataMember(Name = "TagsData")]
        public ChangedItemWithType[] TagsData { get { return (_tagsData); } set { _tagsData = value; } }
    }
}
