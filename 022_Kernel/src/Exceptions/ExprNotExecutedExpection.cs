namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when an expression could not be run; the type name is spelled this way and callers
    /// catch it by that name.
    /// </summary>
    public class ExprNotExecutedExpection : Exception
    {
        // Summary:
        //     Construct an exception.
        public ExprNotExecutedExpection() { }
        // Summary:
        //     Construct an exception.
        //
        // Parameters:
        //   message:
        //     Specifies an informative text for the exception.
        public ExprNotExecutedExpection(string message) : base(message) { }
    }
}
