using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using WPFHelpers.Converters;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// The expression of a multi-tag viewer cell (and of a brush shown in one): declared nowhere in the
    /// first commit, written from its callers. Its logical expression is the Kernel's GLogicalExprItem,
    /// whose function takes the row's value (val) and the row's index (index); checkParameters tells
    /// GExpr's checks that an expression naming them stands for the row's tag.
    /// </summary>
    [DataContract(Name = "GItemExpr", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemExpr : GExpr
    {
        /// <summary>
        /// Set by the row before a cell's text is read: true when the row's property is a number shown
        /// with the viewer's decimals (false for the time stamps, properties 9 and 10).
        /// </summary>
        public bool decimal_flag;

        public GItemExpr()
        {
        }

        /// <summary>
        /// isLoading false: made in code, not read from a saved screen (GExpr starts in the loading
        /// state the serializer leaves it in).
        /// </summary>
        public GItemExpr(bool isLoading)
        {
            _isLoading = isLoading;
        }

        public override bool checkParameters(string expression)
        {
            if (string.IsNullOrEmpty(expression))
                return false;
            foreach (string token in Regex.Split(expression, "[^_\\w]"))
            {
                if (token == GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE || token == GLogicalExprItem.DEFAULT_ITEM_EXPR_INDEX_PARAMETER)
                    return true;
            }
            return false;
        }

        protected override ILogicalExpr createExpr()
        {
            string name = (Container as AbstractItemGraphicObject)?.ParentObject?.Name?.Text ?? "";
            return WireLogicalExpr(_fact.CreateGExprItem(name));
        }

        /// <summary>
        /// The expression's value for one row: parameters are the type of the row's tag, the row's tag
        /// property (or a value), and the row's index. "val" alone is the value itself; a number is
        /// given as the text the viewer shows when decimal_flag is set.
        /// </summary>
        public object ExecuteExpression(params object[] parameters)
        {
            object val = parameters != null && parameters.Length > 1 ? parameters[1] : null;
            if (val is ITagProperty property)
                val = property.Value;
            int index = parameters != null && parameters.Length > 2 && parameters[2] is int i ? i : 0;

            object result;
            if (_lexpr == null || Expression == GLogicalExprItem.DEFAULT_ITEM_EXPR_CODE)
                result = val;
            else
                result = _lexpr.Execute(new object[] { val, index });

            if (result == null)
                return "";

            if (decimal_flag && (result is double || result is float || result is decimal))
            {
                int decimals = (Container as AbstractItemGraphicObject)?.ParentObject is INumberOfDecimals viewer && viewer.NumberOfDecimals != null
                    ? viewer.NumberOfDecimals.Value
                    : ProjectSettingsHandler.Decimals;
                return new ExponentialToDoubleConverter().Convert(result, typeof(double), decimals, Thread.CurrentThread.CurrentCulture);
            }

            return result;
        }
    }
}
