using System.ComponentModel;
using Kernel.Tag;

namespace Kernel.Logic
{
    /// <summary>
    /// A logical unit that is one expression: its value is kept as the last result and can be
    /// written back to the first tag of the expression.
    /// </summary>
    public interface ILogicalExpr : ILogicalUnit
    {
        object LastResult { get; }

        bool LastResultBool { get; }

        bool IsStringConstant { get; set; }

        bool AssignValueToFirstTag { get; set; }

        bool AcceptStringConstants { get; set; }

        bool AcceptNumericConstants { get; set; }

        bool HasLanguage { get; set; }

        bool HasScreenTagExpression { get; }

        bool FirstExecution { get; }

        bool Write(object newValue);

        ITagProperty[] GetTagProperties(object[] lst);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);
    }
}
