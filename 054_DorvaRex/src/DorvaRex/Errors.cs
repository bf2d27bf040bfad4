using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the Siemens-TIA driver returns from Connect and Disconnect.
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 4, "Unexpected exception on disconnect"},
                { 5, "Unexpected exception on connect"},
                { 6, "Could not connect to the PLC or load its symbols"}
            };
        }
    }
}
