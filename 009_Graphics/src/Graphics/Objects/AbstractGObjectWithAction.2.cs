/*
 * Builds the browser-side JavaScript for one object's mouse and hotkey events by concatenating
 * strings, with Name.Text used as the element id, selector suffix and prefix of the generated
 * identifiers. The event code itself comes from ParentDocument.GetJsCodeByFunctionName for each
 * event; an error replaces it with a console.log line, and an "Action" button gets empty logic.
 * Three sections run in order (mousedown, mouseup, double click), and each is emitted only when
 * project settings, the object's type or its event code call for it. The mousedown and mouseup
 * sections share the interval variable that runs the MouseWhile logic.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;


namespace Graphics.Objects
{
	#region Data Contract -------------------------------------------------------------------------------------------

	public abstract partial class AbstractGObjectWithAction : AbstractGObject
	{

		#region Methods ---------------------------------------------------------------------------------------------

		public override string HTMLLogics
		{
			get
			{
				// For an object named Btn1 this gives timeoutBtn1; mousedown stores the
				// setInterval handle in it and mouseup clears it and sets it back to undefined.
				string timeoutVar = string.Format("timeout{0}", Name.Text);

				string js                     = "";
				string jsValueInitializations = "";
				string jsDoubleClick          = "";
				string jsLogic                = "";
				string jsHotKeysDown          = "";
				string jsHotKeysUp            = "";
				string jsMouseDown;
				string jsMouseRightDown;
				string jsMouseUp;
				string jsMouseRightUp;
				string evnt;
				// Counts the mouse buttons already tested so that the right-button test is written
				// as "else if"; in the e-sign-only branch it is still 0, so that test has no
				// "else".
				int    whichCount             = 0;

				GButton btn = this as GButton;

				// the event logic of action buttons is not generated
				bool isActionButton = btn != null && btn.ButtonAction.ButtonType.SelectedValue == "Action";

				#region MouseDown

				// The mousedown section is also emitted for checkboxes, and for text boxes in
				// kiosk mode, even when they have no event code.
				if (ProjectSettingsHandler.EventFallThroughObjects || MouseDown.HasCode || MouseRightDown.HasCode || MouseWhile.HasCode ||
					MouseDoubleClick.HasCode || this is GCheckBox || (ProjectSettingsHandler.KioskMode && this is GTextBox))
				{
					// MouseWhile logic is fetched first because both the repeating interval and
					// the 'hold' hotkey below embed it before jsLogic is overwritten.
					if (isActionButton)
						jsLogic = "";
					else if (MouseWhile.HasError)
						jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
					else
						jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseWhile.FunctionName), false, null);

					jsMouseDown = "\t\t\t{\n";

					GCheckBox chk = this as GCheckBox;

					// Captures the checkbox state on mousedown into eventChecked; a three-state
					// box that is indeterminate reports null instead of true or false.
					if (chk != null)
					{
						string indent = "\t\t\t\t\t";
						string jsCheckState = indent + "var isCkd = document.getElementById('" + Name.Text + "').checked;\n";

						if (chk.IsThreeState.Value)
						{
							jsCheckState += indent + "var isIdt = document.getElementById('" + Name.Text + "').indeterminate;\n";
							jsCheckState += indent + "isCkd = isIdt ? null : isCkd;\n";
						}

						jsCheckState += indent + Name.Text + ".eventChecked = isCkd;\n";
						jsMouseDown += jsCheckState;
					}

					// The undefined check means repeated mousedowns start no second interval; the
					// logic then runs every 300 ms until a mouseup clears it.
					if (MouseWhile.HasCode)
					{
						jsMouseDown += "\t\t\t\t\tif (" + timeoutVar + " == undefined)\n\t\t\t\t\t{\n";
						jsMouseDown += "\t\t\t\t\t\t// " + Name.Text + " MouseWhile Logic\n";
						jsMouseDown +=
							"\t\t\t\t\t\t" + timeoutVar + " = setInterval(function()\n\t\t\t\t\t\t{\n" +
							ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t\t\t") +
							"\t\t\t\t\t\t}, " + 300.ToString() + ");\n";
						jsMouseDown += "\t\t\t\t\t}\n";
					}

					if (!string.IsNullOrEmpty(HotKey.HKKey))
					{
						// Modifiers always come in the order Alt, Ctrl, Shift, so Alt and Shift
						// with key F5 give the mask "Alt+Shift+F5".
						evnt = string.Concat(HotKey.HasAltMod ? "Alt+" : "", HotKey.HasCtrlMod ? "Ctrl+" : "",
							HotKey.HasShiftMod ? "Shift+" : "", HotKey.HKKey);

						jsHotKeysDown += "\n" +
							"\t\t\t$.Shortcuts.add({\n" +
							"\t\t\t\ttype: 'hold',\n" +
							"\t\t\t\tmask: '" + evnt + "',\n" +
							"\t\t\t\tenableInInput: true,\n" +
							"\t\t\t\thandler: function() {\n" +
							ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") +
							"\t\t\t\t}\n" +
							"\t\t\t});";
					}

					// Only now is jsLogic replaced by the MouseDown code, after the 'hold' hotkey
					// has taken the MouseWhile code.
					if (isActionButton)
						jsLogic = "";
					else if (MouseDown.HasError)
						jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
					else
						jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseDown.FunctionName), false, null);

					jsMouseDown += "\t\t\t\t\t// " + Name.Text + " MouseDown Logic\n";
					jsMouseDown += ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") + "\n";

					// Registers a second shortcut on the same mask with type 'down', running the
					// MouseDown logic.
					if (!string.IsNullOrEmpty(HotKey.HKKey))
					{
						evnt = string.Concat(HotKey.HasAltMod ? "Alt+" : "", HotKey.HasCtrlMod ? "Ctrl+" : "",
							HotKey.HasShiftMod ? "Shift+" : "", HotKey.HKKey);

						jsHotKeysDown += "\n" +
							"\t\t\t$.Shortcuts.add({\n" +
							"\t\t\t\ttype: 'down',\n" +
							"\t\t\t\tmask: '" + evnt + "',\n" +
							"\t\t\t\tenableInInput: true,\n" +
							"\t\t\t\thandler: function() {\n" +
							ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") +
							"\t\t\t\t}\n" +
							"\t\t\t});";
					}

					jsMouseDown += "\t\t\t\t}\n";

					#region MouseRightDown

					jsMouseRightDown = "";

					if (isActionButton)
						jsLogic = "";
					else if (MouseRightDown.HasError)
						jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
					else
						jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseRightDown.FunctionName), false, null);

					jsMouseRightDown += "\t\t\t\t{\n\t\t\t\t\t// " + Name.Text + " MouseRightDown Logic\n";
					jsMouseRightDown += ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") + "\t\t\t\t}\n";

					#endregion

					// The counter is declared only when a double-click handler exists; it is
					// incremented and tested inside the mousedown handler.
					if (MouseDoubleClick.HasCode)
					{
						js +=
							"\t\t\tlet " + Name.Text + "_ClickCount = 0;\n";
					}

					// JavaScript allows the same name to be declared again with var, so the
					// mouseup section can also declare this variable.
					js += "\t\t\tvar " + timeoutVar + ";\n";

					// radio buttons have a label next to the object
					if (this is GCheckBox || this is GRadioButton)
					{
						// Checkboxes and radio buttons listen on both the control and its
						// lbl-prefixed label, polygons on the polygon-prefixed element, and toggle
						// buttons only on their label.
						js += "\t\t\t$('#" + Name.Text + ", #lbl" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
					}
					else if (this is GPolygon)
					{
						js += "\t\t\t$('#polygon" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
					}
					else if (btn != null && btn.ButtonToggleButton.ToggleButton.Value)
					{
						js += "\t\t\t$('#lbl" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
					}
					else
					{
						js += "\t\t\t$('#" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
					}

					// Stops the event without running any logic when CanExecuteLogic rejects it or
					// the object's enabled flag is false.
					js += "\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
					js += "\t\t\t\t{\n\t\t\t\t\tevent.preventDefault();\n\t\t\t\t\tevent.stopPropagation();\n\t\t\t\t\treturn;\n\t\t\t\t}\n\n";

					if (MouseDoubleClick.HasCode)
					{
						// Incremented on each mousedown, whatever the button; the test further
						// down fires the double-click on the second press and resets the count.
						js += "\t\t\t" + Name.Text + "_ClickCount++;\n";
					}

					// e.which 1 is the left button and 3 the right; the other values run neither
					// branch.
					js += "\t\t\t\tif(e.which == 1)\n";

					// check if we have to show a e-sign window
					bool hasEsign = btn != null && btn.Esign.HasEsign;

					// With an e-sign, ShowEsignWindow receives the parent name, the object name
					// and the name of the function to call, and the handler function is not called
					// directly.
					if (hasEsign)
					{
						js += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_MouseDown');\n";
					}
					else
					{
						// Passing true lets the generated function body run its canWrite block.
						js += "\t\t\t\t\t" + Name.Text + "_MouseDown(true);\n";
					}

					whichCount++;

					// whichCount is 1 here, so this becomes "else if(e.which == 3)".
					js += "\t\t\t\t" + (whichCount > 0 ? "else " : "") + "if(e.which == 3)\n";

					if (hasEsign)
					{
						js += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_MouseRightDown');\n";
					}
					else
					{
						js += "\t\t\t\t\t" + Name.Text + "_MouseRightDown(true);\n";
					}

					// This check comes after the button branches, so the double-click function
					// runs after the left or right mousedown logic of the second press.
					if (MouseDoubleClick.HasCode)
					{
						js += "\t\t\t\tif(" + Name.Text + "_ClickCount === 2)\n";
						js += "\t\t\t\t{\n";
						js += "\t\t\t\t\t" + Name.Text + "_ClickCount = 0;\n";
						js += "\t\t\t\t\t" + Name.Text + "_MouseDoubleClick(e);\n";
						js += "\t\t\t\t}\n";
					}

					// The hotkey registrations follow the handler, so they are set up when this
					// script runs, separately from any click.
					js += "\t\t\t\tExecuteEventsFallThrough(e);\n\t\t\t});\n\n" + jsHotKeysDown + "\n\n";

					// Wraps the collected bodies in named functions, which the handler above and
					// ShowEsignWindow call by name.
					js +=
						"\t\t\tfunction " + Name.Text + "_MouseDown(canWrite) { \n";
					js += "\t\t\t\tif(canWrite) {\n";
					js += jsMouseDown;
					js += "\t\t\t\t}\n\t\t\t}\n";

					js +=
						"\t\t\tfunction " + Name.Text + "_MouseRightDown(canWrite) { \n";
					js += "\t\t\t\tif(canWrite) {\n";
					js += jsMouseRightDown;
					js += "\t\t\t\t}\n\t\t\t}\n";
				}
				else if (btn != null && btn.Esign.HasEsign)
				{
					// E-sign buttons with no mousedown code still need the signature window, so
					// only the dispatch is emitted here; this branch writes no _MouseDown or
					// _MouseRightDown function.
					js += "\t\t\t$('#" + Name.Text + "').on('mousedown',function(e)\n\t\t\t{\n";
					js += "\t\t\t\tif(e.which == 1)\n";
					js += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_MouseDown');\n";
					js += "\t\t\t\t" + (whichCount > 0 ? "else " : "") + "if(e.which == 3)\n";
					js += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name.Text + "', '" + Name.Text + "_MouseRightDown');\n";
					js +=
						"\n\t\t\t});\n";
				}

				#endregion

				#region MouseUp

				// A button type other than index 0, or a label with a URL expression, needs a
				// mouseup handler even when it has no event code.
				if (ProjectSettingsHandler.EventFallThroughObjects || MouseUp.HasCode || MouseRightUp.HasCode || MouseWhile.HasCode ||
					(btn != null && btn.ButtonAction.ButtonType.SelectedIndex != 0) ||
					(this is GLabel && !string.IsNullOrEmpty(((GLabel)this).Url.Expression)) ||
					this is GCheckBox)
				{
					// Buttons with an e-sign get only a mouseup handler that stops the MouseWhile timer.
					if (btn != null && btn.Esign.HasEsign)
					{
						// Only the MouseWhile timer is stopped here; the button's mouseup logic is
						// not emitted for e-sign buttons.
						jsValueInitializations += "\t\t\tvar " + timeoutVar + ";\n";
						jsValueInitializations += "\t\t\t$('#" + (btn.ButtonToggleButton.ToggleButton.Value ? "lbl" : "") + Name.Text + "').on('mouseup',function(e)\n\t\t\t{\n";
						jsValueInitializations +=
							"\t\t\t\tif (" + timeoutVar + " != undefined)\n\t\t\t\t{\n\t\t\t\t\tclearInterval(" + timeoutVar + ");\n\t\t\t\t\t" +
							timeoutVar + " = undefined;\n\t\t\t\t}\n\t\t\t});\n";
					}
					else
					{
						if (isActionButton)
							jsLogic = "";
						else if (MouseUp.HasError)
							jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
						else
							jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseUp.FunctionName), false, null);

						// Changes generated calls of the form x.get_Children().get_Item$$Int32(2)
						// into x.get_Children()[2].
						int idx    = jsLogic.IndexOf(".get_Children().get_Item$$Int32(");
						int idxEnd = 0;

						while (idx >= 0)
						{
							// Searching from 20 characters past the marker skips the ')' of
							// get_Children(), so the first ')' found is taken as the closing one
							// of the index argument and becomes ']'.
							idxEnd = jsLogic.IndexOf(")", idx + 20);

							if (idxEnd >= 0)
							{
								jsLogic = jsLogic.Remove(idxEnd, 1);

								jsLogic = jsLogic.Insert(idxEnd, "]");
							}

							// The marker text itself is still present at this point; the search
							// restarts just past the current match to reach the next one.
							idx = jsLogic.IndexOf(".get_Children().get_Item$$Int32(", idx + 2);
						}

						// With every closing parenthesis already turned into ']', replacing the
						// marker yields the bracket form.
						jsLogic  = jsLogic.Replace(".get_Children().get_Item$$Int32(", ".get_Children()[");

						jsMouseUp = "\t\t\t{\n";
						jsHotKeysUp = "";

						jsMouseUp += "\t\t\t\t\t// " + Name.Text + " MouseUp Logic\n";

						// Unless the checkbox is being forced, the mouseup only sets a flag and
						// returns, so its logic runs only on a forced event.
						if (this is GCheckBox)
						{
							jsMouseUp += "\t\t\t\t\tif (!" + Name.Text + "_ForcingEvent) {\n";
							jsMouseUp += "\t\t\t\t\t\t" + Name.Text + "_ForceMouseUp = true;\n";
							jsMouseUp += "\t\t\t\t\t\treturn;\n\t\t\t\t\t}\n";
						}

						if (btn != null && btn.ButtonAction.ButtonType.SelectedIndex != 0)
						{
							// The button action script comes before the user's MouseUp logic; CRLF
							// pairs are removed from it.
							jsMouseUp += GetButtonActionScript("\n\t\t\t\t\t").Replace("\r\n", "");
						}

						jsMouseUp += ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") + "\n";

						// SECTION FOR LINKS
						if (this is GLabel lbl && !string.IsNullOrEmpty(lbl.Url.Expression))
						{
							string lblExpression = lbl.Url.Expression.Trim();

							// A leading '@' or '#' marks a script tag: every '@' and '#' is
							// removed, the rest is upper-cased and ";0" appended, so "@link" looks
							// up GetKey("LINK;0").
							if (lblExpression.StartsWith('@') || lblExpression.StartsWith('#'))
							{
								jsMouseUp +=
									"\t\t\t\t\tvar " + Name.Text + "url = ScriptTagValues[GetKey(\"" + lblExpression.ToUpper().Replace("@", "").Replace("#", "") + ";0\")];\n";
							}
							else
							{
								jsMouseUp +=
									"\t\t\t\t\tvar " + Name.Text + "url = \"" + lblExpression + "\";\n";
							}

							jsMouseUp += "\t\t\t\t\tif (!" + Name.Text + "url.startsWith(\"http\"))\n";
							jsMouseUp += "\t\t\t\t\t{\n";
							jsMouseUp += "\t\t\t\t\t\t" + Name.Text + "url = " + Name.Text + "url.startsWith(\"www.\") ? " + Name.Text + "url : \"www.\" + " + Name.Text + "url;\n";
							jsMouseUp += "\t\t\t\t\t\tif (isValidUrl(\"http://\" + " + Name.Text + "url))\n";
							jsMouseUp += "\t\t\t\t\t\t\twindow.open(\"http://\" + " + Name.Text + "url);\n";
							jsMouseUp += "\t\t\t\t\t\telse if (isValidUrl(\"https://\" + " + Name.Text + "url))\n";
							jsMouseUp += "\t\t\t\t\t\t\twindow.open(\"https://\" + " + Name.Text + "url);\n";
							jsMouseUp += "\t\t\t\t\t}\n";
							jsMouseUp += "\t\t\t\t\telse\n";
							jsMouseUp += "\t\t\t\t\t\twindow.open(" + Name.Text + "url);\n";
						}

						if (!string.IsNullOrEmpty(HotKey.HKKey))
						{
							evnt = string.Concat(HotKey.HasAltMod ? "Alt+" : "", HotKey.HasCtrlMod ? "Ctrl+" : "",
								HotKey.HasShiftMod ? "Shift+" : "", HotKey.HKKey);

							// This 'up' shortcut embeds only the rewritten MouseUp logic, not the
							// button action or link code added above.
							jsHotKeysUp += "\n" +
								"\t\t\t$.Shortcuts.add({\n" +
								"\t\t\t\ttype: 'up',\n" +
								"\t\t\t\tmask: '" + evnt + "',\n" +
								"\t\t\t\tenableInInput: true,\n" +
								"\t\t\t\thandler: function() {\n" +
								ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") +
								"\t\t\t\t}\n" +
								"\t\t\t});";
						}

						jsMouseUp += "\t\t\t\t}\n";

						#region MouseRightUp

						if (isActionButton)
							jsLogic = "";
						else if (MouseRightUp.HasError)
							jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
						else
							jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseRightUp.FunctionName), false, null);

						jsMouseRightUp = "";
						jsMouseRightUp += "\t\t\t\t{\n\t\t\t\t\t// " + Name.Text + " MouseRightUp Logic\n";

						// Same deferral as for MouseUp, using its own flag for the right button.
						if (this is GCheckBox)
						{
							jsMouseRightUp += "\t\t\t\t\tif (!" + Name.Text + "_ForcingEvent) {\n";
							jsMouseRightUp += "\t\t\t\t\t\t" + Name.Text + "_ForceMouseRightUp = true;\n";
							jsMouseRightUp += "\t\t\t\t\t\treturn;\n\t\t\t\t\t}\n";
						}

						jsMouseRightUp += ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t\t\t") + "\t\t\t\t}\n";

						#endregion

						jsValueInitializations += "\t\t\tvar " + timeoutVar + ";\n";

						// Reset so the mouseup dispatch is built from the same starting count as
						// the mousedown one, giving "else if" for the right button.
						whichCount = 0;

						// radio buttons have a label next to the object
						if (this is GCheckBox || this is GRadioButton)
						{
							// Uses the same selector rules as the mousedown handler, so both
							// events reach the same element.
							jsValueInitializations += "\t\t\t$('#" + Name.Text + ", #lbl" + Name.Text + "').on('mouseup',function(e)\n\t\t\t{\n";
						}
						else if (this is GPolygon)
						{
							jsValueInitializations += "\t\t\t$('#polygon" + Name.Text + "').on('mouseup',function(e)\n\t\t\t{\n";
						}
						else if (btn != null && btn.ButtonToggleButton.ToggleButton.Value)
						{
							jsValueInitializations += "\t\t\t$('#lbl" + Name.Text + "').on('mouseup',function(e)\n\t\t\t{\n";
						}
						else
						{
							jsValueInitializations += "\t\t\t$('#" + Name.Text + "').on('mouseup',function(e)\n\t\t\t{\n";
						}

						jsValueInitializations += "\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
						jsValueInitializations += "\t\t\t\t{\n\t\t\t\t\tevent.preventDefault();\n\t\t\t\t\tevent.stopPropagation();\n\t\t\t\t\treturn;\n\t\t\t\t}\n\n";

						// tell the client to select the complete input field text when requested
						if (this is GTextBox && ((GTextBox)this).SelectAllText.Value)
						{
							jsValueInitializations += "\t\t\t\tthis.select();\n";
						}

						// The extra tab indents the block, because jsMouseUp opens with only three
						// tabs.
						jsValueInitializations += "\t\t\t\tif(e.which == 1)\n\t" + jsMouseUp;

						whichCount++;

						jsValueInitializations += "\t\t\t\t" + (whichCount > 0 ? "else " : "") + "if(e.which == 3)\n" + jsMouseRightUp;

						// This check is outside the button tests, so a mouseup of any button stops
						// a running MouseWhile interval.
						jsValueInitializations +=
							"\n\t\t\t\tif (" + timeoutVar + " != undefined)\n\t\t\t\t{\n\t\t\t\t\tclearInterval(" + timeoutVar + ");\n\t\t\t\t\t" +
							timeoutVar + " = undefined;\n\t\t\t\t}\n";

						// Unlike the mousedown handler, this one also calls e.stopPropagation()
						// after the fall-through call.
						jsValueInitializations += "\t\t\t\tExecuteEventsFallThrough(e);\n\t\t\t\te.stopPropagation();\n\t\t\t});\n" + jsHotKeysUp + "\n";
					}
				}

				#endregion

				#region MouseDoubleClick

				// Defines the function that the mousedown handler calls on the second press; it
				// repeats the CanExecuteLogic and enabled checks itself.
				if (ProjectSettingsHandler.EventFallThroughObjects || MouseDoubleClick.HasCode)
				{
					if (isActionButton)
						jsLogic = "";
					else if (MouseDoubleClick.HasError)
						jsLogic = "console.log(\"" + StringTable.HtmlScriptError + "\");\n";
					else
						jsLogic = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(MouseDoubleClick.FunctionName), false, null);

					string jsDoubleClickLogic = ParentDocument.MakeLeftIdentation(jsLogic.TrimStart(), "\t\t\t");

					jsDoubleClick += "\t\t\tfunction " + Name.Text + "_MouseDoubleClick(e)\n";
					jsDoubleClick += "\t\t\t{\n\t\t\t\tif (!CanExecuteLogic(" + Name.Text + ", e) || !" + Name.Text + ".enabled)\n";
					jsDoubleClick += "\t\t\t\t{\n\t\t\t\t\tevent.preventDefault();\n\t\t\t\t\tevent.stopPropagation();\n\t\t\t\t\treturn;\n\t\t\t\t}\n\n" + jsDoubleClickLogic + "\n";
					jsDoubleClick += "\t\t\t\tExecuteEventsFallThrough(e);\n";
					jsDoubleClick += "\t\t\t}\n";
				}

				#endregion

				// Order is mousedown code, mouseup code, then the double-click function; each part
				// is empty when its section was skipped.
				string result = "\n" + js + jsValueInitializations + jsDoubleClick;

				// The joined script goes through two base-class passes, the second of which also
				// takes the document's RegexObjects, and their output is returned.
				result = base.RemovePHIFunctionPolymorphism(result);
				result = base.FixObjectCalls(result, ParentDocument.RegexObjects);

				return result;
			}
		}

		#endregion 
	}
	#endregion

}
