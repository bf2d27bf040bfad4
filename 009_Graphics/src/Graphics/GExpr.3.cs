/*
 * Builds the logical expression behind a GExpr from source code and decides whether the
 * expression's value may be written back to its first tag. UpdateExpression creates and wires the
 * expression once, then stores the source code. At design time it resolves the parent document's
 * screen-tag dictionary, enumerates tags and recomputes the assign flag through
 * CanAssingValueToTag. At runtime it validates the code instead. CheckExpressionSyntax decides
 * assignability by whether operators appear outside bracket pairs.
 */
using Editors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        private void UpdateExpression(string sourceCode)
        {
            // The expression is created only on first use, so the container registration and the
            // two screen-tag callbacks are attached once per GExpr.
            if (_lexpr == null)
            {
                _lexpr = createExpr();
                if (_container != null)
                    _container.AddExpr(_lexpr);
                GLogicalUnit gluLexpr;
                if ((gluLexpr = _lexpr as GLogicalUnit) != null)
                {
                    gluLexpr.RegisterScreenTagExprCall(GetScreenTagEnumerators);
                    gluLexpr.RegisterIsScreenTagExprCall(MatchesScreenTag);
                }
            }
            _lexpr.SourceCode = sourceCode;
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // At runtime, text not marked as an expression is treated as a string constant
                // rather than evaluated.
                _lexpr.IsStringConstant = !m_bIsExpression;
            }
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // The dictionary comes from the first container type that matches, and stays null
                // when none of them supplies a parent document.
                Dictionary<string, string> dictionary = null;
                if (_container is AbstractGObject && ((AbstractGObject)_container).ParentDocument != null)
                    dictionary = ((AbstractGObject)Container).ParentDocument.ScreenTags.Dic;
                else if (_container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)_container).ParentDocument != null)
                    dictionary = ((AbstractItemGraphicObject)Container).ParentDocument.ScreenTags.Dic;
                else if (Container is GViewElement)
                    dictionary = ((GViewElement)Container).ParentDocument.ScreenTags.Dic;
                var tagEnumerator = new VectorTagEnumerator(_lexpr.SourceCode, dictionary);
                tagEnumerator.AllowTagInIndex = true;
                int scans = 0;
                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current.IsValid)
                    {
                        scans++;
                    }
                }
                // Only the design-time path recomputes the flag. At runtime the previously stored
                // value of _assignValueToFirstTag is kept.
                _assignValueToFirstTag = CanAssingValueToTag(_lexpr.SourceCode, this);
            }
            else if (!isHandled && AcceptValue)
            {
                ValidateExpression(_lexpr.SourceCode);
            }
            // Copied last so the expression sees whichever flag value the branch above produced or
            // left unchanged.
            _lexpr.AssignValueToFirstTag = _assignValueToFirstTag;
        }

        public bool AssignToGTextBox
        {
            get
            {
                return assignToTextBox;
            }
            set
            {
                assignToTextBox = value;
            }
        }

        public static bool CanAssingValueToTag(String code, GExpr expr = null)
        {
            // At runtime or while loading, and not during migration, the stored flag is returned
            // without reparsing the code.
            if (expr != null && (ConfigSuite.RuntimeConfiguration.Program.IsRuntime || expr._isLoading) && !GEditor.IsMigrating)
                return expr.AssignValueToFirstTag;
            // For quoted code, '@' and '#' are removed and the text is passed through
            // LogicalHelper.CleanQuotes before the syntax check. The collected escapes are
            // discarded.
            if (code.Contains("\""))
            {
                var escapes = new List<TextToEscape>();
                code = LogicalHelper.CleanQuotes(code.Replace('@'.ToString(), "").Replace('#'.ToString(), ""), ref escapes);
                escapes.Clear();
            }
            return CheckExpressionSyntax(code);
        }

        private static bool CheckExpressionSyntax(object v)
        {
            try
            {
                // The bracket path is taken only when both bracket kinds appear in equal numbers.
                // Otherwise the else branch rejects any operator at all.
                if (((string)v).Contains('[') && ((string)v).Contains(']')
                    && ((string)v).Count(x => x == '[') == ((string)v).Count(x => x == ']'))
                {
                    // Each entry pairs an opening bracket position with its closing position. A
                    // closing position of -1 means the bracket is still open.
                    List<KeyValuePair<int, int>> semaphore = new List<KeyValuePair<int, int>>();
                    int semaphorePosition = 0;
                    int charPos = 0;
                    for (; charPos < ((string)v).Length; charPos++)
                    {
                        char key = ((string)v)[charPos];
                        if (key == '[')
                        {
                            semaphorePosition++;
                            semaphore.Add(new KeyValuePair<int, int>(charPos, -1));
                            continue;
                        }
                        if (key != ']')
                            continue;
                        semaphorePosition--;
                        var kvpPosition = semaphore.Count - 1;
                        // A ']' closes the most recent still-open '['. For "a[b[c]d]", the ']' at
                        // 5 closes the '[' at 3, and the ']' at 7 closes the '[' at 1.
                        while (kvpPosition >= 0)
                        {
                            var kvp = semaphore[kvpPosition];
                            if (kvp.Value == -1)
                            {
                                semaphore[kvpPosition] = new KeyValuePair<int, int>(kvp.Key, charPos);
                                break;
                            }
                            kvpPosition--;
                        }
                    }
                    var count = 0;
                    int position;
                    // Every occurrence of every operator except " " must fall strictly inside some
                    // bracket pair. With a single pair (1,5), an operator at 3 passes, while one
                    // at 0 or 6 makes the method return false.
                    while (count < Constants.Operators.Length)
                    {
                        var opr = Constants.Operators[count];
                        if (opr != " " && ((string)v).Contains(opr))
                        {
                            position = ((string)v).IndexOf(opr);
                            while (position >= 0)
                            {
                                bool semaphor = false;
                                foreach (var kvp in semaphore)
                                {
                                    // The comparisons are strict, so an operator sitting at a
                                    // bracket position itself counts as outside.
                                    if (position > kvp.Key && position < kvp.Value)
                                    {
                                        semaphor = true;
                                        break;
                                    }
                                }
                                if (!semaphor)
                                {
                                    return false;
                                }
                                position = ((string)v).IndexOf(opr, position + 1);
                            }
                        }
                        count++;
                    }
                }
                else
                {
                    foreach (var opr in Constants.Operators)
                    {
                        if (opr != " " && ((string)v).Contains(opr))
                            return false;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Also reached when an exception is swallowed above, so a failed check reports the
            // code as assignable.
            return true;
        }
    }
}
