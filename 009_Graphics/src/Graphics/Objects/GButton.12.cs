/*
 * Routes property-change notifications from the button's property objects to the WPF button they
 * configure. It looks at who sent the notification, and often at the property name, then reapplies
 * the affected visual state: text, alignment, style, brushes, thickness or wrapping. It records
 * each change by calling SetChanged with a key. Most branches return once handled. Some do not, so
 * a notification can pass through several branches, and anything unmatched reaches
 * base.ProcessPropertyChanged. The toggle, momentary and button-type properties update one
 * another, which keeps the type selector and the two flags in step.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;

using WPFHelpers;

using Graphics.Objects.Properties;

#endregion

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, Graphics.Objects.Properties.IScriptSetText
    {
        void HandleSourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications that arrive before the component exists are ignored, because most
            // branches below reach into Component or buttonElement.
            if (_component == null)
                return;

            // The bookkeeping notifications "IsCommonPropertyEqual" and "Error" are dropped here,
            // so they neither restyle the button nor mark it changed.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            if (sender == textVerticalAlign)
            {
                ApplyVerticalContentAlignment();
                SetChanged("TextVerticalAlign");
            }
            else if (sender == textHorizontalAlign)
            {
                ApplyHorizontalContentAlignment();
                SetChanged("TextHorizontalAlign");
            }
            else if (sender == expression || sender == fontFormat || sender == cornerRadius || sender == buttonContentStyle || sender == buttonAction)
            {
                // An "AcceptReservedWords" change from these senders skips the text refresh and
                // the change record. There is no return after this block, so control goes on to
                // the later checks; for example, a buttonAction change also reaches the
                // buttonAction branch further down.
                if (e.PropertyName != "AcceptReservedWords")
                {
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
                        // Only the corner radius argument is supplied to BuildButtonStyle here;
                        // the other three are passed as null.
                        buttonElement.Style = BuildButtonStyle(null, null, new CornerRadius(cornerRadius.CornerRadius), null);
                        SetChanged("CornerRadius");
                    }
                    else if (sender == buttonContentStyle)
                    {
                        SetChanged("ButtonContentStyle");
                    }
                    else if (sender == buttonAction)
                    {
                        SetChanged("ButtonAction");
                    }
                }
            }

            // A side name causes a style rebuild on the first child of the UniformGrid, taken from
            // ContentControlComponent when it is set and from Component otherwise. When the sender
            // is one of the two thickness objects, the thickness branch below also runs, because
            // nothing returns here.
            if (e.PropertyName == "BTLeft" || e.PropertyName == "BTRight" || e.PropertyName == "BTTop" || e.PropertyName == "BTBottom")
            {
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)ContentControlComponent).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);

                SetChanged("BorderThickness");
            }
            else if (e.PropertyName == "ThicknessTag")
            {
                // "ThicknessTag" only records which of the two thickness objects changed, under
                // its own key.
                if (sender == borderThickness)
                    SetChanged("BorderThickness");
                else if (sender == pressedBorderThickness)
                    SetChanged("PressedBorderThickness");
            }

            if (sender == borderThickness || sender == pressedBorderThickness)
            {
                // The cast holds because the check above matched sender to one of the two
                // thickness fields.
                var thickness = (GButtonThickness)sender;
                bool sideChanged = true;

                if (e.PropertyName == "BTLeft")
                {
                    // When the side's tag has no tag expression and InUndoRedo is not set, the
                    // side's number is written back into the tag as a whole-number string. With
                    // "F0", a left side of 2.6 becomes "3".
                    if (thickness._LeftTag.LogicalExpr != null && thickness._LeftTag.LogicalExpr.HasTagExpression)
                        thickness.Left.Value = ((GButtonThickness)sender).Left.Value;
                    else if (!thickness.InUndoRedo)
                        thickness._LeftTag.Expression = thickness._Left.ToString("F0");
                }
                else if (e.PropertyName == "BTRight")
                {
                    if (thickness._RightTag.LogicalExpr != null && thickness._RightTag.LogicalExpr.HasTagExpression)
                        thickness.Right.Value = ((GButtonThickness)sender).Right.Value;
                    else if (!thickness.InUndoRedo)
                        thickness._RightTag.Expression = thickness._Right.ToString("F0");
                }
                else if (e.PropertyName == "BTTop")
                {
                    if (thickness._TopTag.LogicalExpr != null && thickness._TopTag.LogicalExpr.HasTagExpression)
                        thickness.Top.Value = ((GButtonThickness)sender).Top.Value;
                    else if (!thickness.InUndoRedo)
                        thickness._TopTag.Expression = thickness._Top.ToString("F0");
                }
                else if (e.PropertyName == "BTBottom")
                {
                    if (thickness._BottomTag.LogicalExpr != null && thickness._BottomTag.LogicalExpr.HasTagExpression)
                        thickness.Bottom.Value = ((GButtonThickness)sender).Bottom.Value;
                    else if (!thickness.InUndoRedo)
                        thickness._BottomTag.Expression = thickness._Bottom.ToString("F0");
                }
                else
                {
                    // Any other property name from a thickness object causes no restyle, but the
                    // BorderThickness or PressedBorderThickness record below still happens.
                    sideChanged = false;
                }

                if (sideChanged)
                {
                    // Here the grid is found by casting Component to ContentControl and reading
                    // its Content, whereas the side-name block above reads
                    // ContentControlComponent.
                    var contentControl = Component as ContentControl;
                    if (contentControl != null)
                        ((ButtonBase)((UniformGrid)contentControl.Content).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);
                    else
                        ((ButtonBase)((UniformGrid)Component).Children[0]).Style = BuildButtonStyle(borderThickness.Thickness, pressedBorderThickness.Thickness, null, null);

                    // The change is recorded under the raw side name, such as "BTTop", in addition
                    // to the object-level key recorded below.
                    SetChanged(e.PropertyName);
                }

                // Only the normal border thickness is also set directly on the button's
                // BorderThickness. The pressed thickness reaches the button only through the
                // rebuilt style.
                if (sender == borderThickness)
                {
                    ((ButtonBase)buttonElement).BorderThickness = borderThickness.Thickness;
                    SetChanged("BorderThickness");
                }
                else
                {
                    SetChanged("PressedBorderThickness");
                }

                // Returning here keeps thickness notifications away from every later branch and
                // from the base handler.
                return;
            }

            if (sender == toggleButton)
            {
                // A tag change is mirrored onto IsChecked only when the object is subscribed,
                // toggle mode is on, and the element really is a WPF ToggleButton.
                if (e.PropertyName == "Tag" && base.IsSubscribed && toggleButton.ToggleButton.Value)
                {
                    if (buttonElement is System.Windows.Controls.Primitives.ToggleButton)
                        ((System.Windows.Controls.Primitives.ToggleButton)buttonElement).IsChecked = toggleButton.Tag.ExpressionBool;
                }
                else if (e.PropertyName == "ToggleButton")
                {
                    // The type selector index is 2 for toggle, 0 for momentary and 1 otherwise.
                    // Toggle is checked first here, while the momentary branch below checks
                    // momentary first, so the flag that just changed decides the index when both
                    // are set.
                    if (toggleButton.ToggleButton.Value)
                        buttonType.SelectedIndex = 2;
                    else if (momentaryButton.MomentaryButton.Value)
                        buttonType.SelectedIndex = 0;
                    else
                        buttonType.SelectedIndex = 1;
                }
                else
                {
                    // Other toggle-object properties neither restyle nor record anything.
                    return;
                }

                // Both handled cases end with a style rebuild in which all four arguments are
                // null.
                buttonElement.Style = BuildButtonStyle(null, null, null, null);
                SetChanged("ButtonToggleButton");
                return;
            }

            if (sender == momentaryButton)
            {
                if (e.PropertyName == "Tag")
                {
                    // Every momentary notification is recorded, including property names that
                    // match neither case.
                    RefreshScriptBinding(false);
                }
                else if (e.PropertyName == "MomentaryButton")
                {
                    if (momentaryButton.MomentaryButton.Value)
                        buttonType.SelectedIndex = 0;
                    else if (toggleButton.ToggleButton.Value)
                        buttonType.SelectedIndex = 2;
                    else
                        buttonType.SelectedIndex = 1;
                }

                SetChanged("ButtonMomentaryButton");
                return;
            }

            if (sender == backgroundBrush.Expression)
            {
                // For a dynamic background, the converted brush is used, falling back to
                // SelectedBrush when the conversion returns null. The GIF refresh is queued on the
                // dispatcher rather than run inline, and DynamicChanged is flagged.
                if (backgroundBrush.IsDynamic)
                {
                    var s = backgroundBrush.ConvertToBrush(true);
                    ((ButtonBase)buttonElement).Background = s ?? backgroundBrush.SelectedBrush;

                    var y = DispatcherObject;
                    if (y != null)
                        y.InvokeAsync(new Action(RefreshBackgroundBrushGif));

                    backgroundBrush.DynamicChanged = true;
                }

                SetChanged("Background.Expression");
                return;
            }

            if (sender == backgroundBrush)
            {
                ((ButtonBase)buttonElement).Background = backgroundBrush.SelectedBrush;

                var y = DispatcherObject;
                // Reapplying the GIF is queued only when a dispatcher object is available;
                // otherwise just the brush is set.
                if (y != null)
                    y.InvokeAsync(new Action(ReapplyBackgroundBrushGif));

                SetChanged("Background");
                return;
            }

            if (sender == foreground.Expression)
            {
                if (foreground.IsDynamic)
                {
                    // This works like the dynamic background, with the same SelectedBrush
                    // fallback, but it has no GIF step.
                    var s = foreground.ConvertToBrush(true);
                    ((ButtonBase)buttonElement).Foreground = s ?? foreground.SelectedBrush;
                    foreground.DynamicChanged = true;
                }

                SetChanged("Foreground.Expression");
                return;
            }

            if (sender == foreground)
            {
                // A static foreground is set on the grid's first child, not on buttonElement as in
                // the dynamic case.
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)ContentControlComponent).Children[0]).Foreground = foreground.SelectedBrush;
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).Foreground = foreground.SelectedBrush;

                SetChanged("Foreground");
                return;
            }

            if (sender == borderBrush.Expression)
            {
                if (borderBrush.IsDynamic)
                {
                    var s = borderBrush.ConvertToBrush(true);

                    // Unlike background and foreground, there is no fallback here. A null
                    // conversion leaves the current BorderBrush as it is and does not set
                    // DynamicChanged.
                    if (s != null)
                    {
                        ((ButtonBase)buttonElement).BorderBrush = s;
                        borderBrush.DynamicChanged = true;
                    }
                }

                SetChanged("BorderBrush.Expression");
                return;
            }

            if (sender == borderBrush)
            {
                if (ContentControlComponent != null)
                    ((ButtonBase)((UniformGrid)ContentControlComponent).Children[0]).BorderBrush = borderBrush.SelectedBrush;
                else
                    ((ButtonBase)((UniformGrid)Component).Children[0]).BorderBrush = borderBrush.SelectedBrush;

                SetChanged("BorderBrush");
                return;
            }

            // Changes to the mouse-over and pressed brushes, or to their expressions, are only
            // recorded, and each pair shares one key.
            if (sender == mouseOverBrush.Expression || sender == mouseOverBrush)
            {
                SetChanged("MouseOverBrush.Expression");
                return;
            }

            if (sender == pressedBrush.Expression || sender == pressedBrush)
            {
                SetChanged("PressedBrush.Expression");
                return;
            }

            if (sender == textWrapping)
            {
                UpdateWrap();
                SetChanged("TextWrapping");
                return;
            }

            if (sender == esignConfig)
            {
                SetChanged("Esign");
                return;
            }

            // A change to the tag/value collection inside setTags is recorded under the same key
            // as a change to setTags itself.
            if (sender == setTags || sender == setTags.TagsAndValues)
            {
                SetChanged("SetTags");
                return;
            }

            if (sender == buttonAction)
            {
                // Only these four property names get their own record. Any buttonAction
                // notification still runs the enabling logic below.
                if (e.PropertyName == "ButtonType")
                    SetChanged("ButtonType");
                else if (e.PropertyName == "ActionTarget")
                    SetChanged("ActionTarget");
                else if (e.PropertyName == "ToogleTag")
                    SetChanged("ToogleTag");
                else if (e.PropertyName == "ScreenTagsPicker")
                    SetChanged("ScreenTagsPicker");

                // The six mouse events are enabled only when the action type index is 0. Any other
                // index, such as 1, disables all six.
                bool standardAction = buttonAction.ButtonType.SelectedIndex == 0;
                MouseDown.IsEnabled = standardAction;
                MouseUp.IsEnabled = standardAction;
                MouseWhile.IsEnabled = standardAction;
                MouseRightDown.IsEnabled = standardAction;
                MouseRightUp.IsEnabled = standardAction;
                MouseDoubleClick.IsEnabled = standardAction;

                // The enclosing GView is found by walking up the visual tree from Component and
                // asked to refresh its script tabs. This step is skipped when the button is not
                // hosted in a view.
                var w = WPFHelper.GetVisualParent<GView>(Component);
                if (w != null)
                    w.UpdateScriptTabs(this);
                return;
            }

            if (sender == numberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
                return;
            }

            if (sender == buttonType)
            {
                // "Toggle" and "Momentary" each set their own flag, clear the other, and reset the
                // action type to index 0. Any other selection clears both flags and leaves the
                // action type unchanged.
                if (buttonType.SelectedValue == "Toggle")
                {
                    ButtonToggleButton.ToggleButton.Value = true;
                    ButtonMomentaryButton.MomentaryButton.Value = false;
                    ButtonAction.ButtonType.SelectedIndex = 0;
                }
                else if (buttonType.SelectedValue == "Momentary")
                {
                    ButtonToggleButton.ToggleButton.Value = false;
                    ButtonMomentaryButton.MomentaryButton.Value = true;
                    ButtonAction.ButtonType.SelectedIndex = 0;
                }
                else
                {
                    ButtonToggleButton.ToggleButton.Value = false;
                    ButtonMomentaryButton.MomentaryButton.Value = false;
                }

                // CompoundDo(false) runs after the flags are written and before the type change is
                // recorded.
                CompoundDo(false);
                SetChanged("ButtonType");
                return;
            }

            // Only senders that match no branch above reach the base handler.
            base.ProcessPropertyChanged(sender, e);
        }
    }
}
