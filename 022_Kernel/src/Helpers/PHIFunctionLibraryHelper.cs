using System.Collections.Generic;

namespace Kernel.Helpers
{
    /// <summary>
    /// The function libraries a script can call: library name ("PHIMath") to the names of its
    /// functions. Scripts are respelled against it (LogicalUnit.ParsePHIFunctionLibraryLine) and
    /// the editors complete names from it; the function library fills it when it loads.
    /// </summary>
    public static class PHIFunctionLibraryHelper
    {
        public static Dictionary<string, List<string>> PHIFunctionLibraryDictionary { get; } = new Dictionary<string, List<string>>();
    }
}
