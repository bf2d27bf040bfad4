namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Signals that parsing hit an error but recovered from it.
    /// </summary>
    public class ParseRecoveredException : Exception
    {
        // Summary:
        //     Construct an exception.
        public ParseRecoveredException() { }
    }
}
