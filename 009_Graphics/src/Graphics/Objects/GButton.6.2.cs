using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Brings border and action values up to date before the property editor shows them. Any
        /// exception is discarded, so a failure leaves the later steps undone without notice.
        /// </summary>
        public override void OnBeforeShowOnPropertyGrid()
        {
            try
            {
                base.OnBeforeShowOnPropertyGrid();
                // Each side of the normal and pressed border thickness is refreshed only if it
                // exists, so partly built thickness objects are tolerated.
                if ((BorderThickness != null))
                {
                    if (((BorderThickness.Left) != null))
                    {
                        BorderThickness.Left.Refresh();
                    }

                    if (((BorderThickness.Right) != null))
                    {
                        BorderThickness.Right.Refresh();
                    }

                    if (((BorderThickness.Top) != null))
                    {
                        BorderThickness.Top.Refresh();
                    }

                    if (((BorderThickness.Bottom) != null))
                    {
                        BorderThickness.Bottom.Refresh();
                    }
                }

                if ((PressedBorderThickness != null))
                {
                    if (((PressedBorderThickness.Left) != null))
                    {
                        PressedBorderThickness.Left.Refresh();
                    }

                    if (((PressedBorderThickness.Right) != null))
                    {
                        PressedBorderThickness.Right.Refresh();
                    }

                    if (((PressedBorderThickness.Top) != null))
                    {
                        PressedBorderThickness.Top.Refresh();
                    }

                    if (((PressedBorderThickness.Bottom) != null))
                    {
                        PressedBorderThickness.Bottom.Refresh();
                    }
                }

                if ((ButtonAction != null))
                {
                    ButtonAction.Refresh();
                }

                // The display-tag editors for every border side are always switched on here,
                // whatever their previous state.
                if ((BorderThickness != null))
                {
                    if (((BorderThickness.DisplayLeftTag) != null))
                    {
                        BorderThickness.DisplayLeftTag.IsEnabled = true;
                    }

                    if (((BorderThickness.DisplayRightTag) != null))
                    {
                        BorderThickness.DisplayRightTag.IsEnabled = true;
                    }

                    if (((BorderThickness.DisplayTopTag) != null))
                    {
                        BorderThickness.DisplayTopTag.IsEnabled = true;
                    }

                    if (((BorderThickness.DisplayBottomTag) != null))
                    {
                        BorderThickness.DisplayBottomTag.IsEnabled = true;
                    }
                }

                if ((PressedBorderThickness != null))
                {
                    if (((PressedBorderThickness.DisplayLeftTag) != null))
                    {
                        PressedBorderThickness.DisplayLeftTag.IsEnabled = true;
                    }

                    if (((PressedBorderThickness.DisplayRightTag) != null))
                    {
                        PressedBorderThickness.DisplayRightTag.IsEnabled = true;
                    }

                    if (((PressedBorderThickness.DisplayTopTag) != null))
                    {
                        PressedBorderThickness.DisplayTopTag.IsEnabled = true;
                    }

                    if (((PressedBorderThickness.DisplayBottomTag) != null))
                    {
                        PressedBorderThickness.DisplayBottomTag.IsEnabled = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Content is refreshed first, so the font load below reads the button's current content.
        /// </summary>
        protected void UpdateText()
        {
            UpdateButtonContent();
            // The property-editor options are reconciled only while the object is not subscribed.
            // The alignment and visual refresh below always run.
            if (!IsSubscribed)
            {
                // Font settings are loaded from the button only when content style index is not 1.
                if ((buttonContentStyle.ContentStyle.SelectedIndex != 1))
                {
                    fontFormat.Load(buttonElement as ButtonBase);
                }

                if ((buttonContentStyle.SrcFile != null))
                {
                    // The source-file option is enabled for every content style except index 0.
                    buttonContentStyle.SrcFile.SrcEnabled = buttonContentStyle.ContentStyle.SelectedIndex != 0;
                }

                if ((buttonAction.ActionTarget != null))
                {
                    // The action target, self-close, toggle tag and screen-tags options share one
                    // rule: they are enabled for every button type except index 0.
                    buttonAction.ActionTarget.PropComboEnabled = buttonAction.ButtonType.SelectedIndex != 0;
                }

                if ((buttonAction.SelfClose != null))
                {
                    buttonAction.SelfClose.IsEnable = buttonAction.ButtonType.SelectedIndex != 0;
                }

                if ((buttonAction.ToogleTag != null))
                {
                    buttonAction.ToogleTag.IsEnabled = buttonAction.ButtonType.SelectedIndex != 0;
                }

                if ((buttonAction.ScreenTagsPicker != null))
                {
                    buttonAction.ScreenTagsPicker.Enabled = buttonAction.ButtonType.SelectedIndex != 0;
                }
            }

            ApplyTextVerticalAlign();
            ApplyTextHorizontalAlign();
        }

        /// <summary>
        /// Applies the selected wrapping to the first TextBlock found in the button's visual tree.
        /// Nothing happens when the button or that TextBlock does not exist yet.
        /// </summary>
        protected void UpdateWrap()
        {
            TextBlock textBlock;
            if ((buttonElement == null))
            {
                return;
            }

            textBlock = WPFHelper.FindVisualChild<TextBlock>(buttonElement);
            if ((textBlock == null))
            {
                return;
            }

            int selectedIndex = textWrapping.SelectedIndex;
            // Index 0 maps to NoWrap, 1 to Wrap and 2 to WrapWithOverflow. Any other index falls
            // back to NoWrap.
            switch (selectedIndex)
            {
                case 1:
                    textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                    break;
                case 0:
                    textBlock.TextWrapping = System.Windows.TextWrapping.NoWrap;
                    break;
                case 2:
                    textBlock.TextWrapping = System.Windows.TextWrapping.WrapWithOverflow;
                    break;
                default:
                    textBlock.TextWrapping = System.Windows.TextWrapping.NoWrap;
                    break;
            }
        }

        /// <summary>
        /// Reports code as present as soon as one entry has a non-empty Tag. Otherwise the answer
        /// comes from the base class.
        /// </summary>
        public override bool hasCode()
        {
            if (((setTags) != null))
            {
                IEnumerator<TagToSet> enumerator = setTags.TagsAndValues.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        if (!(string.IsNullOrEmpty(enumerator.Current.Tag)))
                        {
                            return true;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            return base.hasCode();
        }

        /// <summary>
        /// Writes the configured values to their linked data points when the button is pressed. Any
        /// exception from the base handler or from a unit is discarded, and the remaining entries
        /// are not processed after it.
        /// </summary>
        protected override void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The base handler runs first, before any configured tag values are written.
                base.MouseDownHandler(sender, e);
                // Both the holder and its list are checked here, unlike hasCode, which checks only
                // setTags.
                if (((setTags) != null) && ((setTags.TagsAndValues) != null))
                {
                    IEnumerator<TagToSet> enumerator = setTags.TagsAndValues.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            TagToSet tagToSet = enumerator.Current;
                            // Entries with a null or empty Tag are skipped, so a row left blank in
                            // the list writes nothing.
                            if (!(string.IsNullOrEmpty(tagToSet.Tag)) && tagToSet.Logic != null && tagToSet.Logic.LogicalUnit != null)
                            {
                                // A logical unit is subscribed only on the first click that
                                // reaches it; later clicks skip straight to Execute, so
                                // subscription happens at most once per unit while IsSubscribed
                                // stays true.
                                if (!tagToSet.Logic.LogicalUnit.IsSubscribed)
                                {
                                    tagToSet.Logic.LogicalUnit.Subscribe(_engine, this, GetLogicID(tagToSet.Logic.LogicalUnit), true);
                                }

                                // Each entry's logical unit runs with itself as the single
                                // argument, in the order TagsAndValues enumerates them.
                                tagToSet.Logic.LogicalUnit.Execute(new object[] { tagToSet.Logic.LogicalUnit });
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Get or sets the color that is used to draw the foreground of the primitive.
        /// </summary>
        [AttributeDescription("Description_ForegroundColor")]
        [AttributeDisplayName("DisplayName_Foreground")]
        [AttributeTooltip("PropertyGrid_Brushes_Foreground")]
        [Browsable(false)]
        public GPropBrush Foreground
        {
            get
            {
                return foregroundBrush;
            }
            set
            {
                // The changing and changed notifications bracket the assignment, so listeners see
                // the old value first and then the new one.
                SetChanging("BForeground");
                foregroundBrush = value;
                SetChanged("Foreground");
            }
        }

#if false // repeat of GButton.7.cs
        /// <summary>
        /// Get or sets the color that is used to draw the background of the primitive.
        /// </summary>
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                SetChanging("BBackground");
                backgroundBrush = value;
                SetChanged("Background");
            }
        }

        /// <summary>
        /// Get or sets the color that is used to draw the border of the primitive.
        /// </summary>
        [AttributeDescription("Description_BorderColor")]
        [AttributeDisplayName("DisplayName_BorderColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Border")]
        [Browsable(false)]
        public GPropBrush BorderBrush
        {
            get
            {
                return borderBrush;
            }
            set
            {
                SetChanging("BBorderBrush");
                borderBrush = value;
                SetChanged("BorderBrush");
            }
        }
#endif
    }
}
