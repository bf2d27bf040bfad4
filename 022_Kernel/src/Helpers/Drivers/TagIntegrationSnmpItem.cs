/*
 * Adds three string fields to the base tag record; FillComm copies them into Comm along with two
 * fixed entries.
 */
using System.Collections.Generic;

namespace Kernel.Helpers.Drivers
{
    public class TagIntegrationSnmpItem : TagIntegrationItem
    {
        public string Oid { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }

        public TagIntegrationSnmpItem(string tagName, string oid, string type, string tagType, string version)
        {
            TagName = tagName;
            Oid = oid;
            Type = type;
            TagType = tagType;
            Version = version;
        }

        /// <summary>
        /// Comm is created only when it is null, and then five keys are added. Dictionary.Add
        /// throws ArgumentException on a duplicate key, so a second call on the same item fails at
        /// "Oid". Null field values are stored as they are.
        /// </summary>
        public void FillComm()
        {
            if (Comm == null)
                Comm = new Dictionary<string, string>();

            Comm.Add("Oid", Oid);
            Comm.Add("Type", Type);
            Comm.Add("Version", Version);
            Comm.Add("Trap", "false");
            Comm.Add("TrapType", "COLDSTART");
        }
    }
}
