/*
 * Runs after a GButton is deserialized and fills in every property object the stream did not
 * supply, using the live button element and its style where one exists and fixed defaults
 * otherwise. Fields missing from older data arrive as null, so each block checks for null and only
 * then creates and seeds its object, leaving deserialized values alone. Some settings are
 * overwritten on every load, such as the text expression flags, the foreground image visibility
 * and the toggle tag property name. The method reads the base style's setters and triggers before
 * it builds the border, hover, pressed, thickness and corner objects that take defaults from them.
 * Option lists for text wrapping and alignment are filled by helper methods once their combo
 * objects exist.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using Graphics.Objects;

namespace Graphics.Objects
{
    public partial class GButton
    {
        /// <summary>
        /// Deserialization calls this once the object graph is built, so every field read here is
        /// already deserialized or null.
        /// </summary>
        [OnDeserialized()]
        private void RestoreStyleOverrides(StreamingContext context)
        {
            // The text expression is reconfigured on every load, whether or not it came from the
            // stream.
            if (this.expression != null)
            {
                this.expression.IsEnabled = true;
                this.expression.PropertyName = "Text";
                this.expression.AcceptDoubleTagIdentifier = true;

                // Language flags are set only when the program configuration does not report
                // runtime, and the logical sub-expression only if present.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    this.expression.HasLanguage = true;

                    if (this.expression.LogicalExpr != null)
                        this.expression.LogicalExpr.HasLanguage = true;
                }
            }

            if (this.backgroundBrush == null)
            {
                this.backgroundBrush = new GPropBrush();
                // With no button element, the fallback background is White.
                this.backgroundBrush.SelectedBrush = buttonElement != null
                    ? ((System.Windows.Controls.Control)buttonElement).Background
                    : System.Windows.Media.Brushes.White;
            }

            if (this.foreground == null)
            {
                this.foreground = new GPropBrush();

                if (buttonElement != null)
                    this.foreground.SelectedBrush = ((System.Windows.Controls.Control)buttonElement).Foreground;
                else
                    this.foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            }
            else if (this.foreground.SelectedBrush != null && this.foreground.SelectedBrush is System.Windows.Media.ImageBrush)
            {
                this.foreground.SelectedBrush = System.Windows.Media.Brushes.Black;
            }

            // Runs for both new and deserialized foregrounds, so the image option stays hidden on
            // every load.
            this.foreground.ShowImage = System.Windows.Visibility.Collapsed;

            if (this.toggleButton == null)
            {
                this.toggleButton = new GButtonToggleButton();

                // Standalone settings are moved into the new toggle object only when it is
                // created, then disposed and nulled so the old fields no longer hold them.
                if (this.toggleButtonSetting != null)
                {
                    this.toggleButton.ToggleButton.SetValue(this.toggleButtonSetting, "");
                    this.toggleButtonSetting.Dispose();
                    this.toggleButtonSetting = null;
                }

                if (this.tagEditor != null)
                {
                    this.toggleButton.Tag.SetValue(this.tagEditor, "");
                    this.tagEditor.Dispose();
                    this.tagEditor = null;
                }
            }

            if (this.momentaryButton == null)
                this.momentaryButton = new GButtonMomentaryButton();

            if (this.esignConfig == null)
            {
                this.esignConfig = new GEsignConfig();
                this.esignConfig.HasEsign = false;
            }

            // The tag property name is reassigned on every load, including for a deserialized
            // toggle object.
            this.toggleButton.Tag.PropertyName = "Tag";

            if (this.textWrapping == null)
                this.textWrapping = new GPropCombo();

            // PopulateTextWrappingOptions runs next, so Options must not be null before that call.
            if (this.textWrapping.Options == null)
                this.textWrapping.Options = new System.Collections.Generic.List<string>();

            PopulateTextWrappingOptions();

            if (this.buttonType == null)
            {
                System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
                options.Add("Momentary");
                options.Add("Standard");
                options.Add("Toggle");

                this.buttonType = new GPropCombo();
                this.buttonType.Options = options;
                // Indexes into the list above: a true toggle value gives 2 ("Toggle"), otherwise 1
                // ("Standard"); index 0 ("Momentary") is never chosen here.
                this.buttonType.SelectedIndex = ButtonToggleButton.ToggleButton.Value ? 2 : 1;
            }

            if (this.buttonContentStyle == null)
            {
                this.buttonContentStyle = new GButtonContentStyle();
                // The new content style takes its values from the contentStyle and sourceBrowser
                // fields.
                this.buttonContentStyle.ContentStyle.SetValue(this.contentStyle, "");
                this.buttonContentStyle.SrcFile.SetValue(this.sourceBrowser, "");
            }

            if (this.buttonAction == null)
                this.buttonAction = new GButtonAction();

            if (this.numberOfDecimals == null)
            {
                this.numberOfDecimals = new GNumberOfDecimals();
                this.numberOfDecimals.UseDefault = true;
            }

            // The screen tags picker is enabled for any button action type except the one at index
            // 0.
            this.buttonAction.ScreenTagsPicker.Enabled = this.buttonAction.ButtonType.SelectedIndex != 0;

            if (this.setTags == null)
                this.setTags = new GSetTags();

            this.setTags.ValidateEmptyItem();

            // These locals collect values from the element's base style; each stays null when no
            // matching setter is found, which sends the blocks below to their fixed defaults.
            System.Windows.Media.Brush mouseOverColor = null;
            System.Windows.Media.Brush pressedColor = null;
            System.Windows.Media.Brush borderColor = null;
            System.Windows.CornerRadius? styleCornerRadius = null;
            System.Windows.Thickness? styleBorderThickness = null;
            System.Windows.Thickness? pressedStyleBorderThickness = null;
            System.Windows.Style style = null;

            if (buttonElement != null)
                style = buttonElement.Style;

            if (style != null)
            {
                // Only the BasedOn style is scanned, not the style's own setters; properties are
                // matched by name, and if a name appears twice the last setter wins.
                foreach (System.Windows.Setter setter in style.BasedOn.Setters)
                {
                    if (setter.Property.Name == "BorderThickness")
                        styleBorderThickness = new System.Windows.Thickness?((System.Windows.Thickness)setter.Value);
                    else if (setter.Property.Name == "BorderBrush")
                        borderColor = (System.Windows.Media.Brush)setter.Value;
                    else if (setter.Property.Name == "CornerRadius")
                        styleCornerRadius = new System.Windows.CornerRadius?((System.Windows.CornerRadius)setter.Value);
                }

                // Pressed and mouse-over values come from property triggers on IsPressed and
                // IsMouseOver, again only in the base style.
                foreach (System.Windows.Trigger trigger in style.BasedOn.Triggers)
                {
                    if (trigger.Property.Name == "IsPressed")
                    {
                        foreach (System.Windows.Setter setter in trigger.Setters)
                        {
                            if (setter.Property.Name == "BorderThickness")
                                pressedStyleBorderThickness = new System.Windows.Thickness?((System.Windows.Thickness)setter.Value);
                            else if (setter.Property.Name == "Background")
                                pressedColor = (System.Windows.Media.Brush)setter.Value;
                        }
                    }
                    else if (trigger.Property.Name == "IsMouseOver")
                    {
                        foreach (System.Windows.Setter setter in trigger.Setters)
                        {
                            if (setter.Property.Name == "Background")
                                mouseOverColor = (System.Windows.Media.Brush)setter.Value;
                        }
                    }
                }
            }

            // Fallbacks when the style gives nothing: Black border, Transparent mouse-over, White
            // pressed background.
            if (this.borderBrush == null)
            {
                this.borderBrush = new GPropBrush();

                if (buttonElement != null && borderColor != null)
                    this.borderBrush.SelectedBrush = borderColor;
                else
                    this.borderBrush.SelectedBrush = System.Windows.Media.Brushes.Black;
            }

            if (this.mouseOverBrush == null)
            {
                this.mouseOverBrush = new GPropBrush();

                if (buttonElement != null && mouseOverColor != null)
                    this.mouseOverBrush.SelectedBrush = mouseOverColor;
                else
                    this.mouseOverBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
            }

            if (this.pressedBrush == null)
            {
                this.pressedBrush = new GPropBrush();

                if (buttonElement != null && pressedColor != null)
                    this.pressedBrush.SelectedBrush = pressedColor;
                else
                    this.pressedBrush.SelectedBrush = System.Windows.Media.Brushes.White;
            }

            // The toggle state is read once here and passed into both thickness constructors
            // below.
            bool isToggle = false;

            if (ButtonToggleButton.ToggleButton.Value)
                isToggle = true;

            if (this.borderThickness == null)
            {
                this.borderThickness = new GButtonThickness(isToggle);

                // The style's thickness is copied side by side, and this branch leaves the display
                // tag expressions as the constructor set them.
                if (buttonElement != null && styleBorderThickness.HasValue)
                {
                    this.borderThickness._Left = styleBorderThickness.Value.Left;
                    this.borderThickness._Right = styleBorderThickness.Value.Right;
                    this.borderThickness._Top = styleBorderThickness.Value.Top;
                    this.borderThickness._Bottom = styleBorderThickness.Value.Bottom;
                }
                else
                {
                    // The default gives left 1, right 2, top 1, bottom 2, so the right and bottom
                    // edges are thicker; the display expressions mirror these numbers as strings.
                    this.borderThickness._Left = 1d;
                    this.borderThickness._Right = 2d;
                    this.borderThickness._Top = 1d;
                    this.borderThickness._Bottom = 2d;
                    this.borderThickness.DisplayLeftTag.Expression = "1";
                    this.borderThickness.DisplayRightTag.Expression = "2";
                    this.borderThickness.DisplayTopTag.Expression = "1";
                    this.borderThickness.DisplayBottomTag.Expression = "2";
                }
            }

            if (this.pressedBorderThickness == null)
            {
                this.pressedBorderThickness = new GButtonThickness(isToggle);

                if (buttonElement != null && pressedStyleBorderThickness.HasValue)
                {
                    this.pressedBorderThickness._Left = pressedStyleBorderThickness.Value.Left;
                    this.pressedBorderThickness._Right = pressedStyleBorderThickness.Value.Right;
                    this.pressedBorderThickness._Top = pressedStyleBorderThickness.Value.Top;
                    this.pressedBorderThickness._Bottom = pressedStyleBorderThickness.Value.Bottom;
                }
                else
                {
                    // The pressed default is a uniform 1 on every side, so the normal 1/2/1/2
                    // border changes to 1/1/1/1 when pressed.
                    this.pressedBorderThickness._Left = 1d;
                    this.pressedBorderThickness._Right = 1d;
                    this.pressedBorderThickness._Top = 1d;
                    this.pressedBorderThickness._Bottom = 1d;
                    this.pressedBorderThickness.DisplayLeftTag.Expression = "1";
                    this.pressedBorderThickness.DisplayRightTag.Expression = "1";
                    this.pressedBorderThickness.DisplayTopTag.Expression = "1";
                    this.pressedBorderThickness.DisplayBottomTag.Expression = "1";
                }
            }

            if (this.cornerRadius == null)
            {
                this.cornerRadius = new GCornerRadius();

                // Only the top-left radius is kept; a style radius of (4, 8, 8, 4) becomes a
                // single value of 4.
                if (buttonElement != null && styleCornerRadius.HasValue)
                    this.cornerRadius.CornerRadius = styleCornerRadius.Value.TopLeft;
                else
                    this.cornerRadius.CornerRadius = 0d;
            }

            if (this.setTags == null)
                this.setTags = new GSetTags();

            if (ButtonAction == null)
                ButtonAction = new GButtonAction();

            // Each ButtonAction sub-object is made non-null here, and ActionTarget must exist
            // before the picker below reads its SelectedValue.
            if (ButtonAction.ButtonType == null)
                ButtonAction.ButtonType = new GPropCombo();

            if (ButtonAction.SelfClose == null)
                ButtonAction.SelfClose = new GPropBool();

            if (ButtonAction.ActionTarget == null)
                ButtonAction.ActionTarget = new GPropCombo();

            if (ButtonAction.ToogleTag == null)
                ButtonAction.ToogleTag = new GPropEditTag();

            if (ButtonAction.ScreenTagsPicker == null)
            {
                ButtonAction.ScreenTagsPicker = new GScreenTagsPicker();
                // A newly created picker starts with no screen tags and targets the action's
                // current target value.
                ButtonAction.ScreenTagsPicker.ScreenTags.Clear();
                ButtonAction.ScreenTagsPicker.Target = ButtonAction.ActionTarget.SelectedValue;
            }

            if (this.textVerticalAlign == null)
            {
                this.textVerticalAlign = new GPropCombo();
                // Index 1 is stored while the live control is set to Center; the option list is
                // only filled later by PopulateAlignmentOptions.
                this.textVerticalAlign.SelectedIndex = 1;

                var control = buttonElement as System.Windows.Controls.Control;

                if (control != null)
                    control.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }

            if (this.textHorizontalAlign == null)
            {
                this.textHorizontalAlign = new GPropCombo();
                this.textHorizontalAlign.SelectedIndex = 1;

                var control = buttonElement as System.Windows.Controls.Control;

                if (control != null)
                    control.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            }

            // Called last, after both alignment combos are guaranteed to exist.
            PopulateAlignmentOptions();
        }
    }
}
