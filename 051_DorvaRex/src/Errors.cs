using System;
using System.Collections.Generic;

namespace DorvaRex
{
    /// <summary>
    /// Texts of the codes the Runtime itself returns or sets; every other code is the Modbus
    /// driver's.
    /// </summary>
    public class Errors
    {
        public static Dictionary<int, string> TableOfErrors;

        static Errors()
        {
            TableOfErrors = new Dictionary<int, string>
            {
                { 101, "The Modbus driver library was not found"},
                { 102, "Invalid address: only %M and %MW addresses are supported"},
                { 103, "Type not supported"}
            };
        }
    }
}
