namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A screen tag reference that is not valid.
    /// </summary>
    public class SyntaxErrorException : ScriptParseException
    {
        public SyntaxErrorException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
