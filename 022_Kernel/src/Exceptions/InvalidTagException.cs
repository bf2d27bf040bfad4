namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A tag reference that names no tag.
    /// </summary>
    public class InvalidTagException : ScriptParseException
    {
        public InvalidTagException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
