/*
 * Holds three maps from string to long, for alarms, events and histories, each readable and
 * writable through a property.
 */
#pragma warning disable 1591

namespace Kernel.AppClient
{
    using System.Collections.Generic;

    public class ProprietaryInfo
    {
        Dictionary<string, long>  alarms;
        Dictionary<string, long>  events;
        Dictionary<string, long>  histories;
        public Dictionary<string, long> Alarms { get => alarms; set => alarms = value; }
        public Dictionary<string, long> Events { get => events; set => events = value; }
        public Dictionary<string, long> Histories { get => histories; set => histories = value; }

        /// <summary>
        /// The constructor does not create the maps, so each property returns null until it is set.
        /// </summary>
        public ProprietaryInfo()
        {
        }
    }
}
