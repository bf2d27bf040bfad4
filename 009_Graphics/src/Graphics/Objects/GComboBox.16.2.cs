/*
 * Routes property-change notifications from the combo box's sub-objects to the matching reaction:
 * flag a named property as changed, push a value into the WPF ComboBox, or defer work until the
 * control is loaded. The sender is compared by reference against each owned field in turn, and the
 * first match wins. At runtime, selected index and text changes are processed at once if the
 * control is loaded and otherwise queued as on-open actions. Background updates reach the items
 * immediately, while the control's own background refresh is posted to the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications arriving before the component exists are dropped, since later branches
            // cast Component's children.
            if (_component == null)
                return;

            // This property name and "Error" are ignored for every sender, so they neither flag a
            // change nor reach the base handler.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (e.PropertyName == "Error")
                return;

            if (sender == null)
                return;

            if (sender == comboItems)
            {
                SetChanged("CBItems");
            }
            else if (sender == selectionChanged)
            {
                // Notifications raised while the expression is compiling do not flag
                // SelectionChanged.
                if (!selectionChanged.IsCompiling)
                    SetChanged("SelectionChanged");
            }
            else if (sender == inputEnabled)
            {
                // The editable state follows the expression's boolean value on each change.
                comboBox.IsEditable = inputEnabled.ExpressionBool;
                SetChanged("InputEnabled");
            }
            else if (sender == esignConfig)
            {
                SetChanged("Esign");
            }
            else if (sender == selectedIndex)
            {
                // Only at runtime is the selection acted on; in design mode the change is just
                // flagged.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    // Before the control is loaded the processing is queued under its method name
                    // as an on-open action.
                    if (comboBox.IsLoaded)
                        ProcessSelectedIndexChanged();
                    else
                        AddOnOpenActionToExecute("ProcessSelectedIndexChanged", new Action(ProcessSelectedIndexChanged));
                }
                else
                {
                    SetChanged("SelectedIndex");
                }
            }
            else if (sender == selectedTextExpr && e.PropertyName != "AcceptReservedWords" && e.PropertyName != "IsEnabled")
            {
                // A selectedTextExpr change to AcceptReservedWords or IsEnabled skips this branch
                // and ends in the final base.ProcessPropertyChanged call.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    if (comboBox.IsLoaded)
                        ProcessSelectedTextChanged();
                    else
                        AddOnOpenActionToExecute("ProcessSelectedTextChanged", new Action(ProcessSelectedTextChanged));
                }
                else
                {
                    SetChanged("SelectedText");
                }
            }
            else if (sender == cornerRadius)
            {
                if (comboBox != null)
                    UpdateComboBoxStyle();

                SetChanged("CornerRadius");
            }
            else if (sender == foregroundBrush)
            {
                // The brush goes to the Grid's first child, taken from ContentControlComponent
                // when present and from Component otherwise.
                if (ContentControlComponent != null)
                    ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                else
                    ((ComboBox)((Grid)Component).Children[0]).Foreground = foregroundBrush.SelectedBrush;

                SetChanged("Foreground");
            }
            else if (sender == foregroundBrush.Expression)
            {
                // The converted brush is applied only for a dynamic expression with a non-null
                // result; otherwise the current foreground stays, though the change is still
                // flagged.
                if (foregroundBrush.IsDynamic)
                {
                    Brush fontbrush = foregroundBrush.ConvertToBrush(true);

                    if (fontbrush != null)
                    {
                        if (ContentControlComponent != null)
                            ((ComboBox)((Grid)ContentControlComponent).Children[0]).Foreground = fontbrush;
                        else
                            ((ComboBox)((Grid)Component).Children[0]).Foreground = fontbrush;

                        // DynamicChanged records that the brush came from the expression rather
                        // than the static selection.
                        foregroundBrush.DynamicChanged = true;
                    }
                }

                SetChanged("Foreground.Expression");
            }
            else if (sender == backgroundBrush)
            {
                if (ContentControlComponent != null)
                {
                    ApplyItemBackground(((Grid)ContentControlComponent).Children[0] as ComboBox, backgroundBrush.SelectedBrush);
                    // The refresh runs later on the dispatcher and is skipped when
                    // DispatcherObject is null.
                    DispatcherObject?.InvokeAsync(new Action(RefreshContentControlBackground));
                }
                else
                {
                    ApplyItemBackground(((Grid)Component).Children[0] as ComboBox, backgroundBrush.SelectedBrush);
                    DispatcherObject?.InvokeAsync(new Action(RefreshComponentBackground));
                }

                SetChanged("Background");
            }
            else if (sender == backgroundBrush.Expression)
            {
                if (backgroundBrush.IsDynamic)
                {
                    Brush background = backgroundBrush.ConvertToBrush(true);

                    if (background != null)
                    {
                        if (ContentControlComponent != null)
                        {
                            ApplyItemBackground(((Grid)ContentControlComponent).Children[0] as ComboBox, background);
                            DispatcherObject?.InvokeAsync(new Action(RefreshContentControlDynamicBackground));
                        }
                        else
                        {
                            ApplyItemBackground(((Grid)Component).Children[0] as ComboBox, background);
                            DispatcherObject?.InvokeAsync(new Action(RefreshComponentDynamicBackground));
                        }

                        backgroundBrush.DynamicChanged = true;
                    }
                }

                SetChanged("Background.Expression");
            }
            else if (sender == highlightItem)
            {
                SetChanged("HighlightItem");
            }
            else if (sender == highlightItem.Expression)
            {
                if (highlightItem.IsDynamic)
                {
                    Brush highlight = highlightItem.ConvertToBrush(true);

                    if (highlight != null)
                    {
                        // The old entry is removed first because ResourceDictionary.Add throws
                        // when the key already exists.
                        if (comboBox.Resources.Contains(SystemColors.WindowBrushKey))
                            comboBox.Resources.Remove(SystemColors.WindowBrushKey);

                        // Overriding WindowBrushKey in the combo box's own resources sets the
                        // highlight brush only inside this control.
                        comboBox.Resources.Add(SystemColors.WindowBrushKey, highlight);
                        highlightItem.DynamicChanged = true;
                    }
                }

                SetChanged("HighlightItem.Expression");
            }
            else
            {
                // Changes from GText objects held in comboItems end here, without flagging
                // anything or reaching the base handler.
                GText text = sender as GText;
                if (text != null && comboItems.Contains(text))
                    return;

                // Only these itemsList property names flag ItemsList; any other itemsList change
                // goes to the base handler.
                if (sender == itemsList && e.PropertyName is "Font" or "Items" or "Font.Size" or "Font.Bold" or "Font.Family" or "Font.Italic" or "SelectedIndexVertical" or "SelectedIndexHorizontal")
                {
                    SetChanged("ItemsList");
                    // The text expression is rebuilt after flagging, so it reflects the new font
                    // or items.
                    itemsList.UpdateTextExpression();
                }
                else if (sender == numberOfDecimals)
                {
                    SetChanged("NumberOfDecimals");
                }
                else
                {
                    // Senders matched by no branch above fall back to the inherited handling.
                    base.ProcessPropertyChanged(sender, e);
                }
            }
        }
    }
}
