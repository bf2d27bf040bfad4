/*
 * Maps each numeric result code of the MQTT driver to its message text, built once by the static
 * constructor; the codes are grouped by tens: exceptions 1-5, parameters and connection 11-14,
 * topic 21-23 and the broker 31.
 */
using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the MQTT driver returns from Connect, Disconnect, Read and Write and
    /// puts in an item's Status.
    /// </summary>
    public class Errors
    {
        /// <summary>
        /// Public and writable, so any caller can add or replace entries; a code missing from the
        /// table, such as 6, makes the indexer throw KeyNotFoundException, while TryGetValue
        /// returns false.
        /// </summary>
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 1, "Unexpected exception on connect"},
                { 2, "Unexpected exception on disconnect"},
                { 3, "Unexpected exception on read"},
                { 4, "Unexpected exception on write"},
                { 5, "Unexpected exception on message received"},
                { 11, "Invalid parameter"},
                { 12, "The Ip address is empty"},
                { 13, "The Port must be between 1 and 65535"},
                { 14, "The driver is not connected"},
                { 21, "The topic is empty"},
                { 22, "The topic can't contain the wildcards '#' or '+'"},
                { 23, "The topic must be between 1 and 65535 characters long"},
                { 31, "The broker did not acknowledge the message in time"}
            };
        }
    }
}
