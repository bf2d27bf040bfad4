/*
 * Builds the JavaScript that drives this text box in the HTML export and appends it to the base
 * class logic. It emits a change handler, an optional kiosk-mode click handler and an Enter-key
 * handler. Each of these either calls the generated <Name>_OnChange(true) directly or, when
 * Esign.HasEsign is set, goes through ShowEsignWindow with that function's name. <Name>_OnChange
 * first enforces any value limits. It then writes the bound tag or refreshes the box, choosing its
 * code by whether the expression names a '#' screen tag, by the tag data type, and by the tag
 * details that ParentDocument.Parse reports.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.ComponentModel.Design;
using System.Drawing;

namespace Graphics.Objects
{
    public partial class GTextBox : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region HTML
        public override string HTMLLogics
        {
            get
            {
                // Starts from the base class output, so the handlers below are appended after
                // whatever the base class emits.
                string logic = base.HTMLLogics;

                string expressionText = expressionValue.Expression;

                string _tagExpressionToWrite = expressionText;

                int index = 0;

                string dataT = GetTagType(expressionText);

                string jsCode = string.Empty;

                // Wraps the expression in a JavaScript assignment before parsing. The out value
                // MODEngine_Value is split on '$' further down to find the tag to write and its
                // index.
                string valueStr = "var a = " + expressionText + ";";

                string MODEngine_Value = string.Empty;

                valueStr = ParentDocument.Parse(valueStr, out MODEngine_Value, false, false).TrimEnd('\n');

                logic += "\t$('#" + Name.Text + "').change(function(e)\n";
                logic += "\t{";
                // The function to run after signing is passed to ShowEsignWindow by name as a
                // string, not as a function reference.
                if (Esign.HasEsign)
                    logic += "\n\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_OnChange');\n";
                else
                    logic += "\n\t\t" + Name.Text + "_OnChange(true);\n";
                logic += "\t});\n";

                // In kiosk mode, clicking the box opens the virtual keyboard, and its callback
                // takes the same Esign-or-direct path as the change handler.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.KioskMode)
                {
                    logic += "\t$('#" + Name.Text + "').click(function(e)\n";
                    logic += "\t{\n";
                    logic += "\t\tVirtualKeyboardToPopups(document.getElementById('" + Name.Text + "'), function(returnValue) { ";
                    if (Esign.HasEsign)
                        logic += "ShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_OnChange');";
                    else
                        logic += Name.Text + "_OnChange(true);";
                    logic += " });\n";
                    logic += "\t});\n";
                }

                logic += "\tfunction " + Name.Text + "_OnChange(canWrite)\n";
                logic += "\t{";
                // Emitted limit check: it only runs when limits are enabled and the value differs
                // from previousValue. An out-of-range value raises an alert, restores
                // previousValue (or clears both when there is none) and returns before any tag
                // write. An in-range value becomes the new previousValue.
                logic += $@"
        var tb = document.getElementById('{Name.Text}');
        if ({Name.Text}.valueLimits && {Name.Text}.valueLimits.enabled && {Name.Text}.previousValue !== tb.value) {{
            let limits = {Name.Text}.valueLimits;
            if (!InRange(tb.value, limits)) {{
                {Name.Text}.limitStatus = false;
                window.alert(""{StringTable.GTextBox_OutOfLimits}"");
                if ({Name.Text}.previousValue !== undefined) {{
                    tb.value = {Name.Text}.previousValue
                }} else {{
                    {Name.Text}.previousValue = """";
                    tb.value = """";
                }}
                return;
            }} else {{
                {Name.Text}.limitStatus = true;
                {Name.Text}.previousValue = tb.value;
            }}
        }}
";

                // A leading '#' marks a screen tag. Only the part before the first '.' is looked
                // up in ScreenTags.Dic, so "#Motor.Speed" looks up "Motor", and a match overrides
                // the data type found by GetTagType.
                if (_tagExpressionToWrite.StartsWith("#"))
                {
                    string txtScreenTag = FormatScreenTag(_tagExpressionToWrite.Substring(1));

                    if (txtScreenTag != null)
                        txtScreenTag = txtScreenTag.Trim();

                    string tnName = _tagExpressionToWrite.Substring(1);

                    if (tnName.Contains('.'))
                        tnName = tnName.Split('.')[0];

                    if (ParentDocument.ScreenTags.Dic.ContainsKey(tnName))
                        dataT = ParentDocument.ScreenTags.Dic[tnName];

                    Expression.Container = this;

                    jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Expression.LogicalExpr.FunctionName), false, null);

                    jsCode = jsCode.Substring(jsCode.IndexOf('=') + 1).Trim().TrimEnd(';');

                    // With canWrite the screen tag is written from the box. Otherwise the box is
                    // refreshed from ScriptTagValues, but only when a value is already stored
                    // under that key.
                    logic += "\t\tif (canWrite)\n";
                    logic += "\t\t\tWriteScreenTag(GetTagFromScreenTag('" + txtScreenTag + "'), GetScreenTagPropertyInfo('" + txtScreenTag + "'), '" + Name.Text + "', 'Value');\n";
                    logic += "\t\telse if (ScriptTagValues[GetKey('" + txtScreenTag + "')] != undefined)\n";
                    logic += "\t\t\tdocument.getElementById('" + Name.Text + "').value = CheckNumberOfDecimals(ScriptTagValues[GetKey('" + txtScreenTag + "')]);";
                }
                else
                {
                    // Tag write details come only from Parse's out value, so expressions without a
                    // tag, or with an empty out value, leave _tagExpressionToWrite as the raw
                    // expression and index at 0.
                    if (expressionValue.LogicalExpr != null && expressionValue.LogicalExpr.HasTagExpression && MODEngine_Value != string.Empty)
                    {
                        MODEngine_Value = MODEngine_Value.TrimEnd('$');

                        // Takes the last '$'-separated entry and splits it at its last ';' into
                        // tag name and index. For example, "A;0$B;2$" becomes "A;0$B;2", the last
                        // entry is "B;2", so the tag is "B" and the index is 2. int.Parse throws
                        // if the text after the last ';' is not an integer.
                        string[] s = MODEngine_Value.Split('$');

                        _tagExpressionToWrite = s[s.Length - 1];

                        index = int.Parse(_tagExpressionToWrite.Substring(_tagExpressionToWrite.LastIndexOf(";") + 1));

                        _tagExpressionToWrite = _tagExpressionToWrite.Substring(0, _tagExpressionToWrite.LastIndexOf(";"));

                        Expression.Container = this;

                        jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Expression.LogicalExpr.FunctionName), false, null);

                        // Keeps only the text after the first '=' and drops trailing semicolons,
                        // so "var a = foo(1);" becomes "foo(1)". This right-hand side is what the
                        // branches below embed to recompute the displayed value.
                        jsCode = jsCode.Substring(jsCode.IndexOf('=') + 1).Trim().TrimEnd(';');
                    }

                    // Numeric types write the tag only when canWrite is true, the text is a number
                    // and AssignValueToFirstTag is set. Otherwise the box is reset to the
                    // expression's value, with floats passed through CheckNumberOfDecimals.
                    if (dataT == "Integer" || dataT == "Float")
                    {
                        string jsExpression;

                        if (dataT == "Integer")
                            jsExpression = ParseTagIntHtml(jsCode);
                        else
                            jsExpression = "CheckNumberOfDecimals(" + ParseTagFloatHtml(jsCode, NumberOfDecimals.Value) + ")";

                        string replaceComma;

                        // For floats, a decimal comma is turned into a point before the isNaN
                        // test. JavaScript's string replace changes only the first comma.
                        if (dataT == "Float")
                            replaceComma = ".replace(',', '.')";
                        else
                            replaceComma = "";

                        logic += $@"
        if (canWrite && isNaN(tb.value{replaceComma}) === false && {Name.Text}.AssignValueToFirstTag) {{
            WriteTag(""{_tagExpressionToWrite}"", {index}, '{Name.Text}', 'Value');
        }} else {{
            tb.value = {jsExpression};
        }}
";
                    }
                    else if (dataT == "Boolean")
                    {
                        // Boolean boxes accept numeric text or 'true'/'false' in any letter case;
                        // any other text resets the box to the expression's value.
                        logic += "\t\tif ((isNaN(tb.value) == false || tb.value.toLowerCase() == 'false' || tb.value.toLowerCase() == 'true') && " + Name.Text + ".AssignValueToFirstTag){ \t\t\n";
                        logic += "\t\t\tWriteTag(\"" + _tagExpressionToWrite + "\", " + index + ", '" + Name.Text + "', 'Value');\n";
                        logic += "\t\t} else {  \n";
                        logic += "\t\t\tdocument.getElementById('" + Name.Text + "').value = (" + jsCode + "); \n\t\t} \n";
                    }
                    else if (string.IsNullOrEmpty(MODEngine_Value))
                    {
                        logic += "\n\t\t\tif (!canWrite) {\n";
                        logic += "\n\t\t\t\tif (document.getElementById('" + Name.Text + "').oldValue == undefined)\n";
                        logic += "\n\t\t\t\t\tdocument.getElementById('" + Name.Text + "').value = CheckNumberOfDecimals(document.getElementById('" + Name.Text + "').defaultValue);\n";
                        logic += "\n\t\t\t\telse\n";
                        logic += "\n\t\t\t\t\tdocument.getElementById('" + Name.Text + "').value = document.getElementById('" + Name.Text + "').oldValue;\n";
                        logic += "\n\t\t\t}\n";
                        logic += "\n\t\t\tdocument.getElementById('" + Name.Text + "').oldValue = document.getElementById('" + Name.Text + "').value;\t";
                    }
                    else
                    {
                        // The refresh call Expr_<Name>_Text() is emitted only when a logical
                        // expression exists. Without one, a call with canWrite false does nothing
                        // here.
                        logic += "\n\t\tif (canWrite)\n\t\t\tWriteTag(\"" + _tagExpressionToWrite + "\", " + index + ", '" + Name.Text + "', 'Value');\n";

                        if (Expression.LogicalExpr != null)
                            logic += "\n\t\telse\n\t\t\tExpr_" + Name.Text + "_Text();\n";
                    }
                }

                logic += "\t}\n";

                // Enter (key code 13) commits the value through the same Esign-or-direct path as a
                // change event.
                logic += "\t$('#" + Name.Text + "').keypress(function(e)\n";
                logic += "\t{\n";
                logic += "\t\tif (e.keyCode == 13) {\n";
                // Shift+Enter inserting a line break is only emitted for non-password boxes whose
                // TextWrapping index is not 1. Any selected text is removed first, and the caret
                // is then placed one position after the insertion point.
                if (!Password.Value && TextWrapping.SelectedIndex != 1)
                {
                    logic += "\t\t\tif (e.shiftKey) {\n";
                    // tb is declared in this handler as well as inside <Name>_OnChange.
                    logic += "\t\t\t\tvar tb = document.getElementById('" + Name.Text + "');\n";
                    logic += "\t\t\t\tvar caretIndex = tb.selectionStart;\n";
                    logic += "\t\t\t\tif (tb.selectionEnd > tb.selectionStart)\n";
                    logic += "\t\t\t\t\ttb.value = tb.value.substring(0, caretIndex) + tb.value.substring(tb.selectionEnd);\n";
                    logic += "\t\t\t\ttb.value = tb.value.substring(0, caretIndex) + \"\\r\\n\" + tb.value.substring(caretIndex);\n";
                    logic += "\t\t\t\ttb.selectionStart = tb.selectionEnd = caretIndex + 1;\n";
                    logic += "\t\t\t}\n";
                }
                if (Esign.HasEsign)
                    logic += "\n\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_OnChange');\n";
                else
                    logic += "\n\t\t" + Name.Text + "_OnChange(true);\n";
                // Returning false suppresses the browser's own Enter handling, so the only line
                // break added is the one inserted above.
                logic += "\t\t\treturn false;\n";
                logic += "\t\t}\n";
                logic += "\t});\n";

                return logic;

            }

        }
        #endregion //HTML
    }
}
