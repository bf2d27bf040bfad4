namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A script line whose meaning is wrong (types, names).
    /// </summary>
    public class ScriptSemanticException : ScriptLineException
    {
        public ScriptSemanticException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
