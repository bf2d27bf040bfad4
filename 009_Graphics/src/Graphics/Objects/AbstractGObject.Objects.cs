namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObject members the objects' pieces call and no piece declares (issue 24).
    /// </summary>
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// The text an object shows for one of its expressions: the expression's value (a number already
        /// with the object's decimals, GExpr.Expression), empty when there is none.
        /// </summary>
        protected string ConvertGExprToText(GExpr expression)
        {
            if (expression == null)
                return string.Empty;
            return expression.Expression ?? string.Empty;
        }

        /// <summary>
        /// Before the object is saved: a script with no code is not written (it is made again, empty,
        /// the first time it is asked for).
        /// </summary>
        protected void CheckSave(ref GLogic logic)
        {
            if (logic != null && !logic.HasCode)
                logic = null;
        }
    }
}
