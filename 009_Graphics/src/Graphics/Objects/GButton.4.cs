/*
 * Lets a script-type button be driven from the keyboard and supplies several lifecycle hooks for
 * the button. Enter and Space each run the configured press or hold logic and then reuse the mouse
 * handlers, so a key press acts like a click. Each key keeps its own held flag: a repeated
 * key-down while the key is held runs the hold logic instead of the press logic. GetLogics gathers
 * the logical units the button depends on. The other overrides restore initial expression, brush,
 * toggle and border values, reapply the checked visual and copy validation events to a clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;

using Kernel;
using Graphics.Views;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.Converter;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.TagMouseEvents;
using WPFHelpers;
using Kernel.View;
using Kernel.Security;
using WPFHelpers.Script;
using System.Windows.Input;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Keys do nothing unless the permission check passes and the button type is exactly
            // "Script"; key-up applies the same two gates.
            if (Kernel.Security.PermissionHandler.CanEditDoAction(this) == false)
                return;
            if (ButtonAction.ButtonType.SelectedValue.Equals("Script") == false)
                return;

            if (e.Key == Key.Enter)
            {
                // The first Enter key-down sets isPressed, so later key-downs from keyboard
                // auto-repeat run the hold logic here instead of the press logic below. A unit is
                // subscribed only on first use, and the unit itself is passed as the single
                // argument.
                if (isPressed && MouseWhile != null && MouseWhile.LogicalUnit != null)
                {
                    if (MouseWhile.LogicalUnit.IsSubscribed == false)
                        MouseWhile.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseWhile.LogicalUnit), true);
                    MouseWhile.LogicalUnit.Execute(new object[] { MouseWhile.LogicalUnit });
                }

                if (isPressed == false && MouseDown != null && MouseDown.LogicalUnit != null)
                {
                    if (MouseDown.LogicalUnit.IsSubscribed == false)
                        MouseDown.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseDown.LogicalUnit), true);
                    MouseDown.LogicalUnit.Execute(new object[] { MouseDown.LogicalUnit });
                }

                // The mouse-down handler is reused with null event args so the visual press
                // follows the click path. The flag is set afterwards so that the checks above see
                // the state from before this event.
                OnMouseLeftButtonDown(sender, null);
                isPressed = true;
            }
            else if (e.Key == Key.Space)
            {
                // Space mirrors Enter but uses isSuppressed as its own held flag, so holding one
                // key does not change which logic the other key runs.
                if (isSuppressed && MouseWhile != null && MouseWhile.LogicalUnit != null)
                {
                    if (MouseWhile.LogicalUnit.IsSubscribed == false)
                        MouseWhile.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseWhile.LogicalUnit), true);
                    MouseWhile.LogicalUnit.Execute(new object[] { MouseWhile.LogicalUnit });
                }

                if (isSuppressed == false && MouseDown != null && MouseDown.LogicalUnit != null)
                {
                    if (MouseDown.LogicalUnit.IsSubscribed == false)
                        MouseDown.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseDown.LogicalUnit), true);
                    MouseDown.LogicalUnit.Execute(new object[] { MouseDown.LogicalUnit });
                }

                OnMouseLeftButtonDown(sender, null);
                isSuppressed = true;
            }
        }

        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            if (Kernel.Security.PermissionHandler.CanEditDoAction(this) == false)
                return;
            if (ButtonAction.ButtonType.SelectedValue.Equals("Script") == false)
                return;

            if (e.Key == Key.Enter)
            {
                // Release logic for Enter runs only if an earlier Enter key-down set isPressed.
                if (isPressed && MouseUp != null && MouseUp.LogicalUnit != null)
                {
                    if (MouseUp.LogicalUnit.IsSubscribed == false)
                        MouseUp.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseUp.LogicalUnit), true);
                    MouseUp.LogicalUnit.Execute(new object[] { MouseUp.LogicalUnit });
                }

                OnMouseButtonUp(sender, null);
                isPressed = false;
            }
            else if (e.Key == Key.Space)
            {
                // For Space the release logic does not check isSuppressed, so it runs on every
                // Space key-up that passes the gates above.
                if (MouseUp != null && MouseUp.LogicalUnit != null)
                {
                    if (MouseUp.LogicalUnit.IsSubscribed == false)
                        MouseUp.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseUp.LogicalUnit), true);
                    MouseUp.LogicalUnit.Execute(new object[] { MouseUp.LogicalUnit });
                }

                OnMouseButtonUp(sender, null);
                isSuppressed = false;
            }
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

            // For "Action" buttons, units whose FunctionName prefix before the first underscore
            // equals this button's name are removed. For example, "Button1_Click" is dropped when
            // Name is "Button1". A FunctionName without an underscore is compared whole.
            if(ButtonAction.ButtonType.SelectedValue.Equals("Action"))
            {
                for(int i = 0; i < units.Count; i++)
                {
                    if(units[i] is GLogicalUnit)
                    {
                        var name = units[i].FunctionName.Split('_')[0];

                        if (name.Equals(Name.Text))
                        {
                            units.RemoveAt(i);
                            // Stepping i back after RemoveAt makes the loop re-check the element
                            // that shifted into slot i, so adjacent matches are not skipped.
                            i--;
                        }
                    }
                }
            }

            fontFormat.GetLogics(units);

            // Adds the logic unit of each tag/value entry. Entries with an empty tag or no logic
            // are skipped, and the Contains check keeps a unit from being added twice.
            if(setTags != null)
            {
                for (int i = 0; i < setTags.TagsAndValues.Count; i++)
                {
                    if (string.IsNullOrEmpty(setTags.TagsAndValues[i].Tag))
                        continue;
                    if (setTags.TagsAndValues[i].Logic == null)
                        continue;
                    if (units.Contains(setTags.TagsAndValues[i].Logic.LogicalUnit))
                        continue;
                    units.Add(setTags.TagsAndValues[i].Logic.LogicalUnit);
                }
            }
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // Only toggle buttons take part. A checked state at cache initialisation reapplies the
            // pressed visual, while unchecked or indeterminate (null) leaves the visual as it is.
            ToggleButton toggle = buttonElement as ToggleButton;
            if (toggle == null)
                return;
            bool? isChecked = toggle.IsChecked;
            if(isChecked.HasValue)
            {
                if (isChecked.Value)
                    ApplyVisualState(true);
            }
        }

        public override void CloneValidationEvents(object target)
        {
            base.CloneValidationEvents(target);

            GButton other = target as GButton;
            // Expression validation events are copied only when the target is also a GButton and
            // this button has an expression.
            if (other != null)
            {
                if (expression != null)
                {
                    expression.CloneValidationEvents(other.Expression);
                }
            }
        }

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (expression != null)
            {
                // The expression is reset to its initial value only when no tag expression drives
                // it, so values bound to tags keep their current state.
                if (expression.LogicalExpr == null || expression.LogicalExpr.HasTagExpression == false)
                {
                    expression.Expression = expression.InitialValue;
                }
            }

            foreground.SelectedBrush = foreground.InitialValue;

            ToggleButton toggle = buttonElement as ToggleButton;
            if(toggle != null && ButtonToggleButton.Tag != null)
            {
                if (ButtonToggleButton.Tag.LogicalExpr == null || ButtonToggleButton.Tag.LogicalExpr.HasTagExpression == false)
                {
                    // If parsing fails, TryParse leaves value false, so an initial value of "yes"
                    // or an empty string starts the toggle unchecked.
                    bool.TryParse(tagEditor.InitialValue, out bool value);
                    toggle.IsChecked = value;
                }
            }

            if(BorderThickness != null)
            {
                // Each side is cast to int, which truncates fractions: a left value of 1.7 is
                // applied as 1. The same holds for the pressed thickness below.
                ChangeBorderThickness((int)BorderThickness.Left.Value.Value, (int)BorderThickness.Top.Value.Value, (int)BorderThickness.Right.Value.Value, (int)BorderThickness.Bottom.Value.Value);
            }

            if(PressedBorderThickness != null)
            {
                ChangeBorderThicknessPressed((int)PressedBorderThickness.Left.Value.Value, (int)PressedBorderThickness.Top.Value.Value, (int)PressedBorderThickness.Right.Value.Value, (int)PressedBorderThickness.Bottom.Value.Value);
            }
        }
    }
}
