/*
 * Exception for driver errors that keeps the RuntimeSource passed at construction, exposed
 * read-only as DriverName, beside the error text given as message.
 */
namespace Kernel.Exceptions
{
    using System;
    using Kernel.Messages;
    // Summary:
    //     Defines the exception for driver errors.
    public class DriverException : Exception
    {
        private RuntimeSource driverName;

        public DriverException(RuntimeSource source, string error) : base(error)
        {
            driverName = source;
        }

        public RuntimeSource DriverName
        {
            get { return driverName; }
        }
    }
}
