/*
 * ArgumentException for an invalid graphic object name; the parameterless constructor takes its
 * message from the localized string table.
 */
using System;
using ConfigSuite.Internationalization;

namespace Graphics.Objects
{
    public class InvalidGraphicObjectNameException : ArgumentException
    {
        public InvalidGraphicObjectNameException() : base (StringTable.InvalidGraphicObjectNameException_Text)
        {
        }


        public InvalidGraphicObjectNameException(string message) : base(message)
        {
        }
    }
}
