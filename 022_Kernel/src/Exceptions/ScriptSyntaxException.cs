namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when script text does not parse; the message describes the syntax error.
    /// </summary>
    public class ScriptSyntaxException : Exception
    {
        // Summary:
        //     Construct an exception.
        public ScriptSyntaxException() { }
        // Summary:
        //     Construct a new exception, by specifying the error message.
        //
        // Parameters:
        //   message:
        //     Specifies the error message for the exception.
        public ScriptSyntaxException(string message) : base(message) { }

        /// <summary>
        /// Line of the script the error is on: this exception carries none, so -1 as for the
        /// other errors without a line.
        /// </summary>
        public int GetLine() { return -1; }
    }
}
