using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the S7CommPlus driver returns and puts in an item's Status.
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 2, "Unexpected exception on read"},
                { 3, "Write failed: not connected or unexpected exception"},
                { 4, "Unexpected exception on disconnect"},
                { 5, "Unexpected exception on connect"},
                { 6, "The PLC refused the connection or its lists could not be read"},
                { 7, "The variable could not be read"},
                { 9, "The variable could not be written"}
            };
        }
    }
}
