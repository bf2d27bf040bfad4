/*
 * Maps integer error codes to message text in one static dictionary, which the static constructor
 * fills once, before the class is first used.
 */
using System;
using System.Collections.Generic;

namespace DorvaRex
{
    public class Errors
    {
        /// <summary>
        /// The codes are not contiguous: there are 1 to 7 and 11 to 17. Looking up 8 with the
        /// indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<int, string> TableOfErrors;
        private static Errors instance;

        /// <summary>
        /// The table does not depend on any instance, so this constructor has no work to do.
        /// </summary>
        public Errors()
        {
        }

        static Errors()
        {
            // The collection initializer calls Add for each pair, so a repeated key would throw
            // while the type initializes.
            TableOfErrors = new Dictionary<int, string>
            {
                { 1, "Unexpected exception on connect"},
                { 2, "Unexpected exception on disconnect"},
                { 3, "Unexpected exception on read"},
                { 4, "Unexpected exception on write"},
                { 5, "No server available"},
                { 6, "Multiprop Object not found"},
                { 7, "Invalid - Max Properties per Request config"},
                { 11, "Invalid parameter"},
                { 12, "The Port must be between 1 and 65535"},
                { 13, "Driver did not initialize correctly"},
                { 14, "Access denied, this item isn't writable" },
                { 15, "Could not find the specified device" },
                { 16, "Could not write because there was an error at parsing the xml" },
                { 17, "Write Priority needs a value between 0 and 16"}
            };
        }
    }
}
