/*
 * Turns property-change notifications from the button's sub-property objects into updates of the
 * WPF button and into SetChanged calls that name the changed property. Those objects cover
 * alignment, font, corner radius, border thicknesses, brushes, button type and action settings.
 * The visual button is reached either through buttonElement or as the first child of a
 * UniformGrid, which is either the component itself or the content of a content control. Several
 * branches rebuild the button style through BuildButtonStyle and supply only the part that
 * changed. The button type, toggle and momentary settings write into one another, and any sender
 * not matched here goes to base.ProcessPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Graphics.Page;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;


namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GButton")]
    [DataContract(
        Name = "GButton",
		Namespace = "Graphics.Objects"
        )]
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Does nothing until _component exists. The first two if-chains, the side-name check and
        /// the thickness block are independent, so one notification can pass through several of
        /// them before the final sender chain runs.
        /// </summary>
        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_component == null)
                return;

            // These two property names are dropped for every sender, before any branch below is
            // reached.
            if (e.PropertyName == "IsCommonPropertyEqual" || e.PropertyName == "Error")
                return;

            // Each alignment change is applied to the visual first and then reported under its own
            // property name.
            if (sender == textVerticalAlign)
            {
                ApplyTextVerticalAlign();
                SetChanged("TextVerticalAlign");
            }
            else if (sender == textHorizontalAlign)
            {
                ApplyTextHorizontalAlign();
                SetChanged("TextHorizontalAlign");
            }
            else if (sender == expression || sender == fontFormat || sender == cornerRadius || sender == buttonContentStyle || sender == buttonAction)
            {
                // AcceptReservedWords notifications from these five senders neither refresh the
                // text nor get reported.
                if (e.PropertyName != "AcceptReservedWords" && e.PropertyName != "Error")
                {
                    // The text is refreshed for all five senders before the sender-specific work
                    // below.
                    UpdateText();

                    if (sender == expression)
                    {
                        SetChanged("Expression");
                    }
                    else if (sender == fontFormat)
                    {
                        (buttonElement as ButtonBase).FontFamily = fontFormat.GetFontFamily();
                        SetChanged("Format");
                    }
                    else if (sender == cornerRadius)
                    {
                        // Only the corner radius is supplied here. The three thickness and style
                        // arguments are passed as null.
                        buttonElement.Style = BuildButtonStyle(null, null, new CornerRadius(cornerRadius.CornerRadius), null);
                        SetChanged("CornerRadius");
                    }
                    else if (sender == buttonContentStyle)
                    {
                        SetChanged("ButtonContentStyle");
                    }
                    else
                    {
                        SetChanged("ButtonAction");
                    }
                }
            }

            // A side change from either thickness object rebuilds the style with both the normal
            // and the pressed thickness. For a thickness sender, the block at the thickness check
            // below then runs as well.
            if (e.PropertyName == "BTLeft" || e.PropertyName == "BTRight" || e.PropertyName == "BTTop" || e.PropertyName == "BTBottom")
            {
                // ContentControlComponent is cast through object to UniformGrid, and its first
                // child is taken as the button.
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)(object)ContentControlComponent).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);

                SetChanged("BorderThickness");
            }
            else if (e.PropertyName == "ThicknessTag")
            {
                // ThicknessTag reports under the name of whichever of the two thickness objects
                // sent it.
                if (sender == borderThickness)
                    SetChanged("BorderThickness");
                else if (sender == pressedBorderThickness)
                    SetChanged("PressedBorderThickness");
            }

            if (sender == borderThickness || sender == pressedBorderThickness)
            {
                // Because sender is one of the two thickness objects, thickness is always that
                // same object.
                GButtonThickness thickness = sender == borderThickness ? borderThickness : pressedBorderThickness;
                bool sideChanged = true;

                switch (e.PropertyName)
                {
                    case "BTLeft":
                        // If the side is bound to a tag expression, its Value is reassigned from
                        // the sender. Otherwise, unless an undo or redo is in progress, the side's
                        // tag expression is rewritten as its number with no decimals. For example,
                        // a left side of 2.6 becomes the expression "3".
                        if (thickness._LeftTag.LogicalExpr != null && ((ILogicalUnit)thickness._LeftTag.LogicalExpr).HasTagExpression)
                            thickness.Left.Value = ((GButtonThickness)sender).Left.Value;
                        else if (!thickness.InUndoRedo)
                            thickness._LeftTag.Expression = ((Double)thickness._Left).ToString("F0");
                        break;

                    case "BTRight":
                        if (thickness._RightTag.LogicalExpr != null && ((ILogicalUnit)thickness._RightTag.LogicalExpr).HasTagExpression)
                            thickness.Right.Value = ((GButtonThickness)sender).Right.Value;
                        else if (!thickness.InUndoRedo)
                            thickness._RightTag.Expression = ((Double)thickness._Right).ToString("F0");
                        break;

                    case "BTTop":
                        if (thickness._TopTag.LogicalExpr != null && ((ILogicalUnit)thickness._TopTag.LogicalExpr).HasTagExpression)
                            thickness.Top.Value = ((GButtonThickness)sender).Top.Value;
                        else if (!thickness.InUndoRedo)
                            thickness._TopTag.Expression = ((Double)thickness._Top).ToString("F0");
                        break;

                    case "BTBottom":
                        if (thickness._BottomTag.LogicalExpr != null && ((ILogicalUnit)thickness._BottomTag.LogicalExpr).HasTagExpression)
                            thickness.Bottom.Value = ((GButtonThickness)sender).Bottom.Value;
                        else if (!thickness.InUndoRedo)
                            thickness._BottomTag.Expression = ((Double)thickness._Bottom).ToString("F0");
                        break;

                    // Any other property name leaves sideChanged false, so the style is not
                    // rebuilt in this block.
                    default:
                        sideChanged = false;
                        break;
                }

                if (sideChanged)
                {
                    // Unlike the side-name check above, this looks up the grid through Component
                    // as a ContentControl and takes its Content.
                    ContentControl content = Component as ContentControl;

                    if (content != null)
                        ((ButtonBase)((UniformGrid)content.Content).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);
                    else
                        ((ButtonBase)((UniformGrid)Component).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);

                    SetChanged(e.PropertyName);
                }

                // Only the normal border thickness is also set directly on the button. The pressed
                // thickness is only reported.
                if (sender == borderThickness)
                {
                    ((ButtonBase)buttonElement).BorderThickness = borderThickness.Thickness;
                    SetChanged("BorderThickness");
                }
                else
                {
                    SetChanged("PressedBorderThickness");
                }
                // Thickness senders stop here, so neither the sender chain below nor the base
                // handler sees them.
                return;
            }

            if (sender == toggleButton)
            {
                if (e.PropertyName == "Tag")
                {
                    // The checked state follows the tag's boolean only while the object is
                    // subscribed, toggle mode is on and the element really is a ToggleButton.
                    if (IsSubscribed && toggleButton.ToggleButton.Value && buttonElement is ToggleButton)
                        ((ToggleButton)buttonElement).IsChecked = toggleButton.Tag.ExpressionBool;
                }
                else if (e.PropertyName == "ToggleButton")
                {
                    // buttonType indices are 0 for momentary, 1 for plain and 2 for toggle. In
                    // this branch toggle wins when both flags are set.
                    if (toggleButton.ToggleButton.Value)
                        buttonType.SelectedIndex = 2;
                    else if (momentaryButton.MomentaryButton.Value)
                        buttonType.SelectedIndex = 0;
                    else
                        buttonType.SelectedIndex = 1;
                }

                // Every toggle notification, whatever its property name, rebuilds the style with
                // all four arguments null.
                buttonElement.Style = BuildButtonStyle(null, null, null, null);
                SetChanged("ButtonToggleButton");
            }
            else if (sender == momentaryButton)
            {
                if (e.PropertyName == "Tag")
                {
                    // A change of the momentary tag refreshes the button state with false as the
                    // argument.
                    UpdateButtonState(false);
                }
                else if (e.PropertyName == "MomentaryButton")
                {
                    // Here momentary wins over toggle when both flags are set, the reverse of the
                    // toggle branch.
                    if (momentaryButton.MomentaryButton.Value)
                        buttonType.SelectedIndex = 0;
                    else if (toggleButton.ToggleButton.Value)
                        buttonType.SelectedIndex = 2;
                    else
                        buttonType.SelectedIndex = 1;
                }

                SetChanged("ButtonMomentaryButton");
            }
            else if (sender == backgroundBrush.Expression)
            {
                // A dynamic background uses the brush converted from the expression, or falls back
                // to SelectedBrush when the conversion returns null. The GIF is applied once,
                // queued on the dispatcher, and only when a dispatcher is available.
                if (backgroundBrush.IsDynamic)
                {
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    ((ButtonBase)buttonElement).Background = brush ?? backgroundBrush.SelectedBrush;

                    Dispatcher dispatcher = DispatcherObject;
                    if (dispatcher != null)
                        dispatcher.InvokeAsync(new Action(ApplyBackgroundBrushGifOnce));

                    backgroundBrush.DynamicChanged = true;
                }

                SetChanged("Background.Expression");
            }
            else if (sender == backgroundBrush)
            {
                ((ButtonBase)buttonElement).Background = backgroundBrush.SelectedBrush;

                // A static background queues the looping GIF variant instead of the one-shot one.
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                    dispatcher.InvokeAsync(new Action(ApplyBackgroundBrushGifLoop));

                SetChanged("Background");
            }
            else if (sender == foregroundBrush.Expression)
            {
                if (foregroundBrush.IsDynamic)
                {
                    // As with the background, a null conversion falls back to the selected brush.
                    Brush brush = foregroundBrush.ConvertToBrush(true);
                    ((ButtonBase)buttonElement).Foreground = brush ?? foregroundBrush.SelectedBrush;
                    foregroundBrush.DynamicChanged = true;
                }

                SetChanged("Foreground.Expression");
            }
            else if (sender == foregroundBrush)
            {
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)(object)ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).Foreground = foregroundBrush.SelectedBrush;

                SetChanged("Foreground");
            }
            else if (sender == borderBrush.Expression)
            {
                if (borderBrush.IsDynamic)
                {
                    Brush brush = borderBrush.ConvertToBrush(true);
                    // Unlike background and foreground, the border brush has no fallback. A null
                    // conversion leaves the brush unchanged and DynamicChanged unset.
                    if (brush != null)
                    {
                        ((ButtonBase)buttonElement).BorderBrush = brush;
                        borderBrush.DynamicChanged = true;
                    }
                }

                SetChanged("BorderBrush.Expression");
            }
            else if (sender == borderBrush)
            {
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)(object)ContentControlComponent).Children[0]).BorderBrush = borderBrush.SelectedBrush;
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).BorderBrush = borderBrush.SelectedBrush;

                SetChanged("BorderBrush");
            }
            else if (sender == mouseOverBrush.Expression || sender == mouseOverBrush)
            {
                // Mouse-over and pressed brushes are only reported here. Nothing on the button is
                // set in this branch.
                SetChanged("MouseOverBrush.Expression");
            }
            else if (sender == pressedBrush.Expression || sender == pressedBrush)
            {
                SetChanged("PressedBrush.Expression");
            }
            else if (sender == textWrapping)
            {
                UpdateWrap();

                SetChanged("TextWrapping");
            }
            else if (sender == esignConfig)
            {
                SetChanged("Esign");
            }
            else if (sender == setTags || sender == setTags.TagsAndValues)
            {
                // A change either in the tag-setting object or in its tag and value collection is
                // reported as SetTags.
                SetChanged("SetTags");
            }
            else if (sender == buttonAction)
            {
                // buttonAction also passed the earlier expression branch, so by now the text was
                // refreshed and ButtonAction reported. These sub-property names are reported in
                // addition.
                if (e.PropertyName == "ButtonType")
                    SetChanged("ButtonType");
                else if (e.PropertyName == "ActionTarget")
                    SetChanged("ActionTarget");
                else if (e.PropertyName == "ToogleTag")
                    SetChanged("ToogleTag");
                else if (e.PropertyName == "ScreenTagsPicker")
                    SetChanged("ScreenTagsPicker");

                // Action type index 0 enables all six mouse events. Any other index disables them.
                if (buttonAction.ButtonType.SelectedIndex == 0)
                {
                    MouseDown.IsEnabled = true;
                    MouseUp.IsEnabled = true;
                    MouseWhile.IsEnabled = true;
                    MouseRightDown.IsEnabled = true;
                    MouseRightUp.IsEnabled = true;
                    MouseDoubleClick.IsEnabled = true;
                }
                else
                {
                    MouseDown.IsEnabled = false;
                    MouseUp.IsEnabled = false;
                    MouseWhile.IsEnabled = false;
                    MouseRightDown.IsEnabled = false;
                    MouseRightUp.IsEnabled = false;
                    MouseDoubleClick.IsEnabled = false;
                }

                // The enclosing GView, found by walking the visual parents of Component, refreshes
                // its script tabs for this object. This is skipped when there is no such parent.
                GView view = WPFHelpers.WPFHelper.GetVisualParent<GView>((Visual)Component);

                if (view != null)
                    view.UpdateScriptTabs(this);
            }
            else if (sender == numberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
            }
            else if (sender == buttonType)
            {
                // Toggle and Momentary each set their own flag, clear the other and set the action
                // type to index 0. Any other value clears both flags and leaves the action type as
                // it is. Every case calls CompoundDo(false).
                if (buttonType.SelectedValue == "Toggle")
                {
                    ButtonToggleButton.ToggleButton.Value = true;
                    ButtonMomentaryButton.MomentaryButton.Value = false;
                    ButtonAction.ButtonType.SelectedIndex = 0;
                    CompoundDo(false);
                }
                else if (buttonType.SelectedValue == "Momentary")
                {
                    ButtonToggleButton.ToggleButton.Value = false;
                    ButtonMomentaryButton.MomentaryButton.Value = true;
                    ButtonAction.ButtonType.SelectedIndex = 0;
                    CompoundDo(false);
                }
                else
                {
                    ButtonToggleButton.ToggleButton.Value = false;
                    ButtonMomentaryButton.MomentaryButton.Value = false;
                    CompoundDo(false);
                }

                SetChanged("ButtonType");
            }
            else
            {
                // Senders that match no branch above are handled by the base class.
                base.ProcessPropertyChanged(sender, e);
            }
        }
    }
}
