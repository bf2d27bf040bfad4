using System;

namespace Kernel.Logic
{
    /// <summary>
    /// Marks a public static method of a network-control or user function assembly as a function
    /// the scripts may call. WPFHelpers' Events.currentDomain_AssemblyResolve loads an assembly
    /// that holds such a method again from its file (Assembly.LoadFrom).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class Function : Attribute
    {
    }
}
