namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A screen tag reference with a property the tag does not have.
    /// </summary>
    public class InvalidPropertyException : ScriptParseException
    {
        public InvalidPropertyException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
