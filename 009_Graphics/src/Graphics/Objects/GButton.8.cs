using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.MockHelper;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, Properties.INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, Properties.IScriptSetText
    {
#if false // repeat of GButton.8.2.cs
        public override void ExecuteHotKey(Properties.GHotKeys hotKey, Properties.HotKeyExecuteAction action)
        {
            GButton button = this;
            bool canDoAction = Kernel.Security.PermissionHandler.CanEditDoAction(this);
            if (!canDoAction || !IsEnabled.ExpressionBool)
                return;
            if (canDoAction)
            {
                if (IsEnabled.ExpressionBool)
                {
                    base.ExecuteHotKey(hotKey, action);

                    if (action == Properties.HotKeyExecuteAction.Execute)
                    {
                        if (ButtonToggleButton.ToggleButton.Value == true)
                        {
                            System.Windows.Controls.Primitives.ToggleButton toggleButton = (System.Windows.Controls.Primitives.ToggleButton)buttonElement;
                            // Negating a null IsChecked leaves it null.
                            toggleButton.IsChecked = !toggleButton.IsChecked;
                        }

                        if (setTags != null && setTags.TagsAndValues != null)
                        {
                            foreach (var ttv in setTags.TagsAndValues)
                            {
                                if (!string.IsNullOrEmpty(ttv.Tag) && ttv.Logic != null && ttv.Logic.LogicalUnit != null)
                                {
                                    // Subscription happens on first use only, before the logic
                                    // executes.
                                    if (!ttv.Logic.LogicalUnit.IsSubscribed)
                                        ttv.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(ttv.Logic.LogicalUnit), true);
                                    ttv.Logic.LogicalUnit.Execute(ttv.Logic.LogicalUnit);
                                }
                            }
                        }

                        ApplyVisualState(true);
                    }
                    else if (action == Properties.HotKeyExecuteAction.KeyUp)
                    {
                        ApplyVisualState(false);
                    }
                }
            }

            // This block is skipped when the action is SCRIPT.
            if (canDoAction && button.ButtonAction.ToString().ToUpper() != "SCRIPT")
            {
                if (button.ButtonAction.ToogleTag.IsEnabledChecked && !string.IsNullOrEmpty(button.ButtonAction.ToogleTag.Expr))
                {
                    Properties.GPropEditTag toogleTag = button.ButtonAction.ToogleTag;
                    string typeofVariable = Kernel.Tag.ViewerTagManager.GetTagType(toogleTag.Expression);

                    Kernel.Tag.ViewerTagManager.GetTagProperty(ButtonAction.ToogleTag.Expr, 0, true);

                    // An unknown tag type skips toggling.
                    if (typeofVariable != null)
                    {
                        switch (typeofVariable)
                        {
                            // DateTime tags are never toggled.
                            case "DateTime":
                                break;
                            default:
                                // The tag is flipped only on Execute, not on KeyUp.
                                if (action == Properties.HotKeyExecuteAction.Execute)
                                {
                                    // Null becomes "0", "false" or "0" (case and spaces ignored)
                                    // becomes "1", and any other value becomes "0". For example, "
                                    // FALSE " gives "1" and "true" gives "0".
                                    if (toogleTag.Expression == null)
                                    {
                                        toogleTag.Expression = "0";
                                    }
                                    else if (toogleTag.Expression.ToLower().Trim().Equals("false"))
                                    {
                                        toogleTag.Expression = "1";
                                    }
                                    else if (toogleTag.Expression.ToLower().Trim().Equals("0"))
                                    {
                                        toogleTag.Expression = "1";
                                    }
                                    else
                                    {
                                        toogleTag.Expression = "0";
                                    }
                                }
                                break;
                        }
                    }
                }

                if (action == Properties.HotKeyExecuteAction.Execute && button.ButtonAction.ActionTarget.IsEnabledChecked && ButtonAction.ActionTarget.SelectedValue != null)
                {
                    Kernel.Helpers.Paths.ResetCache();
                    executeOpenGraphicAction();
                    OnMouseButtonUp(button, null);
                }
            }

            // Self-close runs for both Execute and KeyUp.
            if (button.ButtonAction.SelfClose.Value)
            {
                WPFHelpers.WPFHelper.DoEvents();
                // The window is either a GRuntimeView itself or hosted inside one. If neither is
                // found, nothing closes.
                if (this.ParentDocument.Window is GRuntimeView)
                {
                    this.ParentDocument.Window.Close();
                }
                else
                {
                    GRuntimeView view = WPFHelpers.MockHelper.Mock.GetVisualParent<GRuntimeView>(this.ParentDocument.Window as System.Windows.Media.Visual);
                    if (view != null)
                    {
                        view.Close();
                    }
                }
            }
        }
        public void executeOpenGraphicAction()
        {
            // Without a parent window there is nothing to open from.
            if (ParentDocument == null || ParentDocument.Window == null)
                return;

            ScriptObjects.IGWindow windowToClose = ParentDocument.Window;

            // KeepOwnerNull mirrors SelfClose and is set before OpenGraphic, so it applies to the
            // screen opened next.
            if (windowToClose != null)
                windowToClose.KeepOwnerNull = ButtonAction.SelfClose.Value;

            // With no screen-tag entries, the target opens without arguments.
            if (ButtonAction.ScreenTagsPicker != null && ButtonAction.ScreenTagsPicker.ScreenTagsDictionary.Count == 0)
            {
                ParentDocument.Window.OpenGraphic(ButtonAction.ActionTarget.SelectedValue);
                return;
            }

            Dictionary<string, string> args = new Dictionary<string, string>();
            if (ButtonAction.ScreenTagsPicker != null)
            {
                foreach (var kv in ButtonAction.ScreenTagsPicker.ScreenTagsDictionary)
                {
                    // An entry missing either its screen tag or its tag is skipped.
                    if (String.IsNullOrEmpty(kv.ScreenTag) || String.IsNullOrEmpty(kv.Tag))
                        continue;

                    String val = kv.Tag;

                    // A value starting with '#' is read from the compiled object. Without a
                    // compiled object the entry is dropped. If the read returns null, the raw '#'
                    // text is passed on.
                    if (val.StartsWith('#'))
                    {
                        if (CompiledObject == null)
                            continue;

                        object screenTagValue = CompiledObject.getScreenTagValue(kv.Tag);
                        if (screenTagValue != null)
                            val = screenTagValue.ToString();
                    }

                    // Dictionary.Add throws ArgumentException if two entries share a ScreenTag.
                    args.Add(kv.ScreenTag, val);
                }
            }

            ParentDocument.Window.OpenGraphic(ButtonAction.ActionTarget.SelectedValue, args);
        }
#endif
        private void UpdateButtonContent2()
        {
            // Underscores are doubled because WPF reads a single underscore as an access-key
            // marker. Indexes 2–5 pick the grid orientation and flag. Any other index leaves the
            // content unchanged.
            if (this.buttonContentStyle.ContentStyle.SelectedIndex == 0)
            {
                ((ButtonBase)this.buttonElement).Content = GetDisplayText().Replace("_", "__");
            }
            else if (this.buttonContentStyle.ContentStyle.SelectedIndex == 1)
            {
                ((ButtonBase)this.buttonElement).Content = CreateImage(true);
            }
            else if (this.buttonContentStyle.ContentStyle.SelectedIndex == 2)
            {
                ((ButtonBase)this.buttonElement).Content = BuildGridLayout(Orientation.Vertical, false);
            }
            else if (this.buttonContentStyle.ContentStyle.SelectedIndex == 3)
            {
                ((ButtonBase)this.buttonElement).Content = BuildGridLayout(Orientation.Horizontal, false);
            }
            else if (this.buttonContentStyle.ContentStyle.SelectedIndex == 4)
            {
                ((ButtonBase)this.buttonElement).Content = BuildGridLayout(Orientation.Vertical, true);
            }
            else if (this.buttonContentStyle.ContentStyle.SelectedIndex == 5)
            {
                ((ButtonBase)this.buttonElement).Content = BuildGridLayout(Orientation.Horizontal, true);
            }
        }
    }
}
