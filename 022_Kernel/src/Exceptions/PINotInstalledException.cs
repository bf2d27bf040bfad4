/*
 * Exception type with only the parameterless constructor that C# supplies by default.
 */
namespace Kernel.Exceptions
{
    using System;
    public class PINotInstalledException : Exception
    {
    }
}
