/*
 * Holds one language's name and its key-to-text map as data-contract fields, stored under the
 * contract names Language, Name and Dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanguageEditor
{
    /// <summary>One language of the project: its name and its texts by key.</summary>
    [DataContract(Name = "Language", Namespace = "LanguageEditor")]
    public class Language
    {
        /// <summary>
        /// The serializer sets these private fields directly, so the DataMember names, not the
        /// property names, define the stored format.
        /// </summary>
        [DataMember(Name = "Name")]
        private string name;

        [DataMember(Name = "Dictionary")]
        private Dictionary<string, string> dictionary = new Dictionary<string, string>();

        public Language(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public Dictionary<string, string> Dictionary
        {
            get { return dictionary; }
        }
    }
}
