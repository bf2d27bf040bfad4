namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when a tag name or reference does not follow the expected syntax.
    /// </summary>
    public class InvalidTagSyntaxException : Exception
    {
        // Summary:
        //     Construct an exception.
        public InvalidTagSyntaxException() { }
        // Summary:
        //     Construct a new exception, by specifying the error message.
        //
        // Parameters:
        //   msg:
        //     Specifies the error message for the exception.
        public InvalidTagSyntaxException(string msg) : base(msg) { }
    }
}
