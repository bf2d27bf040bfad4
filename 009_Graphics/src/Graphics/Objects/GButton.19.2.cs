/*
 * Builds, as one string, the JavaScript that an exported HTML page runs for this button. The
 * script contains mouse-over, mouse-down, mouse-up and mouse-out functions that swap the element's
 * CSS background and border between normal, mouse-over and pressed looks, and code that writes
 * tags when the button is used. A toggle button gets handlers aimed at its "lbl"-prefixed label
 * and a click handler that writes "1" or "0" to its tag. A plain button can be a momentary button
 * whose tag is written on press and release and watched for changes made elsewhere. After that
 * come the text expression, the dynamic brush expressions, the language code and the e-signature
 * hook, and a final document-ready block binds the mouse functions to the element.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using ConfigSuite.Internationalization;

namespace Graphics.Objects
{
    /// <summary>
    /// Botão
    /// </summary>
    public partial class GButton : AbstractGObjectWithActionRotatable, Properties.INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, Properties.IScriptSetText
    {
        /// <summary>
        /// Starts from the base class output and appends to it. Every generated global, function
        /// and element id is built from Name.Text, so the ids used in the markup must match these
        /// names exactly.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                // idName and Name.Text hold the same value; both are used below as the element id
                // and as the prefix of generated JavaScript globals and functions.
                string idName = Name.Text;

                // The expression is wrapped as a JavaScript assignment so it can be passed through
                // ParseWithScreenTagCalls. The "var a =" part is cut off again further down when
                // only the right-hand side is needed. expressionTags receives the tags found,
                // separated by '$', and screenTags receives the screen tags.
                string valueExpression = "var a = " + expression.Expression + ";";
                valueExpression = ParentDocument.ParseWithScreenTagCalls(valueExpression, out string expressionTags, out List<string> screenTags, false, false, true).TrimEnd('\n');

                string codigo = base.HTMLExpressions;

                // The mouse-over colour falls back to the normal background when the mouse-over
                // brush looks transparent. That is the case when its string form contains "#00" (a
                // zero alpha byte, as in "#00FFFFFF") or ends with ", 0)". For example, a
                // mouse-over brush "#00FF0000" makes this global hold the background colour
                // instead.
                codigo += "\n\t\t\tvar " + Name.Text + "CurrentMouseOverBackground = \"" +
                    (MouseOverBrush.SelectedBrush.ToString().Contains("#00") || MouseOverBrush.SelectedBrush.ToString().EndsWith(", 0)")
                        ? Background.GetSelectedColorHexaWithOpacity(null, null, null)
                        : MouseOverBrush.GetSelectedColorHexaWithOpacity(null, null, null)) + "\";";

                string tabs = "\t\t\t\t";

                // Assigning the shorthand style.background resets the CSS size, repeat and
                // position sub-properties. These lines save the three values before each
                // assignment, and restoreBackground writes them back afterwards. The restore only
                // runs when the new background is an image ("url(" prefix).
                string backgroundVars = "\n" + tabs + "var size = document.getElementById(\"" + Name.Text + "\").style.backgroundSize;\n";
                backgroundVars += tabs + "var repeat = document.getElementById(\"" + Name.Text + "\").style.backgroundRepeat;\n";
                backgroundVars += tabs + "var position = document.getElementById(\"" + Name.Text + "\").style.backgroundPosition;\n";

                string restoreBackground = "\n";
                restoreBackground += tabs + "if (document.getElementById(\"" + Name.Text + "\").style.background.startsWith(\"url(\")) { \n";
                restoreBackground += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.backgroundSize = size;\n";
                restoreBackground += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.backgroundRepeat = repeat;\n";
                restoreBackground += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.backgroundPosition = position;\n";
                restoreBackground += tabs + "}";

                // Stays empty unless a momentary tag is configured. When it is set, it holds the
                // call that sets the button's initial look at page load, and it also forces the
                // document-ready block further down to be emitted.
                string momentaryBtn = "";
                string onMouseOver;
                string onMouseLeave;

                // Toggle branch: both functions act on the label element "lbl"+name rather than on
                // the input itself. MouseOver marks InMouseOver only when it is called with an
                // event, so a call without an argument recolours the label without recording
                // hover.
                if (toggleButton.ToggleButton.Value)
                {
                    // The mouse-over effect is dropped only when the brush is a solid colour whose
                    // alpha is 0. In that case both functions are emitted with empty bodies, and
                    // only the InMouseOver global is declared.
                    bool showMouseOver = !(MouseOverBrush.SelectedBrush is SolidColorBrush mouseOverColor && mouseOverColor.Color.A == 0);
                    string mouseOverBackground = showMouseOver ? Name.Text + "CurrentMouseOverBackground" : Name.Text + ".CurrentBackground";

                    onMouseOver = "\n\t\t\tvar " + Name.Text + "InMouseOver = false;";
                    onMouseOver += "\n\t\t\tfunction " + Name.Text + "MouseOver(e) {\n";
                    if (showMouseOver)
                    {
                        onMouseOver += "\t\t\t\tif(e != undefined) \n\t\t\t\t\t" + Name.Text + "InMouseOver = true; " + backgroundVars + "\n";
                        onMouseOver += tabs + "document.getElementById(\"lbl" + Name.Text + "\").style.background = " + mouseOverBackground + ";\n" + restoreBackground;
                    }
                    onMouseOver += "\n" + tabs + "}";

                    onMouseLeave = "\n\t\t\tfunction " + Name.Text + "MouseOut(e) { ";
                    if (showMouseOver)
                    {
                        // On mouse-out the label returns to the pressed background if the checkbox
                        // is checked, and to the normal background otherwise. The hover flag is
                        // then cleared.
                        onMouseLeave += backgroundVars + "\n\t\t\t\tif (document.getElementById(\"" + Name.Text + "\").checked)";
                        onMouseLeave += "\n\t" + tabs + "document.getElementById(\"lbl" + Name.Text + "\").style.background = " + Name.Text + ".CurrentPressedBackground;\n";
                        onMouseLeave += tabs + "else\n\t" + tabs + "document.getElementById(\"lbl" + Name.Text + "\").style.background = " + Name.Text + ".CurrentBackground;\n" + restoreBackground + "\n";
                        onMouseLeave += tabs + Name.Text + "InMouseOver = false;";
                    }
                    onMouseLeave += "\n" + tabs + "}";

                    codigo += onMouseOver + onMouseLeave;
                }
                else
                {
                    // Plain-button colours. A transparent mouse-over brush (string containing
                    // "#00") means hovering keeps the current background. A transparent pressed
                    // brush means pressing shows the mouse-over choice, which may itself be the
                    // normal background. For example, with both brushes transparent, every state
                    // shows .CurrentBackground.
                    string mouseOverBackground = MouseOverBrush.SelectedBrush.ToString().Contains("#00") ? Name.Text + ".CurrentBackground" : Name.Text + "CurrentMouseOverBackground";
                    string pressedBackground = PressedBrush.SelectedBrush.ToString().Contains("#00") ? mouseOverBackground : Name.Text + ".CurrentPressedBackground";

                    string mouseDownWrite = "";
                    // By default condBtnMomentary only declares isMomentaryPressed as false. It is
                    // placed at the start of both MouseUp and MouseOut, and MouseOut reads that
                    // variable, so it must always be declared.
                    string condBtnMomentary = "var isMomentaryPressed = false;";

                    if (momentaryButton.MomentaryButton.Value)
                    {
                        // Tag reference forms: a '#' screen tag is resolved at runtime through
                        // GetTagFromScreenTag, an '@' tag name becomes a quoted JavaScript string,
                        // and any other text is used as given.
                        string momentaryTag = momentaryButton.Tag.Expr;

                        if (!string.IsNullOrEmpty(momentaryTag))
                        {
                            if (momentaryTag.StartsWith('#'))
                                momentaryTag = "GetTagFromScreenTag('" + FormatScreenTag(momentaryButton.Tag.Expression.Substring(1)) + "')";
                            else if (momentaryTag.StartsWith('@'))
                                momentaryTag = "'" + momentaryTag.Substring(1) + "'";

                            // Under a culture whose decimal separator is a comma, literal values
                            // such as "1,5" become "1.5" so JavaScript reads them as numbers. A
                            // value starting with '@' is instead read at runtime from that tag's
                            // current value.
                            string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                            string pressedValue = momentaryButton.Pressed.Expression;
                            if (pressedValue.StartsWith('@'))
                                pressedValue = "ScriptTagValues[GetKey('" + pressedValue.Substring(1) + "')]";
                            else if (decimalSeparator == ",")
                                pressedValue = pressedValue.Replace(decimalSeparator, ".");

                            string notPressedValue = momentaryButton.NotPressed.Expression;
                            if (notPressedValue.StartsWith('@'))
                                notPressedValue = "ScriptTagValues[GetKey('" + notPressedValue.Substring(1) + "')]";
                            else if (decimalSeparator == ",")
                                notPressedValue = notPressedValue.Replace(decimalSeparator, ".");

                            // The pressed value is written on a left-button press or when
                            // MouseDown is called without an event. The tag key gets ";0"
                            // appended.
                            if (!string.IsNullOrEmpty(pressedValue))
                                mouseDownWrite = "\n\t\t\t\tif(e == undefined || e.button == 0) WriteScriptTag(" + momentaryTag + " + ';0'," + pressedValue + ");";

                            // With a not-pressed value, MouseUp and MouseOut write it only if this
                            // button recorded a mouse down, and then they clear InMouseDown.
                            // Leaving a button that was never pressed therefore writes nothing.
                            // isMomentaryPressed then compares the tag's current value with the
                            // pressed value as strings, so 1 and "1" match.
                            if (!string.IsNullOrEmpty(notPressedValue))
                            {
                                condBtnMomentary = "\n\t\t\t\tif(" + Name.Text + "InMouseDown &&  (e == undefined || e.button == 0)) { \n";
                                condBtnMomentary += "\t\t\t\t\tWriteScriptTag(" + momentaryTag + " + ';0'," + notPressedValue + ");" + Name.Text + "InMouseDown = false;\n\t\t\t\t}\n";
                                if (string.IsNullOrEmpty(pressedValue))
                                    condBtnMomentary += "\t\t\t\tvar isMomentaryPressed = false;\n\t\t\t\t";
                                else
                                {
                                    condBtnMomentary += "\t\t\t\tvar tagPressed = " + pressedValue + ";\n";
                                    condBtnMomentary += "\t\t\t\tvar isMomentaryPressed = ScriptTagValues[GetKey(" + momentaryTag + ")].toString() == tagPressed.toString();\n\t\t\t\t";
                                }
                            }

                            // Two functions are emitted. Expr_..._MomentaryTagChanged is the
                            // callback registered for tag changes and passes loading=false. The
                            // inner function is also called once with loading=true at page load
                            // through momentaryBtn. Together they reproduce the pressed and
                            // released looks when the tag changes outside this button.
                            string onMomentaryTagChanged = "\n\t\t\tfunction Expr_" + Name.Text + "_MomentaryTagChanged() {\n";
                            onMomentaryTagChanged += "\t\t\t\t" + Name.Text + "_MomentaryTagChanged(false);\n";
                            onMomentaryTagChanged += "\t\t\t}\n";
                            onMomentaryTagChanged += "\t\t\tfunction " + Name.Text + "_MomentaryTagChanged(loading) {\n";

                            if (!string.IsNullOrEmpty(pressedValue))
                            {
                                onMomentaryTagChanged += "\t\t\t\tvar tagPressed = " + pressedValue + ";\n";
                                // Returns early while the tag has no value yet, so nothing runs
                                // before the first value arrives.
                                onMomentaryTagChanged += "\t\t\t\tif(ScriptTagValues[GetKey(" + momentaryTag + ")] == undefined)\n";
                                onMomentaryTagChanged += "\t\t\t\t\treturn;\n";
                                onMomentaryTagChanged += "\t\t\t\tif(ScriptTagValues[GetKey(" + momentaryTag + ")].toString() == tagPressed.toString()) {\n";

                                // For Script-type buttons with MouseWhile code, that code runs
                                // every 300 ms while the tag holds the pressed value. Any previous
                                // interval is cleared first, so each button has at most one
                                // running interval.
                                if (MouseWhile.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    // When the script has an error, the generated code only logs
                                    // StringTable.HtmlScriptError to the console in place of the
                                    // script body.
                                    string mouseWhileCode = MouseWhile.HasError
                                        ? "console.log(\"" + StringTable.HtmlScriptError + "\");\n"
                                        : ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseWhile.FunctionName), false, null);

                                    onMomentaryTagChanged += "\t\t\t\t\tif (timeout" + Name.Text + " != undefined) {\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\tclearInterval(timeout" + Name.Text + ");\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\ttimeout" + Name.Text + "= undefined;\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t}\n";
                                    onMomentaryTagChanged += "\t\t\t\t\tif (timeout" + Name.Text + " == undefined) {\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\ttimeout" + Name.Text + " = setInterval(function() {\n";
                                    onMomentaryTagChanged += ParentDocument.MakeLeftIdentation(mouseWhileCode.TrimStart(), "\t\t\t\t\t\t\t");
                                    onMomentaryTagChanged += "\t\t\t\t\t\t}, 300);\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t}\n";
                                }

                                // The MouseDown script runs with true, then the visual MouseDown
                                // is called with no event. With no event, InMouseDown stays
                                // unchanged.
                                if (MouseDown.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                    onMomentaryTagChanged += "\t\t\t\t\t" + Name.Text + "_MouseDown(true);\n";

                                onMomentaryTagChanged += "\t\t\t\t\t" + Name.Text + "MouseDown();\n";
                                onMomentaryTagChanged += "\t\t\t\t}\n";
                            }

                            // The released case is skipped while loading, so page load only
                            // restores a pressed look. On release, the generated code stops the
                            // MouseWhile interval, runs the MouseUp script inline and calls
                            // MouseOut with no event.
                            if (!string.IsNullOrEmpty(notPressedValue))
                            {
                                onMomentaryTagChanged += "\t\t\t\tif(!loading) {\n";
                                onMomentaryTagChanged += "\t\t\t\t\tvar tagNotPressed = " + notPressedValue + ";\n";
                                onMomentaryTagChanged += "\t\t\t\t\tif(ScriptTagValues[GetKey(" + momentaryTag + ")].toString() == tagNotPressed.toString()) {\n";

                                if (MouseWhile.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    onMomentaryTagChanged += "\t\t\t\t\t\tif (timeout" + Name.Text + " != undefined) {\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\t\tclearInterval(timeout" + Name.Text + ");\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\t\ttimeout" + Name.Text + "= undefined;\n";
                                    onMomentaryTagChanged += "\t\t\t\t\t\t}\n";
                                }

                                if (MouseUp.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    string mouseUpCode = MouseUp.HasError
                                        ? "console.log(\"" + StringTable.HtmlScriptError + "\");\n"
                                        : ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseUp.FunctionName), false, null);
                                    onMomentaryTagChanged += ParentDocument.MakeLeftIdentation(mouseUpCode.TrimStart(), "\t\t\t\t\t\t");
                                }

                                // Calling MouseOut with no event lets it choose the hover colour
                                // when the pointer is still over the button.
                                onMomentaryTagChanged += "\t\t\t\t\t\t" + Name.Text + "MouseOut();\n";
                                onMomentaryTagChanged += "\t\t\t\t\t}\n";
                                onMomentaryTagChanged += "\t\t\t\t}\n";
                            }

                            onMomentaryTagChanged += "\t\t\t}\n";

                            // Builds the key that AddExpressionToList registers the callback
                            // under. A screen tag uses its name without '#' plus a "#" suffix.
                            // Otherwise the quotes added for an '@' tag are stripped and ";0" is
                            // appended. For example, "@Motor1" becomes "'Motor1'", then "Motor1",
                            // and finally "Expr_Btn_MomentaryTagChanged$Motor1;0".
                            bool isScreenTag = false;
                            if (momentaryButton.Tag.Expr.StartsWith('#'))
                            {
                                momentaryTag = momentaryButton.Tag.Expression.Substring(1);
                                isScreenTag = true;
                            }

                            string tagKey = momentaryTag;
                            if (tagKey.StartsWith("'"))
                                tagKey = tagKey.Substring(1);
                            if (tagKey.EndsWith("'"))
                                tagKey = tagKey.Substring(0, tagKey.Length - 1);

                            onMomentaryTagChanged += "\t\t\tAddExpressionToList('Expr_" + Name.Text + "_MomentaryTagChanged$" + tagKey + (isScreenTag ? "#" : ";0") + "', true);\n";

                            codigo += onMomentaryTagChanged;
                            // Runs inside the document-ready block so the button shows the pressed
                            // look at load if the tag already holds the pressed value.
                            momentaryBtn = "\t\t\t" + Name.Text + "_MomentaryTagChanged(true);\n";
                        }
                    }

                    // InMouseDown and InMouseOver are page-level globals for each button. The four
                    // mouse functions and the momentary functions all read and write them.
                    onMouseOver = "\n\t\t\tvar " + Name.Text + "InMouseDown = false;\n";
                    onMouseOver += "\t\t\tvar " + Name.Text + "InMouseOver = false;\n";
                    onMouseOver += "\t\t\tfunction " + Name.Text + "MouseOver() {\n";
                    onMouseOver += tabs + Name.Text + "InMouseOver = true;";
                    onMouseOver += backgroundVars + "\n" + tabs + "document.getElementById(\"" + Name.Text + "\").style.background = " + mouseOverBackground + ";\n";
                    // An image brush gets the style code from GetImageBackgroundHtml in place of
                    // the size, repeat and position restore.
                    if (MouseOverBrush.SelectedBrush is ImageBrush)
                        onMouseOver += GetImageBackgroundHtml(tabs, Name.Text + "CurrentMouseOverBackground");
                    else
                        onMouseOver += restoreBackground;
                    onMouseOver += "\n\t\t\t}\n";

                    // MouseDown sets InMouseDown only for a real event, then shows the pressed
                    // background and the pressed border width.
                    string onMouseDown = "\n\t\t\tfunction " + Name.Text + "MouseDown(e) {\n" +
                                         tabs + "if(e != undefined) " + Name.Text + "InMouseDown = true;" + backgroundVars + "\n" +
                                         tabs + "document.getElementById(\"" + Name.Text + "\").style.background = " + pressedBackground + ";\n";
                    if (PressedBrush.SelectedBrush is ImageBrush)
                        onMouseDown += GetImageBackgroundHtml(tabs, Name.Text + ".CurrentPressedBackground");
                    else
                        onMouseDown += restoreBackground + "\n\t\t\t\t\t\t\t\t\t\t\t";
                    onMouseDown += "\n" + tabs + "document.getElementById(\"" + Name.Text + "\").style.borderWidth = " + Name.Text + ".BorderThicknessPressed;";

                    // Each configured tag and value pair is written on mouse down, and
                    // UpdateTagsInServer follows each write. Entries with an empty tag are
                    // skipped. Tag names lose spaces and '@' and are uppercased, with ";0" as the
                    // key suffix. For example, "@ Pump 1" becomes "PUMP1;0". A value starting with
                    // '@' is read from that tag's current value.
                    foreach (Properties.TagToSet tagToSet in setTags.TagsAndValues)
                    {
                        if (string.IsNullOrEmpty(tagToSet.Tag))
                            continue;

                        string value = tagToSet.GetCodeValue();
                        if (value.StartsWith("@"))
                            value = string.Format("ScriptTagValues[GetKey(\"{0};0\")]", value.Trim().Replace(" ", "").Replace("@", "").ToUpper());

                        string tagName = tagToSet.Tag.Replace(" ", "").Replace("@", "").ToUpper();
                        onMouseDown += "\n\t\t\t\t\t\t\t\t\t\t\tScriptTagValues[GetKey(\"" + tagName + ";0\")] = " + value + "; UpdateTagsInServer(GetKey(\"" + tagName + ";0\"));";
                    }

                    // The momentary pressed write, if any, comes after the configured tag writes.
                    onMouseDown += mouseDownWrite + "\n" + tabs + "}\n";

                    // MouseUp first runs condBtnMomentary, which does the release write and sets
                    // isMomentaryPressed. It then shows the mouse-over background and the normal
                    // border, because the pointer is still over the button.
                    string onMouseUp = "\n\t\t\tfunction " + Name.Text + "MouseUp(e) { " + condBtnMomentary + backgroundVars + "\n" +
                                       tabs + "document.getElementById(\"" + Name.Text + "\").style.background = " + mouseOverBackground + ";";
                    if (MouseOverBrush.SelectedBrush is ImageBrush)
                        onMouseUp += GetImageBackgroundHtml(tabs, Name.Text + "CurrentMouseOverBackground");
                    else
                        onMouseUp += restoreBackground + "\n\t\t\t\t\t\t\t\t\t\t\t";
                    onMouseUp += "\n" + tabs + "document.getElementById(\"" + Name.Text + "\").style.borderWidth = " + Name.Text + ".BorderThickness;";
                    onMouseUp += "\n\t\t\t}\n";

                    // MouseOut picks the background in order. It shows pressed if the momentary
                    // tag still holds the pressed value. It shows mouse-over if it was called with
                    // no event (undefined == null in JavaScript) while hovering. Otherwise it
                    // shows normal. The border follows the same pressed rule, and the hover flag
                    // is cleared last.
                    onMouseLeave = "\n\t\t\tfunction " + Name.Text + "MouseOut(e) { " + condBtnMomentary + backgroundVars + "\n";
                    onMouseLeave += tabs + "if(isMomentaryPressed)\n";
                    onMouseLeave += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.background = " + Name.Text + ".CurrentPressedBackground;\n";
                    onMouseLeave += tabs + "else if(e == null && " + Name.Text + "InMouseOver)\n";
                    onMouseLeave += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.background = " + Name.Text + "CurrentMouseOverBackground;\n";
                    onMouseLeave += tabs + "else\n";
                    onMouseLeave += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.background = " + Name.Text + ".CurrentBackground;\n";
                    if (Background.SelectedBrush is ImageBrush)
                        onMouseLeave += GetImageBackgroundHtml(tabs, Name.Text + ".CurrentBackground");
                    else
                        onMouseLeave += tabs + restoreBackground + "\n";
                    onMouseLeave += tabs + "if(isMomentaryPressed)\n";
                    onMouseLeave += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.borderWidth = " + Name.Text + ".BorderThicknessPressed;\n";
                    onMouseLeave += tabs + "else\n";
                    onMouseLeave += tabs + "\tdocument.getElementById(\"" + Name.Text + "\").style.borderWidth = " + Name.Text + ".BorderThickness;\n";
                    onMouseLeave += tabs + Name.Text + "InMouseOver = false;\n";
                    onMouseLeave += tabs + "}";

                    codigo += onMouseOver + onMouseDown + onMouseUp + onMouseLeave;
                }

                // A write function is added only when there is a logical expression and the
                // expression refers to a tag through '#' or '@'. If AssignValueToFirstTag is off,
                // only that flag is set on the JavaScript object. A '#' expression writes to its
                // screen tag. Any other expression writes to the last tag found by the parser.
                if (expression.LogicalExpr != null && (Expression.Expression.Contains('#') || Expression.Expression.Contains('@')))
                {
                    if (!Expression.AssignValueToFirstTag)
                    {
                        codigo += "\n\t\t\t" + idName + ".AssignValueToFirstTag = false;\n";
                    }
                    else if (Expression.Expression.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(Expression.Expression.Substring(1));

                        codigo += "\n\t\t\t" + Name.Text + ".writeScriptTagExpr = function() {\n";
                        codigo += "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('" + screenTag + "'), GetScreenTagPropertyInfo('" + screenTag + "'), '" + Name.Text + "', 'Value');\n";
                        codigo += "\t\t\t}\n";
                    }
                    else
                    {
                        // expressionTags is a '$'-separated list whose entries end in ";<number>",
                        // and the last entry is taken. For example, "Area/Level;0$" gives tagName
                        // "Area/Level" and sourceDb 0, and the lookup uses "Level". int.Parse
                        // throws if the text after the last ';' is not an integer.
                        string[] tags = expressionTags.TrimEnd('$').Split('$');
                        string tagName = tags[tags.Length - 1];
                        int sourceDb = int.Parse(tagName.Substring(tagName.LastIndexOf(";") + 1));
                        tagName = tagName.Substring(0, tagName.LastIndexOf(";"));

                        Kernel.Tag.ITag tag = Kernel.Tag.TagManager.GetITag(tagName.Substring(tagName.LastIndexOf("/") + 1));
                        // No writer is emitted when the tag is not found or is a String tag.
                        if (tag != null && tag.Type != Kernel.Tag.EnumTagType.String)
                        {
                            codigo += "\n\t\t\t" + idName + ".writeScriptTagExpr = function() {\n";
                            codigo += "\t\t\t\tWriteTag(\"" + tagName + "\", " + sourceDb.ToString() + ", \"" + idName + "\", \"Value\");\n";
                            codigo += "\t\t\t}\n";
                        }
                    }
                }

                // With tags in the expression, the text is refreshed by a registered function. The
                // "var a =" prefix and the trailing ';' are stripped back to the bare expression,
                // which is then wrapped in ValueWithLowQuality together with the tag list.
                if (expressionTags != "")
                {
                    string textIndent = "";

                    valueExpression = valueExpression.Substring(valueExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    valueExpression = $"ValueWithLowQuality({valueExpression}, '{expressionTags}')";

                    string textFunction = "Expr_" + idName + "_Text";
                    codigo += "\t\t\tfunction " + textFunction + "()\n\t\t\t{\n";
                    codigo += ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");
                    if (screenTags.Count > 0)
                        textIndent = "\t";

                    string textValue = valueExpression;
                    // Float tags are formatted with NumberOfDecimals and Integer tags go through
                    // the integer formatter. Other types are shown as they are. For a toggle
                    // button the text goes to the label element.
                    if (GetTagType(Expression.Expression) == "Float")
                        textValue = ParseTagFloatHtml(textValue, NumberOfDecimals.Value);
                    else if (GetTagType(Expression.Expression) == "Integer")
                        textValue = ParseTagIntHtml(textValue);

                    codigo += textIndent + "\t\t\t\tdocument.getElementById(\"" + (toggleButton.ToggleButton.Value ? "lbl" + idName : idName) + "\").textContent = (" + textValue + ").toString();";
                    codigo += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(textFunction + "$" + expressionTags) + "');\n";
                }

                // Toggle button: the input gets jQuery UI's button(). A click writes "1" when the
                // input is checked and "0" when it is not, after updating the object through
                // set_IsChecked.
                if (toggleButton.ToggleButton.Value)
                {
                    codigo += "\n\t\t\t$(function() { $(\"#" + idName + "\").button(); });\n";

                    // Without a toggle tag the expression is empty, so the runtime-tag branch
                    // below is taken with an empty name.
                    string toggleTag = toggleButton.Tag == null ? "" : toggleButton.Tag.Expression;

                    if (toggleTag.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(toggleTag.Substring(1));

                        codigo += "\t\t\t$(document).ready(function()\n\t\t\t{\n";
                        codigo += "\t\t\t\t$(\"#" + idName + "\").click(function()\n";
                        codigo += "\t\t\t\t{\n\t\t\t\t\tif (document.getElementById(\"" + idName + "\").checked)\n\t\t\t\t\t{\n";
                        codigo += "\t\t\t\t\t\t" + Name.Text + ".set_IsChecked(document.getElementById(\"" + Name.Text + "\").checked);";
                        codigo += "\n\t\t\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + screenTag + "')," + 0 + ",\"1\");\n";
                        codigo += "\t\t\t\t\t}\n";
                        codigo += "\t\t\t\t\telse\n";
                        codigo += "\t\t\t\t\t{\n";
                        codigo += "\t\t\t\t\t\t" + Name.Text + ".set_IsChecked(document.getElementById(\"" + Name.Text + "\").checked);\n";
                        codigo += "\t\t\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + screenTag + "')," + 0 + ",\"0\");";
                        codigo += "\n\t\t\t\t\t}\n\t\t\t\t\tif(!" + Name.Text + "InMouseOver)";
                        codigo += "\t\t\t\t\t\t\tdocument.getElementById(\"lbl" + idName + "\").style.background =\"" + Background.GetSelectedColorHexaWithOpacity(null, null, null) + "\";\n";
                        codigo += "\t\t\t\t\t\tdocument.getElementById(\"lbl" + Name.Text + "\").style.borderColor = \"" + BorderBrush.GetSelectedColorHexaWithoutOpacity() + "\";\n\t\t\t\t});";
                        codigo += "\n\t\t\t});\n\n";
                    }
                    else
                    {
                        // If no runtime tag is found, the expression text is written as the tag
                        // name unchanged.
                        Kernel.Tag.ITag runtimeTag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(toggleTag) as Kernel.Tag.ITag;
                        if (runtimeTag != null)
                        {
                            // Everything after the first '/' is kept when the runtime name
                            // contains one.
                            toggleTag = runtimeTag.Name.ValueString;
                            if (toggleTag.Contains('/'))
                                toggleTag = toggleTag.Substring(toggleTag.IndexOf('/') + 1);
                        }

                        codigo += "\t\t\t$(document).ready(function()\n\t\t\t{\n";
                        codigo += "\t\t\t\t$(\"#" + idName + "\").click(function()\n";
                        codigo += "\t\t\t\t{\n\t\t\t\t\tif (document.getElementById(\"" + idName + "\").checked)\n\t\t\t\t\t{\n";
                        codigo += "\t\t\t\t\t\t" + Name.Text + ".set_IsChecked(document.getElementById(\"" + Name.Text + "\").checked);";
                        codigo += "\n\t\t\t\t\t\tDirectWriteTag(\"" + toggleTag + "\"," + 0 + ",\"1\");\n";
                        codigo += "\t\t\t\t\t}\n\t\t\t\t\telse\t\t\t\t\t\n\t\t\t\t\t{\n";
                        codigo += "\t\t\t\t\t\tif(!" + Name.Text + "InMouseOver)\n";
                        codigo += "\t\t\t\t\t\t\tdocument.getElementById(\"lbl" + idName + "\").style.background =\"" + Background.GetSelectedColorHexaWithOpacity(null, null, null) + "\";\n";
                        codigo += "\t\t\t\t\t\t" + Name.Text + ".set_IsChecked(document.getElementById(\"" + Name.Text + "\").checked);\n";
                        codigo += "\n\t\t\t\t\t\tDirectWriteTag(\"" + toggleTag + "\"," + 0 + ",\"0\");\n\t\t\t\t\t}\n\t\t\t\t});";
                        codigo += "\n\t\t\t});\n\n";
                    }

                    // When the tag expression refers to tags, Expr_..._Tag sets the checked state
                    // from the tag value using JavaScript truthiness. For example, 0 or undefined
                    // unchecks the button and 1 checks it.
                    if (ButtonToggleButton.Tag != null)
                    {
                        ParentDocument.Parse(ButtonToggleButton.Tag.Expression, out string buttonTagExpression, false, false);

                        if (buttonTagExpression != "")
                        {
                            string tagFunction = "Expr_" + idName + "_Tag";
                            codigo += "\t\t\tfunction " + tagFunction + "()\n\t\t\t{";
                            codigo += "\n\t\t\t\tlet checked = new Boolean(ScriptTagValues[GetKey(\"" + buttonTagExpression.TrimEnd('$') + "\")]) == true;";
                            codigo += "\n\t\t\t\t" + idName + ".set_IsChecked(checked);";
                            codigo += "\n\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(tagFunction + "$" + buttonTagExpression) + "');\n";
                        }
                    }
                }

                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                    codigo += HTMLToolTipCode;

                // Collects the names of functions registered by the GetHTMLDynamicExpressions
                // calls below. Each of them is called once at document ready to apply the starting
                // colours.
                List<string> LogExpres = new List<string>();

                // The dynamic background, mouse-over and pressed colours are stored in the same
                // globals the mouse functions read. Because of that, the hover and press looks
                // follow the current dynamic colours.
                string backgroundCode = Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref LogExpres, null, false, "", "", Name.Text + ".CurrentBackground", "");
                // For a toggle button, each jQuery line that colours the input is followed by an
                // identical line that colours the "lbl" label.
                if (ButtonToggleButton.ToggleButton.Value && Background.IsDynamic)
                {
                    string buttonCss = "$('#" + Name.Text + "').css(\"background\", c[i] );";
                    string labelCss = "$('#lbl" + Name.Text + "').css(\"background\", c[i] );";
                    backgroundCode = backgroundCode.Replace(buttonCss, buttonCss + "\n\t\t\t\t\t\t\t\t" + labelCss);
                }

                codigo += "\n" + backgroundCode;
                codigo += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref LogExpres, null, false, "", "", "", "");
                codigo += BorderBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "border-color", ref LogExpres, null, false, "", "", "", "");
                codigo += MouseOverBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "mouseOverBackground", ref LogExpres, null, false, "", "", Name.Text + "CurrentMouseOverBackground", "");
                codigo += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "PressedBackground", ref LogExpres, null, false, "", "", Name.Text + ".CurrentPressedBackground", "");

                string languageCode = HTMLLanguageCode;

                // The shared document-ready block is emitted only when there is something to run:
                // the momentary initial call, the language code, or registered dynamic
                // expressions.
                if (LogExpres.Count > 0 || !string.IsNullOrEmpty(languageCode) || !string.IsNullOrEmpty(momentaryBtn))
                {
                    codigo += "\n\t\t\t$(document).ready(function() {\n";

                    if (!string.IsNullOrEmpty(momentaryBtn))
                        codigo += momentaryBtn;

                    if (!string.IsNullOrEmpty(languageCode))
                        codigo += languageCode;

                    foreach (string s in LogExpres)
                        codigo += "\t\t\t" + s + "();\n";

                    codigo += "\t\t\t});\n";
                }

                // With an e-signature, a click opens ShowEsignWindow, passing the parent name, the
                // id and the "<id>_Click" handler name.
                if (Esign.HasEsign)
                {
                    codigo += "\t\t\t$(document).ready(function() {\n";
                    codigo += "\t\t\t\t$('#" + idName + "').click(function() {\n";
                    codigo += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + idName + "', '" + idName + "_Click');\n";
                    codigo += "\t\t\t\t});\n";
                    codigo += "\t\t\t});\n";
                }

                // A toggle button binds only mouseover and mouseout, on its label. A plain button
                // also binds mouseup and mousedown, on the button itself.
                bool isToggle = ButtonToggleButton.ToggleButton.Value;
                string mouseEvents = "\n\t\t\t\t\t.mouseup(" + idName + "MouseUp)\n\t\t\t\t\t.mousedown(" + idName + "MouseDown)";

                string eventTarget = isToggle ? "lbl" + idName : idName;
                string targetEvents = isToggle ? "" : mouseEvents;

                codigo += "\n" +
                          $"\r\n            $(document).ready(() => {{\r\n                $('#{eventTarget}') {targetEvents}\r\n                    .mouseover({idName}MouseOver)\r\n                    .mouseout({idName}MouseOut);\r\n            }});" +
                          "\n";

                // The returned string is the base output followed by every block appended above,
                // in order.
                return codigo;
            }
        }
    }
}
