/*
 * Builds the JavaScript that refreshes an object's tooltip from its tooltip expression at runtime.
 * Both builders parse the expression through the parent document and rewrite user functions. When
 * no user function was found and the code reads ScriptTagValues, they format integer or float tag
 * values. They then turn C-style (int) casts into parseInt calls and wrap the result in a named
 * function registered with AddExpressionToList. ParseCastInt uses FindDelimiterOutsideEscapes to
 * find where each cast operand ends without stopping inside the spans that
 * LogicalHelper.CleanQuotes records.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Point = System.Windows.Point;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject, ISelectable, ICloneable, IPropertyContainer, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp, IPropertyGridActions, ICommomProperties, IPGUserObject
    {
		#region [+] ToolTip Expressions
        [System.ComponentModel.Browsable(false)]
		public virtual string HTMLToolTipCode
        {
            get
            {
                // The function name comes from Name.Text, and fullExpr joins that name and the
                // parsed tag type with '$' before it is handed to ParseAddExpressionTags.
                var expressionName = $"Expr_{Name.Text}_ToolTip";
                var ParseExpression = ParentDocument.Parse(Tooltip.Expression, out string tagType, false, false);
                var fullExpr = $"{expressionName}${tagType}";
                
                var htmlCode = ParseExpression.TrimEnd('\n');

                bool IsUserFunction = false;
                htmlCode = ParseUserFuntion(htmlCode, ref IsUserFunction);
                // Tag-value formatting is skipped for user functions and for expressions that
                // never reference ScriptTagValues; any other tag type leaves the code as parsed.
                if (!IsUserFunction && htmlCode.IndexOf("ScriptTagValues") >= 0)
                {
                    var type = GetTagType(Tooltip.Expression);
                    if (type == "Integer")
                    {
                        htmlCode = ParseTagIntHtml(htmlCode);
                    }

                    else if (type == "Float")
                    {
                        var numberDecimals = this as INumberOfDecimals;
                        // An object implementing INumberOfDecimals uses its own decimal count; any
                        // other object falls back to the project-wide default.
                        var decimalsNumber = numberDecimals == null ? ProjectSettingsHandler.Decimals : numberDecimals.NumberOfDecimals.Value; 
                        htmlCode = ParseTagFloatHtml(htmlCode, decimalsNumber);
                    }
                }
                htmlCode = ParseCastInt(htmlCode);

                //construção da função js.
                var method = $@"
                function {expressionName}() {{
                    let gObject = document.getElementById('{HTMLToolTipPrefix + Name.Text}');
                    if (!gObject) return;
                    let tooltip = {htmlCode};
                    gObject.title = tooltip;
                }}
                AddExpressionToList('{ParentDocument.ParseAddExpressionTags(fullExpr)}');";

                // The trailing newline keeps this block separate from whatever script is appended
                // after it.
                return method + "\n";
            }
        }


		/// <summary>
		/// SVG variant: looks the element up by Name.Text without HTMLToolTipPrefix. Whenever the
		/// element has any child, it removes the last one, then appends a fresh svg title holding
		/// the tooltip text.
		/// </summary>
		protected string GetHTMLToolTipGeometricCode()
		{

            var expressionName = $"Expr_{Name.Text}_ToolTip";
            var ParseExpression = ParentDocument.Parse(Tooltip.Expression, out string tagType, false, false);
            var itpExpr = $"{expressionName}${tagType}";

            var code = ParseExpression.TrimEnd('\n');

            bool IsUserFunction = false;
            code = ParseUserFuntion(code, ref IsUserFunction);
            if (!IsUserFunction && code.IndexOf("ScriptTagValues") >= 0)
            {
                var type = GetTagType(Tooltip.Expression);
                if (type == "Integer")
                {
                    code = ParseTagIntHtml(code);
                }

                else if (type == "Float")
                {
                    var numberDecimals = this as INumberOfDecimals;
                    var decimalsNumber = numberDecimals == null ? ProjectSettingsHandler.Decimals : numberDecimals.NumberOfDecimals.Value;
                    code = ParseTagFloatHtml(code, decimalsNumber);
                }
            }
            code = ParseCastInt(code);
			var method = $@"
            function {expressionName}() {{
                let gObject = document.getElementById('{Name.Text}');
                if (gObject === null)
                    return;

                let tooltip = {code};
                let childcount = gObject.childElementCount;
                let title = document.createElementNS(""http://www.w3.org/2000/svg"",""title"");
                title.textContent = tooltip;

                if(childcount !== 0)
                    gObject.removeChild(gObject.lastChild);
                gObject.appendChild(title);
            }}
            AddExpressionToList('{ParentDocument.ParseAddExpressionTags(itpExpr)}');";
			return method + "\n";
		}

		/// <summary>
		/// Returns an empty string for empty code or when there is no parent document, and returns
		/// the code unchanged if it has no cast. Example: "a = (int)x + 1" has its operand end at
		/// '+', giving "a = parseInt(x )+ 1".
		/// </summary>
		protected string ParseCastInt(string code)
		{
			char[] seps = new char[] { '+', '-', '*', '/', ';', '\r', '\n', '\t', '!', '<', '>', '='};
			if (String.IsNullOrEmpty(code))
				return "";
			if (ParentDocument == null)
			{
				return "";
			}

            if (!code.Contains("(int)"))
                return code;

            string stringReplaced = code;
			// Each line is rewritten on its own, then substituted back with Replace, which
			// rewrites every identical copy of that line in the code.
			string[] breakLines = code.Split('\n');
            for (int i = 0; i < breakLines.Length; i++)
            {
                string line = breakLines[i];

                if (String.IsNullOrWhiteSpace(line))
                    continue;

                if (!line.Contains("(int)"))
                    continue;

				List<TextToEscape> commentsOrStrings = new List<TextToEscape>();
				// Collects the TextToEscape spans of the line so that separators inside them are
				// not taken as the end of a cast operand.
				LogicalHelper.CleanQuotes(line, ref commentsOrStrings);

				int castIndex = line.IndexOf("(int)");
				while (castIndex >= 0)
				{
					// If no separator follows the cast, its operand runs to the end of the line.
					int semicolonIndex = line.IndexOfAny(seps, castIndex + "(int)".Length);
					if (semicolonIndex >= 0)
						semicolonIndex = FindDelimiterOutsideEscapes(line, seps, castIndex, "(int)".Length, commentsOrStrings);
					if (semicolonIndex < 0)
						semicolonIndex = line.Length;
					if (semicolonIndex >= 0)
					{
						var before = line.Substring(0, castIndex);
						var total = line.Substring(castIndex + "(int)".Length, semicolonIndex - castIndex - "(int)".Length) + ")";
						var after = line.Substring(semicolonIndex);
						line = before + "parseInt(" + total + after;
						// The spans are collected again because inserting "parseInt(" and ")"
						// shifts every later position in the line.
						commentsOrStrings = new List<TextToEscape>();
						LogicalHelper.CleanQuotes(line, ref commentsOrStrings);
					}
					// Searching from castIndex + 1 moves past the cast just rewritten, since
					// "parseInt(" now occupies that spot, so the next cast on the line is found.
					castIndex = line.IndexOf("(int)", castIndex + 1);
				}

				stringReplaced = stringReplaced.Replace(breakLines[i], line);
            }

            return stringReplaced;
		}
    
    
        /// <summary>
        /// Returns -1 for empty text, null separators or a negative start. Otherwise it finds the
        /// first separator after the skipped cast text, retrying once if that hit falls inside an
        /// escape span.
        /// </summary>
        private int FindDelimiterOutsideEscapes(string text, char[] separators, int startIndex, int skipLength, List<TextToEscape> escapes)
        {
	        if (string.IsNullOrEmpty(text) || separators == null || startIndex < 0)
	        {
		        return -1;
			}

			int index = text.IndexOfAny(separators, startIndex + skipLength);
			if (index >= 0 && escapes != null)
			{
				int offset = 0;
				foreach (TextToEscape escape in escapes)
				{
					// The test is strict, so a separator exactly at a span's first character
					// counts as outside it. The offset is the length of the span checked just
					// before.
					if (index > offset + escape.charPositionInLine && index < offset + escape.charPositionInLine + escape.text.Length)
					{
						// Only one further search is made, and its result is not checked against
						// the spans again.
						index = text.IndexOfAny(separators, index + 1);
						break;
					}
					offset = escape.text.Length;
				}
			}
            return index;
        }
		#endregion
    }
}
