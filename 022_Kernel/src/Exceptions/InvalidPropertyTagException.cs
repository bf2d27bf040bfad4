namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A tag reference with a property the tag does not have.
    /// </summary>
    public class InvalidPropertyTagException : ScriptParseException
    {
        public InvalidPropertyTagException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
