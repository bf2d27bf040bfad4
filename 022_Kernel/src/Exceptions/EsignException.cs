namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when an electronic signature step fails or is refused.
    /// </summary>
    public class EsignException : Exception
    {
        // Summary:
        //     Construct an exception.
        public EsignException() { }
        // Summary:
        //     Construct an exception.
        //
        // Parameters:
        //   message:
        //     Specifies an informative text for the exception.
        public EsignException(string message) : base(message) { }
    }
}
