using DynamicExpresso;
using Kernel;
using Kernel.Helpers;
using Kernel.Helpers.RegularExpressions;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Linq;
using System.ComponentModel.Design.Serialization;
using Editors;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties.PropertyContainer;
using Graphics.Objects;
using System.ComponentModel;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        /// <summary>
        /// Builds one entry per screen-tag match in cExpr, pairing the tag text with the value
        /// found for it in the owning document's ScreenTags.
        /// </summary>
        private ScreenTagEnumerator[] ParseScreenTags(string cExpr)
        {
            ScreenTagEnumerator[] stStatus = new ScreenTagEnumerator[0];
            string measure = "";
            if (_container != null)
            {
                if (_container is AbstractGObject || _container is GViewElement
                    || _container is AbstractItemGraphicObject || _container is GViewSelectedItems)
                {
                    // Matches are searched only when the container is one of the four graphic
                    // types; every other container yields no tags.
                    var sST = ValidScreenTagSintax.Matches(cExpr);
                    if (sST.Count > 0)
                    {
                        stStatus = new ScreenTagEnumerator[sST.Count];
                        GDocument doc = null;
                        if (_container is AbstractGObject)
                            doc = (_container as AbstractGObject).ParentDocument;
                        else if (_container is AbstractItemGraphicObject)
                            doc = (_container as AbstractItemGraphicObject).ParentDocument;
                        else if (_container is GViewSelectedItems)
                            doc = (_container as GViewSelectedItems).GetObjectsParentDocument();
                        else
                            doc = (_container as GViewElement).ParentDocument;

                        for (int i = 0; i < sST.Count; i++)
                        {
                            string candidate = sST[i].Value;

                            if (candidate.Contains(" "))
                                candidate = cExpr.Split(' ')[1];
                            if (candidate.StartsWith("#"))
                                candidate = candidate.Remove(0, 1);
                            // Only the part before the first dot is used as the key, so
                            // "#Tank.Level" looks up "Tank".
                            if (candidate.Contains('.'))
                                candidate = candidate.Substring(0, candidate.IndexOf('.'));
                            while (candidate.EndsWith(";"))
                                candidate = candidate.Remove(candidate.Length - 1, 1);

                            if (doc != null)
                            {
                                // When the name is missing from the document, measure keeps the
                                // value from an earlier match. It starts as an empty string, so it
                                // is never null.
                                if (doc.ScreenTags.Dic.ContainsKey(candidate))
                                    measure = doc.ScreenTags.Dic[candidate];
                            }

                            // The display token runs from the match start up to the first
                            // comparison operator or space. It always gets a leading '#' and loses
                            // trailing ';'.
                            string sStr = cExpr.Substring(sST[i].Index);
                            char[] operators = new char[] { '=', '!', '<', '>', ' ' };
                            if (sStr.IndexOfAny(operators) > -1)
                                sStr = sStr.Substring(0, sStr.IndexOfAny(operators));
                            if (!sStr.StartsWith("#"))
                                sStr = "#" + sStr;
                            while (sStr.EndsWith(";"))
                                sStr = sStr.Remove(sStr.Length - 1, 1);

                            stStatus[i] = new ScreenTagEnumerator(sStr, measure, false);
                        }
                    }
                }
            }
            // Results are sorted by Macro in descending order. When no tags are found, or the
            // container has no document type listed here, an empty array is returned.
            stStatus = stStatus.OrderByDescending(s => s.Macro).ToArray();
            return stStatus;
        }

        [Browsable(false)]
        public string OnOpenValue
        {
            get { return cachedText; }
            set
            {
                if (cachedText != value)
                    cachedText = value;

            }
        }

        [Browsable(false)]
        public bool IsNumeric
        {
            // Counts as numeric when the last result, or the value wrapped in a ScriptVar, is int,
            // float, double, byte, long or short. Other types, decimal among them, return false.
            get
            {
                if (_lexpr == null)
                    return false;
                else if (ExpressionGeneric is ScriptVar)
                {
                    ScriptVar tvVar = (ScriptVar)ExpressionGeneric;
                    if (tvVar.ScriptVarValue is int)
                        return true;
                    else if (tvVar.ScriptVarValue is float)

                        return true;
                    else if (tvVar.ScriptVarValue is double)
                    {
                        return true;
                    }
                    else if (tvVar.ScriptVarValue is byte)
                        return true;
                    else if (tvVar.ScriptVarValue is long)
                    {
                        return true;
                    }

                    else if (tvVar.ScriptVarValue is short)
                        return true;



                }
                else
                {
                    if (ExpressionGeneric is int)
                        return true;
                    else if (ExpressionGeneric is float)
                        return true;
                    else if (ExpressionGeneric is double)
                        return true;
                    else if (ExpressionGeneric is byte)
                        return true;
                    else if (ExpressionGeneric is long)
                        return true;
                    else if (ExpressionGeneric is short)
                        return true;


                }

                return false;

            }
        }

        [Browsable(false)]
        public bool IsDecimal
        {
            get
            {
                // Only numeric types can be decimal, so float and double results are checked only
                // after IsNumeric passes.
                if (IsNumeric == false)
                    return false;
                else if (ExpressionGeneric is ScriptVar)
                {
                    ScriptVar b = (ScriptVar)ExpressionGeneric;
                    if (b.ScriptVarValue is float)
                        return true;
                    else if (b.ScriptVarValue is double)
                        return true;

                }
                else if (ExpressionGeneric is float)
                    return true;
                else if (ExpressionGeneric is double)
                    return true;

                return false;

            }
        }

#if false // repeat of GExpr.6.cs
        [Browsable(false)]
        public bool IsBoolean
        {
            get
            {
                if (_lexpr == null)
                    return false;

                if (ExpressionGeneric is ScriptVar)
                {
                    ScriptVar a = (ScriptVar)ExpressionGeneric;
                    if (a.ScriptVarValue is bool)
                        return true;
                }
                else
                {
                    {
                        if (ExpressionGeneric is Boolean)
                            return true;
                    }
                }

                return false;
            }
        }

        [Browsable(false)]
        public object ExpressionGeneric
        {
            // With no parsed expression this returns boxed false rather than null, so the type
            // checks above see a bool.
            get
            {
                if (_lexpr != null)
                    return _lexpr.LastResult;
                else
                    return false;

            }
        }

        [Browsable(false)]
        public bool ExpressionBool
        {
            get
            {
                double result = 0;
                bool boolResult = double.TryParse(Expression, out result);
                if (boolResult == false)
                {
                    boolResult = false;
                    bool.TryParse(Expression, out boolResult);
                }
                // Nonzero numeric text gives true and zero gives false. Text that does not parse
                // as a number falls back to bool.TryParse, so "True" gives true, and anything
                // else, including null, gives false.
                return boolResult == true ? result == 0 ? false : true : boolResult;
            }
        }

        [Browsable(false)]
        public bool IsLanguage
        {
            // Needs translation only when language support is on, the text is not empty, and it
            // contains neither '@' nor '#'.
            get
            {
                if (LanguageHelper.IsLanguageEnabled)
                {
                    if (!string.IsNullOrEmpty(Expr))
                    {
                        if (Expr.Contains('@'))
                            return false;
                        return !Expr.Contains('#');
                    }
                }
                return false;
            }
        }

        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (propertyChanged != null)
            {
                // Every change from the source is re-raised under the name "Expression", whatever
                // property actually changed.
                propertyChanged(this, new PropertyChangedEventArgs("Expression"));
            }
        }
#endif

		#region  INotifyPropertyChanged

#if false // repeat of GExpr.6.cs
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler prev;
				PropertyChangedEventHandler current = propertyChanged;
				do
				{
					prev = current;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
					// Lock-free add: the combined delegate is stored only if the field still holds
					// the snapshot. If another thread changed it first, the loop retries with the
					// newer value, so no subscriber is lost.
					current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, prev);
				} while (current != prev);
			}

			remove
			{
				PropertyChangedEventHandler prev;
				PropertyChangedEventHandler current = propertyChanged;
				do
				{
					prev = current;
					PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
					// Same compare-and-swap retry as in add. Removing a handler that was never
					// added leaves the delegate unchanged and still ends the loop.
					current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, removed, prev);
				} while (current != prev);
			}
		}
#endif

		#endregion
	}
}
