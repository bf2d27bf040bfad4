namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A tag reference with an index outside the vector.
    /// </summary>
    public class InvalidIndexTagException : ScriptParseException
    {
        public InvalidIndexTagException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
