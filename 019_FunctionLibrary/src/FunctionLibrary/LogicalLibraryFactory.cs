/*
 * Supplies library-specific objects to the logical framework: both CreateUnit overloads return
 * LogicalLibraryUnit instances, and a separate method builds a LogicalLibraryCompiler named
 * "UserFunction" and runs it through a LogicalFactory helper.
 */
using System.Runtime.InteropServices;
using Kernel.Logic;

namespace FunctionLibrary
{
    public class LogicalLibraryFactory : LogicalFactory
    {
        public ILogicalCompiler CreateLogicalLibraryCompiler()
        {
            ILogicalCompiler logicalCompiler = null;
            string fullName = RuntimeEnvironment.GetRuntimeDirectory();
            logicalCompiler = new LogicalLibraryCompiler();
            // The name is assigned before the helper call, so the compiler already carries it when
            // the helper receives it.
            logicalCompiler.Name = "UserFunction";
            new LogicalFactory().CreateCompilerHelper(logicalCompiler);
            return logicalCompiler;
        }

        public LogicalLibraryFactory()
        {
        }

        public override ILogicalUnit CreateUnit()
        {
            return new LogicalLibraryUnit();
        }

        public override ILogicalUnit CreateUnit(string serviceName, bool isGuid = true)
        {
            return new LogicalLibraryUnit(serviceName);
        }
    }
}
