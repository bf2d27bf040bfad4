namespace Kernel.Exceptions
{
    using System;
    /// <summary>
    /// Raised to stop migrating data to another version.
    /// </summary>
    public class CancelVersionMigration : Exception
    {
        // Summary:
        //     Construct an exception.
        public CancelVersionMigration() { }
    }
}
