/*
 * Builds the JavaScript that an HTML export emits for a checkbox, appended after the base object's
 * script. The bound expression is resolved to a runtime tag name when possible, and that name
 * becomes the target of every tag write in the script. The script declares per-checkbox forcing
 * flags, a `_Checked` callback, a `writeCheckedTag` function and an initial `status`. It also
 * registers a click handler that opens an e-signature window when the object has one, with
 * `_Checked` passed as the callback that performs the write.
 */
using ConfigSuite;
using Graphics.Dialog;
using System.Windows;
using UICommands;
using System.Windows.Controls;
using System.Linq;
using Kernel.Tag;
using Graphics.Controls;
using Dynamic_Expression;
using System;
using System.ComponentModel;
using Graphics.Objects.Properties;
using DoubleTypeConverter = ConfigSuite.DoubleTypeConverter;
using Shared;
using StringTypeConverter = ConfigSuite.StringTypeConverter;

namespace Graphics.Objects
{
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable,  INumberOfDecimals, Kernel.Tag.IEventHandler, IScriptSetText
    {
        #region Html Logic

        /// <summary>
        /// Browsable(false) keeps this generated script out of the property grid.
        /// </summary>
        [Browsable(false)]
        public override string HTMLLogics
        {
            get
            {
                // The same text serves as the DOM element id, the jQuery selector and the prefix
                // of every generated JavaScript identifier.
                string elementName = this.Name.Text;
                // Holds the write target. It starts as the expression text and is replaced below
                // only when a real runtime tag resolves from it.
                string checkboxState = "";

                // The base script comes first, and everything below is appended to it.
                string res = base.HTMLLogics;

                if (expressionTag != null)
                {
                    checkboxState = expressionTag.Expression;
                }

                // When the lookup yields nothing or a dummy tag, the raw expression text stays the
                // write target unchanged.
                var obj =
                    TagManager.GetRuntimeTagFromTagName(checkboxState) as ITag;

                if (obj != null && !TagManager.IsDummyTag(obj))
                {
                    checkboxState = obj.Name.ValueString;

                    // Only the part after the first '/' is kept. For "A/B" the script writes "B",
                    // and for "A/B/C" it writes "B/C".
                    if (checkboxState.Contains('/'))
                        checkboxState = checkboxState.Substring(checkboxState.IndexOf('/') + 1);
                }

                // The two Force flags are read and reset by `_Checked`. `_ForcingEvent` is set
                // true only around the synthetic mouseup triggers.
                res += "\tvar " + Name.Text + "_ForcingEvent = false, " + Name.Text + "_ForceMouseUp = false, " + Name.Text +
                       "_ForceMouseRightUp = false;\n";

                // `_Checked` is the callback name handed to ShowEsignWindow. The strict `===
                // false` test means a call with no argument still proceeds.
                res += "\tfunction " + Name.Text + "_Checked(esignValid)\n\t{\n";
                res += "\t\tif (esignValid === false) return;\n";

                res += "\t\tif (" + Name.Text + "_ForceMouseUp) {\n";
                // setTimeout with 0 defers the synthetic left-button mouseup (`which: 1`) until
                // the current handler has returned.
                res += "\t\t\tsetTimeout(function () { ";
                res += "\t\t\t\t" + Name.Text + "_ForcingEvent = true;";
                res += "\t\t\t\t$('#" + Name.Text + "').trigger({ type: 'mouseup', which: 1 });";
                res += "\t\t\t\t" + Name.Text + "_ForcingEvent = false;";
                res += "\t\t\t}, 0);\n\t\t}\n";

                // Same deferral for a right-button mouseup (`which: 3`).
                res += "\t\tif (" + Name.Text + "_ForceMouseRightUp) {\n";
                res += "\t\t\tsetTimeout(function () { ";
                res += "\t\t\t\t" + Name.Text + "_ForcingEvent = true;";
                res += "\t\t\t\t$('#" + Name.Text + "').trigger({ type: 'mouseup', which: 3 });";
                res += "\t\t\t\t" + Name.Text + "_ForcingEvent = false;";
                res += "\t\t\t}, 0);\n\t\t}\n";

                // Clearing the flags does not cancel mouseups already scheduled, because the
                // deferred closures never re-read them.
                res += "\t\t" + Name.Text + "_ForceMouseUp = " + Name.Text + "_ForceMouseRightUp = false;\n";
                // Called with no argument, so `writeCheckedTag` takes its `checked == undefined`
                // branch and derives the state itself.
                res += "\t\t" + elementName + ".writeCheckedTag();\n";
                res += "\t}\n\n";

                string stateName = "state" + elementName;

                // The function and the `status` string are both stored as properties on the script
                // object named after the element.
                res += "\t" + elementName +
                       ".writeCheckedTag = function(checked) {\n";
                // The `state` prefix keeps the local DOM-element variable from clashing with the
                // same-named object.
                res += "\tvar " + stateName + " = document.getElementById(\"" + elementName + "\");\n";
                // Three-state mode. With no argument, status cycles
                // UnChecked→Checked→Indeterminate→UnChecked and writes 1, -1 and 0 respectively.
                // Starting from the initial UnChecked, three calls write 1, then -1, then 0.
                if (IsThreeState.Value)
                {
                    res += "\t\tif (checked == undefined)\n";
                    res += "\t\t{\n";
                    res += "\t\t\tif (" + elementName + ".status == \"Indeterminate\")\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"UnChecked\";\n";
                    res += "\t\t\t\t" + stateName + ".checked = false;\n";
                    res += "\t\t\t\t" + stateName + ".indeterminate = false;\n";
                    res += "\t\t\t\t$('#" + elementName + "').attr('checked', false);\n";
                    // A leading '#' marks a screen tag. The '#' is stripped, the rest goes through
                    // FormatScreenTag and the resolved tag is written with DirectWriteScreenTag.
                    // Any other name is written directly with DirectWriteTag.
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"0\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\",0,'0');\n";
                    res += "\t\t\t}\n";

                    res += "\t\t\telse if(" + elementName + ".status == \"UnChecked\")\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"Checked\";\n";
                    res += "\t\t\t\t" + stateName + ".checked = true;\n";
                    res += "\t\t\t\t" + stateName + ".indeterminate = false;\n";
                    res += "\t\t\t\t$('#" + elementName + "').attr('checked', true);\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\", 0, '1');\n";
                    res += "\t\t\t}\n";

                    res += "\t\t\telse if(" + elementName + ".status == \"Checked\")\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"Indeterminate\";\n";
                    res += "\t\t\t\t" + stateName + ".checked = false;\n";
                    res += "\t\t\t\t" + stateName + ".indeterminate = true;\n";
                    res += "\t\t\t\t$('#" + elementName + "').attr('checked', false);\n";
                    // Only the Checked→Indeterminate step also sets the element's value to 1.
                    res += "\t\t\t\tdocument.getElementById('" + elementName + "').value = 1;\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"-1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\",0,'-1');\n";
                    res += "\t\t\t}\n";
                    res += "\t\t}\n";

                    // With an explicit argument, the string 'indeterminate' must be tested before
                    // the plain truthiness test, since any non-empty string is truthy in
                    // JavaScript and would otherwise count as checked.
                    res += "\t\telse\n";
                    res += "\t\t{\n";
                    res += "\t\t\tif (checked == 'indeterminate')\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"Indeterminate\";\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"-1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\",0,\"-1\");\n";
                    res += "\t\t\t}\n";

                    // In this explicit-argument branch only `status` and the tag change. The DOM
                    // checked and indeterminate properties are left as they are.
                    res += "\t\t\telse if (checked)\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"Checked\";\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\",0,\"1\");\n";
                    res += "\t\t\t}\n";

                    res += "\t\t\telse\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t" + elementName + ".status = \"UnChecked\";\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'),0,\"0\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\",0,\"0\");\n";
                    res += "\t\t\t}\n";
                    res += "\t\t}\n";
                }
                else
                {
                    // Two-state mode with no argument: the element's current `:checked` state is
                    // read, mirrored into the checked attribute, and written as 1 or 0.
                    res += "\t\tif (checked == undefined)\n";
                    res += "\t\t{\n";
                    res += "\t\t\tif ($('#" + elementName + "').is(':checked'))\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t$('#" + elementName + "').attr('checked', true);\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'), 0, \"1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\", 0, \"1\");\n";
                    res += "\t\t\t}\n";
                    res += "\t\t\telse\n";
                    res += "\t\t\t{\n";
                    res += "\t\t\t\t$('#" + elementName + "').attr('checked', false);\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'), 0, \"0\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\", 0, \"0\");\n";
                    res += "\t\t\t}\n";
                    res += "\t\t}\n";

                    // With an explicit argument, a truthy value writes 1 and anything else writes
                    // 0, without touching the DOM.
                    res += "\t\telse\n";
                    res += "\t\t{\n";
                    res += "\t\t\tif (checked)\n";
                    res += "\t\t\t{\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'), 0, \"1\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\", 0, \"1\");\n";
                    res += "\t\t\t}\n";
                    res += "\t\t\telse\n";
                    res += "\t\t\t{\n";
                    if (checkboxState.StartsWith("#"))
                        res += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(checkboxState.Substring(1)) +
                               "'), 0, \"0\");\n";
                    else
                        res += "\t\t\t\tDirectWriteTag(\"" + checkboxState + "\", 0, \"0\");\n";
                    res += "\t\t\t}\n";
                    res += "\t\t}\n";
                }

                // Closes `writeCheckedTag`. Each branch above emits exactly one tag write per
                // path.
                res += "\t}\n";
                // Runs once when the script loads, so the first argument-less three-state call
                // moves to Checked.
                res += "\t" + elementName + ".status = \"UnChecked\";\n";

                // The click handler is bound on document ready so the element exists when jQuery
                // selects it.
                res += "\t$(document).ready(function()\n\t{\n";
                res += "\t\t$('#" + elementName + "').click(function(){\n";

                // With e-signature enabled, a click opens the signing window with the parent name,
                // the element name and the `_Checked` callback name. Returning false makes jQuery
                // prevent the default action and stop propagation, so the tag is written only
                // through that callback. Without e-signature the handler emitted here has an empty
                // body.
                if (Esign.HasEsign)
                {
                    res += "\t\t\tShowEsignWindow('" + ParentName + "','" + elementName + "', '" + elementName + "_Checked');\n";
                    res += "\t\t\treturn false;\n";
                }

                res += "\t\t});\n" +
                       "\t});\n";

                // The accumulated string is rebuilt from scratch on every get, so changes to the
                // name, the expression or the e-signature setting show up the next time it is
                // read.
                return res;
            }
        }

        #endregion 
    }
}
