namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A tag reference with a member the tag type does not have.
    /// </summary>
    public class InvalidMemberTagException : ScriptParseException
    {
        public InvalidMemberTagException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
