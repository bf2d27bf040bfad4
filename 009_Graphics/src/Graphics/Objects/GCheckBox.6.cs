/*
 * Generates the browser-side script for the check box and collects its errors. HTMLExpressions
 * starts from the base script and adds several pieces: a write-back function for the text
 * expression, a function that refreshes the displayed text, a function that syncs the checked
 * state from the tag expression, tooltip code, and brush dynamics. Translated static text and any
 * brush functions run inside a single document-ready block built from HTMLLanguageCode. HasError
 * and Validate combine the base class result with the expression, text and three brush objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Tools.Undo;
using Graphics.Tools.Utils;
using Graphics.Tools.VirtualObject;
using Kernel.Configuration;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Web;
using Graphics.Objects.TagSelectors;
using Kernel.Logic;
using Kernel.Exceptions;
using Kernel.Messages;
using System.Windows;
using Kernel;
using Kernel.ModelsClasses;
using ConfigSuite;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Graphics.BaseClasses;
using Kernel.Model;
using System.Windows.Controls;
using Graphics.Properties;
using Editors.Command;
using Editors.Tools;
using Graphics.Document.Views;
using Graphics.Document;
using Graphics.Viewer.Commands;
using Kernel.Model.Tools;
using ConfigSuite.Crypto;

namespace Graphics.Objects
{
	public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
	{
		/// <summary>
		/// The same "lbl" prefix forms the element ids ('lbl' + name) that the generated script
		/// addresses below.
		/// </summary>
		public override string HTMLToolTipPrefix => "lbl";

		public override string HTMLExpressions
		{
			get
			{
				var codeRet = "";

				List<string> arrDynTags;
				string t = "";
				var nameId = Name.Text;
				codeRet = base.HTMLExpressions;

				// The expression is wrapped as an assignment so it parses as a statement; the text
				// after '=' is cut back out before the display function is built.
				var tags = "var a = " + textExpression.Expression + ";";
				// Returns the parsed script and fills t with the '$'-joined screen tag keys and
				// arrDynTags with dynamic tags; t stays "" when no tags are referenced.
				tags = ParentDocument.ParseWithScreenTagCalls(tags, out t, out arrDynTags, false, false, true).TrimEnd('\n');

				// Rotation code from the base script is redirected to the element named "Grp" plus
				// the object name.
				codeRet = codeRet.Replace(nameId + "_AngleRotation", "Grp" + nameId + "_AngleRotation");
				codeRet = codeRet.Replace(nameId + ".set_Angle", "Grp" + nameId + ".set_Angle");

				if (textExpression.LogicalExpr != null)
				{
					if (Expression.Expression.Contains('#') || Expression.Expression.Contains('@'))
					{
						if (textExpression.AssignValueToFirstTag)
						{
							// A leading '#' means the value is written straight to that screen
							// tag, with the '#' removed before formatting.
							if (textExpression.Expression.StartsWith("#"))
							{
								var screenTag = FormatScreenTag(textExpression.Expression.Substring(1));
								codeRet += "\n\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
								codeRet += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
								codeRet += "\t\t\t}\n";
							}
							else
							{
								// Only the last tag key is used. Its "path;index" form is split at
								// the last ';' and the tag name after the last '/', so "A/B;3"
								// gives index 3, path "A/B" and tag "B"; int.Parse throws if the
								// index is not numeric.
								string[] screenTags = t.TrimEnd('$').Split('$');
								var varNameTag = screenTags[screenTags.Length - 1];
								var tagIndex = int.Parse(varNameTag.Substring(varNameTag.LastIndexOf(";") + 1));
								varNameTag = varNameTag.Substring(0, varNameTag.LastIndexOf(";"));
								var tagEvent = TagManager.GetITag(varNameTag.Substring(varNameTag.LastIndexOf("/") + 1));
								// String tags get no write-back function.
								if (tagEvent != null && tagEvent.Type != EnumTagType.String)
								{
									codeRet += "\n\t\t\t" + nameId + ".writeScriptTagExpr = function() {\n";
									codeRet += "\t\t\t\tWriteTag(\"" + varNameTag + "\", " + tagIndex.ToString() + ", '" + nameId + "', 'Value');\n";
									codeRet += "\t\t\t}\n";
								}
							}
						}
						else
						{
							codeRet += "\n\t\t\t" + nameId + ".AssignValueToFirstTag = false;\n";
						}
					}
				}

				// The text refresh function is emitted only when the text expression references
				// tags.
				if (t != "")
				{
					var indent = "";
					// Strips "var a =" and the trailing ';', so "var a = X;" becomes "X", which is
					// then wrapped for quality handling.
					tags = tags.Substring(tags.IndexOf('=') + 1).Trim().TrimEnd(';');
					tags = $"ValueWithLowQuality({tags}, '{t}')";

					var screenName = "Expr_" + nameId + "_Text";
					codeRet += "\t\t\tfunction " + screenName + "()\n" + "\t\t\t{\n";
					codeRet += ParentDocument.VerifyHTMLScreenTags(arrDynTags.ToArray(), "\t\t\t\t");
					// When the verification code was emitted for dynamic tags, the assignment line
					// gets one extra tab.
					if (arrDynTags.Count > 0)
					{
						indent = "\t";
					}

					codeRet += indent + "\t\t\t\tdocument.getElementById('lbl" + nameId + "').firstChild.textContent =(";
					// Float tags are formatted with NumberOfDecimals before display.
					if (GetTagType(Expression.Expression) == "Float")
					{
						tags = "ParseTagFloatToString(" + tags + ", " + NumberOfDecimals.Value.ToString() + ")";
					}
					codeRet += tags + ").toString();\n";

					// The function name and its tag keys are joined with '$' and registered, so
					// the function runs when those tags change.
					var totalExpression = screenName + "$" + t;
					codeRet += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(totalExpression) + "');\n";
				}

				string tagKeys;
				// Only the tag keys output is used; the parsed string is discarded.
				ParentDocument.Parse(Tag.Expression, out tagKeys, false, false).TrimEnd('\n');
				if (tagKeys != "")
				{
					var tagFunctionName = "Expr_" + nameId + "_Tag";
					codeRet += "\t\t\tfunction " + tagFunctionName + "()\n\t\t\t{\n";
					// Reads the value stored under the upper-cased key and calls the setter only
					// when it differs from the current state.
					codeRet += "\t\t\t\tvar checkedInt = ScriptTagValues[GetKey(\"" + tagKeys.ToUpper().TrimEnd('$') + "\")];\n";
					codeRet += "\t\t\t\tvar isCheckedInt = " + nameId + ".get_IsCheckedInt();\n";
					codeRet += "\t\t\t\tif(isCheckedInt != checkedInt) {\n";
					codeRet += "\t\t\t\t\t" + nameId + ".set_IsCheckedInt(checkedInt, false, false);\n";
					codeRet += "\t\t\t\t}\n";

					var tagTotalExpression = tagFunctionName + "$" + tagKeys;
					codeRet += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(tagTotalExpression) + "');\n";
				}

				// Tooltips with tag expressions get dynamic code here; static tooltips are handled
				// by HTMLLanguageCode.
				if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
				{
					codeRet += HTMLToolTipCode;
				}

				// The brush calls add their generated function names to dynFunctions, and each is
				// called once the document is ready.
				var dynFunctions = new List<string>();
				codeRet += Background.GetHTMLDynamicExpressions(ParentDocument, "lbl" + Name.Text, "background", ref dynFunctions, null, false, "", "", "", "");
				codeRet += Foreground.GetHTMLDynamicExpressions(ParentDocument, "lbl" + Name.Text, "color", ref dynFunctions, null, false, "", "", "", "");
				codeRet += SelectionBorder.GetHTMLDynamicExpressions(ParentDocument, Name.Text + "_indicator", "background-color", ref dynFunctions, null, false, "", "", "", "");

				var languageCode = HTMLLanguageCode;
				if (dynFunctions.Count > 0 || !string.IsNullOrEmpty(languageCode))
				{
					codeRet += "\n\t\t\t$(document).ready(function() {\n";
					if (!string.IsNullOrEmpty(languageCode))
					{
						codeRet += languageCode;
					}
					foreach (var fnName in dynFunctions)
					{
						codeRet += "\t\t\t" + fnName + "();\n";
					}
					codeRet += "\t\t\t});\n";
				}

				return codeRet;
			}
		}

		/// <summary>
		/// Static text is translated only when the expression has no '#' or '@'. The tooltip's
		/// LogicalExpr is built on demand before HasTagExpression is read, so a null value is never
		/// dereferenced.
		/// </summary>
		public override string HTMLLanguageCode
		{
			get
			{
				var code = "";

				var nameId = Name.Text;
				if (LanguageHelper.IsLanguageEnabled)
				{
					if (!string.IsNullOrEmpty(Expression.Expression))
					{
						if (!Expression.Expression.Contains('#') && !Expression.Expression.Contains('@'))
						{
							code += "\t\t\t\tdocument.getElementById('lbl" + nameId + "').firstChild.textContent = " + LanguageHelper.GetHtmlLanguegeValue(Expression.Expression, true);
						}
					}

					if (!string.IsNullOrEmpty(Tooltip.Expression))
					{
						if (Tooltip.LogicalExpr == null)
						{
							Tooltip.UpdateLanguageExpression(Tooltip.Expression);
						}
						if (!Tooltip.LogicalExpr.HasTagExpression)
						{
							code += "\t\t\t\tdocument.getElementById('lbl" + nameId + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
						}
					}
				}

				return code;
			}
		}

		public override bool HasError
		{
			get
			{
				// Stops at the first part that reports an error.
				if (base.HasError) return true;
				if (expressionTag.HasError) return true;
				if (textExpression.HasError) return true;
				if (foregroundBrush.HasError) return true;
				if (backgroundBrush.HasError) return true;
				if (selectionBorderBrush.HasError) return true;
				return false;
			}
		}

		public override Boolean Validate(ref List<MessageData> errors, String fileName = "", String filePath = "")
		{
			// The non-short-circuit '&' makes every validator run and add its messages to errors,
			// even after an earlier one fails.
			return base.Validate(ref errors, fileName, filePath) &
				expressionTag.Validate(expressionTag.Expression, ref errors, "Expression", Name.Text, fileName) &
				textExpression.Validate(textExpression.Expression, ref errors, "Text", Name.Text, fileName) &
				foregroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName) &
				backgroundBrush.Validate("", ref errors, "background", Name.Text, fileName) &
				selectionBorderBrush.Validate("", ref errors, "Selection Border", Name.Text, fileName);
		}
	}
}
