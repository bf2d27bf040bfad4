namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A script line that cannot be parsed.
    /// </summary>
    public class ScriptParseException : ScriptLineException
    {
        public ScriptParseException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
