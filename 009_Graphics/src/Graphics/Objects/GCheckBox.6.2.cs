using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, System.ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region Properties
        public override string HTMLToolTipPrefix { get { return "lbl"; } }
        #endregion

        #region Configuration Code
        public override string HTMLExpressions
        {
            get
            {
                string chkName = Name.Text;
                string html = base.HTMLExpressions;
                string varTag = $"Expr_{chkName}_Tag";
                string varText = $"Expr_{chkName}_Text";
                string screenTag;
                string tagVar;
                List<string> screenTags;
                string e;

                // The text expression is wrapped as an assignment so the screen-tag parser sees a
                // full statement; the right-hand side is cut back out below once a screen tag is
                // found.
                e = "var a = " + textExpression.Expression + ";";
                e = ParentDocument.ParseWithScreenTagCalls(e, out screenTag, out screenTags, false, false, true).TrimEnd('\n');
                // The base script addresses rotation through the element name, but rotation is
                // applied to the "Grp" wrapper, so both the angle variable and the setter are
                // renamed.
                html = html.Replace(chkName + "_AngleRotation", "Grp" + chkName + "_AngleRotation");
                html = html.Replace(chkName + ".set_Angle", "Grp" + chkName + ".set_Angle");

                // Write-back is generated only when the text has a logical expression and the
                // check state expression refers to a tag ('#') or screen tag ('@').
                if (textExpression.LogicalExpr != null && (Expression.Expression.Contains('#') || Expression.Expression.Contains('@')))
                {
                    if (!textExpression.AssignValueToFirstTag)
                    {
                        html += $"\n\t\t\t{chkName}.AssignValueToFirstTag = false;\n";
                    }
                    else if (textExpression.Expression.StartsWith('#'))
                    {
                        string v = FormatScreenTag(textExpression.Expression.Substring(1));
                        html += $"\n\t\t\t{Name.Text}.writeScriptTagExpr = function() {{\n";
                        html += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + v + "'), GetScreenTagPropertyInfo('" + v + "'), '" + Name.Text + "', 'Value');\n";
                        html += "\t\t\t}\n";
                    }
                    else
                    {
                        // screenTag is a '$'-separated list whose last entry has the form
                        // "path;number". For example "$Area/Pump1;3$" gives v2 "Area/Pump1" and v5
                        // 3. int.Parse throws if the part after the last ';' is not an integer.
                        string v2 = screenTag.TrimEnd('$').Split('$').Last();
                        int v5 = int.Parse(v2.Substring(v2.LastIndexOf(";") + 1));
                        v2 = v2.Substring(0, v2.LastIndexOf(";"));
                        // Only the segment after the last '/' is looked up; a write function is
                        // emitted only for a known tag that is not a system tag.
                        ITag i1 = TagManager.GetITag(v2.Substring(v2.LastIndexOf("/") + 1));
                        if (i1 != null && i1 != TagManager.GetSystemTag(v2.Substring(v2.LastIndexOf("/") + 1)))
                        {
                            html += $"\n\t\t\t{chkName}.writeScriptTagExpr = function() {{\n";
                            html += "\t\t\t\tWriteTag(\"" + v2 + "\", " + v5 + ", '" + chkName + "', 'Value');\n";
                            html += "\t\t\t}\n";
                        }
                    }
                }

                // An empty screenTag means the text has no tag reference, so the text stays static
                // and no update function is registered.
                if (screenTag != "")
                {
                    string indent = "";
                    e = e.Substring(e.IndexOf('=') + 1).Trim().TrimEnd(';');
                    e = $"ValueWithLowQuality({e}, '{screenTag}')";
                    html += $"\t\t\tfunction {varText}()\n\t\t\t{{\n";
                    html += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");
                    // When screen tags are verified first, the text assignment is indented one
                    // level deeper to sit inside the verification block.
                    if (screenTags.Count > 0)
                    {
                        indent = "\t";
                    }
                    html += indent + $"\t\t\t\tdocument.getElementById('lbl{chkName}').firstChild.textContent =(";
                    // Float tags are formatted to NumberOfDecimals decimals; other types use plain
                    // toString.
                    if (GetTagType(Expression.Expression) == "Float")
                    {
                        e = "ParseTagFloatToString(" + e + ", " + NumberOfDecimals.Value + ")";
                    }
                    html += e + ").toString();\n";
                    html += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags($"{varText}${screenTag}") + "');\n";
                }

                ParentDocument.Parse(Tag.Expression, out tagVar, false, false);
                if (tagVar != "")
                {
                    // function to write values
                    html += $"\t\t\tfunction {varTag}()\n\t\t\t{{\n";
                    // The key is upper-cased and the trailing '$' removed so it matches the keys
                    // of ScriptTagValues.
                    html += $"\t\t\t\tvar checkedInt = ScriptTagValues[GetKey(\"{tagVar.ToUpper().TrimEnd('$')}\")];\n";
                    html += $"\t\t\t\tvar isCheckedInt = {chkName}.get_IsCheckedInt();\n";
                    // The state is set only when it differs from the stored value, so polling does
                    // not fire a redundant change. The two false arguments pass to
                    // set_IsCheckedInt unchanged.
                    html += $"\t\t\t\tif(isCheckedInt != checkedInt) {{\n";
                    html += $"\t\t\t\t\t{chkName}.set_IsCheckedInt(checkedInt, false, false);\n";
                    html += $"\t\t\t\t}}\n";
                    html += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags($"{varTag}${tagVar}") + "');\n";
                }

                // A tooltip with a tag expression needs live update code; a static tooltip is set
                // through the language code instead.
                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                {
                    html += HTMLToolTipCode;
                }

                List<string> dynamicProperties = new List<string>();
                html += Background.GetHTMLDynamicExpressions(ParentDocument, "lbl" + Name.Text, "background", ref dynamicProperties, null, false, "", "", "", "");
                html += Foreground.GetHTMLDynamicExpressions(ParentDocument, "lbl" + Name.Text, "color", ref dynamicProperties, null, false, "", "", "", "");
                html += SelectionBorder.GetHTMLDynamicExpressions(ParentDocument, Name.Text + "_indicator", "background-color", ref dynamicProperties, null, false, "", "", "", "");
                string languageCode = HTMLLanguageCode;

                // The ready handler is emitted only when there is language code or at least one
                // dynamic colour function to run once the page has loaded.
                if (dynamicProperties.Count > 0 || !string.IsNullOrEmpty(languageCode))
                {
                    html += $"\n\t\t\t$(document).ready(function() {{\n";
                    if (!string.IsNullOrEmpty(languageCode))
                    {
                        html += languageCode;
                    }
                    foreach (string function in dynamicProperties)
                    {
                        html += $"\t\t\t{function}();\n";
                    }
                    html += "\t\t\t});\n";
                }
                return html;
            }
        }
     
        public override string HTMLLanguageCode
        {
            get
            {
                string html = "";
                string fillName = Name.Text;

                // With languages disabled no language script is produced, and the caller then
                // skips the ready handler unless colours are dynamic.
                if (!Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
                {
                    return html;
                }

                // Only literal text is translated; text that refers to tags is filled by the
                // expression function instead.
                if (!string.IsNullOrEmpty(Expression.Expression) && !Expression.Expression.Contains('#') && !Expression.Expression.Contains('@'))
                {
                    html += $"\t\t\t\tdocument.getElementById('lbl{fillName}').firstChild.textContent = {LanguageHelper.GetHtmlLanguegeValue(Expression.Expression, true)}";
                }

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // The logical expression is built on demand, because the next check reads it.
                    if (Tooltip.LogicalExpr == null)
                    {
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                    }
                    if (!Tooltip.LogicalExpr.HasTagExpression)
                    {  
                        html += $"\t\t\t\tdocument.getElementById('lbl{fillName}').title = {LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true)}";
                    }
                }

                return html;
            }
        }
        #endregion

        #region Errors
        public override bool HasError => base.HasError || expressionTag.HasError || textExpression.HasError || foregroundBrush.HasError || backgroundBrush.HasError || selectionBorderBrush.HasError;

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // A non-short-circuit '&' is used so every part is validated and all errors are
            // collected, even after one part has failed.
            return base.Validate(ref errors, fileName, filePath) &
                expressionTag.Validate(expressionTag.Expression, ref errors, "Expression", Name.Text, fileName) &
                textExpression.Validate(textExpression.Expression, ref errors, "Text", Name.Text, fileName) &
                foregroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName) &
                backgroundBrush.Validate("", ref errors, "background", Name.Text, fileName) &
                selectionBorderBrush.Validate("", ref errors, "Selection Border", Name.Text, fileName);
        }
        #endregion

        #region Esign
#if false // repeat of GCheckBox.7.cs
        public bool HasEsign()
        {
            // Without an action object there is nothing that could request a signature, so the
            // result is false.
            if (esignConfig != null)
                return esignConfig.HasEsign;
            return false;
        }
#endif
     
        #endregion

    }
}
