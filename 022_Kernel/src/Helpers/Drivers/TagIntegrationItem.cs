/*
 * Base tag record: name, type and a Comm string map, which stays null until filled.
 */
using System.Collections.Generic;

namespace Kernel.Helpers.Drivers
{
    public class TagIntegrationItem
    {
        public string TagName { get; set; }
        public string TagType { get; set; }
        public Dictionary<string, string> Comm { get; set; }
    }
}
