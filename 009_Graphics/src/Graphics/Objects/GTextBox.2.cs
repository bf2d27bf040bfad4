/*
 * Generates the browser-side JavaScript for this text box in an exported HTML page, appended to
 * whatever the base class emits. It emits a jQuery change handler, a click handler that opens a
 * virtual keyboard in kiosk mode, an {id}_OnChange(canWrite) function and an Enter-key handler.
 * OnChange first enforces value limits, then writes the typed value to a tag or restores the
 * displayed value. Which write or restore code is emitted depends on a leading '#' (screen tag),
 * the tag type and the tag references reported by ParentDocument.Parse. When Esign.HasEsign is
 * set, user-triggered commits go through ShowEsignWindow instead of calling OnChange directly.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.IOFiles;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Tag.Helpers;
using Kernel.Tag.TagCollections;
using Memento.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects {
    public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText {
        #region InteractFromManagerToEditor

        /// <summary>
        /// All element ids and JavaScript identifiers come from Name.Text, so the box name must be
        /// a valid identifier for properties such as {id}.valueLimits and {id}.previousValue to
        /// work.
        /// </summary>
        public override string HTMLLogics {
            get {
                var strLogic = base.HTMLLogics;

                var strExpr = expressionHolder.Expression;
                var strTag = strExpr;
                var strId = Name.Text;
                var numberOfParams = 0;
                // This tag type chooses the Integer, Float or Boolean code in the non-screen-tag
                // branch.
                var tagType = GetTagType(strExpr);
                var strRValue = "";

                // The expression is wrapped as an assignment so Parse can translate it, and the
                // out value jsTagParse carries the tag references that the non-screen-tag branch
                // splits apart.
                var strParse = "var a = " + strExpr + ";";
                strParse = ParentDocument.Parse(strParse, out var jsTagParse, false, false).TrimEnd('\n');

                strLogic += $"\t$('#{strId}').change(function(e)\n";
                strLogic += "\t{";
                // The OnChange name is passed as a string, so the signature window calls it itself
                // once signing finishes.
                if (Esign.HasEsign)
                    strLogic += $"\n\t\tShowEsignWindow('{ParentName}','{Name.Text}', '{strId}_OnChange');\n";
                else
                    strLogic += $"\n\t\t{strId}_OnChange(true);\n";
                strLogic += "\t});\n";

                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.KioskMode) {
                    strLogic += $"\t$('#{strId}').click(function(e)\n";
                    strLogic += "\t{\n";
                    strLogic += $"\t\tVirtualKeyboardToPopups(document.getElementById('{strId}'), function(returnValue) {{ ";
                    if (Esign.HasEsign)
                        strLogic += $"ShowEsignWindow('{ParentName}','{strId}', '{strId}_OnChange');";
                    else
                        strLogic += $"{strId}_OnChange(true);";
                    strLogic += " });\n\t});\n";
                }

                strLogic += $"\tfunction {strId}_OnChange(canWrite)\n";
                strLogic += "\t{";
                // The limit check runs only when the value differs from previousValue.
                // Out-of-range input raises an alert, restores the previous value (or blanks both
                // when none exists) and returns before any tag write, while valid input becomes
                // the new previousValue.
                strLogic += $@"
        var tb = document.getElementById('{strId}');
        if ({strId}.valueLimits && {strId}.valueLimits.enabled && {strId}.previousValue !== tb.value) {{
            let limits = {strId}.valueLimits;
            if (!InRange(tb.value, limits)) {{
                {strId}.limitStatus = false;
                window.alert(""{StringTable.GTextBox_OutOfLimits}"");
                if ({strId}.previousValue !== undefined) {{
                    tb.value = {strId}.previousValue
                }} else {{
                    {strId}.previousValue = """";
                    tb.value = """";
                }}
                return;
            }} else {{
                {strId}.limitStatus = true;
                {strId}.previousValue = tb.value;
            }}
        }}
";

                // A leading '#' marks a screen tag, which is written through WriteScreenTag rather
                // than WriteTag.
                if (strTag.StartsWith("#")) {
                    var screenTag = FormatScreenTag(strTag.Substring(1));
                    if (screenTag != null)
                        screenTag = screenTag.Trim();

                    // For "#Pump.Speed" the lookup key becomes "Pump", the part before the first
                    // dot.
                    var tagKey = strTag.Substring(1);
                    if (tagKey.Contains('.'))
                        tagKey = tagKey.Split('.', StringSplitOptions.None)[0];
                    if (ParentDocument.ScreenTags.Dic.ContainsKey(tagKey))
                        tagType = ParentDocument.ScreenTags.Dic[tagKey];

                    // Container is assigned before LogicalExpr is read whenever LogicalExpr is
                    // still null.
                    if (Expression.LogicalExpr == null)
                        Expression.Container = this;
                    strRValue = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(((ILogicalUnit)Expression.LogicalExpr).FunctionName), false, null);
                    strRValue = strRValue.Substring(strRValue.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });

                    // With canWrite the box value goes to the screen tag; otherwise the cached
                    // script value is shown, rounded by CheckNumberOfDecimals, but only if one is
                    // present.
                    strLogic += "\t\tif (canWrite)\n";
                    strLogic += $"\t\t\tWriteScreenTag(GetTagFromScreenTag('{screenTag}'), GetScreenTagPropertyInfo('{screenTag}'), '{strId}', 'Value');\n";
                    strLogic += $"\t\telse if (ScriptTagValues[GetKey('{screenTag}')] != undefined)\n";
                    strLogic += $"\t\t\tdocument.getElementById('{strId}').value = CheckNumberOfDecimals(ScriptTagValues[GetKey('{screenTag}')]);";
                }
                else {
                    // Without a tag expression or parse output, strTag stays the raw expression
                    // and numberOfParams stays 0.
                    if (expressionHolder.LogicalExpr != null && ((ILogicalUnit)expressionHolder.LogicalExpr).HasTagExpression && jsTagParse != string.Empty) {
                        jsTagParse = jsTagParse.TrimEnd(new char[] { '$' });
                        // Segments are "tag;count" joined by '$': "A;1$B;2$" trims to "A;1$B;2",
                        // and the last segment "B;2" yields strTag "B" and numberOfParams 2.
                        var tagParts = jsTagParse.Split('$', StringSplitOptions.None);
                        strTag = tagParts[tagParts.Length - 1];
                        // int.Parse throws FormatException if the text after the last ';' is not
                        // an integer.
                        numberOfParams = int.Parse(strTag.Substring(strTag.LastIndexOf(";") + 1));
                        strTag = strTag.Substring(0, strTag.LastIndexOf(";"));

                        if (Expression.LogicalExpr == null)
                            Expression.Container = this;
                        strRValue = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(((ILogicalUnit)Expression.LogicalExpr).FunctionName), false, null);
                        // Only the right-hand side of the generated assignment is kept: "var r =
                        // F(x);" becomes "F(x)", used as the read-back expression.
                        strRValue = strRValue.Substring(strRValue.IndexOf('=') + 1).Trim().TrimEnd(new char[] { ';' });
                    }

                    if (tagType == "Integer" || tagType == "Float") {
                        string jscheckDecimals;
                        if (tagType == "Integer")
                            jscheckDecimals = ParseTagIntHtml(strRValue);
                        else
                            jscheckDecimals = $"CheckNumberOfDecimals({ParseTagFloatHtml(strRValue, NumberOfDecimals.Value)})";

                        string strDecimals;
                        // JavaScript's string replace changes only the first comma, so "3,5"
                        // passes isNaN as "3.5".
                        if (tagType == "Float") {
                            strDecimals = ".replace(',', '.')";
                        }
                        else {
                            strDecimals = string.Empty;
                        }

                        // A write happens only when canWrite is true, the text is numeric and
                        // AssignValueToFirstTag is set. Any other case puts the tag value back
                        // into the box.
                        strLogic +=
                            $@"
        if (canWrite && isNaN(tb.value{strDecimals}) === false && {strId}.AssignValueToFirstTag) {{
            WriteTag(""{strTag}"", {numberOfParams}, '{strId}', 'Value');
        }} else {{
            tb.value = {jscheckDecimals};
        }}
";
                    }
                    else if (tagType == "Boolean") {
                        // This branch has no canWrite test, and it accepts numbers or
                        // 'true'/'false' in any letter case.
                        strLogic += $"\t\tif ((isNaN(tb.value) == false || tb.value.toLowerCase() == 'false' || tb.value.toLowerCase() == 'true') && {strId}.AssignValueToFirstTag){{ \t\t\n";
                        strLogic += $"\t\t\tWriteTag(\"{strTag}\", {numberOfParams}, '{strId}', 'Value');\n";
                        strLogic += "\t\t} else {  \n";
                        strLogic += $"\t\t\tdocument.getElementById('{strId}').value = ({strRValue}); \n\t\t}} \n";
                    }
                    else if (!string.IsNullOrEmpty(jsTagParse)) {
                        // Other tag types are written unchecked when canWrite is true.
                        strLogic += $"\n\t\tif (canWrite)\n\t\t\tWriteTag(\"{strTag}\", {numberOfParams}, '{strId}', 'Value');\n";
                        // The read-back else is emitted only when a logical expression exists to
                        // supply Expr_{id}_Text.
                        if (Expression.LogicalExpr != null)
                            strLogic += "\n\t\telse\n\t\t\tExpr_" + strId + "_Text();\n";
                    }
                    else {
                        // A box with no tag restores oldValue, or defaultValue before any edit, on
                        // a read-back call, and records the current value as oldValue each time.
                        strLogic += "\n\t\t\tif (!canWrite) {\n";
                        strLogic += $"\n\t\t\t\tif (document.getElementById('{Name.Text}').oldValue == undefined)\n";
                        strLogic += $"\n\t\t\t\t\tdocument.getElementById('{Name.Text}').value = CheckNumberOfDecimals(document.getElementById('{Name.Text}').defaultValue);\n";
                        strLogic += "\n\t\t\t\telse\n";
                        strLogic += $"\n\t\t\t\t\tdocument.getElementById('{Name.Text}').value = document.getElementById('{Name.Text}').oldValue;\n";
                        strLogic += "\n\t\t\t}\n";
                        strLogic += $"\n\t\t\tdocument.getElementById('{Name.Text}').oldValue = document.getElementById('{Name.Text}').value;\t";
                    }
                }
                strLogic += "\t}\n";

                // The Enter key (keyCode 13) commits the value the same way a change event does.
                strLogic += $"\t$('#{strId}').keypress(function(e)\n";
                strLogic += "\t{\n";
                strLogic += "\t\tif (e.keyCode == 13) {\n";
                // Shift+Enter inserts a line break only for non-password boxes whose TextWrapping
                // index is not 1.
                if (!Password.Value && TextWrapping.SelectedIndex != 1) {
                    strLogic += "\t\t\tif (e.shiftKey) {\n";
                    strLogic += $"\t\t\t\tvar tb = document.getElementById('{strId}');\n";
                    strLogic += "\t\t\t\tvar caretIndex = tb.selectionStart;\n";
                    strLogic += "\t\t\t\tif (tb.selectionEnd > tb.selectionStart)\n";
                    strLogic += "\t\t\t\t\ttb.value = tb.value.substring(0, caretIndex) + tb.value.substring(tb.selectionEnd);\n";
                    // For "abcd" with "bc" selected, the caret is 1, deleting the selection gives
                    // "ad", and the insert gives "a\r\nd".
                    strLogic += "\t\t\t\ttb.value = tb.value.substring(0, caretIndex) + \"\\r\\n\" + tb.value.substring(caretIndex);\n";
                    strLogic += "\t\t\t\ttb.selectionStart = tb.selectionEnd = caretIndex + 1;\n";
                    strLogic += "\t\t\t}\n";
                }
                // This call follows the Shift block, so every Enter commits, including Shift+Enter
                // after the line break.
                if (Esign.HasEsign)
                    strLogic += $"\n\t\tShowEsignWindow('{ParentName}','{Name.Text}', '{strId}_OnChange');\n";
                else
                    strLogic += "\n\t\t" + strId + "_OnChange(true);\n";
                // Returning false from a jQuery handler blocks the browser's default Enter action
                // and stops propagation.
                strLogic += "\t\t\treturn false;\n";
                strLogic += "\t\t}\n";
                strLogic += "\t});\n";

                return strLogic;
            }
        }

        #endregion
    }
}
