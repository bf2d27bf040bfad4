using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using ConfigSuite.AttributeHelper;

using Graphics.Objects.Properties;

using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System.Threading;
using System.Windows.Threading;

namespace Graphics.Objects
{
    // Base for buttons with action

    public partial class GButton : AbstractGObjectWithActionRotatable, Properties.INumberOfDecimals, IEventHandler, IExpandProperty, Properties.IScriptSetText
        {
        #region Mouse Events

        private void ApplyPressedVisual(object sender, MouseButtonEventArgs e)
            {
            // Toggle buttons keep their own checked visuals, so press styling is skipped for them.
            if (buttonElement is System.Windows.Controls.Primitives.ToggleButton)
                return;

            if (PressedBrush is not null)
                {
                // A brush whose text has a zero alpha ("#00..." or ending ", 0)") counts as
                // transparent and leaves the current background in place.
                if (!PressedBrush.SelectedBrush.ToString().Contains("#00") && !PressedBrush.SelectedBrush.ToString().EndsWith(", 0)"))
                    {
                    ((Control)buttonElement).Background = PressedBrush.SelectedBrush;
                    // The animated background is queued on the dispatcher rather than set inline,
                    // so it runs after this handler returns.
                    DispatcherObject?.InvokeAsync(ApplyPressedGifBackground);
                    }
                }

            // The pressed thickness is applied only when it differs from the normal one; otherwise
            // the computed pressed thickness is used directly.
            if (PressedBorderThickness is not null && BorderThickness.CompareTo(PressedBorderThickness) != 0)
                {
                Thickness thickness = GetBorderThickness(true);
                if (thickness != PressedBorderThickness.Thickness)
                    ((Control)buttonElement).BorderThickness = thickness;
                else
                    ((Control)buttonElement).BorderThickness = PressedBorderThickness.Thickness;
                }
            else
                ((Control)buttonElement).BorderThickness = GetBorderThickness(true);

            // A null event comes from a programmatic call and is treated as a press; a real event
            // sets the tag only for the left button.
            if (e is null || e.LeftButton == MouseButtonState.Pressed)
                {
                SyncMomentaryExpression(true);
                }
            }

        /// <summary>
        /// Restores the hover or normal look after release, or refreshes the look when called with
        /// a null event.
        /// </summary>
        private void UpdateHoverVisual(object sender, MouseButtonEventArgs e)
            {
            if (buttonElement is null || buttonElement is System.Windows.Controls.Primitives.ToggleButton)
                return;

            bool pressed;
            // A real mouse event means release, so the momentary tag goes back to its not-pressed
            // value before the visuals are chosen.
            if (e is not null)
                {
                SyncMomentaryExpression(false);
                pressed = false;
                }
            else
                {
                // With no event, the button counts as still held when its tag currently equals the
                // pressed expression.
                pressed = ButtonMomentaryButton.MomentaryButton.Value
                    && !string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr)
                    && momentaryButton.Tag.Expression == momentaryButton.Pressed.Expression;
                }

            if (PressedBrush is not null)
                {
                if (!PressedBrush.SelectedBrush.ToString().Contains("#00") && !PressedBrush.SelectedBrush.ToString().EndsWith(", 0)") && !pressed)
                    {
                    ((Control)buttonElement).Background = Background.SelectedBrush;
                    DispatcherObject?.InvokeAsync(ApplyBackgroundGifOnce);

                    // The refresh timer is restarted only when one exists.
                    if (refreshTimer != null)
                        UpdateRefreshState(true);
                    }
                }

            if (MouseOverBrush is not null)
                {
                if (!MouseOverBrush.SelectedBrush.ToString().Contains("#00") && !MouseOverBrush.SelectedBrush.ToString().EndsWith(", 0)"))
                    {
                    // A held momentary button keeps the pressed brush even over the hover path.
                    if (pressed)
                        {
                        ((Control)buttonElement).Background = PressedBrush.SelectedBrush;
                        DispatcherObject?.InvokeAsync(ApplyPressedGifOnce);
                        }
                    else if (e is not null)
                        {
                        ((Control)buttonElement).Background = MouseOverBrush.SelectedBrush;
                        DispatcherObject?.InvokeAsync(ApplyMouseOverGifOnce);
                        }
                    else
                        {
                        ((Control)buttonElement).Background = Background.SelectedBrush;
                        DispatcherObject?.InvokeAsync(ApplyBackgroundGifLoop);
                        }
                    }
                }

            if (BorderThickness is not null && BorderThickness.CompareTo(PressedBorderThickness) != 0)
                {
                // While held, the pressed border stays and the normal thickness is not restored.
                if (pressed)
                    return;

                Thickness thickness = GetBorderThickness(false);
                if (thickness != BorderThickness.Thickness)
                    ((Control)buttonElement).BorderThickness = thickness;
                else
                    ((Control)buttonElement).BorderThickness = BorderThickness.Thickness;
                }
            else
                ((Control)buttonElement).BorderThickness = GetBorderThickness(false);
            }
        #endregion

        #region Event Handlers

        void OnWrapRefresh(object sender, EventArgs e)
            {
            UpdateWrap();
            }
        #endregion

        #region Private functions and Helpers

        private void SyncMomentaryExpression(bool pressed)
            {
            // The tag is written only at runtime, never in the editor.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return;

            if (!ButtonMomentaryButton.MomentaryButton.Value)
                return;

            if (string.IsNullOrEmpty(ButtonMomentaryButton.Tag.Expr))
                return;

            if (pressed)
                {
                if (string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr))
                    return;

                // UpdatingTag is raised around the write so the assignment can be told apart from
                // other tag changes; it is cleared right after.
                ButtonMomentaryButton.UpdatingTag = true;
                ButtonMomentaryButton.Tag.Expression = ButtonMomentaryButton.Pressed.Expression;
                ButtonMomentaryButton.UpdatingTag = false;
                }
            else if (!string.IsNullOrEmpty(ButtonMomentaryButton.NotPressed.Expr))
                {
                ButtonMomentaryButton.UpdatingTag = true;
                ButtonMomentaryButton.Tag.Expression = ButtonMomentaryButton.NotPressed.Expression;
                ButtonMomentaryButton.UpdatingTag = false;
                }
            }

        void OnButtonSizeChanged(object sender, SizeChangedEventArgs e)
            {
            System.Windows.Size sz;
            double width, height;
            sz = WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0);
            width = sz.Width;
            height = sz.Height;
            // A NaN dimension falls back to the minimum size so the inner element never gets an
            // undefined size.
            buttonElement.Height = (!double.IsNaN(height)) ? height : getMinimumSize().Height;
            buttonElement.Width = (!double.IsNaN(width)) ? width : getMinimumSize().Width;
            }
        #endregion

        #region Loading

#if false // repeat of GButton.2.cs
        public override void LoadContainer()
            {
            // Loading is skipped on the thread named "SaveHTMLThread".
            if (Thread.CurrentThread.Name == "SaveHTMLThread") return;

            base.LoadContainer();

            // Every expression and tag must point back to this object as its container after the
            // base load, so they resolve against the owning screen.
            expression.Container = this;

            momentaryButton.Tag.Container = this;

            toggleButton.Tag.Container = this;

            buttonAction.ToogleTag.Container = this;

            backgroundBrush.Expression.Container = this;
            foregroundBrush.Expression.Container = this;
            borderBrush.Expression.Container = this;
            mouseOverBrush.Expression.Container = this;
            pressedBrush.Expression.Container = this;

            borderThickness._LeftTag.Container = this;
            borderThickness._RightTag.Container = this;
            borderThickness._TopTag.Container = this;
            borderThickness._BottomTag.Container = this;

            pressedBorderThickness._LeftTag.Container = this;
            pressedBorderThickness._RightTag.Container = this;
            pressedBorderThickness._TopTag.Container = this;
            pressedBorderThickness._BottomTag.Container = this;
            }
#endif
        #endregion
        }
    }
