/*
 * Generates the jQuery script that a checkbox uses on an HTML page: a click handler that writes 1
 * or 0 to its bound tag, a mouseup relay for the left and right buttons, a Name_Checked callback
 * and a writeCheckedTag method. When electronic signature is enabled, the click handler only opens
 * the signature window and hands control to Name_Checked. Otherwise the click writes the tag
 * directly. Name_Checked ends by calling writeCheckedTag, which writes the state tag and then
 * fires a left mouseup, so the mouseup relay runs after every accepted change.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;

namespace Graphics.Objects;

public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals,
    Kernel.Tag.IEventHandler,
    IScriptSetText
{
    /// <summary>
    /// Hidden from the property grid because the script is derived from other properties rather
    /// than edited.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override string HTMLLogics
    {
        get
        {
            string idOfObject = Name.Text;
            string s = "\t$(document).ready(function()\n\t{\n";
            s += "\t$('#" + idOfObject + "').click(function(){\n";
            // With a signature, the click handler returns false so the browser does not toggle the
            // box. ShowEsignWindow is given the Name_Checked callback, which is generated further
            // down.
            if (Esign.HasEsign)
                s += "\t\t\tShowEsignWindow('" + ParentName + "','" + idOfObject + "', '" + idOfObject + "_Checked');\n" +
                    "\t\t\treturn false;\n\t\t});\n\t});\n";
            else
            {
                //Zakladni nastaveni udalosti onclick
                s = s + "\t\t{\n";//zacatek pouziti promenych v ramci funkce
                // A null expressionTag becomes an empty string, so the tag lookup below falls back
                // to the plain-text branch.
                var chOnClick = expressionTag == null ? "" : expressionTag.Expression;
                var oOnClick = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(chOnClick) as Kernel.Tag.ITag;
                // If no real runtime tag matches, the raw expression is used. When it contains a
                // slash, only the segment after the first slash is kept, so "a/b/c" becomes "b". A
                // real tag is replaced by its Name value.
                if (oOnClick == null || Kernel.Tag.TagManager.IsDummyTag(oOnClick))
                {
                    if (chOnClick.Contains('/'))
                        chOnClick = chOnClick.Split('/')[1];
                }
                else
                    chOnClick = oOnClick.Name.ValueString;
                s += "\t\tif (this.checked)\n";
                s += "\t\t{\n";
                // A leading '#' marks a screen tag. The '#' is stripped and the rest is formatted
                // for DirectWriteScreenTag. Any other value is passed to DirectWriteTag as a
                // literal tag name.
                if (chOnClick.StartsWith("#"))
                {
                    string scrTag3 = FormatScreenTag(chOnClick.Substring(1));
                    s += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + scrTag3 + "'), 0, \"1\");\n";
                }
                else
                    s += "\t\t\t\tDirectWriteTag(\"" + chOnClick + "\", 0, \"1\");\n";
                s += "\t\t\t}\n";
                s += "\t\telse\n";
                s += "\t\t{\n";
                if (chOnClick.StartsWith("#"))
                {
                    string scrTag4 = FormatScreenTag(chOnClick.Substring(1));
                    s += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + scrTag4 + "'), 0, \"0\");\n";
                }
                else
                    s += "\t\t\t\tDirectWriteTag(\"" + chOnClick + "\", 0, \"0\");\n";
                s += "\t\t\t}\n";
                //konec pouzivani promenych v ramci funkce
                s = s + "\t}\n\t});\n";

                //Zakladni nastaveni udalosti onrightclick
                s = s + "\t\t$('#" + idOfObject + "').mouseup(function(e) {\n";
                // e.which is 1 for the left button and 3 for the right. Each case re-triggers a
                // synthetic mouseup once, guarded by its _ForceMouseUp or _ForceMouseRightUp flag.
                // The flag is cleared right after trigger returns, so the nested event takes the
                // first branch and does not loop.
                s = s + "\t\t\tswitch(e.which) {\n";
                s = s + "\t\t\t\tcase 1:\n";
                s = s + "\t\t\t\t\tif(" + Name.Text + "_ForceMouseUp) {\n";
                // The zero-delay timeout clears _ForcingEvent only after the current event
                // dispatch has finished.
                s = s + "\t\t\t\t\t\tsetTimeout(function () { " + Name.Text + "_ForcingEvent = false;";
                s = s + " }, 0);\n";
                s = s + "\t\t\t\t\t}\n";
                s = s + "\t\t\t\t\telse {\n";
                s = s + "\t\t\t\t\t\t" + Name.Text + "_ForceMouseUp = true; $('#" + idOfObject + "').trigger({ type: 'mouseup', which: 1 }); " + Name.Text + "_ForceMouseUp = false;";
                s = s + "\t\t\t\t\t}\n";
                s = s + "\t\t\t\t\tbreak;\n";
                s = s + "\t\t\t\tcase 3:\n";
                s = s + "\t\t\t\t\tif(" + Name.Text + "_ForceMouseRightUp) {\n";
                s = s + "\t\t\t\t\t\tsetTimeout(function () { " + Name.Text + "_ForcingEvent = false;";
                s = s + " }, 0);\n";
                s = s + "\t\t\t\t\t}\n";
                s = s + "\t\t\t\t\telse {\n";
                s = s + "\t\t\t\t\t\t" + Name.Text + "_ForceMouseRightUp = true; $('#" + idOfObject + "').trigger({ type: 'mouseup', which: 3 }); " + Name.Text + "_ForceMouseRightUp = false;";
                s = s + "\t\t\t\t\t}\n";
                s = s + "\t\t\t\t\tbreak;\n";
                s = s + "\t\t\t}\n";
                // Returning false stops default handling and bubbling for every mouseup on the
                // checkbox.
                s = s + "\t\t\treturn false;\n";
                s = s + "\t\t});\n\t});\n";
                //konec pouzivani promenych v ramci funkce
            }
            #region Obsluha prvního puštění tlačítka
            // This function is emitted in both modes. ShowEsignWindow calls it with the signature
            // result, and an explicit false rejects the change.
            s = s + "\tfunction " + Name.Text + "_Checked(esignValid)\n\t{\n";
            s = s + "\t\tif (esignValid === false) return;\n";
            s = s + "\t\tvar " + Name.Text + "_ForcingEvent = false, " + Name.Text + "_ForceMouseUp = false, " + Name.Text + "_ForceMouseRightUp = false;\n";

            string scrTag = null;
            // Only state tags written with a leading '#' qualify here. GO_StateTag is checked
            // second, so it overrides checkBoxGOStateTag when both qualify.
            if (checkBoxGOStateTag != null)
            {
                if (checkBoxGOStateTag.Expression.StartsWith("#"))
                {
                    scrTag = FormatScreenTag(checkBoxGOStateTag.Expression.Substring(1));
                }
            }
            if (GO_StateTag != null)
            {
                if (GO_StateTag.Expression.StartsWith("#"))
                {
                    scrTag = FormatScreenTag(GO_StateTag.Expression.Substring(1));
                }
            }
            // The deferred block reads the object's status. If it is "Checked", it writes 1 to the
            // screen tag under the _ForcingEvent flag. Otherwise it clears the element's checked
            // attribute and sets its value to 1.
            if (scrTag != null)
            {
                s = s + "\t\tsetTimeout(function () { ";
                s = s + "\t\tif(" + objectName + ".status == \"Checked\")\n";
                s = s + "\t\t{\n";
                s = s + "\t\t\t\t" + Name.Text + "_ForcingEvent = true;";

                s = s + "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + scrTag + "'), 0, \"1\");\n";

                s = s + "\t\t\t}\n";
                s = s + "\t\telse\n";
                s = s + "\t\t{\n";
                s = s + "\t\t\t\t$('#" + objectName + "').attr('checked', false);\n";
                s = s + "\t\t\t\tdocument.getElementById('" + objectName + "').value = 1;\n";
                s = s + "\t\t\t}\n";
                s = s + "\t\t}, 0);\n";
            }
            s += "\t\t" + Name.Text + "_ForceMouseUp = " + Name.Text + "_ForceMouseRightUp = false;\n";
            // Passes the element's current :checked state on to writeCheckedTag.
            s += "\t\t" + objectName + ".writeCheckedTag($('#" + Name.Text + "').is(':checked'));\n";
            s = s + "\t}\n\n";
            s = s + "\t" + objectName + ".writeCheckedTag = function(checked) {\n";

            // Reset here because this pass accepts any non-empty state tag, with or without '#'.
            // GO_StateTag again wins when both are set.
            scrTag = null;
            if (checkBoxGOStateTag != null && !checkBoxGOStateTag.IsEmpty)
            {
                if (checkBoxGOStateTag.Expression.StartsWith("#"))
                {
                    scrTag = checkBoxGOStateTag.Expression;
                }
                else
                {
                    scrTag = checkBoxGOStateTag.Expression;
                }
            }
            if (GO_StateTag != null && !GO_StateTag.IsEmpty)
            {
                if (GO_StateTag.Expression.StartsWith("#"))
                {
                    scrTag = GO_StateTag.Expression;
                }
                else
                {
                    scrTag = GO_StateTag.Expression;
                }
            }
            // With no usable state tag, writeCheckedTag writes nothing and only relays the
            // mouseup.
            if (scrTag != null)
            {
                // In three-state mode, 'indeterminate' is tested first because it is a truthy
                // string. It maps to '-1', any other truthy value to '1', and everything else to
                // '0'.
                if (IsThreeState.Value)
                {
                    // The write prefix is built once and each branch closes the call. For example,
                    // "#X" gives DirectWriteScreenTag(GetTagFromScreenTag('…'), and a plain name
                    // gives DirectWriteTag("name".
                    string write = scrTag.StartsWith("#") ? "DirectWriteScreenTag(GetTagFromScreenTag('" + FormatScreenTag(scrTag.Substring(1)) + "')" : "DirectWriteTag(\"" + scrTag + "\"";
                    s += "\t\t\tif (checked == 'indeterminate')\n";
                    s += "\t\t\t{\n";
                    s += "\t\t\t\t" + write + ",0,'-1');\n";
                    s += "\t\t\t}\n";
                    s += "\t\t\telse if (checked)\n";
                    s += "\t\t\t{\n";
                    s += "\t\t\t\t" + write + ", 0, '1');\n";
                    s += "\t\t\t}\n";
                    s += "\t\t\telse\n";
                    s += "\t\t\t{\n";
                    s += "\t\t\t\t" + write + ",0,'0');\n";
                    s += "\t\t\t}\n";
                }
                else
                {
                    s += "\t\t\tif (checked)\n";
                    s += "\t\t\t{\n";
                    if (scrTag.StartsWith("#"))
                    {
                        string scrTag5 = FormatScreenTag(scrTag.Substring(1));
                        s += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + scrTag5 + "'), 0, \"1\");\n";
                    }
                    else
                        s += "\t\t\t\tDirectWriteTag(\"" + scrTag + "\", 0, \"1\");\n";
                    s += "\t\t\t}\n";
                    s += "\t\t\telse\n";
                    s += "\t\t\t{\n";
                    if (scrTag.StartsWith("#"))
                    {
                        string scrTag6 = FormatScreenTag(scrTag.Substring(1));
                        s += "\t\t\t\tDirectWriteScreenTag(GetTagFromScreenTag('" + scrTag6 + "'), 0, \"0\");\n";
                    }
                    else
                        s += "\t\t\t\tDirectWriteTag(\"" + scrTag + "\", 0, \"0\");\n";
                    s += "\t\t\t}\n";
                }
            }

            // The left-button relay is fired only when no forced mouseup is already in progress.
            // This keeps the handler above from re-entering.
            s = s + "\t\tif (" + Name.Text + "_ForceMouseUp) {\n";
            s = s + "\t\t\tsetTimeout(function () { " + objectName + "_ForcingEvent = false;";

            s = s + " }, 0);\n";
            s = s + "\t\t}\n";
            s = s + "\t\telse {\n";
            s = s + "\t\t\t$('#" + Name.Text + "').trigger({ type: 'mouseup', which: 1 });";
            s = s + "\t\t}\n";

            s = s + "\t}\n\n";
            #endregion Obsluha prvního puštění tlačítka
            return s;
        }
    }
}
