/*
 * Builds the JavaScript text that a button adds to the HTML export of its screen, all inside the
 * HTMLExpressions getter. The getter starts from the base class script and adds mouse handlers
 * whose shape depends on the button kind. A toggle button styles a "lbl"-prefixed label and writes
 * 1 or 0 on click; any other button may write a momentary tag and set listed tags on press. It
 * then appends tag-driven parts: a writer for an expression tag, a text refresh function
 * registered through AddExpressionToList, a checked-state sync, dynamic brush functions and an
 * e-signature click hook. Every generated JavaScript name is built from Name.Text, so that text
 * must work inside an identifier; the jQuery wiring of the handlers comes last.
 */
using ConfigSuite.Internationalization;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Kernel.Helpers;
using Graphics.Objects.Properties;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Kernel.Logic;
using Kernel.Tag;
using ConfigSuite;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Point = System.Windows.Point;
using System.Runtime.CompilerServices;

namespace Graphics.Objects
{
    #region GButton

    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Rebuilt from scratch on every read, so each get parses the expression again through
        /// ParentDocument and returns a new string.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                string parsedTags;
                List<string> screenTags;

                // The expression is wrapped as a statement, "var a = <expr>;", before parsing.
                // Later, if tags were found, everything after the first '=' is taken back out as
                // the bare expression. parsedTags receives the '$'-separated tag list and
                // screenTags receives any screen tags found.
                string valueExpression = string.Concat("var a = ", expression.Expression, ";");
                valueExpression = this.ParentDocument.ParseWithScreenTagCalls(valueExpression, out parsedTags, out screenTags, false, false, true).TrimEnd('\n');

                // Generated code is always appended after the base class script, never placed
                // before it.
                string htmlExpressions = base.HTMLExpressions;
                // Declares <Name>CurrentMouseOverBackground. When the mouse-over brush text holds
                // "#00" (a #AARRGGBB color with alpha 00) or ends with ", 0)", the background
                // color is used instead. That way the hover state never shows a fully transparent
                // color.
                htmlExpressions = string.Concat(new string[]
                {
                    htmlExpressions,
                    "\n\t\t\tvar ",
                    Name.Text,
                    "CurrentMouseOverBackground = \"",
                    (MouseOverBrush.SelectedBrush.ToString().Contains("#00") || MouseOverBrush.SelectedBrush.ToString().EndsWith(", 0)"))
                        ? Background.GetSelectedColorHexaWithOpacity()
                        : MouseOverBrush.GetSelectedColorHexaWithOpacity(),
                    "\";"
                });

                // Four tabs: the indentation used for statements inside the generated handler
                // functions.
                string indent = "\t\t\t\t";

                // Saves backgroundSize, backgroundRepeat and backgroundPosition into locals of the
                // generated function. Assigning the CSS background shorthand resets these longhand
                // properties, so they have to be read before the assignment that follows.
                string saveBackgroundStyle = string.Concat(new string[] { "\n", indent, "var size = document.getElementById(\"", Name.Text, "\").style.backgroundSize;\n" });
                saveBackgroundStyle = string.Concat(new string[] { saveBackgroundStyle, indent, "var repeat = document.getElementById(\"", Name.Text, "\").style.backgroundRepeat;\n" });
                saveBackgroundStyle = string.Concat(new string[] { saveBackgroundStyle, indent, "var position = document.getElementById(\"", Name.Text, "\").style.backgroundPosition;\n" });

                // Puts the saved longhand values back, but only when the new background is an
                // image ("url(..."). It uses the size/repeat/position locals, so it must be
                // emitted in the same function and after saveBackgroundStyle.
                string restoreBackgroundStyle = "\n";
                restoreBackgroundStyle = string.Concat(new string[] { restoreBackgroundStyle, indent, "if (document.getElementById(\"", Name.Text, "\").style.background.startsWith(\"url(\")) { \n" });
                restoreBackgroundStyle = string.Concat(new string[] { restoreBackgroundStyle, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.backgroundSize = size;\n" });
                restoreBackgroundStyle = string.Concat(new string[] { restoreBackgroundStyle, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.backgroundRepeat = repeat;\n" });
                restoreBackgroundStyle = string.Concat(new string[] { restoreBackgroundStyle, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.backgroundPosition = position;\n" });
                restoreBackgroundStyle = string.Concat(restoreBackgroundStyle, indent, "}");

                // Stays empty unless a momentary tag is set up. Only when it is filled does it
                // become the initial MomentaryTagChanged(true) call in the document-ready block.
                string momentaryInit = "";

                // Toggle branch. Visual changes go to the label "lbl"+Name instead of the element
                // itself, which the code treats as a checkable input (it reads .checked).
                if (toggleButton.ToggleButton.Value)
                {
                    SolidColorBrush mouseOverSolidBrush = MouseOverBrush.SelectedBrush as SolidColorBrush;
                    // Mouse-over counts as absent only for a SolidColorBrush with alpha 0.
                    // Gradient, image and other brushes always count as present here.
                    bool hasMouseOver = !(mouseOverSolidBrush != null && mouseOverSolidBrush.Color.A == 0);
                    // Picks which JavaScript value the hover assigns: the declared mouse-over
                    // variable, or the object's CurrentBackground when there is no mouse-over
                    // color.
                    string mouseOverBackground = hasMouseOver ? string.Concat(Name.Text, "CurrentMouseOverBackground") : string.Concat(Name.Text, ".CurrentBackground");

                    // InMouseOver is set only when MouseOver gets an event argument. A call with
                    // no argument changes the look without marking the pointer as over the button.
                    string mouseOverFunction = string.Concat("\n\t\t\tvar ", Name.Text, "InMouseOver = false;");
                    mouseOverFunction = string.Concat(mouseOverFunction, "\n\t\t\tfunction ", Name.Text, "MouseOver(e) {\n");
                    // Without a mouse-over color, MouseOver and MouseOut are still emitted as
                    // empty functions, because the jQuery wiring at the end always binds them.
                    if (hasMouseOver)
                    {
                        mouseOverFunction = string.Concat(new string[] { mouseOverFunction, "\t\t\t\tif(e != undefined) \n\t\t\t\t\t", Name.Text, "InMouseOver = true; ", saveBackgroundStyle, "\n" });
                        mouseOverFunction = string.Concat(new string[] { mouseOverFunction, indent, "document.getElementById(\"lbl", Name.Text, "\").style.background = ", mouseOverBackground, ";\n", restoreBackgroundStyle });
                    }
                    mouseOverFunction = string.Concat(mouseOverFunction, "\n", indent, "}");

                    // On mouse-out the label goes back to the pressed background while checked,
                    // otherwise to the normal one, and the hover flag is cleared.
                    string mouseOutFunction = string.Concat("\n\t\t\tfunction ", Name.Text, "MouseOut(e) { ");
                    if (hasMouseOver)
                    {
                        mouseOutFunction = string.Concat(new string[] { mouseOutFunction, saveBackgroundStyle, "\n\t\t\t\tif (document.getElementById(\"", Name.Text, "\").checked)" });
                        mouseOutFunction = string.Concat(new string[] { mouseOutFunction, "\n\t", indent, "document.getElementById(\"lbl", Name.Text, "\").style.background = ", Name.Text, ".CurrentPressedBackground;\n" });
                        mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "else\n\t", indent, "document.getElementById(\"lbl", Name.Text, "\").style.background = ", Name.Text, ".CurrentBackground;\n", restoreBackgroundStyle, "\n" });
                        mouseOutFunction = string.Concat(mouseOutFunction, indent, Name.Text, "InMouseOver = false;");
                    }
                    mouseOutFunction = string.Concat(mouseOutFunction, "\n", indent, "}");

                    htmlExpressions = string.Concat(htmlExpressions, mouseOverFunction, mouseOutFunction);
                }
                else
                {
                    // Non-toggle branch. Here only "#00" marks a transparent mouse-over brush, and
                    // then the normal CurrentBackground is used. A transparent pressed brush falls
                    // back to whichever mouse-over value was chosen.
                    string mouseOverBackground = MouseOverBrush.SelectedBrush.ToString().Contains("#00") ? string.Concat(Name.Text, ".CurrentBackground") : string.Concat(Name.Text, "CurrentMouseOverBackground");
                    string pressedBackground = PressedBrush.SelectedBrush.ToString().Contains("#00") ? mouseOverBackground : string.Concat(Name.Text, ".CurrentPressedBackground");
                    // writePressed is appended at the end of MouseDown. mouseReleaseScript is
                    // prefixed to both MouseUp and MouseOut. Its default declares
                    // isMomentaryPressed = false so that MouseOut's later test always has a
                    // defined variable.
                    string writePressed = "";
                    string mouseReleaseScript = "var isMomentaryPressed = false;";

                    if (momentaryButton.MomentaryButton.Value)
                    {
                        // Tag forms: '#' is a screen tag resolved at run time, and '@' is a direct
                        // tag name turned into a quoted literal. For example, "@Run" becomes
                        // "'Run'", and "#Motor" becomes GetTagFromScreenTag('<FormatScreenTag
                        // result>'). Any other text is used as written.
                        string momentaryTag = momentaryButton.Tag.Expr;

                        if (!string.IsNullOrEmpty(momentaryTag))
                        {
                            if (momentaryTag.StartsWith('#'))
                            {
                                string screenTag = FormatScreenTag(momentaryButton.Tag.Expression.Substring(1));
                                momentaryTag = string.Concat("GetTagFromScreenTag('", screenTag, "')");
                            }
                            else if (momentaryTag.StartsWith('@'))
                            {
                                momentaryTag = string.Concat("'", momentaryTag.Substring(1), "'");
                            }

                            // Literal pressed and not-pressed values are typed in the current
                            // culture. With a "," separator they are rewritten with "." so
                            // JavaScript reads them as numbers: "1,5" becomes "1.5". Values
                            // starting with '@' are never rewritten.
                            string decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                            string pressedValue = momentaryButton.Pressed.Expression;
                            // A '@' value reads another tag at run time. For example, "@SetPoint"
                            // becomes ScriptTagValues[GetKey('SetPoint')].
                            if (pressedValue.StartsWith('@'))
                            {
                                pressedValue = pressedValue.Substring(1);
                                pressedValue = string.Concat("ScriptTagValues[GetKey('", pressedValue, "')]");
                            }
                            else if (decimalSeparator == ",")
                            {
                                pressedValue = pressedValue.Replace(decimalSeparator, ".");
                            }

                            string notPressedValue = momentaryButton.NotPressed.Expression;
                            if (notPressedValue.StartsWith('@'))
                            {
                                notPressedValue = notPressedValue.Substring(1);
                                notPressedValue = string.Concat("ScriptTagValues[GetKey('", notPressedValue, "')]");
                            }
                            else if (decimalSeparator == ",")
                            {
                                notPressedValue = notPressedValue.Replace(decimalSeparator, ".");
                            }

                            // The pressed value is written on the left button (button 0) or when
                            // MouseDown is called with no event. The key gets the ";0" suffix,
                            // which is the same index form that the expression-tag code below
                            // parses after the last ';'.
                            if (!string.IsNullOrEmpty(pressedValue))
                            {
                                writePressed = string.Concat(new string[] { "\n\t\t\t\tif(e == undefined || e.button == 0) WriteScriptTag(", momentaryTag, " + ';0',", pressedValue, ");" });
                            }

                            // Release logic runs only if this button recorded a real mouse down.
                            // It writes the not-pressed value and clears InMouseDown, so a second
                            // MouseUp or MouseOut does not write again.
                            if (!string.IsNullOrEmpty(notPressedValue))
                            {
                                mouseReleaseScript = string.Concat("\n\t\t\t\tif(", Name.Text, "InMouseDown &&  (e == undefined || e.button == 0)) { \n");
                                mouseReleaseScript = string.Concat(new string[] { mouseReleaseScript, "\t\t\t\t\tWriteScriptTag(", momentaryTag, " + ';0',", notPressedValue, ");", Name.Text, "InMouseDown = false;\n\t\t\t\t}\n" });
                                if (!string.IsNullOrEmpty(pressedValue))
                                {
                                    // isMomentaryPressed compares the values as strings, so a
                                    // numeric 1 and the text "1" count as equal. MouseOut uses
                                    // this result to keep the pressed look while the tag still
                                    // holds the pressed value.
                                    mouseReleaseScript = string.Concat(mouseReleaseScript, "\t\t\t\tvar tagPressed = ", pressedValue, ";\n");
                                    mouseReleaseScript = string.Concat(mouseReleaseScript, "\t\t\t\tvar isMomentaryPressed = ScriptTagValues[GetKey(", momentaryTag, ")].toString() == tagPressed.toString();\n\t\t\t\t");
                                }
                                else
                                {
                                    // With no pressed value the button can never look momentarily
                                    // pressed after release.
                                    mouseReleaseScript += "\t\t\t\tvar isMomentaryPressed = false;\n\t\t\t\t";
                                }
                            }

                            // Two functions are generated. The parameterless Expr_ wrapper,
                            // registered with AddExpressionToList below, calls the worker with
                            // loading = false. The document-ready block calls the worker once with
                            // loading = true.
                            string momentaryFunctions = string.Concat("\n\t\t\tfunction Expr_", Name.Text, "_MomentaryTagChanged() {\n");
                            momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t", Name.Text, "_MomentaryTagChanged(false);\n");
                            momentaryFunctions += "\t\t\t}\n";
                            momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\tfunction ", Name.Text, "_MomentaryTagChanged(loading) {\n");

                            // Returns early while the tag has no value yet. When the tag equals
                            // the pressed value, the button acts as pressed: it starts the repeat
                            // script, runs the MouseDown script and updates the visuals.
                            if (!string.IsNullOrEmpty(pressedValue))
                            {
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\tvar tagPressed = ", pressedValue, ";\n");
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\tif(ScriptTagValues[GetKey(", momentaryTag, ")] == undefined)\n");
                                momentaryFunctions += "\t\t\t\t\treturn;\n";
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\tif(ScriptTagValues[GetKey(", momentaryTag, ")].toString() == tagPressed.toString()) {\n");

                                // The mouse-while code is included only for the "Script" button
                                // type. A script with errors is replaced by a console.log of the
                                // localized error text; otherwise its JavaScript is looked up by
                                // the converted function name.
                                if (MouseWhile.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    string whileCode = MouseWhile.HasError
                                        ? string.Concat("console.log(\"", StringTable.HtmlScriptError, "\");\n")
                                        : this.ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseWhile.FunctionName));

                                    // Any running interval is cleared before a new one starts, so
                                    // repeated pressed-value updates keep at most one 300 ms
                                    // repeat timer per button.
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\tif (timeout", Name.Text, " != undefined) {\n");
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\tclearInterval(timeout", Name.Text, ");\n");
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\ttimeout", Name.Text, "= undefined;\n");
                                    momentaryFunctions += "\t\t\t\t\t}\n";
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\tif (timeout", Name.Text, " == undefined) {\n");
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\ttimeout", Name.Text, " = setInterval(function() {\n");
                                    // The fetched code is stripped of leading whitespace and
                                    // re-indented to sit inside the setInterval callback.
                                    momentaryFunctions += this.ParentDocument.MakeLeftIdentation(whileCode.TrimStart(), "\t\t\t\t\t\t\t");
                                    momentaryFunctions += "\t\t\t\t\t\t}, 300);\n";
                                    momentaryFunctions += "\t\t\t\t\t}\n";
                                }

                                if (MouseDown.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    // Runs the generated MouseDown script with true, again only
                                    // for the "Script" button type.
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t", Name.Text, "_MouseDown(true);\n");
                                }
                                // Called with no event, so InMouseDown stays false. Because e is
                                // undefined, the writePressed line and any set-tag assignments
                                // inside MouseDown still run.
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t", Name.Text, "MouseDown();\n");
                                momentaryFunctions += "\t\t\t\t}\n";
                            }

                            // Skipped while loading, so the first sync on page load never runs
                            // MouseUp code or release visuals. On the not-pressed value it stops
                            // the repeat timer, runs the MouseUp script and calls MouseOut() with
                            // no event.
                            if (!string.IsNullOrEmpty(notPressedValue))
                            {
                                momentaryFunctions += "\t\t\t\tif(!loading) {\n";
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\tvar tagNotPressed = ", notPressedValue, ";\n");
                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\tif(ScriptTagValues[GetKey(", momentaryTag, ")].toString() == tagNotPressed.toString()) {\n");

                                if (MouseWhile.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\tif (timeout", Name.Text, " != undefined) {\n");
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\t\tclearInterval(timeout", Name.Text, ");\n");
                                    momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\t\ttimeout", Name.Text, "= undefined;\n");
                                    momentaryFunctions += "\t\t\t\t\t\t}\n";
                                }

                                if (MouseUp.HasCode && ButtonAction.ButtonType.SelectedValue == "Script")
                                {
                                    string mouseUpCode = MouseUp.HasError
                                        ? string.Concat("console.log(\"", StringTable.HtmlScriptError, "\");\n")
                                        : this.ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseUp.FunctionName));

                                    // The MouseUp script is inlined here, re-indented to the depth
                                    // of the not-pressed branch, instead of being called by name.
                                    momentaryFunctions += this.ParentDocument.MakeLeftIdentation(mouseUpCode.TrimStart(), "\t\t\t\t\t\t");
                                }

                                momentaryFunctions = string.Concat(momentaryFunctions, "\t\t\t\t\t\t", Name.Text, "MouseOut();\n");
                                momentaryFunctions += "\t\t\t\t\t}\n";
                                momentaryFunctions += "\t\t\t\t}\n";
                            }

                            momentaryFunctions += "\t\t\t}\n";

                            // The registration key is rebuilt from the raw tag text. A screen tag
                            // keeps its name after '#' and gets a "#" suffix. A '@' tag loses the
                            // quotes added above and gets ";0". For example, "@Run" gives
                            // "Expr_<Name>_MomentaryTagChanged$Run;0".
                            bool isScreenTag = false;
                            if (momentaryButton.Tag.Expr.StartsWith('#'))
                            {
                                momentaryTag = momentaryButton.Tag.Expression.Substring(1);
                                isScreenTag = true;
                            }

                            string expressionTag = momentaryTag;
                            if (expressionTag.StartsWith("'"))
                            {
                                expressionTag = expressionTag.Substring(1);
                            }
                            if (expressionTag.EndsWith("'"))
                            {
                                expressionTag = expressionTag.Substring(0, expressionTag.Length - 1);
                            }

                            momentaryFunctions = string.Concat(new string[]
                            {
                                momentaryFunctions,
                                "\t\t\tAddExpressionToList('Expr_",
                                Name.Text,
                                "_MomentaryTagChanged$",
                                expressionTag,
                                isScreenTag ? "#" : ";0",
                                "', true);\n"
                            });

                            htmlExpressions += momentaryFunctions;
                            // Set only in this branch, that is, for a momentary button with a
                            // non-empty tag.
                            momentaryInit = string.Concat("\t\t\t", Name.Text, "_MomentaryTagChanged(true);\n");
                        }
                    }

                    // Both flags are page-level variables per button, read by the other handlers.
                    // Unlike the toggle branch, these handlers style the element itself instead of
                    // a label.
                    string mouseOverFunction = string.Concat("\n\t\t\tvar ", Name.Text, "InMouseDown = false;\n");
                    mouseOverFunction = string.Concat(mouseOverFunction, "\t\t\tvar ", Name.Text, "InMouseOver = false;\n");
                    mouseOverFunction = string.Concat(mouseOverFunction, "\t\t\tfunction ", Name.Text, "MouseOver() {\n");
                    mouseOverFunction = string.Concat(mouseOverFunction, indent, Name.Text, "InMouseOver = true;");
                    mouseOverFunction = string.Concat(new string[] { mouseOverFunction, saveBackgroundStyle, "\n", indent, "document.getElementById(\"", Name.Text, "\").style.background = ", mouseOverBackground, ";\n" });
                    // For an image mouse-over brush, BuildButtonStyleScript emits the style lines
                    // from the mouse-over variable instead of restoring the saved longhand values.
                    if (MouseOverBrush.SelectedBrush is ImageBrush)
                    {
                        mouseOverFunction += BuildButtonStyleScript(indent, string.Concat(Name.Text, "CurrentMouseOverBackground"));
                    }
                    else
                    {
                        mouseOverFunction += restoreBackgroundStyle;
                    }
                    mouseOverFunction += "\n\t\t\t}\n";

                    // InMouseDown is set only for a real event, which is what lets MouseUp and
                    // MouseOut later tell a user press from a call made by the momentary tag sync.
                    string mouseDownFunction = string.Concat(new string[]
                    {
                        "\n\t\t\tfunction ",
                        Name.Text,
                        "MouseDown(e) {\n",
                        indent,
                        "if(e != undefined) ",
                        Name.Text,
                        "InMouseDown = true;",
                        saveBackgroundStyle,
                        "\n",
                        indent,
                        "document.getElementById(\"",
                        Name.Text,
                        "\").style.background = ",
                        pressedBackground,
                        ";\n"
                    });
                    if (PressedBrush.SelectedBrush is ImageBrush)
                    {
                        mouseDownFunction += BuildButtonStyleScript(indent, string.Concat(Name.Text, ".CurrentPressedBackground"));
                    }
                    else
                    {
                        // The non-image path restores the saved longhand values before the pressed
                        // border width is applied.
                        mouseDownFunction = string.Concat(mouseDownFunction, restoreBackgroundStyle, "\n\t\t\t\t\t\t\t\t\t\t\t");
                    }
                    mouseDownFunction = string.Concat(new string[] { mouseDownFunction, "\n", indent, "document.getElementById(\"", Name.Text, "\").style.borderWidth = ", Name.Text, ".BorderThicknessPressed;" });

                    // Each listed tag with a non-empty name is assigned its value in
                    // ScriptTagValues and sent with UpdateTagsInServer on every MouseDown call.
                    // The key is the tag with spaces and '@' removed, uppercased, plus ";0": "
                    // @motor speed" becomes "MOTORSPEED;0".
                    foreach (TagToSet tagToSet in setTags.TagsAndValues)
                    {
                        if (string.IsNullOrEmpty(tagToSet.Tag))
                        {
                            continue;
                        }

                        string codeValue = tagToSet.GetCodeValue();
                        if (codeValue.StartsWith("@"))
                        {
                            // A value starting with '@' reads another tag with the same key form:
                            // "@Level" becomes ScriptTagValues[GetKey("LEVEL;0")].
                            codeValue = string.Format("ScriptTagValues[GetKey(\"{0};0\")]", codeValue.Trim().Replace(" ", "").Replace("@", "").ToUpper());
                        }

                        string tagKey = tagToSet.Tag.Replace(" ", "").Replace("@", "").ToUpper();
                        mouseDownFunction = string.Concat(new string[]
                        {
                            mouseDownFunction,
                            "\n\t\t\t\t\t\t\t\t\t\t\tScriptTagValues[GetKey(\"",
                            tagKey,
                            ";0\")] = ",
                            codeValue,
                            "; UpdateTagsInServer(GetKey(\"",
                            tagKey,
                            ";0\"));"
                        });
                    }

                    // writePressed comes after the set-tag assignments, so the momentary write
                    // happens last in MouseDown.
                    mouseDownFunction = string.Concat(new string[] { mouseDownFunction, writePressed, "\n", indent, "}\n" });

                    // The release script runs before any visuals, so the not-pressed value is
                    // written and isMomentaryPressed is known before styling. Since the pointer is
                    // still over the button, the mouse-over background is used.
                    string mouseUpFunction = string.Concat(new string[]
                    {
                        "\n\t\t\tfunction ",
                        Name.Text,
                        "MouseUp(e) { ",
                        mouseReleaseScript,
                        saveBackgroundStyle,
                        "\n",
                        indent,
                        "document.getElementById(\"",
                        Name.Text,
                        "\").style.background = ",
                        mouseOverBackground,
                        ";"
                    });
                    if (MouseOverBrush.SelectedBrush is ImageBrush)
                    {
                        mouseUpFunction += BuildButtonStyleScript(indent, string.Concat(Name.Text, "CurrentMouseOverBackground"));
                    }
                    else
                    {
                        mouseUpFunction = string.Concat(mouseUpFunction, restoreBackgroundStyle, "\n\t\t\t\t\t\t\t\t\t\t\t");
                    }
                    mouseUpFunction = string.Concat(new string[] { mouseUpFunction, "\n", indent, "document.getElementById(\"", Name.Text, "\").style.borderWidth = ", Name.Text, ".BorderThickness;" });
                    mouseUpFunction += "\n\t\t\t}\n";

                    // Background choice: pressed look while the momentary tag still holds the
                    // pressed value; hover look when called without an event (e == null also
                    // matches undefined) while the pointer is over; normal look otherwise.
                    string mouseOutFunction = string.Concat(new string[] { "\n\t\t\tfunction ", Name.Text, "MouseOut(e) { ", mouseReleaseScript, saveBackgroundStyle, "\n" });
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, "if(isMomentaryPressed)\n");
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.background = ", Name.Text, ".CurrentPressedBackground;\n" });
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "else if(e == null && ", Name.Text, "InMouseOver)\n" });
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.background = ", Name.Text, "CurrentMouseOverBackground;\n" });
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, "else\n");
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.background = ", Name.Text, ".CurrentBackground;\n" });
                    // An image normal background gets its style lines from BuildButtonStyleScript;
                    // any other brush restores the saved longhand values.
                    if (Background.SelectedBrush is ImageBrush)
                    {
                        mouseOutFunction += BuildButtonStyleScript(indent, string.Concat(Name.Text, ".CurrentBackground"));
                    }
                    else
                    {
                        mouseOutFunction = string.Concat(mouseOutFunction, indent, restoreBackgroundStyle, "\n");
                    }
                    // The border width follows the same pressed test as the background, so a
                    // momentary button keeps a pressed border after the pointer leaves.
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, "if(isMomentaryPressed)\n");
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.borderWidth = ", Name.Text, ".BorderThicknessPressed;\n" });
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, "else\n");
                    mouseOutFunction = string.Concat(new string[] { mouseOutFunction, indent, "\tdocument.getElementById(\"", Name.Text, "\").style.borderWidth = ", Name.Text, ".BorderThickness;\n" });
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, Name.Text, "InMouseOver = false;\n");
                    mouseOutFunction = string.Concat(mouseOutFunction, indent, "}");

                    htmlExpressions = string.Concat(new string[] { htmlExpressions, mouseOverFunction, mouseDownFunction, mouseUpFunction, mouseOutFunction });
                }

                // Runs only when the expression was parsed and refers to a tag through '#' or '@'.
                if (expression.LogicalExpr != null && (Expression.Expression.Contains('#') || Expression.Expression.Contains('@')))
                {
                    if (Expression.AssignValueToFirstTag)
                    {
                        // A screen-tag expression gets writeScriptTagExpr, which writes the
                        // object's 'Value' through WriteScreenTag with the screen tag's property
                        // info.
                        if (Expression.Expression.StartsWith("#"))
                        {
                            string screenTag = FormatScreenTag(Expression.Expression.Substring(1));

                            htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t", Name.Text, ".writeScriptTagExpr = function() {\n");
                            htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\tWriteScreenTag(GetTagFromScreenTag('", screenTag, "'), GetScreenTagPropertyInfo('", screenTag, "'), '", Name.Text, "', 'Value');\n" });
                            htmlExpressions += "\t\t\t}\n";
                        }
                        else
                        {
                            // parsedTags is a '$'-separated list ending in '$', and the last entry
                            // is taken. For "Area/Level;0$Area/Temp;2$", that entry is
                            // "Area/Temp;2": index 2, tag path "Area/Temp", and "Temp" is looked
                            // up. int.Parse throws if the text after the last ';' is not an
                            // integer.
                            string[] tagParts = parsedTags.TrimEnd('$').Split('$');
                            string firstTag = tagParts[tagParts.Length - 1];
                            int tagIndex = int.Parse(firstTag.Substring(firstTag.LastIndexOf(";") + 1));
                            firstTag = firstTag.Substring(0, firstTag.LastIndexOf(";"));

                            ITag tag = TagManager.GetITag(firstTag.Substring(firstTag.LastIndexOf("/") + 1));
                            // The writer is emitted only for a known tag whose type is not String;
                            // otherwise no writeScriptTagExpr is defined.
                            if (tag != null && tag.Type != EnumTagType.String)
                            {
                                htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t", Name.Text, ".writeScriptTagExpr = function() {\n");
                                htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\tWriteTag(\"", firstTag, "\", ", tagIndex.ToString(), ", \"", Name.Text, "\", \"Value\");\n" });
                                htmlExpressions += "\t\t\t}\n";
                            }
                        }
                    }
                    else
                    {
                        // Sets a page-level flag on the object telling the runtime not to write
                        // back to the first tag.
                        htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t", Name.Text, ".AssignValueToFirstTag = false;\n");
                    }
                }

                // The text refresh function exists only when the expression referenced at least
                // one tag. Without tags the button text is never updated at run time.
                if (parsedTags != "")
                {
                    string textIndent = "";
                    valueExpression = valueExpression.Substring(valueExpression.IndexOf('=') + 1).Trim().TrimEnd(';');
                    // ValueWithLowQuality receives both the bare expression and the tag list, so
                    // the runtime can check those tags when it computes the displayed value.
                    valueExpression = $"ValueWithLowQuality({valueExpression}, '{parsedTags}')";

                    string textFunctionName = string.Concat("Expr_", Name.Text, "_Text");
                    htmlExpressions = string.Concat(htmlExpressions, "\t\t\tfunction ", textFunctionName, "()\n\t\t\t{\n");
                    // The screen-tag check code goes at the start of the function body, and the
                    // text line gets one more tab whenever screen tags were found.
                    htmlExpressions += this.ParentDocument.VerifyHTMLScreenTags(screenTags.ToArray(), "\t\t\t\t");

                    if (screenTags.Count > 0)
                    {
                        textIndent = "\t";
                    }

                    string textExpression = valueExpression;
                    // Float tags are formatted with NumberOfDecimals and Integer tags with the
                    // integer formatter; any other type is shown as the raw expression result.
                    if (GetTagType(Expression.Expression) == "Float")
                    {
                        textExpression = ParseTagFloatHtml(textExpression, NumberOfDecimals.Value);
                    }
                    else if (GetTagType(Expression.Expression) == "Integer")
                    {
                        textExpression = ParseTagIntHtml(textExpression);
                    }

                    // A toggle shows its text on the label and any other button on the element,
                    // matching where each branch puts its styling.
                    htmlExpressions = string.Concat(new string[]
                    {
                        htmlExpressions,
                        textIndent,
                        "\t\t\t\tdocument.getElementById(\"",
                        toggleButton.ToggleButton.Value ? string.Concat("lbl", Name.Text) : Name.Text,
                        "\").textContent = (",
                        textExpression,
                        ").toString();"
                    });

                    string textExpressionTags = string.Concat(textFunctionName, "$", parsedTags);
                    // The tag list is prefixed with the function name and passed through
                    // ParseAddExpressionTags before registration.
                    htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t}\n\t\t\tAddExpressionToList('", this.ParentDocument.ParseAddExpressionTags(textExpressionTags), "');\n");
                }

                if (toggleButton.ToggleButton.Value)
                {
                    // jQuery UI's .button() turns the element into a styled toggle, and its click
                    // handlers below write "1" when checked and "0" when unchecked.
                    htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t$(function() { $(\"#", Name.Text, "\").button(); });\n");

                    // A missing tag gives an empty string, which then goes down the non-screen
                    // path.
                    string toggleTag = toggleButton.Tag != null ? toggleButton.Tag.Expression : "";

                    // The screen-tag form writes through DirectWriteScreenTag. After either state,
                    // the label background is reset only when the pointer is not over it, and the
                    // border color is always reset.
                    if (toggleTag.StartsWith("#"))
                    {
                        string screenTag = FormatScreenTag(toggleTag.Substring(1));

                        htmlExpressions += "\t\t\t$(document).ready(function()\n\t\t\t{\n";
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t$(\"#", Name.Text, "\").click(function()\n");
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t{\n\t\t\t\t\tif (document.getElementById(\"", Name.Text, "\").checked)\n\t\t\t\t\t{\n");
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t", Name.Text, ".set_IsChecked(document.getElementById(\"", Name.Text, "\").checked);" });
                        htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('", screenTag, "'),0,\"1\");\n");
                        htmlExpressions += "\t\t\t\t\t}\n";
                        htmlExpressions += "\t\t\t\t\telse\n";
                        htmlExpressions += "\t\t\t\t\t{\n";
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t", Name.Text, ".set_IsChecked(document.getElementById(\"", Name.Text, "\").checked);\n" });
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('", screenTag, "'),0,\"0\");");
                        htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\t\t}\n\t\t\t\t\tif(!", Name.Text, "InMouseOver)");
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t\tdocument.getElementById(\"lbl", Name.Text, "\").style.background =\"", Background.GetSelectedColorHexaWithOpacity(), "\";\n" });
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\tdocument.getElementById(\"lbl", Name.Text, "\").style.borderColor = \"", BorderBrush.GetSelectedColorHexaWithoutOpacity(), "\";\n\t\t\t\t});" });
                        htmlExpressions += "\n\t\t\t});\n\n";
                    }
                    else
                    {
                        // When the runtime tag is found, everything after the first '/' is
                        // kept. "A/B/C" gives "B/C".
                        ITag runtimeTag = TagManager.GetRuntimeTagFromTagName(toggleTag) as ITag;
                        // If no runtime tag is found, the tag text is written to DirectWriteTag as
                        // typed.
                        if (runtimeTag != null)
                        {
                            toggleTag = runtimeTag.Name.ValueString;
                            if (toggleTag.Contains('/'))
                            {
                                toggleTag = toggleTag.Substring(toggleTag.IndexOf('/') + 1);
                            }
                        }

                        // In this form the hover test and the background reset happen only in the
                        // unchecked branch, before set_IsChecked, and the border color is not
                        // touched.
                        htmlExpressions += "\t\t\t$(document).ready(function()\n\t\t\t{\n";
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t$(\"#", Name.Text, "\").click(function()\n");
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t{\n\t\t\t\t\tif (document.getElementById(\"", Name.Text, "\").checked)\n\t\t\t\t\t{\n");
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t", Name.Text, ".set_IsChecked(document.getElementById(\"", Name.Text, "\").checked);" });
                        htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\t\t\tDirectWriteTag(\"", toggleTag, "\",0,\"1\");\n");
                        htmlExpressions += "\t\t\t\t\t}\n\t\t\t\t\telse\t\t\t\t\t\n\t\t\t\t\t{\n";
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t\t\t\tif(!", Name.Text, "InMouseOver)\n");
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t\tdocument.getElementById(\"lbl", Name.Text, "\").style.background =\"", Background.GetSelectedColorHexaWithOpacity(), "\";\n" });
                        htmlExpressions = string.Concat(new string[] { htmlExpressions, "\t\t\t\t\t\t", Name.Text, ".set_IsChecked(document.getElementById(\"", Name.Text, "\").checked);\n" });
                        htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\t\t\tDirectWriteTag(\"", toggleTag, "\",0,\"0\");\n\t\t\t\t\t}\n\t\t\t\t});");
                        htmlExpressions += "\n\t\t\t});\n\n";
                    }

                    if (this.ButtonToggleButton.Tag != null)
                    {
                        // The tag expression is parsed into a '$'-terminated key list. An empty
                        // result means there is no tag to follow, and no sync function is emitted.
                        this.ParentDocument.Parse(this.ButtonToggleButton.Tag.Expression, out string text, false, false);

                        if (text != "")
                        {
                            string tagFunctionName = string.Concat("Expr_", Name.Text, "_Tag");

                            htmlExpressions = string.Concat(htmlExpressions, "\t\t\tfunction ", tagFunctionName, "()\n\t\t\t{");
                            // Checked follows JavaScript truthiness of the stored value: the
                            // Boolean object is compared by its primitive value, so 0 gives false
                            // and 1 gives true.
                            htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\tlet checked = new Boolean(ScriptTagValues[GetKey(\"", text.TrimEnd('$'), "\")]) == true;");
                            htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t\t", Name.Text, ".set_IsChecked(checked);");
                            // Registration keeps the trailing '$' text, while the key read above
                            // has it trimmed.
                            htmlExpressions = string.Concat(htmlExpressions, "\n\t\t\t}\n\t\t\tAddExpressionToList('", this.ParentDocument.ParseAddExpressionTags(string.Concat(tagFunctionName, "$", text)), "');\n");
                        }
                    }
                }

                // Tooltip code is added only when the tooltip expression depends on tags; a static
                // tooltip needs no script.
                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                {
                    htmlExpressions += HTMLToolTipCode;
                }

                // Collects the names of functions emitted by each brush's dynamic expressions, so
                // every one can be called once from the document-ready block below.
                List<string> dynamicFunctions = new List<string>();

                // The background dynamics keep the current value in <Name>.CurrentBackground, the
                // same variable the mouse handlers above restore from.
                string backgroundExpressions = Background.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "background", ref dynamicFunctions, null, false, "", "", string.Concat(Name.Text, ".CurrentBackground"), "");

                // A toggle shows its background on the label, so each generated background
                // statement is duplicated for "lbl"+Name. This depends on the exact emitted text;
                // if it differs, Replace changes nothing.
                if (ButtonToggleButton.ToggleButton.Value && Background.IsDynamic)
                {
                    string buttonBackground = string.Concat("$('#", Name.Text, "').css(\"background\", c[i] );");
                    string labelBackground = string.Concat("$('#lbl", Name.Text, "').css(\"background\", c[i] );");
                    backgroundExpressions = backgroundExpressions.Replace(buttonBackground, string.Concat(buttonBackground, "\n\t\t\t\t\t\t\t\t", labelBackground));
                }

                htmlExpressions = string.Concat(htmlExpressions, "\n", backgroundExpressions);
                htmlExpressions += Foreground.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "color", ref dynamicFunctions, null, false, "", "", "", "");
                htmlExpressions += BorderBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "border-color", ref dynamicFunctions, null, false, "", "", "", "");
                // The mouse-over and pressed brushes feed the same variables that the handlers
                // read, so dynamic colors take effect on the next hover or press.
                htmlExpressions += MouseOverBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "mouseOverBackground", ref dynamicFunctions, null, false, "", "", string.Concat(Name.Text, "CurrentMouseOverBackground"), "");
                htmlExpressions += PressedBrush.GetHTMLDynamicExpressions(ParentDocument, Name.Text, "PressedBackground", ref dynamicFunctions, null, false, "", "", string.Concat(Name.Text, ".CurrentPressedBackground"), "");

                string languageCode = HTMLLanguageCode;

                // One ready block is emitted only when there is something to run. The order inside
                // is: momentary initial sync, language code, then each dynamic function.
                if (dynamicFunctions.Count > 0 || !string.IsNullOrEmpty(languageCode) || !string.IsNullOrEmpty(momentaryInit))
                {
                    htmlExpressions += "\n\t\t\t$(document).ready(function() {\n";

                    if (!string.IsNullOrEmpty(momentaryInit))
                    {
                        htmlExpressions += momentaryInit;
                    }

                    if (!string.IsNullOrEmpty(languageCode))
                    {
                        htmlExpressions += languageCode;
                    }

                    foreach (string dynamicFunction in dynamicFunctions)
                    {
                        htmlExpressions = string.Concat(htmlExpressions, "\t\t\t", dynamicFunction, "();\n");
                    }

                    htmlExpressions += "\t\t\t});\n";
                }

                // With an e-signature, each click opens ShowEsignWindow with the parent name, the
                // button name and the name of the click function to run afterwards.
                if (Esign.HasEsign)
                {
                    htmlExpressions += "\t\t\t$(document).ready(function() {\n";
                    htmlExpressions += "\t\t\t\t$('#" + Name.Text + "').click(function() {\n";
                    htmlExpressions = string.Concat(new string[]
                    {
                        htmlExpressions,
                        "\t\t\t\t\tShowEsignWindow('",
                        ParentName,
                        "','",
                        Name.Text,
                        "', '",
                        Name.Text,
                        "_Click');\n"
                    });
                    htmlExpressions += "\t\t\t\t});\n";
                    htmlExpressions += "\t\t\t});\n";
                }

                // Final wiring: a normal button binds mouseup, mousedown, mouseover and mouseout
                // on the element itself. A toggle binds only mouseover and mouseout, on its label,
                // so pressing a toggle never runs a MouseUp or MouseDown handler.
                bool isToggle = ButtonToggleButton.ToggleButton.Value;
                string mouseHandlers = string.Concat(new string[] { "\n\t\t\t\t\t.mouseup(", Name.Text, "MouseUp)\n\t\t\t\t\t.mousedown(", Name.Text, "MouseDown)" });
                string targetId = !isToggle ? Name.Text : string.Concat("lbl", Name.Text);
                string targetHandlers = !isToggle ? mouseHandlers : "";

                htmlExpressions = string.Concat(htmlExpressions, "\n", $"\r\n            $(document).ready(() => {{\r\n                $('#{targetId}') {targetHandlers}\r\n                    .mouseover({Name.Text}MouseOver)\r\n                    .mouseout({Name.Text}MouseOut);\r\n            }});", "\n");

                // The string is not cached; the next read of the property builds it again.
                return htmlExpressions;
            }
        }
    }

    #endregion GButton
}
