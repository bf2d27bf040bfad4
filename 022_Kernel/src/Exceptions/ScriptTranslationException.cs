namespace Kernel.Exceptions
{
    using System;

    /// <summary>
    /// A script line that cannot be translated into C#.
    /// </summary>
    public class ScriptTranslationException : ScriptLineException
    {
        public ScriptTranslationException(int line, string tag, string message) : base(line, tag, message)
        {
        }
    }
}
