using System;
using System.Collections.Generic;
using System.Linq;

using Graphics.Objects;
using Graphics.Objects.ItemObjects;

using Kernel.Logic;
using Kernel.Tag;

namespace Graphics
{
    public partial class GExpr
    {
        #region Logical Expression

        private void SetExpressionCode(string code)
        {
            // The expression is created once, and its screen-tag callbacks are registered on that
            // first creation only.
            if (_lexpr == null)
            {
                _lexpr = createExpr();
                if (_container != null)
                {
                    _container.AddExpr(_lexpr);
                }
                GLogicalUnit logicalUnit = _lexpr as GLogicalUnit;
                if (logicalUnit != null)
                {
                    logicalUnit.RegisterScreenTagExprCall(ParseScreenTags);
                    logicalUnit.RegisterIsScreenTagExprCall(EvaluateScreenTagCondition);
                }
            }

            _lexpr.SourceCode = code;

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // At runtime the code is a plain string constant unless this property holds an
                // expression.
                _lexpr.IsStringConstant = !m_bIsExpression;
                if (!isInitialized && AcceptValue)
                {
                    ValidateExpression(_lexpr.SourceCode);
                }
            }
            else
            {
                Dictionary<string, string> screenTags = null;
                if (_container is AbstractGObject && ((AbstractGObject)_container).ParentDocument != null)
                {
                    screenTags = ((AbstractGObject)Container).ParentDocument.ScreenTags.Dic;
                }
                else if (_container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)_container).ParentDocument != null)
                {
                    screenTags = ((AbstractItemGraphicObject)Container).ParentDocument.ScreenTags.Dic;
                }
                else if (Container is GViewElement)
                {
                    screenTags = ((GViewElement)Container).ParentDocument.ScreenTags.Dic;
                }

                // This is the design-time path, where screen tags come from the parent document of
                // the container, whichever kind of container it is.
                VectorTagEnumerator tagEnumerator = new VectorTagEnumerator(_lexpr.SourceCode, screenTags);
                tagEnumerator.AllowTagInIndex = true;
                // The loop body is empty. The enumerator is only stepped through the whole source.
                while (tagEnumerator.MoveNext())
                {
                }

                _assignValueToFirstTag = CanAssingValueToTag(_lexpr.SourceCode, this);
            }

            // Both paths end here. At runtime, where the assignment check is not rerun, the flag
            // that is already held is passed on.
            _lexpr.AssignValueToFirstTag = _assignValueToFirstTag;
        }
        #endregion

        #region Attributes

#if false // repeat of GExpr.3.cs
        public bool AssignToGTextBox
        {
            get
            {
                return assignToGTextBox;
            }
            set
            {
                assignToGTextBox = value;
            }
        }
#endif

        #endregion

#if false // repeat of GExpr.3.cs
        /// <summary>
        /// Returns true when a value may be written back to the first tag. With an expr outside
        /// migration, at runtime or while loading, the stored flag is returned and the code is not
        /// re-examined.
        /// </summary>
        static public bool CanAssingValueToTag(string code, GExpr expr = null)
        {
            if (expr != null
                && (ConfigSuite.RuntimeConfiguration.Program.IsRuntime || expr._isLoading)
                && !GEditor.IsMigrating)
            {
                return expr.AssignValueToFirstTag;
            }

            // Quoted text is cleaned first, with '@' and '#' removed, so that operator characters
            // inside string literals do not count against assignment.
            if (code.Contains("\""))
            {
                List<TextToEscape> textsToEscape = new List<TextToEscape>();
                code = LogicalHelper.CleanQuotes(code.Replace("@", "").Replace("#", ""), ref textsToEscape);
                textsToEscape.Clear();
            }

            return CheckBracketedOperators(code);
        }
#endif

        /// <summary>
        /// True when every operator other than a single space lies strictly inside some bracket
        /// pair, or when no operator appears at all. For "a[i+1]" the '+' sits between '[' and ']',
        /// so the result is true. For "a+b" it is false.
        /// </summary>
        static private bool CheckBracketedOperators(object code)
        {
            try
            {
                string text = (string)code;
                // Bracket pairing runs only when both kinds appear in equal numbers. Otherwise the
                // code falls through to the plain check, where any operator at all means false.
                if (text.Contains('[') && text.Contains(']')
                    && text.Count(c => c == '[') == text.Count(c => c == ']'))
                {
                    List<KeyValuePair<int, int>> bracketRanges = new List<KeyValuePair<int, int>>();
                    for (int position = 0; position < text.Length; position++)
                    {
                        char current = text[position];
                        if (current == '[')
                        {
                            // An open bracket is stored with an end of -1 until a ']' closes it.
                            bracketRanges.Add(new KeyValuePair<int, int>(position, -1));
                        }
                        else if (current == ']')
                        {
                            // A ']' closes the most recently opened bracket that is still
                            // unmatched, so nested pairs get their own ranges.
                            for (int index = bracketRanges.Count - 1; index >= 0; index--)
                            {
                                KeyValuePair<int, int> range = bracketRanges[index];
                                if (range.Value == -1)
                                {
                                    bracketRanges[index] = new KeyValuePair<int, int>(range.Key, position);
                                    break;
                                }
                            }
                        }
                    }

                    foreach (string op in Kernel.Helpers.Constants.Operators)
                    {
                        if (op == " " || !text.Contains(op))
                        {
                            continue;
                        }

                        int occurrence = text.IndexOf(op);
                        while (occurrence >= 0)
                        {
                            bool insideBrackets = false;
                            foreach (KeyValuePair<int, int> range in bracketRanges)
                            {
                                // The test is strict, so an operator sitting on a bracket position
                                // itself does not count as inside.
                                if (occurrence > range.Key && occurrence < range.Value)
                                {
                                    insideBrackets = true;
                                    break;
                                }
                            }
                            if (!insideBrackets)
                            {
                                return false;
                            }
                            // The search restarts one character past the last hit, so every
                            // occurrence of the operator is checked.
                            occurrence = text.IndexOf(op, occurrence + 1);
                        }
                    }
                    return true;
                }

                foreach (string op in Kernel.Helpers.Constants.Operators)
                {
                    if (op != " " && text.Contains(op))
                    {
                        return false;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return true;
        }
    }
}
