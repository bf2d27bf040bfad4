/*
 * Turns a button object into JavaScript for a web page, and supplies its copying, error checking
 * and e-signature answers. HTMLLogics takes the script built by the base class and, for toggle
 * buttons, inserts code into the keyboard-shortcut handler that flips the checked state and writes
 * a tag. HTMLLanguageCode emits assignments for translated text and tooltips. Both address DOM
 * elements by Name.Text, either bare or with the prefix "lbl" or "td". Clone, HasError and
 * Validate each go through their own list of the button's property objects.
 */
namespace Graphics.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Xml.Serialization;
    using ConfigSuite.AttributeHelper;

    using global::Graphics.Objects.Common;
    using global::Graphics.Objects.Editor;
    using global::Graphics.Objects.Properties;

    using Kernel.Editors;
    using Kernel.Editors.HTMLEditor;
    using Kernel.Helpers;
    using Kernel.Logging;
    using Kernel.Messages;
    using Kernel.Tag;

    using Microsoft.Win32;

    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Returns a JavaScript snippet, each line prefixed with offset, that reads a
        /// semicolon-separated string and applies its entries to the background style of the
        /// element whose id is Name.Text.
        /// </summary>
        private string ToolBarsToHTMl(string offset, string tagLink)
        {
            string resutl = "";

            resutl += offset + "const button = document.getElementById('" + Name.Text + "');\n";
            // tagLink goes into the script unquoted, so it must be a JavaScript expression that
            // yields a string.
            resutl += offset + "let values = " + tagLink + ".split(';');\n";
            resutl += offset + "for(let i=0;i<values.length;i++) {\n";
            resutl +=    offset + "\tlet value = values[i];\n";
            // The first entry is used whole, even if it contains colons. A later entry is cut to
            // its value only when it splits into exactly two parts: "size:cover" becomes "cover",
            // while "a:b:c" stays as it is.
            resutl +=    offset + "\tif(i > 0) {\n";
            resutl +=        offset + "\t\tvar parts = value.split(':');\n";
            resutl +=        offset + "\t\tif (parts.length === 2)\n";
            resutl +=            offset + "\t\t\tvalue = parts[1];\n";
            resutl +=   offset + "\t}\n";
            // Entries 0 to 3 set backgroundImage, backgroundSize, backgroundPosition and
            // backgroundRepeat. A fifth or later entry matches no case and is ignored.
            resutl +=    offset + "\tswitch(i) {\n";            
            resutl +=        offset + "\t\tcase 0:\n";
            resutl +=            offset + "\t\t\tbutton.style.backgroundImage = value;\n";
            resutl +=            offset + "\t\t\tbreak;\n";
            resutl +=        offset + "\t\tcase 1:\n";
            resutl +=            offset + "\t\t\tbutton.style.backgroundSize = value;\n";
            resutl +=            offset + "\t\t\tbreak;\n";
            resutl +=        offset + "\t\tcase 2:\n";
            resutl +=            offset + "\t\t\tbutton.style.backgroundPosition = value;\n";
            resutl +=            offset + "\t\t\tbreak;\n";
            resutl +=        offset + "\t\tcase 3:\n";
            resutl +=            offset + "\t\t\tbutton.style.backgroundRepeat = value;\n";
            resutl +=        offset + "\t\t\tbreak;\n";
            resutl +=        offset + "\t\tdefault:\n";
            resutl +=            offset + "\t\t\tbreak;\n";
            resutl +=    offset + "\t}\n";
            resutl += offset + "}\n";

            return resutl;
        }
        public override string HTMLLogics
        {
            get
            {
                string resutl = base.HTMLLogics;

                // Only toggle buttons get the extra handler body. Otherwise the base script is
                // returned unchanged.
                if(ButtonToggleButton.ToggleButton.Value)
                {
                    // This text has to reproduce the base script's shortcut opening exactly: tabs,
                    // newline and modifier order Alt, Ctrl, Shift. If it differs, Replace finds
                    // nothing and no toggle code is added. For example, Ctrl and Shift with key F2
                    // give the mask 'Ctrl+Shift+F2'.
                    string logicId = "\n" +
                    "\t\t\t$.Shortcuts.add({\n" +
                    "\t\t\t\ttype: 'down',\n" +
                    "\t\t\t\tmask: '" + (HotKey.HasAltMod ? "Alt+" : "") + (HotKey.HasCtrlMod ? "Ctrl+" : "") + (HotKey.HasShiftMod ? "Shift+" : "") + HotKey.HKKey + "',\n" +
                    "\t\t\t\tenableInInput: true,\n" +
                    "\t\t\t\thandler: function() {\n";

                    // With no tag configured, the tag name written to is empty.
                    string tagLink = toggleButton.Tag != null ? toggleButton.Tag.Expression : "";
                    ITag tag = TagManager.GetITag(tagLink);
                    if (tag != null)
                    {
                        // When the expression resolves to a tag, the tag's own name is used and
                        // everything up to and including the first '/' is dropped, so "Area/Pump1"
                        // becomes "Pump1".
                        tagLink = tag.Name.ValueString;
                        if(tagLink.Contains('/'))
                            tagLink = tagLink.Substring(tagLink.IndexOf('/') + 1);
                    }

                    // The body reads the checkbox state and inverts it. Unchecking restores the
                    // Background colour on the "lbl" label and writes "0". Checking applies the
                    // PressedBrush colour and writes "1".
                    string bodyScript = logicId +
                    "\t\t\t\t\tif (document.getElementById(\"" + Name.Text + "\").checked)\n" +
                    "\t\t\t\t\t{\n" +
                    "\t\t\t\t\t\tdocument.getElementById(\"" + Name.Text + "\").checked = false;\n" +
                    "\t\t\t\t\t\tdocument.getElementById(\"lbl" + Name.Text + "\").style.background = \"" + Background.GetSelectedColorHexaWithoutOpacity() + "\";\n" +
                    "\t\t\t\t\t\tDirectWriteTag('" + tagLink + "'," + 0 + ",\"0\");\n" +
                    "\t\t\t\t\t}\n" +
                    "\t\t\t\t\telse\n" +
                    "\t\t\t\t\t{" +
                    "\t\t\t\t\t\tdocument.getElementById(\"" + Name.Text + "\").checked = true;\n" +
                    "\t\t\t\t\t\tdocument.getElementById(\"lbl" + Name.Text + "\").style.background = \"" + PressedBrush.GetSelectedColorHexaWithoutOpacity() + "\";\n" +
                    "\t\t\t\t\t\tDirectWriteTag('" + tagLink + "'," + 0 + ",\"1\");\n" +
                    "\t\t\t\t\t}\n";
                    // Replacing logicId with itself plus the body keeps the handler opening and
                    // puts the toggle code directly after it, ahead of whatever the base script
                    // has in the handler.
                    resutl = resutl.Replace(logicId, bodyScript);
                }
                return resutl;
            }
        }
        /// <summary>
        /// Builds the statements that apply translated strings to the button's element on the page.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string resutl = "";
                string tdid = Name.Text;

                if (!LanguageHelper.IsLanguageEnabled)
                    return resutl;

                // The target id depends on the content style and toggle mode. Style index 2 or
                // higher uses "td" plus the name, a toggle button uses "lbl" plus the name, and
                // anything else uses the bare name.
                string tabel;
                if (buttonContentStyle.ContentStyle.SelectedIndex >= 2)
                    tabel = "td" + tdid;
                else if (toggleButton.ToggleButton.Value)
                    tabel = "lbl" + tdid;
                else
                    tabel = tdid;

                // Text is translated only when there is an expression, the content style index is
                // not 1, and the expression contains neither '#' nor '@'.
                if (!string.IsNullOrEmpty(Expression.Expression) &&
                    buttonContentStyle.ContentStyle.SelectedIndex != 1 &&
                    !Expression.Expression.Contains('#') &&
                    !Expression.Expression.Contains('@'))
                {
                    resutl += "\t\t\t\tdocument.getElementById('" + tabel + "').textContent = " + LanguageHelper.GetHtmlLanguegeValue(Expression.Expression, true);
                }

                if (!string.IsNullOrEmpty(Tooltip.Expression))
                {
                    // LogicalExpr is built from the tooltip expression on demand, before
                    // HasTagExpression is read from it.
                    if (Tooltip.LogicalExpr == null)
                        Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                    // Tooltips driven by a tag expression are left out, so a title is set only for
                    // tooltips without one.
                    if (!Tooltip.LogicalExpr.HasTagExpression)
                    {
                        resutl += "\t\t\t\tdocument.getElementById('" + tabel + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    }
                }
                return resutl;
            }
        }
        #region IDrawableObject Members
        public override Size getDefaultSize()
        {
            // Width 70 and height 30 are the size used by default.
            return new Size(70, 30);
        }
        #endregion

        #region ICloneable Members
        public override object Clone()
        {
            // After the base clone, each property object is replaced by that property's own
            // Clone() result.
            GButton clone = (GButton)base.Clone();

            clone.ButtonType = ButtonType.Clone() as GPropCombo;
            clone.Expression = Expression.Clone() as GExpr;
            clone.Format = Format.Clone() as GFont;
            clone.ButtonContentStyle = ButtonContentStyle.Clone() as GButtonContentStyle;
            clone.ButtonAction = ButtonAction.Clone() as GButtonAction;
            clone.ButtonToggleButton = ButtonToggleButton.Clone() as GButtonToggleButton;
            clone.ButtonMomentaryButton = ButtonMomentaryButton.Clone() as GButtonMomentaryButton;
            clone.TextWrapping = TextWrapping.Clone() as GPropCombo;
            clone.TextVerticalAlign = TextVerticalAlign.Clone() as GPropCombo;
            clone.TextHorizontalAlign = TextHorizontalAlign.Clone() as GPropCombo;
            clone.Esign = Esign.Clone() as GEsignConfig;
            clone.CornerRadius = CornerRadius.Clone() as GCornerRadius;
            clone.BorderThickness = BorderThickness.Clone() as GButtonThickness;
            clone.PressedBorderThickness = PressedBorderThickness.Clone() as GButtonThickness;

            // SetTags gets a new container holding the items from CloneItems rather than the
            // original GSetTags object.
            clone.SetTags = new GSetTags();
            clone.SetTags.TagsAndValues = SetTags.CloneItems();

            clone.Background = Background.Clone() as GPropBrush;
            clone.Foreground = Foreground.Clone() as GPropBrush;
            clone.BorderBrush = BorderBrush.Clone() as GPropBrush;
            clone.MouseOverBrush = MouseOverBrush.Clone() as GPropBrush;
            clone.PressedBrush = PressedBrush.Clone() as GPropBrush;
            clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;

            return clone;
        }

        #endregion
        public ButtonBase GetPreviewObject()
        {
            // The as cast yields null when buttonElement is not a ButtonBase.
            return this.buttonElement as ButtonBase;
        }
        #region ILocationPart Members
        public override string getIndex()
        {
            // The index is always the fixed string "button", whatever the button's state.
            return "button";
        }
        #endregion
        #region ICheckError Members
        public override bool HasError
        {
            get
            {
                // || stops at the first property that reports an error, so the properties after it
                // are not queried.
                if (
                   base.HasError ||
                   expression.HasError ||
                   buttonContentStyle.HasError ||
                   toggleButton.Tag.HasError ||
                   backgroundBrush.HasError ||
                   foregroundBrush.HasError ||
                   borderBrush.HasError ||
                   mouseOverBrush.HasError ||
                   pressedBrush.HasError ||
                   borderThickness.HasError ||
                   pressedBorderThickness.HasError ||
                   textVerticalAlign.HasError ||
                   textHorizontalAlign.HasError ||
                   buttonAction.ToogleTag.HasError 
                   )
                    return true;

                return false;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {

            // The non-short-circuit & makes every validator run even after one fails, so errors
            // collects the messages of all failing properties. The quoted names label the
            // properties in those messages, and the brush, thickness and alignment checks are
            // passed an empty expression.
            return base.Validate(ref errors, fileName, filePath) & 
                expression.Validate(expression.Expression, ref errors, "Expression", Name.Text, fileName) &
                toggleButton.Tag.Validate(toggleButton.Tag.Expression, ref errors, "Tag", Name.Text, fileName) &

                backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName) &
                foregroundBrush.Validate("", ref errors, "Foreground", Name.Text, fileName) &
                borderBrush.Validate("", ref errors, "BorderBrush", Name.Text, fileName) &
                mouseOverBrush.Validate("", ref errors, "MouseOverBrush", Name.Text, fileName) &
                pressedBrush.Validate("", ref errors, "PressedBrush", Name.Text, fileName) &
                borderThickness.Validate("", ref errors, "BorderThickness", Name.Text, fileName) &
                pressedBorderThickness.Validate("", ref errors, "PressedBorderThickness", Name.Text, fileName) &
                buttonAction.ToogleTag.Validate(buttonAction.ToogleTag.Expression, ref errors, "ToogleTag", Name.Text, fileName) &
                textVerticalAlign.Validate("", ref errors, "Text Vertical Alignment", Name.Text, fileName) &
                textHorizontalAlign.Validate("", ref errors, "Text Horizontal Alignment", Name.Text, fileName);
        }
        #endregion
        public bool HasEsign()
        {
            // Without an e-signature configuration, the button never reports one.
            if (esignConfig != null)
                return esignConfig.HasEsign;

            return false;
        }

        public override string GetAuditMessage()
        {
            // Returns an empty message when there is no e-signature configuration.
            if (esignConfig != null)
                return esignConfig.GetMessage();

            return "";
        }
        #region IExpandProperty
        /// <summary>
        /// Hidden from property browsing and read-only, this reports whether the toggle-related
        /// properties should be expanded.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool ExpandProperty
        {
            get
            {
                // The null checks make a missing toggle configuration read as false rather than
                // throw.
                if (ButtonToggleButton != null && ButtonToggleButton.ToggleButton != null)
                    return ButtonToggleButton.ToggleButton.Value;

                return false;
            }
        }
        #endregion
    }
}
