using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using DynamicExpresso;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Drivers;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Tag.TypeConverter;

namespace Graphics
{
	/// <summary>
	///     Defineix una propietat d'un objecte gràfic que es defineix mitjançant una expressió.
	/// </summary>
	public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
	{
#if false // repeat of GExpr.6.2.cs
		[Browsable(false)]
		public string OnOpenValue
		{
			set
			{
				if (openValue != value)
				{
					openValue = value;
				}
			}
			get
			{
				return openValue;
			}
		}


		[Browsable(false)]
		public bool IsNumeric
		{
			get
			{
				if (_lexpr == null) return false;

				if (ExpressionGeneric is float || ExpressionGeneric is double || ExpressionGeneric is long || ExpressionGeneric is int || ExpressionGeneric is short || ExpressionGeneric is byte) return true;

				// A ScriptVar counts by the value it holds.
				if (ExpressionGeneric is ScriptVar)
				{
					ScriptVar sv = (ScriptVar)ExpressionGeneric;
					if (sv.ScriptVarValue is float || sv.ScriptVarValue is double || sv.ScriptVarValue is long || sv.ScriptVarValue is int || sv.ScriptVarValue is short || sv.ScriptVarValue is byte) return true;
				}

				return false;
			}
		}

		[Browsable(false)]
		public bool IsDecimal
		{
			get
			{
				if (_lexpr == null) return false;

				// A decimal value is always numeric, so non-numeric values stop here.
				if (!IsNumeric) return false;

				if (ExpressionGeneric is float || ExpressionGeneric is double) return true;

				if (ExpressionGeneric is ScriptVar)
				{
					ScriptVar sv = (ScriptVar)ExpressionGeneric;
					if (sv.ScriptVarValue is float || sv.ScriptVarValue is double) return true;
				}

				return false;
			}
		}
#endif

		/// <summary>
		/// Only the first match in a is checked. A tag missing from the document still gets an
		/// enumerator, with an empty expression.
		/// </summary>
		private bool MatchesScreenTag(string a)
		{
			string varParametre;
			string expresion = "";
			GDocument gDoc;

			if (RegularExpressions.ValidScreenTagSintax.IsMatch(a))
			{
				gDoc = null;

				if (_container != null)
				{
					if (_container is AbstractGObject)
						gDoc = ((AbstractGObject)_container).ParentDocument;
				}

				Match match = RegularExpressions.ValidScreenTagSintax.Match(a);
				varParametre = match.Value;

				if (varParametre.Contains(" "))
					varParametre = a.Split(' ')[1];

				// Table keys are looked up without the leading '#' and without any field suffix
				// after '.'.
				if (varParametre.StartsWith('#'.ToString()))
					varParametre = varParametre.Remove(0, 1);

				if (varParametre.Contains('.'))
					varParametre = varParametre.Substring(0, varParametre.IndexOf('.'));

				while (varParametre.EndsWith(";"))
					varParametre = varParametre.Remove(varParametre.Length - 1, 1);

				if (gDoc != null)
				{
					if (gDoc.ScreenTags.Dic.ContainsKey(varParametre))
						expresion = gDoc.ScreenTags.Dic[varParametre];
				}

				// The table lookup above uses the bare name, but the enumerator gets the reference
				// text from the match start to the first delimiter, with '#' restored. For
				// "#Tank.Level>5" the key is "Tank" and the reference is "#Tank.Level".
				varParametre = a.Substring(match.Index);

				if (varParametre.IndexOfAny(new[] { ' ', ')', ';', '=', '!', '<', '>' }) > -1)
					varParametre = varParametre.Substring(0, varParametre.IndexOfAny(new[] { ' ', ')', ';', '=', '!', '<', '>' }));

				if (!varParametre.StartsWith('#'.ToString()))
					varParametre = '#' + varParametre;
				while (varParametre.EndsWith(";"))
					varParametre = varParametre.Remove(varParametre.Length - 1, 1);

				ScreenTagEnumerator en = new ScreenTagEnumerator(varParametre, expresion, false);

				// The result is whether the enumerator yields at least one item. It is disposed
				// before returning.
				bool result = en.MoveNext();
				en.Dispose();
				return result;
			}

			return false;
		}

		/// <summary>
		/// Returns one enumerator per match. The array is empty when the container type is not one
		/// listed below or nothing matches.
		/// </summary>
		private ScreenTagEnumerator[] GetScreenTagEnumerators(string a)
		{
			ScreenTagEnumerator[] ets = { };
			MatchCollection mc;
			GDocument gDoc;
			int j;
			Match m;
			string varParametre, expresion;

			expresion = "";

			if (_container != null && (_container is AbstractGObject || _container is GViewElement || _container is AbstractItemGraphicObject || _container is GViewSelectedItems))
			{
				mc = RegularExpressions.ValidScreenTagSintax.Matches(a);
				if (mc.Count > 0)
				{
					ets = new ScreenTagEnumerator[mc.Count];
					gDoc = null;

					if (_container is AbstractGObject)
						gDoc = ((AbstractGObject)_container).ParentDocument;
					else if (_container is AbstractItemGraphicObject)
						gDoc = ((AbstractItemGraphicObject)_container).ParentDocument;
					else if (_container is GViewSelectedItems)
						gDoc = ((GViewSelectedItems)_container).GetObjectsParentDocument();
					else
						gDoc = ((GViewElement)_container).ParentDocument;

					for (j = 0; j < mc.Count; j++)
					{
						m = mc[j];
						varParametre = m.Value;

						if (varParametre.Contains(" "))
							varParametre = a.Split(' ')[1];

						if (varParametre.StartsWith('#'.ToString()))
							varParametre = varParametre.Remove(0, 1);

						if (varParametre.Contains('.'))
							varParametre = varParametre.Substring(0, varParametre.IndexOf('.'));

						while (varParametre.EndsWith(";"))
							varParametre = varParametre.Remove(varParametre.Length - 1, 1);

						if (gDoc != null)
						{
							if (gDoc.ScreenTags.Dic.ContainsKey(varParametre))
								expresion = gDoc.ScreenTags.Dic[varParametre];
						}

						varParametre = a.Substring(m.Index);
						// Unlike MatchesScreenTag, ')' and ';' do not end the reference here.
						// Trailing ';' are removed by the loop below.
						char[] caractersDivisors = { '=', '!', '<', '>', ' ' };
						if (varParametre.IndexOfAny(caractersDivisors) > -1)
							varParametre = varParametre.Substring(0, varParametre.IndexOfAny(caractersDivisors));

						if (!varParametre.StartsWith('#'.ToString()))
							varParametre = '#' + varParametre;

						while (varParametre.EndsWith(";"))
							varParametre = varParametre.Remove(varParametre.Length - 1, 1);

						ets[j] = new ScreenTagEnumerator(varParametre, expresion, false);
					}
				}
			}

			if (ets == null)
				return ets;

			// Substitution goes through the references in descending order of Value, so this sort
			// decides which reference is replaced first.
			ets = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderByDescending(ets, ab => ab.Value));

			return ets;
		}
	}
}
