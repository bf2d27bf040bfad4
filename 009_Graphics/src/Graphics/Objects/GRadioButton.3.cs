/*
 * Builds the JavaScript that the HTML export emits for a radio button. It extends the base
 * object's script and points the rotation calls at the name prefixed with "Grp". It adds refresh
 * functions that update the label text and the checked state when their tag expressions change. A
 * click handler writes the configured value into the bound tag or screen tag, optionally through
 * an e-signature dialog. Everything is one string built in a single getter, so the order of the
 * appends is the order of the emitted script.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using System.Xml.Serialization;
using System.Windows.Controls;
using Kernel.Tag;

namespace Graphics.Objects
{
	/// <summary>
	/// Die GRadioButton Klasse ist von der GObject Klasse abgeleitet und repräsentiert das RadioButton-Grafikobjekt
	/// </summary>
	public partial class GRadioButton : AbstractGObjectWithActionRotatable, ICloneable, Graphics.Objects.Properties.INumberOfDecimals, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.IScriptSetText
	{
		#region Überladen der Html-Expression von GObject zur Erleichterung der Zusammenarbeit mit Tags

		/// <summary>
		/// Rebuilt on every read; nothing is cached, and each read calls the document's parsers
		/// again.
		/// </summary>
		public override string HTMLExpressions
		{
			get
			{
				string exprFuncName, tagFuncName;
				List<string> lstUsedTags;
				List<string> vars;
				string expr;
				string tagExpr;
				string name = Name.Text;
				string text;
				string indent;
				string labelValue;
				string tagValueCode;
				string exprValue;
				string strCompareNumber;
				string languageCode;
				GeneralTagEnumerator def;
				ITagItem item;

				#region TEXT
				// The text expression is wrapped as an assignment so the parser sees a statement;
				// the "var a =" part is cut off again before the expression is used.
				expr = "var a = " + textField.Expression + ";";
				expr = ParentDocument.ParseWithScreenTagCalls(expr, out exprFuncName, out vars, false, false, true).TrimEnd('\n');
				text = base.HTMLExpressions;

				// The base script's rotation variable and set_Angle calls are renamed to the
				// "Grp"-prefixed name, so rotation is applied to that element instead of the bare
				// name.
				text = text.Replace(name + "_AngleRotation", "Grp" + name + "_AngleRotation");		// #80144
				text = text.Replace(name + ".set_Angle", "Grp" + name + ".set_Angle");				// #80144

				if (textField.LogicalExpr != null)
				{
					// A writeScriptTagExpr function is emitted only when a logical expression
					// exists and the text refers to a tag or a script tag ('#' or '@').
					if (Text.Expression.Contains("#") || Text.Expression.Contains("@"))
					{
						if (textField.AssignValueToFirstTag)
						{
							// A leading '#' marks a screen tag; it is dropped before the name is
							// formatted.
							if (textField.Expression.StartsWith("#"))
							{// _____ ScreenTag ___________________
								#region Schreiben in das ScreenTag
								string screenTagWithoutBrackets = FormatScreenTag(textField.Expression.Substring(1));
								text += "\n\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
								text += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTagWithoutBrackets + "'), GetScreenTagPropertyInfo('" + screenTagWithoutBrackets + "'), '" + Name.Text + "', 'Value');\n";
								text += "\t\t\t}\n";
								#endregion
							}
							else
							{// _____ Tag ___________________
								// The last '$'-separated entry of the function name must read
								// "path;bit", e.g. "F$Dir/Motor;3$" gives path "Dir/Motor", bit 3
								// and lookup name "Motor"; without a ';' or an integer after it,
								// Substring or int.Parse throws.
								string[] arrParts = exprFuncName.TrimEnd('$').Split('$');
								string tagname = arrParts[arrParts.Length - 1];
								int bitaddress = int.Parse(tagname.Substring(tagname.LastIndexOf(";") + 1));
								tagname = tagname.Substring(0, tagname.LastIndexOf(";"));
								ITag tag = TagManager.GetITag(tagname.Substring(tagname.LastIndexOf("/") + 1));//get the tag name without directory

								// Tags that are not found, and string tags, get no write function.
								if (tag != null && tag.Type != Kernel.Tag.EnumTagType.String)
								{
									text += "\n\t\t\t" + name + ".writeScriptTagExpr = function() {\n";
									text += "\t\t\t\tWriteTag(\"" + tagname + "\", " + bitaddress.ToString() + ", '" + name + "', 'Value');\n";
									text += "\t\t\t}\n";
								}
							}
						}
						else
							text += "\n\t\t\t" + name + ".AssignValueToFirstTag = false;\n";
					}
				}

				// An empty function name means the text has no tag dependency, so no refresh
				// function is emitted and the label keeps its static text.
				if (exprFuncName != "")
				{
					// Keeps only the right-hand side of the assignment, without the trailing
					// semicolon.
					expr = expr.Substring(expr.IndexOf('=') + 1).Trim().TrimEnd(';');
					expr = $"ValueWithLowQuality({expr}, '{exprFuncName}')";

					string fName = "Expr_" + name + "_Text";
					text += "\t\t\tfunction " + fName + "()\n" + "\t\t\t{\n";

					indent = "";
					// Screen tag checks come first in the function body; when there are any, the
					// label assignment is indented one level deeper.
					text += ParentDocument.VerifyHTMLScreenTags(vars.ToArray(), "\t\t\t\t");		// #77623
					if (vars.Count > 0)
						indent = "\t";

					labelValue = expr;
					// Float tags are formatted with NumberOfDecimals and integer tags with their
					// own formatter; other types are written unchanged.
					if (GetTagType(Text.Expression) == "Float")
					{
						labelValue = ParseTagFloatHtml(labelValue, NumberOfDecimals.Value);
					}
					else if (GetTagType(Text.Expression) == "Integer")
					{
						labelValue = ParseTagIntHtml(labelValue);
					}

					text += indent + "\t\t\t\tdocument.getElementById(\"lbl" + name + "\").firstChild.textContent = " + labelValue + ";";
					// The function is registered under its name joined with '$' to the tag
					// function names it depends on.
					text += "\n\t\t\t}\n" + "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(fName + "$" + exprFuncName) + "');\n";		// #16700
				}
				#endregion

				#region VALUE
				tagExpr = "var a = " + tagField.Expression + ";";
				tagExpr = ParentDocument.Parse(tagExpr, out tagFuncName, false, false).TrimEnd('\n');

				if (tagFuncName != "")
				{
					string exprCode = "Expr_" + name + "_Tag";
					text += "\t\t\tfunction " + exprCode + "()\n" + "\t\t\t{\n";

					#region Syntax aufbereiten
					strCompareNumber = "";
					// With '@' in the value, each script tag reference is replaced, ignoring case,
					// by a lookup of its current value, e.g. "@Speed" becomes
					// ScriptTagValues[GetKey("Speed")].toString(), so the comparison value is
					// computed in the browser.
					if (valueField.Expression.Contains("@"))
					{
						exprValue = valueField.Expression;

						def = new GeneralTagEnumerator(valueField.Expression, null);
						while (def.MoveNext())
						{
							item = def.Current;
							string symbolType = "@" + item.TagName;

							exprValue = exprValue.Replace(symbolType, "ScriptTagValues[GetKey(\"" + item.TagName + "\")].toString()", StringComparison.InvariantCultureIgnoreCase);
						}
						def.Dispose();
					}
					else
					{
						// Otherwise the value becomes a string literal; for float tags a comma
						// decimal separator is turned into a point so Number() can read it, and a
						// numeric comparison is added, so "1,5" matches a tag value of 1.5.
						string convValue = valueField.Expression;
						if (GetTagType(tagField.Expression) == "Float")
						{
							strCompareNumber = " || tagValue == Number(exprValue)";
							if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
								convValue = convValue.Replace(',', '.');
						}
						exprValue = "\"" + convValue + "\"";
					}

					if (tagField.LogicalExpr == null)
						tagField.Container = this;
					// The generated JS function for the tag expression is looked up by name and
					// reduced to its right-hand side, as with the text expression.
					tagValueCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(tagField.LogicalExpr.FunctionName), false, null);
					tagValueCode = tagValueCode.Substring(tagValueCode.IndexOf('=') + 1).Trim().TrimEnd(';');

					text += "\t\t\t\tvar tagValue = " + tagValueCode + ";\n";       // #59411
					text += "\t\t\t\tvar exprValue = " + exprValue + ";\n";
					// For a boolean tag, true checks the button when the value is truthy (not "0",
					// empty or "false" in any case), and false checks it when the value is falsy;
					// a false tag with value "0" therefore checks it.
					text += "\t\t\t\tif(tagValue == undefined)\n";
					text += "\t\t\t\t\treturn;\n";
					text += "\t\t\t\tif(typeof tagValue == \"boolean\")";
					text += "\n\t\t\t\t{\n";
					text += "\t\t\t\t\tif(tagValue)\n";
					text += "\t\t\t\t\t{\n";
					text += "\t\t\t\t\t\tif(exprValue != \"0\" && exprValue != \"\" && exprValue.toUpperCase() != \"FALSE\")\n";
					text += "\t\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = true;\n";
					text += "\t\t\t\t\t\telse\n";
					text += "\t\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = false;\n";
					text += "\t\t\t\t\t}\n";
					text += "\t\t\t\t\telse\n";
					text += "\t\t\t\t\t{\n";
					text += "\t\t\t\t\t\tif(exprValue == \"0\" || exprValue == \"\" || exprValue.toUpperCase() == \"FALSE\")\n";
					text += "\t\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = true;\n";
					text += "\t\t\t\t\t\telse\n";
					text += "\t\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = false;\n";
					text += "\t\t\t\t\t}\n";
					text += "\t\t\t\t}\n";
					text += "\t\t\t\telse\n";
					text += "\t\t\t\t{\n";
					// Tags that are not boolean compare as strings, plus numerically for float
					// tags.
					text += "\t\t\t\t\tif(tagValue.toString() == exprValue" + strCompareNumber + ")\n";
					text += "\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = true;\n";
					text += "\t\t\t\t\telse\n";
					text += "\t\t\t\t\t\tdocument.getElementById(\"" + name + "\").checked = false;\n";
					text += "\t\t\t\t}";
					#endregion

					text += "\n\t\t\t}\n" + "\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(exprCode + "$" + tagFuncName) + "');\n";		// #16700

					#region Auswertung und Setzung des Tags
					// The value is written and the button checked only when canWrite is true.
					text += "\t\t\tfunction " + name + "_Clicked(canWrite) {\n";
					text += "\t\t\t\tif(canWrite) {\n";
					if (tagField.Expression.StartsWith("#"))
					{// _____ ScreenTag ___________________
						string screenTag = FormatScreenTag(tagField.Expression.Substring(1));
						text += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), 0, " + exprValue + ");\n";
					}
					else if (tagFuncName.Contains(";"))
					{// _____ Tag ___________________
						text += "\t\t\t\t\tDirectWriteTag(\"" + tagFuncName.TrimEnd('$').Split(';')[0] + "\",0," + exprValue + ");\n";
					}
					else
					{
						text += "\t\t\t\t\tDirectWriteTag(\"" + tagFuncName.TrimEnd('$') + "\",0," + exprValue + ");\n";
					}
					text += "\t\t\t\t\tdocument.getElementById('" + name + "').checked = true;\n";
					text += "\t\t\t\t}\n";
					text += "\t\t\t}\n";
					#endregion
				}
				else
				{
					// Without a bound tag, a click only checks the button.
					text += "\t\t\tfunction " + name + "_Clicked(canWrite) {\n";
					text += "\t\t\t\tdocument.getElementById('" + name + "').checked = true;\n";
					text += "\t\t\t}\n";
				}
				#endregion

				if (this.Tooltip.LogicalExpr != null)
					if (Tooltip.LogicalExpr.HasTagExpression)
						text += HTMLToolTipCode;

				#region temporärer Farbwechsel
				// Each call appends the names of its generated functions to lstUsedTags; these are
				// called once on document ready, together with the language code, so the initial
				// colours are shown.
				lstUsedTags = new List<string>();
				text += Background.GetHTMLDynamicExpressions(ParentDocument, "lbl" + this.Name.Text, "background", ref lstUsedTags, null, false, "", "", "", "");
				text += Foreground.GetHTMLDynamicExpressions(ParentDocument, "lbl" + this.Name.Text, "color", ref lstUsedTags, null, false, "", "", "", "");
				text += SelectionBorder.GetHTMLDynamicExpressions(ParentDocument, Name.Text + "_indicator", "background-color", ref lstUsedTags, null, false, "", "", "", "");
				#endregion

				languageCode = HTMLLanguageCode;
				if (lstUsedTags.Count > 0 || !string.IsNullOrEmpty(languageCode))
				{
					text += "\n\t\t\t$(document).ready(function() {\n";
					if (!string.IsNullOrEmpty(languageCode))
						text += languageCode;
					foreach (string strExpr in lstUsedTags)
					{
						text += "\t\t\t" + strExpr + "();\n";
					}
					text += "\t\t\t});\n";
				}

				text += "\t\t\t$(document).ready(function() {\n";
				text += "\t\t\t\t$(\"#" + name + "\").click(function() {\n";
				// With an e-signature, the dialog receives the name of the _Clicked function to
				// call once signing completes.
				if (Esign.HasEsign)
					text += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + name + "_Clicked');\n";
				else
					text += "\t\t\t\t\t" + name + "_Clicked(true);\n";
				// Returning false stops the browser from checking the button itself, so a bound
				// button's state comes only from the write and the refresh function.
				if (tagFuncName != "")
					text += "\t\t\t\t\treturn false;\n";
				text += "\t\t\t\t});\n";
				// A button without a bound tag is checked once on load.
				if (string.IsNullOrEmpty(tagFuncName))
					text += "\t\t\t\tdocument.getElementById('" + Name.Text + "').checked = true;";
				text += "\t\t\t});\n";
				return text;
			}
		}
		#endregion
	}	// ENd of class

}
