using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the Modbus Runtime returns and sets as item status (3, 4 and 6 are set
    /// by Memory).
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 1, "Could not connect"},
                { 2, "Not connected"},
                { 3, "Invalid address: the address must be 1 or more"},
                { 4, "Invalid address: the address is not a number"},
                { 5, "Unexpected exception on read"},
                { 6, "Invalid write address"},
                { 7, "Unexpected exception on write"},
                { 8, "Invalid memory area (Io)"},
                { 9, "Invalid value to write"},
                { 10, "Timeout"},
                { 11, "Unexpected exception on disconnect"}
            };
        }
    }
}
