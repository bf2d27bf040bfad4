using System;

namespace Kernel.Logic
{
    /// <summary>
    /// One compiler message of a logical compiler: the unit it belongs to (null when no unit
    /// claims the line), the line inside that unit, and the compiler's text.
    /// </summary>
    public interface ICompilationError : IDisposable
    {
        ILogicalUnit Unit { get; }

        int Line { get; }

        string Error { get; }

        ILogicalCompiler Compiler { get; }

        bool ErrorLogged { get; set; }
    }
}
