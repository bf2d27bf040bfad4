namespace Kernel.Exceptions
{
    using System;
    // Summary:
    //     A driver must throw an CancelSaveException on Save event, to cancel the save.
    public class CancelSaveException : Exception
    {
        // Summary:
        //     Construct an exception.
        public CancelSaveException() { }
        // Summary:
        //     Construct an exception.
        //
        // Parameters:
        //   message:
        //     Specifies an informative text for the exception.
        public CancelSaveException(string message) : base(message) { }
    }
}
