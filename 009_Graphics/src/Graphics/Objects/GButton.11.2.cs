/*
 * Rebuilds a deserialized GButton into a usable state by filling any property object that is
 * missing from the stored data with a default, and by reapplying the settings that the text
 * expression and the toggle tag need. When a live buttonElement has a Style, its BasedOn setters
 * and its IsPressed and IsMouseOver triggers supply the initial border, corner and hover or
 * pressed colours. These are used only where the matching property object is null, so values that
 * were stored are kept. The order matters: toggleButton is ensured before the toggle flag is read
 * for buttonType and the thicknesses, and the wrapping and alignment combos exist before their
 * option lists are populated.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Runs once the serializer has filled the fields. Any field that is absent from the stream
        /// is still null, and each null check below supplies a default for it.
        /// </summary>
        [OnDeserialized]
        private void RestoreStyleSetters(StreamingContext context)
        {
            // The expression is always rebound to the Text property. Its language flags are set
            // only when the program is not in runtime mode.
            if (expression != null)
            {
                expression.IsEnabled = true;
                expression.PropertyName = "Text";
                expression.AcceptDoubleTagIdentifier = true;
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    expression.HasLanguage = true;
                    if (expression.LogicalExpr != null)
                    {
                        expression.LogicalExpr.HasLanguage = true;
                    }
                }
            }

            // A new background copies the live element's Background when there is one, and
            // otherwise falls back to white.
            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush
                {
                    SelectedBrush = buttonElement != null ? buttonElement.Background : Brushes.White
                };
            }

            // A stored ImageBrush foreground is replaced with black. ShowImage is then collapsed
            // in every case, so the foreground cannot be set to an image.
            if (foregroundBrush == null)
            {
                foregroundBrush = new GPropBrush();
                foregroundBrush.SelectedBrush = buttonElement != null ? buttonElement.Foreground : Brushes.Black;
            }
            else if (foregroundBrush.SelectedBrush is ImageBrush)
            {
                foregroundBrush.SelectedBrush = Brushes.Black;
            }
            foregroundBrush.ShowImage = Visibility.Collapsed;

            // A new toggleButton takes its values from toggleButtonFlag and tagEditor. Each source
            // is then disposed and nulled, so this copy happens only on a load where toggleButton
            // was missing.
            if (toggleButton == null)
            {
                toggleButton = new GButtonToggleButton();
                if (toggleButtonFlag != null)
                {
                    toggleButton.ToggleButton.SetValue(toggleButtonFlag, "");
                    toggleButtonFlag.Dispose();
                    toggleButtonFlag = null;
                }
                if (tagEditor != null)
                {
                    toggleButton.Tag.SetValue(tagEditor, "");
                    tagEditor.Dispose();
                    tagEditor = null;
                }
            }

            if (momentaryButton == null)
            {
                momentaryButton = new GButtonMomentaryButton();
            }

            if (esignConfig == null)
            {
                esignConfig = new GEsignConfig();
                esignConfig.HasEsign = false;
            }

            // Reassigned on every load, whether toggleButton was just created or came from the
            // stream.
            toggleButton.Tag.PropertyName = "Tag";

            if (textWrapping == null)
            {
                textWrapping = new GPropCombo();
            }
            // PopulateTextWrappingOptions is called with a combo and an Options list that are both
            // non-null.
            if (textWrapping.Options == null)
            {
                textWrapping.Options = new List<string>();
            }
            PopulateTextWrappingOptions();

            // The option order is 0 Momentary, 1 Standard, 2 Toggle. If the toggle value is true
            // the index is 2, otherwise it is 1, so a default is never Momentary.
            if (buttonType == null)
            {
                List<string> buttonTypes = new List<string>();
                buttonTypes.Add("Momentary");
                buttonTypes.Add("Standard");
                buttonTypes.Add("Toggle");
                buttonType = new GPropCombo();
                buttonType.Options = buttonTypes;
                buttonType.SelectedIndex = ButtonToggleButton.ToggleButton.Value ? 2 : 1;
            }

            if (buttonContentStyle == null)
            {
                buttonContentStyle = new GButtonContentStyle();
                buttonContentStyle.ContentStyle.SetValue(contentStyleCombo, "");
                buttonContentStyle.SrcFile.SetValue(srcFileBrowser, "");
            }

            if (buttonAction == null)
            {
                buttonAction = new GButtonAction();
            }

            if (numberOfDecimals == null)
            {
                numberOfDecimals = new GNumberOfDecimals();
                numberOfDecimals.UseDefault = true;
            }

            // The screen tags picker is enabled for every button type except index 0.
            buttonAction.ScreenTagsPicker.Enabled = buttonAction.ButtonType.SelectedIndex != 0;

            if (setTags == null)
            {
                setTags = new GSetTags();
            }
            // Runs on every load, including when setTags was just created.
            setTags.ValidateEmptyItem();

            // These stay null when there is no element, no style, or no matching setter, and a
            // null here selects the fixed fallback further down.
            Brush mouseOverBackground = null;
            Brush pressedBackground = null;
            Brush borderBrushValue = null;
            CornerRadius? cornerRadiusValue = null;
            Thickness? normalThickness = null;
            Thickness? pressedThickness = null;
            Style style = null;

            if (buttonElement != null)
            {
                style = buttonElement.Style;
            }

            if (style != null)
            {
                // Only the BasedOn style's setters are read, matched by property name. If a name
                // appears more than once, the last setter wins.
                foreach (Setter setter in style.BasedOn.Setters)
                {
                    if (setter.Property.Name == "BorderThickness")
                    {
                        normalThickness = (Thickness)setter.Value;
                    }
                    else if (setter.Property.Name == "BorderBrush")
                    {
                        borderBrushValue = (Brush)setter.Value;
                    }
                    else if (setter.Property.Name == "CornerRadius")
                    {
                        cornerRadiusValue = (CornerRadius)setter.Value;
                    }
                }

                foreach (Trigger trigger in style.BasedOn.Triggers)
                {
                    // The pressed state gives both a border thickness and a background. The
                    // mouse-over state below gives only a background.
                    if (trigger.Property.Name == "IsPressed")
                    {
                        foreach (Setter setter in trigger.Setters)
                        {
                            if (setter.Property.Name == "BorderThickness")
                            {
                                pressedThickness = (Thickness)setter.Value;
                            }
                            else if (setter.Property.Name == "Background")
                            {
                                pressedBackground = (Brush)setter.Value;
                            }
                        }
                    }
                    else if (trigger.Property.Name == "IsMouseOver")
                    {
                        foreach (Setter setter in trigger.Setters)
                        {
                            if (setter.Property.Name == "Background")
                            {
                                mouseOverBackground = (Brush)setter.Value;
                            }
                        }
                    }
                }
            }

            // A brush is created only when the field is null, which leaves a stored brush
            // untouched. The fallback is black.
            if (borderBrush == null)
            {
                borderBrush = new GPropBrush();
                if (buttonElement != null && borderBrushValue != null)
                {
                    borderBrush.SelectedBrush = borderBrushValue;
                }
                else
                {
                    borderBrush.SelectedBrush = Brushes.Black;
                }
            }

            // Without a style value, the hover background falls back to transparent.
            if (mouseOverBrush == null)
            {
                mouseOverBrush = new GPropBrush();
                if (buttonElement != null && mouseOverBackground != null)
                {
                    mouseOverBrush.SelectedBrush = mouseOverBackground;
                }
                else
                {
                    mouseOverBrush.SelectedBrush = Brushes.Transparent;
                }
            }

            // Without a style value, the pressed background falls back to white.
            if (pressedBrush == null)
            {
                pressedBrush = new GPropBrush();
                if (buttonElement != null && pressedBackground != null)
                {
                    pressedBrush.SelectedBrush = pressedBackground;
                }
                else
                {
                    pressedBrush.SelectedBrush = Brushes.White;
                }
            }

            // isToggle is passed to each new GButtonThickness.
            bool isToggle = false;
            if (ButtonToggleButton.ToggleButton.Value)
            {
                isToggle = true;
            }

            // The fallback thickness is 1 on the left and top and 2 on the right and bottom. Only
            // this fallback also sets the display tag expressions to match those numbers. A
            // style-derived thickness leaves them unchanged.
            if (borderThickness == null)
            {
                borderThickness = new GButtonThickness(isToggle);
                if (buttonElement != null && normalThickness.HasValue)
                {
                    borderThickness._Left = normalThickness.Value.Left;
                    borderThickness._Right = normalThickness.Value.Right;
                    borderThickness._Top = normalThickness.Value.Top;
                    borderThickness._Bottom = normalThickness.Value.Bottom;
                }
                else
                {
                    borderThickness._Left = 1.0;
                    borderThickness._Right = 2.0;
                    borderThickness._Top = 1.0;
                    borderThickness._Bottom = 2.0;
                    borderThickness.DisplayLeftTag.Expression = "1";
                    borderThickness.DisplayRightTag.Expression = "2";
                    borderThickness.DisplayTopTag.Expression = "1";
                    borderThickness.DisplayBottomTag.Expression = "2";
                }
            }

            // The pressed fallback is a uniform thickness of 1 on all four sides, with matching
            // display expressions.
            if (pressedBorderThickness == null)
            {
                pressedBorderThickness = new GButtonThickness(isToggle);
                if (buttonElement != null && pressedThickness.HasValue)
                {
                    pressedBorderThickness._Left = pressedThickness.Value.Left;
                    pressedBorderThickness._Right = pressedThickness.Value.Right;
                    pressedBorderThickness._Top = pressedThickness.Value.Top;
                    pressedBorderThickness._Bottom = pressedThickness.Value.Bottom;
                }
                else
                {
                    pressedBorderThickness._Left = 1.0;
                    pressedBorderThickness._Right = 1.0;
                    pressedBorderThickness._Top = 1.0;
                    pressedBorderThickness._Bottom = 1.0;
                    pressedBorderThickness.DisplayLeftTag.Expression = "1";
                    pressedBorderThickness.DisplayRightTag.Expression = "1";
                    pressedBorderThickness.DisplayTopTag.Expression = "1";
                    pressedBorderThickness.DisplayBottomTag.Expression = "1";
                }
            }

            // Only the TopLeft value of the style's CornerRadius is kept. For example, a style
            // radius of (4,6,6,4) gives 4. With no style value the radius is 0.
            if (cornerRadius == null)
            {
                cornerRadius = new GCornerRadius();
                if (buttonElement != null && cornerRadiusValue.HasValue)
                {
                    cornerRadius.CornerRadius = cornerRadiusValue.Value.TopLeft;
                }
                else
                {
                    cornerRadius.CornerRadius = 0.0;
                }
            }

            // Each sub-object of ButtonAction is created on its own if null, so partly stored data
            // is completed without replacing the parts that exist.
            if (ButtonAction == null)
            {
                ButtonAction = new GButtonAction();
            }
            if (ButtonAction.ButtonType == null)
            {
                ButtonAction.ButtonType = new GPropCombo();
            }
            if (ButtonAction.SelfClose == null)
            {
                ButtonAction.SelfClose = new GPropBool();
            }
            // ActionTarget is ensured before ScreenTagsPicker, because a new picker reads
            // ActionTarget.SelectedValue as its target.
            if (ButtonAction.ActionTarget == null)
            {
                ButtonAction.ActionTarget = new GPropCombo();
            }
            if (ButtonAction.ToogleTag == null)
            {
                ButtonAction.ToogleTag = new GPropEditTag();
            }
            // A new picker starts with an empty tag list and points at whichever action target is
            // currently selected.
            if (ButtonAction.ScreenTagsPicker == null)
            {
                ButtonAction.ScreenTagsPicker = new GScreenTagsPicker();
                ButtonAction.ScreenTagsPicker.ScreenTags.Clear();
                ButtonAction.ScreenTagsPicker.Target = ButtonAction.ActionTarget.SelectedValue;
            }

            // A new vertical combo is set to index 1, and at the same time the live Control's
            // content is centred vertically, if buttonElement is a Control.
            if (textVerticalAlign == null)
            {
                textVerticalAlign = new GPropCombo();
                textVerticalAlign.SelectedIndex = 1;
                Control verticalControl = buttonElement as Control;
                if (verticalControl != null)
                {
                    verticalControl.VerticalContentAlignment = VerticalAlignment.Center;
                }
            }

            // The same pairing is applied horizontally: index 1 on the combo and centred
            // horizontal content on the live Control.
            if (textHorizontalAlign == null)
            {
                textHorizontalAlign = new GPropCombo();
                textHorizontalAlign.SelectedIndex = 1;
                Control horizontalControl = buttonElement as Control;
                if (horizontalControl != null)
                {
                    horizontalControl.HorizontalContentAlignment = HorizontalAlignment.Center;
                }
            }

            // Runs after both alignment combos are guaranteed to exist.
            PopulateTextAlignOptions();
        }
    }
}
