/*
 * Generates the browser JavaScript for an object's mouse events, returned by the HTMLLogics
 * getter. It can emit a mousedown binding with named MouseDown and MouseRightDown functions, a
 * mouseup binding, and a MouseDoubleClick function, each only when the object's event code or
 * project settings call for it. Local helpers fetch each event's translated code from the parent
 * document, register keyboard shortcuts, route e-signature buttons to the signature window and
 * choose the element selector. The blocks share the key timer variable: mousedown starts the
 * MouseWhile interval and mouseup clears it. A mousedown click counter calls the double-click
 * function, and the joined text then passes through two document-level rewrites.
 */
namespace Graphics.Objects;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

public abstract partial class AbstractGObjectWithAction : AbstractGObject
{
    public override string HTMLLogics
    {
        get
        {
            // JavaScript variable name for the MouseWhile interval handle, for example
            // "timeoutBtn1" for an object named Btn1. Both the mousedown and mouseup blocks
            // declare it with var, so either block still works when emitted alone.
            string key = $"timeout{Name.Text}";
            string mouseDownScript = "";
            string mouseUpScript = "";
            string doubleClickScript = "";
            string code = "";
            int num = 0;
            // For a button whose type is "Action", EventCode returns an empty string, so no user
            // event code is emitted for any of its events.
            bool flag = this is GButton actionButton && actionButton.ButtonAction.ButtonType.SelectedValue == "Action";
            // With an e-signature, mouse buttons open the signature window instead of calling the
            // handlers directly. Mouse-up gets only a binding that stops the MouseWhile timer, so
            // the signed event is expected to drive the handler afterwards.
            bool hasEsign = this is GButton esignButton && esignButton.Esign.HasEsign;
            // Placed right after each generated enabled/CanExecuteLogic test as its body: when the
            // test fails, the browser default and bubbling are cancelled and the handler returns.
            const string preventBlock = "\t\t\t\t{\n\t\t\t\t\tevent.preventDefault();\n\t\t\t\t\tevent.stopPropagation();\n\t\t\t\t\treturn;\n\t\t\t\t}\n\n";
            // Prefix of child-item calls in the translated MouseUp code; the mouseup branch turns
            // them into indexer syntax.
            const string childrenItemCall = ".get_Children().get_Item$$Int32(";

            // Returns the JavaScript for one event. It is empty for Action buttons, a console.log
            // of the localized script error when the event has an error, and otherwise the parent
            // document's JS for the generated function name.
            string EventCode(bool hasError, string functionName)
            {
                if (flag)
                    return "";
                if (hasError)
                    return "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
                return ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(functionName), false, null);
            }

            // Builds a $.Shortcuts.add registration that runs handlerCode. The mask lists
            // modifiers in the fixed order Alt, Ctrl, Shift before the key, so Ctrl and Shift with
            // key F5 gives "Ctrl+Shift+F5".
            string Shortcut(string type, string handlerCode)
            {
                return "\n\t\t\t$.Shortcuts.add({\n"
                    + "\t\t\t\ttype: '" + type + "',\n"
                    + "\t\t\t\tmask: '" + (HotKey.HasAltMod ? "Alt+" : "") + (HotKey.HasCtrlMod ? "Ctrl+" : "") + (HotKey.HasShiftMod ? "Shift+" : "") + HotKey.HKKey + "',\n"
                    + "\t\t\t\tenableInInput: true,\n"
                    + "\t\t\t\thandler: function() {\n"
                    + ParentDocument.MakeLeftIdentation(handlerCode.TrimStart(), "\t\t\t\t\t")
                    + "\t\t\t\t}\n"
                    + "\t\t\t});";
            }

            // The third argument joins the object name and event, for example "Btn1_MouseDown".
            string EsignCall(string eventName)
            {
                return "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_" + eventName + "');\n";
            }

            // Chooses the jQuery selector to bind. Check boxes and radio buttons bind both the
            // element and its "lbl" label, polygons bind the "polygon" element, and toggle buttons
            // bind only the label.
            string EventBinding(string eventName)
            {
                if (this is GCheckBox or GRadioButton)
                    return "\t\t\t$('#" + Name.Text + ", #lbl" + Name.Text + "').on('" + eventName + "',function(e)\n\t\t\t{\n";
                if (this is GPolygon)
                    return "\t\t\t$('#polygon" + Name.Text + "').on('" + eventName + "',function(e)\n\t\t\t{\n";
                if (this is GButton toggleButton && toggleButton.ButtonToggleButton.ToggleButton.Value)
                    return "\t\t\t$('#lbl" + Name.Text + "').on('" + eventName + "',function(e)\n\t\t\t{\n";
                return "\t\t\t$('#" + Name.Text + "').on('" + eventName + "',function(e)\n\t\t\t{\n";
            }

            // Check boxes always get a mousedown block, because it records their checked state; in
            // kiosk mode so do text boxes.
            bool writeMouseDown = ProjectSettingsHandler.EventFallThroughObjects
                || MouseDown.HasCode
                || MouseRightDown.HasCode
                || MouseWhile.HasCode
                || MouseDoubleClick.HasCode
                || this is GCheckBox
                || (ProjectSettingsHandler.KioskMode && this is GTextBox);

            if (writeMouseDown)
            {
                // code now holds the MouseWhile script, used for both the interval body and the
                // "hold" shortcut; it is overwritten with MouseDown code further down, so this
                // order matters.
                code = EventCode(MouseWhile.HasError, MouseWhile.FunctionName);
                string mouseDownFunction = "\t\t\t{\n";
                if (this is GCheckBox gCheckBox)
                {
                    string indent = "\t\t\t\t\t";
                    string checkedCode = indent + "var isCkd = document.getElementById('" + Name.Text + "').checked;\n";
                    // A three-state box reports null while indeterminate, so eventChecked can be
                    // true, false or null.
                    if (gCheckBox.IsThreeState.Value)
                    {
                        checkedCode += indent + "var isIdt = document.getElementById('" + Name.Text + "').indeterminate;\n";
                        checkedCode += indent + "isCkd = isIdt ? null : isCkd;\n";
                    }
                    checkedCode += indent + Name.Text + ".eventChecked = isCkd;\n";
                    mouseDownFunction += checkedCode;
                }

                string hotkeyFunctions = "";
                // Starts the repeating MouseWhile timer only if there is MouseWhile code and none
                // is running, so repeated mousedowns without a mouseup do not stack intervals. The
                // mouseup handler clears the timer and resets it to undefined.
                if (MouseWhile.HasCode)
                {
                    mouseDownFunction += "\t\t\t\t\tif (" + key + " == undefined)\n\t\t\t\t\t{\n";
                    mouseDownFunction += "\t\t\t\t\t\t// " + Name.Text + " MouseWhile Logic\n";
                    mouseDownFunction += "\t\t\t\t\t\t" + key + " = setInterval(function()\n\t\t\t\t\t\t{\n" + ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t\t\t\t\t") + "\t\t\t\t\t\t}, " + 300 + ");\n";
                    mouseDownFunction += "\t\t\t\t\t}\n";
                }
                // Uses whatever code holds at this point, the MouseWhile script.
                if (!string.IsNullOrEmpty(HotKey.HKKey))
                    hotkeyFunctions += Shortcut("hold", code);

                // Reassigns code to the MouseDown script, which feeds both the function body and
                // the "down" shortcut.
                code = EventCode(MouseDown.HasError, MouseDown.FunctionName);
                mouseDownFunction += "\t\t\t\t\t// " + Name.Text + " MouseDown Logic\n";
                mouseDownFunction += ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t\t\t") + "\n";
                if (!string.IsNullOrEmpty(HotKey.HKKey))
                    hotkeyFunctions += Shortcut("down", code);
                mouseDownFunction += "\t\t\t\t}\n";

                // The right-button body is built whether or not MouseRightDown has code.
                code = EventCode(MouseRightDown.HasError, MouseRightDown.FunctionName);
                string mouseRightDownFunction = "\t\t\t\t{\n\t\t\t\t\t// " + Name.Text + " MouseRightDown Logic\n";
                mouseRightDownFunction += ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t\t\t") + "\t\t\t\t}\n";

                // The counter is reset only when it reaches 2, so every second mousedown that
                // passes the guard calls the double-click function, with no time window in this
                // code.
                if (MouseDoubleClick.HasCode)
                    mouseDownScript += "\t\t\tlet " + Name.Text + "_ClickCount = 0;\n";
                mouseDownScript += "\t\t\tvar " + key + ";\n";
                mouseDownScript += EventBinding("mousedown");
                mouseDownScript += "\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
                mouseDownScript += preventBlock;
                if (MouseDoubleClick.HasCode)
                    mouseDownScript += "\t\t\t" + Name.Text + "_ClickCount++;\n";
                // num becomes 1 just below, so the right-button test is emitted as an else-if of
                // this left-button test.
                mouseDownScript += "\t\t\t\tif(e.which == 1)\n";
                if (hasEsign)
                    mouseDownScript += EsignCall("MouseDown");
                else
                    mouseDownScript += "\t\t\t\t\t" + Name.Text + "_MouseDown(true);\n";
                num++;
                mouseDownScript += "\t\t\t\t" + (num > 0 ? "else " : "") + "if(e.which == 3)\n";
                if (hasEsign)
                    mouseDownScript += EsignCall("MouseRightDown");
                else
                    mouseDownScript += "\t\t\t\t\t" + Name.Text + "_MouseRightDown(true);\n";
                if (MouseDoubleClick.HasCode)
                {
                    mouseDownScript += "\t\t\t\tif(" + Name.Text + "_ClickCount === 2)\n";
                    mouseDownScript += "\t\t\t\t{\n";
                    mouseDownScript += "\t\t\t\t\t" + Name.Text + "_ClickCount = 0;\n";
                    mouseDownScript += "\t\t\t\t\t" + Name.Text + "_MouseDoubleClick(e);\n";
                    mouseDownScript += "\t\t\t\t}\n";
                }
                // Shortcut registrations are appended after the binding closes, so they run once
                // at top level rather than on each click.
                mouseDownScript += "\t\t\t\tExecuteEventsFallThrough(e);\n\t\t\t});\n\n" + hotkeyFunctions + "\n\n";
                // The binding calls these named functions with true; the body runs only when
                // canWrite is truthy.
                mouseDownScript += "\t\t\tfunction " + Name.Text + "_MouseDown(canWrite) { \n";
                mouseDownScript += "\t\t\t\tif(canWrite) {\n";
                mouseDownScript += mouseDownFunction;
                mouseDownScript += "\t\t\t\t}\n\t\t\t}\n";
                mouseDownScript += "\t\t\tfunction " + Name.Text + "_MouseRightDown(canWrite) { \n";
                mouseDownScript += "\t\t\t\tif(canWrite) {\n";
                mouseDownScript += mouseRightDownFunction;
                mouseDownScript += "\t\t\t\t}\n\t\t\t}\n";
            }
            else if (hasEsign)
            {
                // This branch binds "#" plus the name directly, not through EventBinding, and num
                // is still 0 here, so the right-button test is a plain if.
                mouseDownScript += "\t\t\t$('#" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
                mouseDownScript += "\t\t\t\tif(e.which == 1)\n";
                mouseDownScript += EsignCall("MouseDown");
                mouseDownScript += "\t\t\t\t" + (num > 0 ? "else " : "") + "if(e.which == 3)\n";
                mouseDownScript += EsignCall("MouseRightDown");
                mouseDownScript += "\n\t\t\t});\n";
            }

            // Buttons with a nonzero type index and labels with a URL need a mouseup block even
            // without user code, to run the button action or open the link.
            bool writeMouseUp = ProjectSettingsHandler.EventFallThroughObjects
                || MouseUp.HasCode
                || MouseRightUp.HasCode
                || MouseWhile.HasCode
                || (this is GButton typedButton && typedButton.ButtonAction.ButtonType.SelectedIndex != 0)
                || (this is GLabel linkLabel && !string.IsNullOrEmpty(linkLabel.Url.Expression))
                || this is GCheckBox;

            if (writeMouseUp && !hasEsign)
            {
                // Turns ".get_Children().get_Item$$Int32(" calls into indexers. The search for ")"
                // starts 20 characters into the 32-character prefix, past its own parentheses, so
                // "x.get_Children().get_Item$$Int32(2)" first becomes "...Int32(2]". The Replace
                // then gives "x.get_Children()[2]". Each later search starts two characters on, so
                // the match just handled is skipped.
                code = EventCode(MouseUp.HasError, MouseUp.FunctionName);
                int start = code.IndexOf(childrenItemCall);
                while (start >= 0)
                {
                    int end = code.IndexOf(")", start + 20);
                    if (end >= 0)
                    {
                        code = code.Remove(end, 1);
                        code = code.Insert(end, "]");
                    }
                    start = code.IndexOf(childrenItemCall, start + 2);
                }
                code = code.Replace(childrenItemCall, ".get_Children()[");

                string mouseUpFunction = "\t\t\t{\n";
                string hotkeyUpFunctions = "";
                mouseUpFunction += "\t\t\t\t\t// " + Name.Text + " MouseUp Logic\n";
                if (this is GCheckBox)
                {
                    // Outside a forcing event the handler only sets Name_ForceMouseUp and returns;
                    // the MouseUp body runs only while Name_ForcingEvent is truthy.
                    mouseUpFunction += "\t\t\t\t\tif (!" + Name.Text + "_ForcingEvent) {\n";
                    mouseUpFunction += "\t\t\t\t\t\t" + Name.Text + "_ForceMouseUp = true;\n";
                    mouseUpFunction += "\t\t\t\t\t\treturn;\n\t\t\t\t\t}\n";
                }
                // The button action script goes before the user MouseUp code, with CRLF pairs
                // removed.
                if (this is GButton gButton2 && gButton2.ButtonAction.ButtonType.SelectedIndex != 0)
                    mouseUpFunction += GetButtonActionScript("\n\t\t\t\t\t").Replace("\r\n", "");
                mouseUpFunction += ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t\t\t") + "\n";
                if (this is GLabel gLabel && !string.IsNullOrEmpty(gLabel.Url.Expression))
                {
                    // A URL starting with @ or # is read at run time from ScriptTagValues. The key
                    // is upper-cased with those signs removed and ";0" added, so "@tag1" gives
                    // GetKey("TAG1;0"); anything else is emitted as a string literal.
                    string url = gLabel.Url.Expression.Trim();
                    if (url.StartsWith("@") || url.StartsWith("#"))
                        mouseUpFunction += "\t\t\t\t\tvar " + Name.Text + "url = ScriptTagValues[GetKey(\"" + url.ToUpper().Replace("@", "").Replace("#", "") + ";0\")];\n";
                    else
                        mouseUpFunction += "\t\t\t\t\tvar " + Name.Text + "url = \"" + url + "\";\n";
                    mouseUpFunction += "\t\t\t\t\tif (!" + Name.Text + "url.startsWith(\"http\"))\n";
                    mouseUpFunction += "\t\t\t\t\t{\n";
                    mouseUpFunction += "\t\t\t\t\t\t" + Name.Text + "url = " + Name.Text + "url.startsWith(\"www.\") ? " + Name.Text + "url : \"www.\" + " + Name.Text + "url;\n";
                    mouseUpFunction += "\t\t\t\t\t\tif (isValidUrl(\"http://\" + " + Name.Text + "url))\n";
                    mouseUpFunction += "\t\t\t\t\t\t\twindow.open(\"http://\" + " + Name.Text + "url);\n";
                    mouseUpFunction += "\t\t\t\t\t\telse if (isValidUrl(\"https://\" + " + Name.Text + "url))\n";
                    mouseUpFunction += "\t\t\t\t\t\t\twindow.open(\"https://\" + " + Name.Text + "url);\n";
                    mouseUpFunction += "\t\t\t\t\t}\n";
                    mouseUpFunction += "\t\t\t\t\telse\n";
                    mouseUpFunction += "\t\t\t\t\t\twindow.open(" + Name.Text + "url);\n";
                }
                // The "up" shortcut runs the MouseUp code after the child-item rewrite.
                if (!string.IsNullOrEmpty(HotKey.HKKey))
                    hotkeyUpFunctions += Shortcut("up", code);
                mouseUpFunction += "\t\t\t\t}\n";

                code = EventCode(MouseRightUp.HasError, MouseRightUp.FunctionName);
                string mouseRightUpFunction = "\t\t\t\t{\n\t\t\t\t\t// " + Name.Text + " MouseRightUp Logic\n";
                if (this is GCheckBox)
                {
                    mouseRightUpFunction += "\t\t\t\t\tif (!" + Name.Text + "_ForcingEvent) {\n";
                    mouseRightUpFunction += "\t\t\t\t\t\t" + Name.Text + "_ForceMouseRightUp = true;\n";
                    mouseRightUpFunction += "\t\t\t\t\t\treturn;\n\t\t\t\t\t}\n";
                }
                mouseRightUpFunction += ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t\t\t") + "\t\t\t\t}\n";

                mouseUpScript += "\t\t\tvar " + key + ";\n";
                // Reset and then incremented, so the right-button test again follows the
                // left-button test as an else-if.
                num = 0;
                mouseUpScript += EventBinding("mouseup");
                mouseUpScript += "\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
                mouseUpScript += preventBlock;
                // For text boxes set to select all, the text is selected before any button handler
                // runs.
                if (this is GTextBox gTextBox && gTextBox.SelectAllText.Value)
                    mouseUpScript += "\t\t\t\tthis.select();\n";
                // The extra tab indents the opening brace of mouseUpFunction under the if.
                mouseUpScript += "\t\t\t\tif(e.which == 1)\n\t" + mouseUpFunction;
                num++;
                mouseUpScript += "\t\t\t\t" + (num > 0 ? "else " : "") + "if(e.which == 3)\n" + mouseRightUpFunction;
                // Clears the MouseWhile interval on any button's mouseup and resets the variable,
                // which lets the next mousedown start a new timer.
                mouseUpScript += "\n\t\t\t\tif (" + key + " != undefined)\n\t\t\t\t{\n\t\t\t\t\tclearInterval(" + key + ");\n\t\t\t\t\t" + key + " = undefined;\n\t\t\t\t}\n";
                mouseUpScript += "\t\t\t\tExecuteEventsFallThrough(e);\n\t\t\t\te.stopPropagation();\n\t\t\t});\n" + hotkeyUpFunctions + "\n";
            }
            else if (writeMouseUp)
            {
                // An e-signature button gets only the mouseup binding that stops the MouseWhile timer.
                mouseUpScript += "\t\t\tvar " + key + ";\n";
                mouseUpScript += EventBinding("mouseup");
                mouseUpScript += "\t\t\t\tif (" + key + " != undefined)\n\t\t\t\t{\n\t\t\t\t\tclearInterval(" + key + ");\n\t\t\t\t\t" + key + " = undefined;\n\t\t\t\t}\n\t\t\t});\n";
            }

            // The function body is the MouseDoubleClick code behind the same
            // enabled/CanExecuteLogic guard. The mousedown counter calls it, and it ends with
            // ExecuteEventsFallThrough.
            if (ProjectSettingsHandler.EventFallThroughObjects || MouseDoubleClick.HasCode)
            {
                code = EventCode(MouseDoubleClick.HasError, MouseDoubleClick.FunctionName);
                string doubleClickCode = ParentDocument.MakeLeftIdentation(code.TrimStart(), "\t\t\t");
                doubleClickScript += "\t\t\tfunction " + Name.Text + "_MouseDoubleClick(e)\n";
                doubleClickScript += "\t\t\t{\n\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
                doubleClickScript += preventBlock + doubleClickCode + "\n";
                doubleClickScript += "\t\t\t\tExecuteEventsFallThrough(e);\n";
                doubleClickScript += "\t\t\t}\n";
            }

            // Joins the blocks in fixed order: mousedown, mouseup, then double-click. The two
            // document-level rewrites then run over the whole text.
            string result = "\n" + mouseDownScript + mouseUpScript + doubleClickScript;
            result = RemovePHIFunctionPolymorphism(result);
            result = FixObjectCalls(result, ParentDocument.RegexObjects);
            return result;
        }
    }
}
