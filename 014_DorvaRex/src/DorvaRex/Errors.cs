/*
 * Maps the numeric codes to texts in a dictionary that the static constructor fills once, before
 * TableOfErrors is first used.
 */
using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the MELSEC Runtime returns and sets as item status.
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            // Only the listed codes have entries. Codes such as 6, 8, 9, 12 or 16 to 22 are
            // absent, and the indexer throws KeyNotFoundException for them, so look them up with
            // TryGetValue.
            TableOfErrors = new Dictionary<int, string>
            {
                { 1, "Invalid connection parameters"},
                { 2, "Not connected: no PLC or configuration"},
                { 3, "Invalid device or data type, or nothing read"},
                { 4, "Address out of range"},
                { 5, "The value cannot be converted to the data type"},
                { 7, "Read returned no value"},
                { 10, "Could not connect"},
                { 11, "Unexpected exception on disconnect"},
                { 13, "Unexpected exception on read"},
                { 14, "Unexpected exception on write"},
                { 15, "Invalid item"},
                { 23, "Timeout on read"},
                { 24, "Timeout on write"}
            };
        }
    }
}
