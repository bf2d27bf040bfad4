#region Import references
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;
using WPFHelpers;
#endregion

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, Kernel.Tag.IEventHandler, Kernel.Helpers.IExpandProperty, IScriptSetText
    {
        public override void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action)
        {
            if (PermissionHandler.CanEditDoAction(this) && this.IsEnabled.ExpressionBool)
            {
                base.ExecuteHotKey(hotKey, action);
                if (action == HotKeyExecuteAction.KeyDown)
                {
                    if (ButtonToggleButton.ToggleButton.Value)
                    {
                        ToggleButton toggleButton = (ToggleButton)buttonElement;
                        bool? isChecked = ((ToggleButton)buttonElement).IsChecked;
                        // Flips true and false; an indeterminate (null) state stays null rather
                        // than becoming checked.
                        bool? flag = (isChecked.HasValue ? new bool?(!isChecked.GetValueOrDefault()) : new bool?());
                        toggleButton.IsChecked = flag;
                    }
                    if (setTags != null && setTags.TagsAndValues != null)
                    {
                        using (IEnumerator<TagToSet> enumerator = setTags.TagsAndValues.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                TagToSet current = enumerator.Current;
                                // Entries with an empty tag name are skipped and write nothing.
                                if (!string.IsNullOrEmpty(current.Tag) && current.Logic != null && current.Logic.LogicalUnit != null)
                                {
                                    if (!current.Logic.LogicalUnit.IsSubscribed)
                                    {
                                        // Subscribes only on first use, so later key presses reuse
                                        // the same subscription before executing.
                                        current.Logic.LogicalUnit.Subscribe(_engine, this, base.GetLogicID(current.Logic.LogicalUnit), true);
                                    }
                                    current.Logic.LogicalUnit.Execute(new object[] { current.Logic.LogicalUnit });
                                }
                            }
                        }
                    }
                    ApplyButtonAppearance(true);
                }
                else if (action == HotKeyExecuteAction.KeyUp)
                {
                    ApplyButtonAppearance(false);
                }
            }
            else
            {
                return;
            }

            // Runs only after the permission and enabled check passed; a "SCRIPT" action
            // stops here before any toggle, open or close step.
            if (ButtonAction.ToString().ToUpper() == "SCRIPT")
            {
                return;
            }

            if (ButtonAction.ToogleTag.IsEnabledChecked && !string.IsNullOrEmpty(ButtonAction.ToogleTag.Expr))
            {
                GPropEditTag toggleTag = ButtonAction.ToogleTag;
                string tagType = ViewerTagManager.GetTagType(toggleTag.Expression);
                ViewerTagManager.GetTagProperty(ButtonAction.ToogleTag.Expr, 0, true);

                // DateTime tags, and tags whose type cannot be found, are never toggled; the flip
                // happens only on key down, so a press and release count as one toggle.
                if (tagType != null && tagType != "DateTime" && action == HotKeyExecuteAction.KeyDown)
                {
                    // Only "false" or "0" (any case, surrounding spaces ignored) becomes "1"; any
                    // other value, including null, becomes "0".
                    if (toggleTag.Expression != null
                        && (toggleTag.Expression.ToLower().Trim().Equals("false") || toggleTag.Expression.ToLower().Trim().Equals("0")))
                    {
                        toggleTag.Expression = "1";
                    }
                    else
                    {
                        toggleTag.Expression = "0";
                    }
                }
            }

            if (ButtonAction.ActionTarget.IsEnabledChecked && ButtonAction.ActionTarget.SelectedValue != null && action == HotKeyExecuteAction.KeyDown)
            {
                // The path cache is reset before opening so the target screen is looked up fresh.
                Kernel.Helpers.Paths.ResetCache();
                executeOpenGraphicAction();
                UpdateHoverVisual(this, null);
            }

            if (!ButtonAction.SelfClose.Value)
            {
                return;
            }
            // Pending UI work is processed before closing so the actions above can finish against
            // a live window.
            WPFHelper.DoEvents();
            if (ParentDocument.Window is GRuntimeView)
            {
                ParentDocument.Window.Close();
                return;
            }
            // When the window is not itself a GRuntimeView, the nearest GRuntimeView up the visual
            // tree is closed instead; if none is found nothing closes.
            GRuntimeView parentScreen = WPFHelpers.MockHelper.Mock.GetVisualParent<GRuntimeView>(ParentDocument.Window as System.Windows.Media.Visual);
            if (parentScreen != null)
            {
                parentScreen.Close();
            }
        }

        public void executeOpenGraphicAction()
        {
            if (ParentDocument == null || ParentDocument.Window == null)
            {
                return;
            }

            // With self-close set, the new screen must not be owned by the window that is about to
            // close.
            ParentDocument.Window.KeepOwnerNull = ButtonAction.SelfClose.Value;

            // A picker holding no entries opens the screen with no parameters.
            if (ButtonAction.ScreenTagsPicker != null && ButtonAction.ScreenTagsPicker.ScreenTagsDictionary.Count == 0)
            {
                ParentDocument.Window.OpenGraphic(ButtonAction.ActionTarget.SelectedValue);
                return;
            }

            Dictionary<string, string> screenTags = new Dictionary<string, string>();
            if (ButtonAction.ScreenTagsPicker != null)
            {
                using (IEnumerator<PairTagScreenTag> enumerator = ButtonAction.ScreenTagsPicker.ScreenTagsDictionary.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        PairTagScreenTag current = enumerator.Current;
                        // Pairs missing either side are skipped rather than passed as empty
                        // parameters.
                        if (string.IsNullOrEmpty(current.ScreenTag) || string.IsNullOrEmpty(current.Tag))
                        {
                            continue;
                        }
                        string value = current.Tag;
                        // A value starting with '#' names a screen tag of this screen and is
                        // replaced by its current value; if it cannot be resolved, the literal
                        // name is passed on.
                        if (value.StartsWith('#') && CompiledObject != null)
                        {
                            object screenTagValue = CompiledObject.getScreenTagValue(current.Tag);
                            if (screenTagValue != null)
                            {
                                value = screenTagValue.ToString();
                            }
                        }
                        // Add throws on a duplicate screen-tag name, so each ScreenTag must appear
                        // once in the picker.
                        screenTags.Add(current.ScreenTag, value);
                    }
                }
            }
            ParentDocument.Window.OpenGraphic(ButtonAction.ActionTarget.SelectedValue, screenTags);
        }

#if false // repeat of GButton.20.cs
        private void UpdateButtonContent()
		{
			// Indexes 2 to 5 choose grid orientation and the second flag; any index above 5 leaves
			// the content unchanged.
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 0)
			{
                ((ContentControl)buttonElement).Content = this.GetExpressionText().Replace("_", "__");
                return;
			}
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 1)
			{
                ((ContentControl)buttonElement).Content = this.CreateImageContent(true);
                return;
			}
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 2)
			{
                ((ContentControl)buttonElement).Content = CreateContentGrid(Orientation.Vertical, false);
				return;
			}
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 3)
			{
                ((ContentControl)buttonElement).Content = CreateContentGrid(Orientation.Horizontal, false);
				return;
			}
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 4)
			{
                ((ContentControl)buttonElement).Content = CreateContentGrid(Orientation.Vertical, true);
				return;
			}
			if (this.buttonContentStyle.ContentStyle.SelectedIndex == 5)
			{
                ((ContentControl)buttonElement).Content = CreateContentGrid(Orientation.Horizontal, true);
			}
		}
#endif

        private string GetExpressionText()
        {
            // Language text is used when languages are enabled and either the button is not
            // subscribed or the expression is marked as a language entry.
            if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled && (!IsSubscribed || expression.IsLanguage))
            {
                return Kernel.Helpers.LanguageHelper.GetLanguageValue(expression.Expr);
            }
            return ConvertGExprToText(expression);
        }
    }
}
