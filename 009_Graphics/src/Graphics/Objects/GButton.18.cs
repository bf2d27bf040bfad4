/*
 * Produces the web output and editor-side checks for a button graphic object. HTMLLogics takes the
 * script built by the base class and, for toggle buttons, rewrites the keyboard-shortcut handler
 * so that the shortcut flips the checkbox, recolours its label and writes 0 or 1 to the bound tag.
 * HTMLLanguageCode emits statements that set translated text and tooltips on whichever element id
 * the content style and toggle mode select. Clone, HasError and Validate walk the button's
 * property objects, and the e-signature helpers report on the optional esign configuration.
 */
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
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Builds JavaScript that splits a semicolon-separated string and assigns its entries in
        /// order to the background image, size, repeat and position of the element whose id is the
        /// button name; entries after the fourth are ignored. The first entry is used as is, while
        /// later entries of the form "key:value" keep only the part after the colon. For example,
        /// "url(a.png);size:cover;no-repeat" yields image url(a.png), size cover and repeat
        /// no-repeat. The indent is prefixed to every emitted line.
        /// </summary>
        private string BuildButtonStyleScript(string indent, string valuesExpression)
        {
            string script = indent + "const button = document.getElementById('" + Name.Text + "');\n";
            script += indent + "let values = " + valuesExpression + ".split(';');\n";
            script += indent + "for(let i=0;i<values.length;i++) {\n";
            script += indent + "\tlet value = values[i];\n";
            script += indent + "\tif(i > 0) {\n";
            script += indent + "\t\tvar parts = value.split(':');\n";
            // A later entry with no colon, or with more than one colon, is kept whole.
            script += indent + "\t\tif (parts.length === 2)\n";
            script += indent + "\t\t\tvalue = parts[1];\n";
            script += indent + "\t}\n";
            script += indent + "\tswitch(i) {\n";
            script += indent + "\t\tcase 0:\n";
            script += indent + "\t\t\tbutton.style.backgroundImage = value;\n";
            script += indent + "\t\t\tbreak;\n";
            script += indent + "\t\tcase 1:\n";
            script += indent + "\t\t\tbutton.style.backgroundSize = value;\n";
            script += indent + "\t\t\tbreak;\n";
            script += indent + "\t\tcase 2:\n";
            script += indent + "\t\t\tbutton.style.backgroundRepeat = value;\n";
            script += indent + "\t\t\tbreak;\n";
            script += indent + "\t\tcase 3:\n";
            script += indent + "\t\t\tbutton.style.backgroundPosition = value;\n";
            script += indent + "\t\t\tbreak;\n";
            script += indent + "\t\tdefault:\n";
            script += indent + "\t\t\tbreak;\n";
            script += indent + "\t}\n";
            script += indent + "}\n";

            return script;
        }

        public override string HTMLLogics
        {
            get
            {
                string htmlLogic = base.HTMLLogics;

                // Non-toggle buttons keep the base script unchanged.
                if (!ButtonToggleButton.ToggleButton.Value)
                    return htmlLogic;

                // The modifier order is Alt, Ctrl, Shift, then the key, so Ctrl+Shift+F gives the
                // mask "Ctrl+Shift+F". Replace only has an effect if the base script contains this
                // exact text, including tabs and newlines; otherwise the script is returned
                // unchanged.
                string shortcut = "\n\t\t\t$.Shortcuts.add({\n\t\t\t\ttype: 'down',\n\t\t\t\tmask: '"
                    + (HotKey.HasAltMod ? "Alt+" : "")
                    + (HotKey.HasCtrlMod ? "Ctrl+" : "")
                    + (HotKey.HasShiftMod ? "Shift+" : "")
                    + HotKey.HKKey
                    + "',\n\t\t\t\tenableInInput: true,\n\t\t\t\thandler: function() {\n";

                // With no tag bound, the expression is empty. When the expression does not resolve
                // to an ITag, the raw expression text is passed to DirectWriteTag.
                string SEXE = toggleButton.Tag != null ? toggleButton.Tag.Expression : "";

                ITag tagExpr = TagManager.GetITag(SEXE);

                if (tagExpr != null)
                {
                    SEXE = tagExpr.Name.ValueString;

                    // Everything after the first slash is kept, so "a/b" becomes "b" and
                    // "a/b/c" becomes "b/c".
                    if (SEXE.Contains('/'))
                        SEXE = SEXE.Substring(SEXE.IndexOf('/') + 1);
                }

                // The handler body is inserted right after the opening of the handler function. A
                // checked button is unchecked, its "lbl" label gets the Background colour and "0"
                // is written. An unchecked button is checked, its label gets the PressedBrush
                // colour and "1" is written.
                string HInside = shortcut
                    + "\t\t\t\t\tif (document.getElementById(\"" + Name.Text + "\").checked)\n"
                    + "\t\t\t\t\t{\n"
                    + "\t\t\t\t\t\tdocument.getElementById(\"" + Name.Text + "\").checked = false;\n"
                    + "\t\t\t\t\t\tdocument.getElementById(\"lbl" + Name.Text + "\").style.background = \"" + Background.GetSelectedColorHexaWithoutOpacity() + "\";\n"
                    + "\t\t\t\t\t\tDirectWriteTag('" + SEXE + "',0,\"0\");\n"
                    + "\t\t\t\t\t}\n"
                    + "\t\t\t\t\telse\n"
                    + "\t\t\t\t\t{\t\t\t\t\t\tdocument.getElementById(\"" + Name.Text + "\").checked = true;\n"
                    + "\t\t\t\t\t\tdocument.getElementById(\"lbl" + Name.Text + "\").style.background = \"" + PressedBrush.GetSelectedColorHexaWithoutOpacity() + "\";\n"
                    + "\t\t\t\t\t\tDirectWriteTag('" + SEXE + "',0,\"1\");\n"
                    + "\t\t\t\t\t}\n";
                htmlLogic = htmlLogic.Replace(shortcut, HInside);

                return htmlLogic;
            }
        }


        public override string HTMLLanguageCode
        {
            get
            {
                string uuid = Name.Text;
                string language = "";

                // When languages are disabled, nothing is emitted, not even tooltips.
                if (!LanguageHelper.IsLanguageEnabled)
                    return language;

                string element_uuid;

                // Content-style indexes of 2 or more target a "td" cell. Otherwise toggle buttons
                // target their "lbl" label and plain buttons target the element named by the
                // button itself.
                if (buttonContentStyle.ContentStyle.SelectedIndex >= 2)
                {
                    element_uuid = "td" + uuid;
                }
                else
                {
                    element_uuid = toggleButton.ToggleButton.Value ? "lbl" + uuid : uuid;
                }

                // Text is translated only when it is set, the content style is not index 1, and it
                // contains neither '#' nor '@'.
                if (!string.IsNullOrEmpty(Expression.Expression)
                    && buttonContentStyle.ContentStyle.SelectedIndex != 1
                    && Expression.Expression.Contains('#') == false
                    && Expression.Expression.Contains('@') == false)
                {
                    language += $"\t\t\t\tdocument.getElementById('{element_uuid}').textContent = {LanguageHelper.GetHtmlLanguegeValue(Expression.Expression, true)}";
                }

                if (string.IsNullOrEmpty(Tooltip.Expression))
                    return language;

                // A tooltip that refers to a tag expression gets no title statement. When
                // LogicalExpr is still null, it is only rebuilt here, so the title statement first
                // appears on a later read.
                if (Tooltip.LogicalExpr != null)
                {
                    if (!Tooltip.LogicalExpr.HasTagExpression)
                    {
                        language += $"\t\t\t\tdocument.getElementById('{element_uuid}').title = {LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true)}";
                    }
                }
                else
                {
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                }
                return language;
            }
        }

        /// <summary>
        /// The default size for a new button is 70 by 30.
        /// </summary>
        public override System.Windows.Size getDefaultSize()
        {
            return new System.Windows.Size(70, 30);
        }

        public ButtonBase GetPreviewObject()
        {
            // The `as` cast returns null when buttonElement is not a ButtonBase.
            return buttonElement as ButtonBase;
        }

        /// <summary>
        /// After the base clone, each property object is replaced by its own clone, so the copy and
        /// the source do not share property instances. Each `as` cast gives null if a Clone returns
        /// an unexpected type.
        /// </summary>
        public override object Clone()
        {
            GButton gobj = (GButton)base.Clone();
            gobj.ButtonType = ButtonType.Clone() as Properties.GPropCombo;
            gobj.Expression = Expression.Clone() as GExpr;
            gobj.Format = Format.Clone() as Properties.GFont;
            gobj.ButtonContentStyle = ButtonContentStyle.Clone() as GButtonContentStyle;
            gobj.ButtonAction = ButtonAction.Clone() as GButtonAction;
            gobj.ButtonToggleButton = ButtonToggleButton.Clone() as Properties.GButtonToggleButton;
            gobj.ButtonMomentaryButton = ButtonMomentaryButton.Clone() as Properties.GButtonMomentaryButton;
            gobj.TextWrapping = TextWrapping.Clone() as Properties.GPropCombo;
            gobj.TextVerticalAlign = TextVerticalAlign.Clone() as Properties.GPropCombo;
            gobj.TextHorizontalAlign = TextHorizontalAlign.Clone() as Properties.GPropCombo;
            gobj.Esign = Esign.Clone() as Properties.GEsignConfig;
            gobj.CornerRadius = CornerRadius.Clone() as Properties.GCornerRadius;
            gobj.BorderThickness = BorderThickness.Clone() as Properties.GButtonThickness;
            gobj.PressedBorderThickness = PressedBorderThickness.Clone() as Properties.GButtonThickness;
            // SetTags is rebuilt from a new container holding cloned items rather than by cloning
            // the container.
            gobj.SetTags = new Properties.GSetTags();
            gobj.SetTags.TagsAndValues = SetTags.CloneItems();
            gobj.Background = Background.Clone() as Properties.GPropBrush;
            gobj.Foreground = Foreground.Clone() as Properties.GPropBrush;
            gobj.BorderBrush = BorderBrush.Clone() as Properties.GPropBrush;
            gobj.MouseOverBrush = MouseOverBrush.Clone() as Properties.GPropBrush;
            gobj.PressedBrush = PressedBrush.Clone() as Properties.GPropBrush;
            gobj.NumberOfDecimals = NumberOfDecimals.Clone() as Properties.GNumberOfDecimals;

            return gobj;
        }

        public override string getIndex()
        {
            return "button";
        }

        public override bool HasError
        {
            get
            {
                // Checks run in order and stop at the first property reporting an error. Border,
                // mouse-over, pressed-brush and ToogleTag properties are not checked here,
                // although Validate covers them.
                if (base.HasError) return true;
                if (expression.HasError) return true;
                if (buttonContentStyle.HasError) return true;
                if (toggleButton.Tag.HasError) return true;
                if (backgroundBrush.HasError) return true;
                if (foreground.HasError) return true;
                if (textVerticalAlign.HasError) return true;

                return textHorizontalAlign.HasError;
            }
        }


        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit & runs every validator even after one fails, so all problems
            // for the button are collected in errors. The result is true only if every check
            // passes.
            return base.Validate(ref errors, fileName, filePath) &
                expression.Validate(expression.Expression, ref errors, "Expression", Name.Text, fileName) &
                toggleButton.Tag.Validate(toggleButton.Tag.Expression, ref errors, "Tag", Name.Text, fileName) &
                backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName) &
                foreground.Validate("", ref errors, "Foreground", Name.Text, fileName) &
                borderBrush.Validate("", ref errors, "BorderBrush", Name.Text, fileName) &
                mouseOverBrush.Validate("", ref errors, "MouseOverBrush", Name.Text, fileName) &
                pressedBrush.Validate("", ref errors, "PressedBrush", Name.Text, fileName) &
                borderThickness.Validate("", ref errors, "BorderThickness", Name.Text, fileName) &
                pressedBorderThickness.Validate("", ref errors, "PressedBorderThickness", Name.Text, fileName) &
                buttonAction.ToogleTag.Validate(buttonAction.ToogleTag.Expression, ref errors, "ToogleTag", Name.Text, fileName) &
                textVerticalAlign.Validate("", ref errors, "Text Vertical Alignment", Name.Text, fileName) &
                textHorizontalAlign.Validate("", ref errors, "Text Horizontal Alignment", Name.Text, fileName);
        }

        /// <summary>
        /// Returns false when no esign configuration exists.
        /// </summary>
        public bool HasEsign()
        {
            if (esignConfig != null)
                return esignConfig.HasEsign;

            return false;
        }

        public override string GetAuditMessage()
        {
            // Returns an empty audit message when no esign configuration exists.
            if (esignConfig is null)
                return "";

            return esignConfig.GetMessage();
        }

		/// <summary>
		/// Browsable(false) hides this from property grids. The value is true only when the toggle
		/// option exists and is enabled, and it is false if either object in the chain is null.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool ExpandProperty
        {
            get
            {
                if (ButtonToggleButton != null)
                    if (ButtonToggleButton.ToggleButton != null)
                        return ButtonToggleButton.ToggleButton.Value;
                return false;
            }
        }
    }
}
