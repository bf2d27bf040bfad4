namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A screen tag reference with a member the tag type does not have.
    /// </summary>
    public class InvalidMemberExceptionException : ScriptParseException
    {
        public InvalidMemberExceptionException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
