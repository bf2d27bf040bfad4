namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A screen tag reference with an index outside the vector.
    /// </summary>
    public class InvalidIndexException : ScriptParseException
    {
        public InvalidIndexException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
