using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Newtonsoft.Json;
using Graphics.Objects.Properties;
using Newtonsoft.Json.Linq;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, Graphics.Objects.Properties.IScriptSetText
    {
#if false // repeat of GButton.13.cs
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == expression)
            {
                SetChanging("BExpression");
            }
            else if (obj == fontFormat)
            {
                SetChanging("BFormat");
            }
            else if (obj == textVerticalAlign)
            {
                SetChanging("TextVerticalAlign");
            }
            else if (obj == textHorizontalAlign)
            {
                SetChanging("TextHorizontalAlign");
            }
            else if (obj == buttonContentStyle)
            {
                // Content style changes pass their own property name through instead of a fixed
                // one.
                SetChanging(e.PropertyName);
            }
            else if (obj == toggleButton)
            {
                SetChanging("ToggleButton");
            }
            else if (obj == momentaryButton)
            {
                SetChanging("MomentaryButton");
            }
            else if (obj == cornerRadius)
            {
                SetChanging("CornerRadius");
            }
            else if (obj == borderThickness)
            {
                SetChanging("BorderThickness");
            }
            else if (obj == pressedBorderThickness)
            {
                SetChanging("PressedBorderThickness");
            }
            else if (obj == foregroundBrush || obj == foregroundBrush.Expression)
            {
                SetChanging("BForeground");
            }
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("BBackground");
            }
            else if (obj == borderBrush || obj == borderBrush.Expression)
            {
                SetChanging("BBorderBrush");
            }
            else if (obj == mouseOverBrush || obj == mouseOverBrush.Expression)
            {
                SetChanging("BMouseOverBrush");
            }
            else if (obj == pressedBrush || obj == pressedBrush.Expression)
            {
                SetChanging("BPressedBrush");
            }
            else if (obj == textWrapping)
            {
                SetChanging("TextWrapping");
            }
            else if (obj == esignConfig)
            {
                SetChanging("BEsign");
            }
            else if (obj == numberOfDecimals)
            {
                SetChanging("INumberOfDecimals");
            }
            else if (obj == setTags)
            {
                SetChanging("BSetTags");
            }
            else if (obj == buttonType)
            {
                // Changing the button type starts a compound undo step before the change is
                // recorded, so the edits that follow can be undone as one; CompoundDo(false) has
                // to close it.
                CompoundDo(true);
                SetChanging("ButtonType");
            }
            else
            {
                // Objects not listed here go to the base class.
                base.ProcessPropertyChanging(obj, e);
            }
        }

        private void CompoundDo(bool begin)
        {
            // Without a GView ancestor nothing is grouped, and the change is still recorded.
            GView view = WPFHelpers.WPFHelper.GetVisualParent<GView>((Visual)Component);
            if (view != null)
            {
                if (begin)
                    view.BeginCompoundDo();
                else
                    view.EndCompoundDo();
            }
        }
#endif

        private void UpdateButtonState(bool pressed)
        {
            string pressedtag;
            string notpressedtag;

            // Nothing happens until the button is subscribed or when it is not a momentary button.
            if (!IsSubscribed)
                return;

            if (!momentaryButton.MomentaryButton.Value)
                return;

            pressedtag = FormatExpressionValue(momentaryButton.Pressed.Expression);
            // The pressed match is checked first and returns, so if the pressed and released
            // values format the same, the pressed look wins.
            if (FormatExpressionValue(momentaryButton.Tag.Expression) == pressedtag)
            {
                if (ButtonAction.ButtonType.SelectedValue.Equals("Script"))
                {
                    UpdateRefreshState(false);
                }
                ApplyPressedVisual(buttonElement, null);
                return;
            }

            notpressedtag = FormatExpressionValue(momentaryButton.NotPressed.Expression);
            // The released look is only applied when the caller passes pressed as false; a true
            // argument with the tag at the released value leaves the visuals unchanged.
            if (FormatExpressionValue(momentaryButton.Tag.Expression) == notpressedtag && !pressed)
            {
                if (ButtonAction.ButtonType.SelectedValue.Equals("Script"))
                {
                    UpdateRefreshState(true);
                }
                UpdateHoverVisual(buttonElement, null);
            }
        }

        private string FormatExpressionValue(string description)
        {
            string separatorstring;
            int numbers;
            int decimalnumbers;
            char separator;
            string test = description;

            if (momentaryButton.Tag.IsDecimal)
            {
                separatorstring = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // Any separator other than "." is treated as ',' for the split, while Contains and
                // the appended separator use the culture string itself.
                if (separatorstring == ".") { separator = '.'; }
                else { separator = ','; }

                if (test.Contains(separatorstring))
                {
                    // The last separator-split segment counts as the fraction digits; it is padded
                    // with zeros up to the project Decimals setting, so "1.5" with 3 decimals
                    // becomes "1.500". Longer fractions are left as they are.
                    string testnumber = test.Split(separator)[test.Split(separator).Length - 1];
                    for (decimalnumbers = testnumber.Length; decimalnumbers < ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals; decimalnumbers++)
                    {
                        test = test + "0";
                    }
                }
                else
                {
                    // A value with no separator gets one plus Decimals zeros, so "2" with 2
                    // decimals becomes "2.00", letting it be compared as text with the tag's
                    // formatted value.
                    test = test + separatorstring;
                    for (numbers = 0; numbers < ConfigSuite.ProjectSettings.ProjectSettingsHandler.Decimals; numbers++)
                    {
                        test = test + "0";
                    }
                }
            }
            else if (momentaryButton.Tag.IsBoolean)
            {
                // "FALSE" in any case, "0" and blank or whitespace-only text become "False"; any
                // other text becomes "True".
                if (test.ToUpper() == "FALSE" || test == "0")
                {
                    test = "False";
                }
                else { if (test.Trim() == "") { test = "False"; } else { test = "True"; } }

                // When the button's own expression matches case-insensitively, its exact spelling
                // is kept so the later string comparison with the tag value succeeds.
                if (expression.Expression.ToUpper() == test.ToUpper()) { test = expression.Expression; }
            }
            return test;
        }
    }
}
