namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised when an Rbs fact is not valid.
    /// </summary>
    public class RbsInvalidFactException : Exception
    {
        // Summary:
        //     Construct an exception.
        public RbsInvalidFactException() { }
    }
}
