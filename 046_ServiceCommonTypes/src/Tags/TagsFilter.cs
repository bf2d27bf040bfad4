/*
 * Defines a data contract carrying string keys, each mapped to a list of string values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ServiceCommonTypes.Tags
{
    [DataContract(Name = "TagsFilter", Namespace = "ServiceCommonTypes.Tags")]
    public class TagsFilter
    {
        /// <summary>
        /// No initializer, so this stays null until assigned or deserialized.
        /// </summary>
        [DataMember(Name = "Filters")]
        public Dictionary<string, List<string>> Filters;
    }
}
