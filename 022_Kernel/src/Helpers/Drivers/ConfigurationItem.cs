/*
 * Plain settable properties describing one configuration entry, with no logic of their own; the
 * list and dictionary properties stay null until a caller assigns them.
 */
using System.Collections.Generic;

namespace Kernel.Helpers.Drivers
{
    public class ConfigurationItem
    {
        public bool Show { get; set; }
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public string Component { get; set; }
        public string Label { get; set; }
        public bool Comm { get; set; }
        public string Row { get; set; }
        public string MarginLeft { get; set; }
        public string MarginRight { get; set; }
        public string Width { get; set; }
        public List<string> Items { get; set; }
        public Dictionary<string, string> ItemsDictionary { get; set; }
        /// <summary>
        /// KeyValuePair is a struct, so this property is never null; unassigned, its Key and Value
        /// are both null.
        /// </summary>
        public KeyValuePair<string, List<string>> VisibleDepedency { get; set; }
        public bool IsWorksheet { get; set; }
    }
}
