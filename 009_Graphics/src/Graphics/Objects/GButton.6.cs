/*
 * Gets a button object ready for its property editor, turns option editors on or off to match the
 * selected indices, and applies text wrapping and tag-setting logic. UpdateText and UpdateWrap
 * read the current selections (content style, button type, wrapping mode) from the fields that
 * hold the button's settings. They push the results onto the WPF element in buttonElement or onto
 * the sub-editors. The setTags list is used twice: hasCode checks it for a non-empty tag, and
 * MouseDownHandler runs the logic of each usable entry on every press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Executers;
using Kernel.Tag;
using WPFHelpers;
using System.ComponentModel;
using System;
using Kernel.Helpers;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Refreshes all four sides of both border-thickness properties and the button action, then
        /// enables each side's display-tag editor. Every side is null-checked on its own. Any
        /// exception is swallowed, so a failure partway through leaves the later refreshes and
        /// enables undone.
        /// </summary>
        public override void OnBeforeShowOnPropertyGrid()
        {
            try
            {
                base.OnBeforeShowOnPropertyGrid();

                if (BorderThickness != null)
                {
                    if (BorderThickness.Left != null)
                        BorderThickness.Left.Refresh();

                    if (BorderThickness.Right != null)
                        BorderThickness.Right.Refresh();

                    if (BorderThickness.Top != null)
                        BorderThickness.Top.Refresh();

                    if (BorderThickness.Bottom != null)
                        BorderThickness.Bottom.Refresh();
                }

                if (PressedBorderThickness != null)
                {
                    if (PressedBorderThickness.Left != null)
                        PressedBorderThickness.Left.Refresh();

                    if (PressedBorderThickness.Right != null)
                        PressedBorderThickness.Right.Refresh();

                    if (PressedBorderThickness.Top != null)
                        PressedBorderThickness.Top.Refresh();

                    if (PressedBorderThickness.Bottom != null)
                        PressedBorderThickness.Bottom.Refresh();
                }

                if (ButtonAction != null)
                    ButtonAction.Refresh();

                // These display-tag editors are enabled no matter what other settings are chosen,
                // and only after all the refreshes above have run.
                if (BorderThickness != null)
                {
                    if (BorderThickness.DisplayLeftTag != null)
                        BorderThickness.DisplayLeftTag.IsEnabled = true;

                    if (BorderThickness.DisplayRightTag != null)
                        BorderThickness.DisplayRightTag.IsEnabled = true;

                    if (BorderThickness.DisplayTopTag != null)
                        BorderThickness.DisplayTopTag.IsEnabled = true;

                    if (BorderThickness.DisplayBottomTag != null)
                        BorderThickness.DisplayBottomTag.IsEnabled = true;
                }

                if (PressedBorderThickness != null)
                {
                    if (PressedBorderThickness.DisplayLeftTag != null)
                        PressedBorderThickness.DisplayLeftTag.IsEnabled = true;

                    if (PressedBorderThickness.DisplayRightTag != null)
                        PressedBorderThickness.DisplayRightTag.IsEnabled = true;

                    if (PressedBorderThickness.DisplayTopTag != null)
                        PressedBorderThickness.DisplayTopTag.IsEnabled = true;

                    if (PressedBorderThickness.DisplayBottomTag != null)
                        PressedBorderThickness.DisplayBottomTag.IsEnabled = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Rebuilds the button content first. The editor enable states are synced only while the
        /// object is not subscribed. Alignment is applied in both cases.
        /// </summary>
        protected void UpdateText()
        {
            UpdateButtonContent2();

            if (!IsSubscribed)
            {
                // With content style index 1, the font format is not loaded from the element.
                // Every other index loads it.
                if (buttonContentStyle.ContentStyle.SelectedIndex != 1)
                {
                    fontFormat.Load(buttonElement as ButtonBase);
                }

                if (buttonContentStyle.SrcFile != null)
                {
                    // The source-file editor is enabled for any content style except index 0.
                    buttonContentStyle.SrcFile.SrcEnabled = buttonContentStyle.ContentStyle.SelectedIndex != 0;
                }

                if (buttonAction.ActionTarget != null)
                {
                    // Button type index 0 disables the action target, self-close, toggle-tag and
                    // screen-tags editors together, and any other index enables all four. For
                    // example, index 2 turns on every editor that is not null.
                    buttonAction.ActionTarget.PropComboEnabled =
                        buttonAction.ButtonType.SelectedIndex != 0;
                }

                if (buttonAction.SelfClose != null)
                {
                    buttonAction.SelfClose.IsEnable = buttonAction.ButtonType.SelectedIndex != 0;
                }

                if (buttonAction.ToogleTag != null)
                {
                    buttonAction.ToogleTag.IsEnabled = buttonAction.ButtonType.SelectedIndex != 0;
                }

                if (buttonAction.ScreenTagsPicker != null)
                {
                    buttonAction.ScreenTagsPicker.Enabled = buttonAction.ButtonType.SelectedIndex != 0;
                }
            }

            ApplyVerticalContentAlignment();
            ApplyHorizontalContentAlignment();
        }

        /// <summary>
        /// Applies the wrapping choice to the TextBlock that WPFHelper.FindVisualChild returns from
        /// the button element. It does nothing if there is no element or no TextBlock is found.
        /// </summary>
        protected void UpdateWrap()
        {
            TextBlock textblock;

            if (buttonElement == null)
                return;

            textblock = WPFHelper.FindVisualChild<TextBlock>(buttonElement);
            if (textblock == null)
                return;

            // Index 0 maps to NoWrap, 1 to Wrap and 2 to WrapWithOverflow. Any other value, such
            // as -1 when nothing is selected, falls back to NoWrap.
            switch (textWrapping.SelectedIndex)
            {
                case 0:
                    textblock.TextWrapping = System.Windows.TextWrapping.NoWrap;
                    return;
                case 1:
                    textblock.TextWrapping = System.Windows.TextWrapping.Wrap;
                    return;
                case 2:
                    textblock.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
                    return;
                default:
                    textblock.TextWrapping = System.Windows.TextWrapping.NoWrap;
                    return;
            }
        }

        /// <summary>
        /// Returns true as soon as one setTags entry has a non-empty Tag. For example, entries with
        /// tags "" and null leave the answer to the base class.
        /// </summary>
        public override bool hasCode()
        {
            if (setTags != null)
            {
                foreach (var item in setTags.TagsAndValues)
                {
                    if (!String.IsNullOrEmpty(item.Tag))
                    {
                        return true;
                    }
                }
            }

            return base.hasCode();
        }

        protected override void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                base.MouseDownHandler(sender, e);

                // Entries with an empty tag, or with no logic or logical unit, are skipped.
                if (setTags?.TagsAndValues != null)
                {
                    foreach (TagToSet item in setTags.TagsAndValues)
                    {
                        //Subscribe if didn't
                        if (!string.IsNullOrEmpty(item.Tag) && item.Logic != null && item.Logic.LogicalUnit != null)
                        {
                            // The logical unit is subscribed lazily on the first press that
                            // reaches it, using the engine and its logic id. Later presses reuse
                            // that subscription.
                            if (!item.Logic.LogicalUnit.IsSubscribed)
                            {
                                item.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(item.Logic.LogicalUnit), true);
                            }

                            // Runs on every press, with the unit itself as the only argument. An
                            // exception from one entry ends the loop, so the remaining entries do
                            // not run.
                            item.Logic.LogicalUnit.Execute(new object[] { item.Logic.LogicalUnit });
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeDescription("Description_ForegroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get
            {
                return foreground;
            }
            // The assignment is wrapped in change notifications. There is no equality check, so
            // assigning the same brush still raises both notifications.
            set
            {
                SetChanging("BForeground");
                foreground = value;
                SetChanged("Foreground");
            }
        }
    }
}
