/*
 * Turns change notifications from the button's settings objects into named property changes, and
 * runs the momentary-button behaviour for script buttons. RefreshScriptBinding compares the
 * momentary tag's value with its configured pressed and not-pressed values, after FormatValue has
 * put all of them in the same text form. On a match it runs the press or release path of
 * SetMouseSubscriptions and updates the button's look. The press path starts a repeating 300 ms
 * timer, and OnTimerTick passes each tick to the component's dispatcher.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Each branch compares obj by reference with one settings object, and the first match
        /// wins. Brush branches also match the brush's Expression object. Any other sender goes to
        /// the base class.
        /// </summary>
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
                // The style object's own property name is forwarded, not a fixed name.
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
            else if (obj == foreground || obj == foreground.Expression)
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
                // The compound group is begun before the ButtonType change is reported, so the
                // changes that follow can be grouped with it.
                CompoundDo(true);
                SetChanging("ButtonType");
            }
            else { base.ProcessPropertyChanging(obj, e); }
        }
        /// <summary>
        /// Does nothing when the component has no GView ancestor.
        /// </summary>
        private void CompoundDo(bool begin)
        {
            var gview = WPFHelper.GetVisualParent<GView>(Component);
            if (gview == null) return;

            if (begin) { gview.BeginCompoundDo(); }
            else { gview.EndCompoundDo(); }
        }

        /// <summary>
        /// Replays the mouse down/up handling that matches the current value of the momentary button tag
        /// </summary>
        private void RefreshScriptBinding(bool subscribe)
        {
            // Runs only while subscribed and in momentary mode.
            if (!IsSubscribed) return;
            if (!momentaryButton.MomentaryButton.Value) return;

            var tagExp = FormatValue(momentaryButton.Tag.Expression);
            var pressedExp = FormatValue(momentaryButton.Pressed.Expression);
            // If the tag holds the pressed value, script buttons run the press path
            // (SetMouseSubscriptions(false)) and then the pressed visual is applied.
            if (tagExp == pressedExp)
            {
                if (ButtonAction.ButtonType.SelectedValue.Equals("Script"))
                    SetMouseSubscriptions(false);
                this.ApplyPressedVisual(buttonElement, null);
                return;
            }

            // Not pressed
            var notPressedExp = FormatValue(momentaryButton.NotPressed.Expression);
            if (tagExp != notPressedExp) return;
            // With subscribe true, a not-pressed value is ignored, so the release path runs only
            // when called with subscribe false.
            if (subscribe) return;

            if (ButtonAction.ButtonType.SelectedValue.Equals("Script"))
                SetMouseSubscriptions(true);
            this.UpdateHoverVisual(buttonElement, null);
        }

        private string FormatValue(string value)
        {
            var result = value;

            // Pads the fraction with zeros up to ProjectSettingsHandler.Decimals. For example,
            // with a "," separator and 3 decimals, "1,5" becomes "1,500" and "2" becomes "2,000".
            // Longer fractions are kept as they are.
            if (momentaryButton.Tag.IsDecimal)
            {
                var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // Any separator other than "." is split on ','.
                var separatorChar = separator == "." ? '.' : ',';

                if (result.Contains(separator))
                {
                    var splittedValue = result.Split(separatorChar);
                    for (int i = splittedValue[splittedValue.Length - 1].Length; i < ProjectSettingsHandler.Decimals; i++)
                        result += "0";
                }
                else
                {
                    result += separator;
                    for (int i = 0; i < ProjectSettingsHandler.Decimals; i++)
                        result += "0";
                }
                return result;
            }

            // Values of tags that are neither decimal nor boolean are compared unchanged.
            if (!momentaryButton.Tag.IsBoolean)
                return value;

            // "false" in any case, "0", empty or blank text become "False", and all other text
            // becomes "True".
            if (result.ToUpper() == "FALSE" || result == "0" || result.Trim() == "")
                result = "False";
            else
                result = "True";

            // If the button's expression text matches the result ignoring case, its own casing is
            // used instead. For example, an expression of "TRUE" gives "TRUE".
            if (expression.Expression.ToUpper() == result.ToUpper())
                result = expression.Expression;
            return result;
        }

        /// <summary>
        /// With released true, it stops the hold timer, subscribes the MouseUp unit if needed and
        /// executes it. With false, it restarts the hold timer when a MouseWhile unit exists, then
        /// runs MouseDown unless isPressed is set.
        /// </summary>
        private void SetMouseSubscriptions(bool released)
        {
            if (released)
            {
                if (holdTimer != null)
                {
                    holdTimer.Dispose();
                    holdTimer = null;
                }

                if (MouseUp?.LogicalUnit == null) return;

                if (!MouseUp.LogicalUnit.IsSubscribed)
                {
                    MouseUp.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseUp.LogicalUnit), true);
                }

                MouseUp.LogicalUnit.Execute(new object[] { MouseUp.LogicalUnit });
                return;
            }

            if (MouseWhile?.LogicalUnit != null)
            {
                if (holdTimer != null)
                {
                    holdTimer.Dispose();
                }
                // Any earlier timer is disposed first, so only one hold timer ticks at a time.
                holdTimer = new System.Threading.Timer(OnTimerTick);
                // The first tick comes after 300 ms and the next ones every 300 ms, on a
                // thread-pool thread.
                holdTimer.Change(300, 300);
            }

            // The hold timer is started before this check, so it runs even when MouseDown is
            // skipped.
            if (MouseDown?.LogicalUnit == null || isPressed) return;

            if (!MouseDown.LogicalUnit.IsSubscribed)
            {
                MouseDown.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseDown.LogicalUnit), true);
            }

            MouseDown.LogicalUnit.Execute(new object[] { MouseDown.LogicalUnit });
        }

        private void OnTimerTick(object state)
        {
            // Ticks that arrive after disposal are ignored.
            if (disposed)
                return;
            // Invoke blocks the timer thread until SyncMouseWhileSubscription has finished on the
            // UI thread.
            if (Component != null && Component.Dispatcher != null)
                Component.Dispatcher.Invoke(new Action(SyncMouseWhileSubscription));
        }
    }
}
