using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using ConfigSuite.AttributeHelper;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;

using WPFHelpers.Controls;

using Control = System.Windows.Controls.Control;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, IEventHandler, IExpandProperty, IScriptSetText, INumberOfDecimals
    {
        /// <summary>
        /// Resets the button to its configured start state; values driven by a live tag expression
        /// are skipped because the next tag update will overwrite them.
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // Only a static text expression is restored to its initial value; a LogicalExpr that
            // is null counts as static.
            if (expression != null && (expression.LogicalExpr == null || !expression.LogicalExpr.HasTagExpression))
                expression.Expression = expression.InitialValue;

            foregroundBrush.SelectedBrush = foregroundBrush.InitialValue;

            var button = buttonElement as ToggleButton;
            if (button != null && ButtonToggleButton.Tag != null && (ButtonToggleButton.Tag.LogicalExpr == null || !ButtonToggleButton.Tag.LogicalExpr.HasTagExpression))
            {
                bool value;
                // An initial value that does not parse as a bool, including null or empty, leaves
                // the toggle unchecked.
                if (!bool.TryParse(tagEditor.InitialValue, out value))
                    value = false;
                button.IsChecked = value;
            }

            if (BorderThickness != null)
            {
                // Thickness components are truncated to whole pixels, so 1.7 becomes 1.
                int left = (int)BorderThickness.Left.Value;
                int top = (int)BorderThickness.Top.Value;
                int right = (int)BorderThickness.Right.Value;
                int bottom = (int)BorderThickness.Bottom.Value;
                ChangeBorderThickness(left, top, right, bottom);
            }
            if (PressedBorderThickness != null)
            {
                int left = (int)PressedBorderThickness.Left.Value;
                int top = (int)PressedBorderThickness.Top.Value;
                int right = (int)PressedBorderThickness.Right.Value;
                int bottom = (int)PressedBorderThickness.Bottom.Value;
                ChangeBorderThicknessPressed(left, top, right, bottom);
            }
        }

        public override void Subscribe(IEngine eng, bool activate)
        {
            // UpdatingTag stays true only while the base subscription runs, so tag values arriving
            // during subscription are not handled as a momentary press or release.
            ButtonMomentaryButton.UpdatingTag = true;
            base.Subscribe(eng, activate);
            ButtonMomentaryButton.UpdatingTag = false;
            if (activate)
            {
                buttonElement.PreviewKeyDown += HandleKeyDown;
                buttonElement.PreviewKeyUp += HandleKeyUp;
            }
            else
            {
                buttonElement.PreviewKeyDown -= HandleKeyDown;
                buttonElement.PreviewKeyUp -= HandleKeyUp;
            }
            // The casts below assume buttonElement is a ToggleButton whenever the toggle option is
            // on; an InvalidCastException is thrown otherwise.
            if (ButtonToggleButton.ToggleButton.Value)
            {
                if (activate)
                {
                    ((ToggleButton)buttonElement).Checked += OnToggleCheckChanged;
                    ((ToggleButton)buttonElement).Unchecked += OnToggleCheckChanged;
                    // Applies the pressed or released look for the current check state at
                    // activation; IsChecked.Value throws if the state is null.
                    ApplyButtonAppearance(((ToggleButton)buttonElement).IsChecked.Value);
                }
                else
                {
                    ((ToggleButton)buttonElement).Checked -= OnToggleCheckChanged;
                    ((ToggleButton)buttonElement).Unchecked -= OnToggleCheckChanged;
                }
            }
            if (ButtonAction != null && ButtonAction.ScreenTagsPicker != null)
            {
                ButtonAction.ScreenTagsPicker.SetNotificationChanges(IsSubscribed);
            }
            if (SetTags != null)
            {
                foreach (var tagToSetAndValue in SetTags.TagsAndValues)
                {
                    if (!string.IsNullOrEmpty(tagToSetAndValue.Tag) && tagToSetAndValue.Logic != null)
                        tagToSetAndValue.Logic.LogicalUnit.Subscribe(eng, this, 0, activate);
                }
            }
            if (fontFormat != null)
                fontFormat.Subscribe(eng, activate);
            if (expression != null)
                expression.SubscribeQualities(eng, activate);
            if (expression != null)
                expression.SubscribeDynamicSize(eng, this, activate);
            if (buttonAction != null && buttonAction.ToogleTag != null)
            {
                buttonAction.ToogleTag.SubscribeQualities(eng, activate);
            }
        }

        /// <summary>
        /// Mirrors the check state into the toggle tag as "1" or "0" before repainting, so the tag
        /// and the look stay in step.
        /// </summary>
        private void OnToggleCheckChanged(object sender, RoutedEventArgs e)
        {
            if (toggleButton.Tag != null)
                toggleButton.Tag.Expression = ((ToggleButton)buttonElement).IsChecked == true ? "1" : "0";
            ApplyButtonAppearance(((ToggleButton)buttonElement).IsChecked.Value);
        }

        public void ProcessEvent(IEvent ev)
        {
            if (!string.IsNullOrEmpty(expression.Expr))
            {
                // Resubscribing rebuilds the tag subscriptions for the current expression before
                // the text is refreshed.
                base.Subscribe(_engine, false);
                base.Subscribe(_engine, true);
                UpdateText();
            }
        }

        #region GObject Members
#if false // repeat of GButton.5.cs (the wrapper over ScriptRuntime's RotatableScriptObject is built)
        public override Type getScriptWrapper()
        {
            return typeof(IButton);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ButtonAdapter(this);
        }
#endif
        #endregion GObject Members

        /// <summary>
        /// Priority order: hover wins over pressed, and pressed wins over released. Each branch
        /// returns early so a later branch cannot overwrite the brush.
        /// </summary>
        void ApplyButtonAppearance(bool pressed)
        {
            // A brush whose text form contains "#00" or ends in ", 0)" is treated as transparent
            // and skipped, so the underlying background stays visible.
            if (buttonElement.IsMouseOver && MouseOverBrush != null
                && !MouseOverBrush.SelectedBrush.ToString().Contains("#00")
                && !MouseOverBrush.SelectedBrush.ToString().EndsWith(", 0)"))
            {
                ((Control)buttonElement).Background = MouseOverBrush.SelectedBrush;
                // Animation is queued on the dispatcher so it runs after the current input event;
                // with no dispatcher only the static brush is applied.
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(ApplyMouseOverGifLoop);
                return;
            }

            if (pressed)
            {
                if (PressedBrush != null
                    && !PressedBrush.SelectedBrush.ToString().Contains("#00")
                    && !PressedBrush.SelectedBrush.ToString().EndsWith(", 0)"))
                {
                    ((Control)buttonElement).Background = PressedBrush.SelectedBrush;
                    Dispatcher dispatcher = DispatcherObject;
                    if (dispatcher != null)
                        dispatcher.InvokeAsync(ApplyPressedGifLoop);
                }

                if (PressedBorderThickness == null)
                    ((Control)buttonElement).BorderThickness = GetBorderThickness(true);
                else
                {
                    Thickness thicknessPressed = GetBorderThickness(true);
                    // Both branches end up applying the pressed thickness; when it differs from
                    // the configured value, the computed one is used.
                    if (thicknessPressed != PressedBorderThickness.Thickness)
                        ((Control)buttonElement).BorderThickness = thicknessPressed;
                    else
                        ((Control)buttonElement).BorderThickness = PressedBorderThickness.Thickness;
                }
                return;
            }

            // A momentary button whose tag still holds the pressed value keeps its pressed look,
            // which avoids a flicker back to released before the tag changes.
            if (ButtonMomentaryButton.MomentaryButton.Value
                && !string.IsNullOrEmpty(ButtonMomentaryButton.Pressed.Expr)
                && momentaryButton.Tag.Expression == momentaryButton.Pressed.Expression)
                return;

            if (Background != null
                && !Background.SelectedBrush.ToString().Contains("#00")
                && !Background.SelectedBrush.ToString().EndsWith(", 0)"))
            {
                ((Control)buttonElement).Background = Background.SelectedBrush;
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(ApplyBackgroundGifRepeat);
            }

            if (BorderThickness == null)
                ((Control)buttonElement).BorderThickness = GetBorderThickness(false);
            else
            {
                Thickness thicknessReleased = GetBorderThickness(false);
                if (thicknessReleased != BorderThickness.Thickness)
                    ((Control)buttonElement).BorderThickness = thicknessReleased;
                else
                    ((Control)buttonElement).BorderThickness = BorderThickness.Thickness;
            }
        }
    }
}
