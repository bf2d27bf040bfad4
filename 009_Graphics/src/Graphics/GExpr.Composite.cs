using System.ComponentModel;
using ConfigSuite.RuntimeConfiguration;
using Kernel.Logic;

namespace Graphics
{
    /// <summary>
    /// The wiring createExpr gives a new logical expression (language, change notices at runtime, the
    /// expression's id, the screen-tag calls), for an expression a subclass makes of another kind
    /// (GItemExpr's item expression).
    /// </summary>
    public partial class GExpr
    {
        protected ILogicalExpr WireLogicalExpr(ILogicalExpr logicalExpr)
        {
            logicalExpr.HasLanguage = HasLanguage;
            if (Program.IsRuntime)
                logicalExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            if (_id != null)
                logicalExpr.Id = _id;
            else
                _id = logicalExpr.Id;

            if (logicalExpr is GLogicalUnit unit)
            {
                unit.RegisterScreenTagExprCall(new LogicalUnit.ScreenTagExprCallHandler(GetScreenTagEnumerators));
                unit.RegisterIsScreenTagExprCall(new LogicalUnit.IsScreenTagExprCallHandler(MatchesScreenTag));
            }

            m_sFunctionName = logicalExpr.FunctionName;
            return logicalExpr;
        }
    }
}
