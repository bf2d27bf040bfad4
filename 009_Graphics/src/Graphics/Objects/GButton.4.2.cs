/*
 * Maps alignment choices onto the WPF button element, fills the text-wrapping and alignment option
 * lists with localized labels, and runs script logic from the keyboard. For Enter and Space,
 * key-down runs the "down" unit on the first press and the "while" unit on later key-down events
 * while the key stays held. Each key has its own held flag, which key-up clears after running the
 * "up" unit. Logic gathering, cache initialization and validation cloning each call the base class
 * first and then add button-specific steps.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Security;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Sets the content alignment from the selected index: 0 gives Left, 1 gives Center and 2
        /// gives Right. Any other index, or an element that is neither a Button nor a ToggleButton,
        /// leaves the alignment unchanged.
        /// </summary>
        private void ApplyTextHorizontalAlign()
        {
            // The alignment property may not exist yet, so there is nothing to apply.
            if (this.textHorizontalAlign == null)
            {
                return;
            }
            if (this.buttonElement is System.Windows.Controls.Button)
            {
                switch (this.textHorizontalAlign.SelectedIndex)
                {
                    case 0:
                        (this.buttonElement as System.Windows.Controls.Button).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case 1:
                        (this.buttonElement as System.Windows.Controls.Button).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case 2:
                        (this.buttonElement as System.Windows.Controls.Button).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                }
            }
            else if (this.buttonElement is System.Windows.Controls.Primitives.ToggleButton)
            {
                switch (this.textHorizontalAlign.SelectedIndex)
                {
                    case 0:
                        (this.buttonElement as System.Windows.Controls.Primitives.ToggleButton).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case 1:
                        (this.buttonElement as System.Windows.Controls.Primitives.ToggleButton).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case 2:
                        (this.buttonElement as System.Windows.Controls.Primitives.ToggleButton).HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                }
            }
        }

        /// <summary>
        /// The wrapping labels are added in a fixed order (no wrap, wrap, wrap with overflow), so
        /// each entry's position in this list is the index a selection reports.
        /// </summary>
        private void PopulateTextWrappingOptions()
        {
            List<string> a = new List<string>();
            a.Add(StringTable.TextWrappingNoWrap);
            a.Add(StringTable.TextWrappingWrap);
            a.Add(StringTable.TextWrappingWrapWithOverflow);
            this.textWrapping.Options = a;
        }

        /// <summary>
        /// The list order must match the index cases in ApplyTextHorizontalAlign: Left, Center and
        /// Right sit at 0, 1 and 2.
        /// </summary>
        private void PopulateTextAlignOptions()
        {
            List<string> list = new List<string>
            {
                StringTable.TextAlignTop,
                StringTable.TextAlignCenter,
                StringTable.TextAlignBottom
            };
            this.textVerticalAlign.Options = list;
            list = new List<string>
            {
                StringTable.TextAlignLeft,
                StringTable.TextAlignCenter,
                StringTable.TextAlignRight
            };
            this.textHorizontalAlign.Options = list;
        }

        /// <summary>
        /// Runs only when the permission check passes and the button type is "Script". Other keys
        /// do nothing.
        /// </summary>
        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (!PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            if (!this.ButtonAction.ButtonType.SelectedValue.Equals("Script"))
            {
                return;
            }
            if (args.Key == Key.Enter)
            {
                // The held flag separates the first key-down from repeats while Enter stays
                // pressed. The first event (flag false) runs MouseDown and sets the flag, and each
                // repeat after that runs MouseWhile.
                if (this.MouseWhile != null && this.MouseWhile.LogicalUnit != null && this.isKeyHeld)
                {
                    // A unit is subscribed to the engine, under the logic id from the base class,
                    // just before its first run. This lets it execute even if it was never
                    // subscribed earlier.
                    if (!this.MouseWhile.LogicalUnit.IsSubscribed)
                    {
                        this.MouseWhile.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseWhile.LogicalUnit), true);
                    }
                    this.MouseWhile.LogicalUnit.Execute(new object[] { this.MouseWhile.LogicalUnit });
                }
                if (this.MouseDown != null && this.MouseDown.LogicalUnit != null && !this.isKeyHeld)
                {
                    if (!this.MouseDown.LogicalUnit.IsSubscribed)
                    {
                        this.MouseDown.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseDown.LogicalUnit), true);
                    }
                    this.MouseDown.LogicalUnit.Execute(new object[] { this.MouseDown.LogicalUnit });
                }
                // The pressed look is applied on every key-down, including repeats.
                this.ApplyPressedVisual(sender, null);
                this.isKeyHeld = true;
            }
            else if (args.Key == Key.Space)
            {
                // Space follows the same pattern as Enter but uses its own flag, so holding one
                // key does not change how the other is handled.
                if (this.MouseWhile != null && this.MouseWhile.LogicalUnit != null && this.isHoldActive)
                {
                    if (!this.MouseWhile.LogicalUnit.IsSubscribed)
                    {
                        this.MouseWhile.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseWhile.LogicalUnit), true);
                    }
                    this.MouseWhile.LogicalUnit.Execute(new object[] { this.MouseWhile.LogicalUnit });
                }
                if (this.MouseDown != null && this.MouseDown.LogicalUnit != null && !this.isHoldActive)
                {
                    if (!this.MouseDown.LogicalUnit.IsSubscribed)
                    {
                        this.MouseDown.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseDown.LogicalUnit), true);
                    }
                    this.MouseDown.LogicalUnit.Execute(new object[] { this.MouseDown.LogicalUnit });
                }
                this.ApplyPressedVisual(sender, null);
                this.isHoldActive = true;
            }
        }

        /// <summary>
        /// Uses the same permission and "Script" checks as key-down, so a blocked press never runs
        /// its release logic.
        /// </summary>
        private void HandleKeyUp(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (!PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            if (!this.ButtonAction.ButtonType.SelectedValue.Equals("Script"))
            {
                return;
            }
            if (args.Key == Key.Enter)
            {
                // MouseUp for Enter runs only if a matching Enter key-down set the held flag.
                if (this.MouseUp != null && this.MouseUp.LogicalUnit != null && this.isKeyHeld)
                {
                    if (!this.MouseUp.LogicalUnit.IsSubscribed)
                    {
                        this.MouseUp.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseUp.LogicalUnit), true);
                    }
                    this.MouseUp.LogicalUnit.Execute(new object[] { this.MouseUp.LogicalUnit });
                }
                // Restores the hover look in place of the pressed look.
                this.UpdateHoverVisual(sender, null);
                this.isKeyHeld = false;
            }
            else if (args.Key == Key.Space)
            {
                // For Space, MouseUp runs whether or not isHoldActive is set.
                if (this.MouseUp != null && this.MouseUp.LogicalUnit != null)
                {
                    if (!this.MouseUp.LogicalUnit.IsSubscribed)
                    {
                        this.MouseUp.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(this.MouseUp.LogicalUnit), true);
                    }
                    this.MouseUp.LogicalUnit.Execute(new object[] { this.MouseUp.LogicalUnit });
                }
                this.UpdateHoverVisual(sender, null);
                this.isHoldActive = false;
            }
        }

        /// <summary>
        /// Collects the logic units that belong to this button into the caller's list and edits
        /// that list in place.
        /// </summary>
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            // In "Action" mode, GLogicalUnits whose function name starts with this button's name
            // are removed. The prefix is the text before the first underscore, so with the name
            // "Btn1" a unit called "Btn1_Click" is dropped.
            if (this.ButtonAction.ButtonType.SelectedValue.Equals("Action"))
            {
                for (int num = 0; num < units.Count; num++)
                {
                    if (units[num] is Kernel.Logic.GLogicalUnit && units[num].FunctionName.Split('_')[0].Equals(base.Name.Text))
                    {
                        units.RemoveAt(num);
                        // After RemoveAt, the next item moves into the current index, so the
                        // counter steps back to check it.
                        num--;
                    }
                }
            }

            // Font formatting adds its own logic units to the same list.
            this.fontFormat.GetLogics(units);
            if (this.setTags != null)
            {
                foreach (TagToSet current in this.setTags.TagsAndValues)
                {
                    // A tag entry contributes only if it has a tag name and a logic object, and
                    // only if that unit is not already in the list, so no unit is added twice.
                    if (!string.IsNullOrEmpty(current.Tag) && current.Logic != null && !units.Contains(current.Logic.LogicalUnit))
                    {
                        units.Add(current.Logic.LogicalUnit);
                    }
                }
            }
        }

        /// <summary>
        /// After the base cache setup, a toggle button that is already checked gets its checked
        /// appearance applied again.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            ToggleButton toggleButton = this.buttonElement as ToggleButton;
            // IsChecked is a nullable bool, so comparing with true treats the indeterminate null
            // state as unchecked.
            if (toggleButton != null && toggleButton.IsChecked == true)
            {
                this.ApplyButtonAppearance(true);
            }
        }

        /// <summary>
        /// When the target is another GButton and this button has an expression, the expression's
        /// validation events are copied onto the target's Expression. Otherwise only the base
        /// events are cloned.
        /// </summary>
        public override void CloneValidationEvents(object target)
        {
            base.CloneValidationEvents(target);
            GButton gButton = target as GButton;
            if (gButton != null && this.expression != null)
            {
                this.expression.CloneValidationEvents(gButton.Expression);
            }
        }
    }
}
