using Kernel.Helpers;
using Kernel.Logic;
using ScriptEditor;

namespace ScriptEngine.Helper
{
    /// <summary>
    /// The services library as 067's SDocument.BuildDll names it: the class
    /// SmartView.CustomLogic.Service in the project's Service folder, with one method a service
    /// named after its document and, for a condition service, its condition as
    /// &lt;Name&gt;_Condition.
    /// </summary>
    public static class ServiceLibrary
    {
        public static ILogicalCompiler CreateCompiler()
        {
            ILogicalCompiler compiler = new LogicalFactory().CreateCompiler(true);
            compiler.Name = "Service";
            compiler.Path = Paths.ServicePath;
            return compiler;
        }

        public static ILogicalUnit CreateLogic(SDocument document)
        {
            ILogicalUnit logic = new LogicalFactory().CreateUnit(document.Name, false);
            logic.IsServiceLogic = true;
            logic.SourceCode = document.Logic;
            return logic;
        }

        public static ILogicalExpr CreateCondition(SDocument document)
        {
            ILogicalExpr condition = new LogicalFactory().CreateExpr(document.Name + "_Condition", false);
            condition.IsServiceLogic = true;
            condition.SourceCode = document.Expression;
            return condition;
        }
    }
}
