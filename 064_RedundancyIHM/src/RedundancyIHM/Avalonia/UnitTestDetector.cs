using System;
using System.Linq;

namespace RedundancyIHM.Avalonia;

/// <summary>
/// Tells whether the process is an NUnit test run, found by the NUnit framework assembly being
/// loaded.
/// </summary>
public static class UnitTestDetector
{
    public static bool IsRunningFromNUnit =>
        AppDomain.CurrentDomain.GetAssemblies()
            .Any(assembly => assembly.FullName != null && assembly.FullName.StartsWith("nunit.framework", StringComparison.OrdinalIgnoreCase));
}
