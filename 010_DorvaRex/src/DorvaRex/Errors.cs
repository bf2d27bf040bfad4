using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the TxRx Runtime returns and sets as item status.
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 1, "Could not connect"},
                { 2, "Unexpected exception on executing"},
                { 4, "Unexpected exception on disconnect"},
                { 5, "Timeout"}
            };
        }
    }
}
