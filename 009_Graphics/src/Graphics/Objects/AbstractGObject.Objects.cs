using System.Collections.Generic;

namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObject members the objects' pieces call and no piece declares.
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

        /// <summary>
        /// The tags (with their '@') and screen tags (with their '#') an expression reads, in order, each
        /// once: a name runs from its mark to the first character that ends a tag name.
        /// </summary>
        public static List<string> GetTagsInExpression(string expression)
        {
            List<string> tags = new List<string>();
            if (string.IsNullOrEmpty(expression))
                return tags;
            for (int i = 0; i < expression.Length; i++)
            {
                if (expression[i] != '@' && expression[i] != Kernel.Helpers.Constants.ScreenTagId)
                    continue;
                int end = expression.IndexOfAny(Kernel.Helpers.Constants.TagTerminators, i + 1);
                if (end < 0)
                    end = expression.Length;
                string tag = expression.Substring(i, end - i);
                if (tag.Length > 1 && !tags.Contains(tag))
                    tags.Add(tag);
                i = end;
            }
            return tags;
        }
    }
}
