namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// An error found in one line of a script while it is turned into C#: the 1-based line of the
    /// unit (with its function header) and the text (tag reference) at fault. The logical compiler
    /// reports it on that line of the unit.
    /// </summary>
    public class ScriptLineException : Exception
    {
        private readonly int line;

        public ScriptLineException(int line, string tag, string message) : base(message)
        {
            this.line = line;
            Tag = tag;
        }

        public string Tag { get; }

        public int GetLine()
        {
            return line;
        }
    }
}
