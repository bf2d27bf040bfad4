namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when the current user lacks the rights needed for an operation.
    /// </summary>
    public class InsufficientPrivilegeException : Exception
    {
        // Summary:
        //     Construct an exception.
        public InsufficientPrivilegeException() { }
        // Summary:
        //     Construct an exception.
        //
        // Parameters:
        //   message:
        //     Specifies an informative text for the exception.
        public InsufficientPrivilegeException(string message) : base(message) { }
    }
}
