/*
 * Routes property-change notifications from the checkbox's own property objects to the WPF
 * controls they drive, then records which property changed. A single handler compares the sender
 * against each owned object in turn. The first match updates the live CheckBox or its host Grid
 * and calls SetChanged with a property name, and any sender that matches none goes to the base
 * ProcessPropertyChanged. Brush expressions apply a computed brush only under conditions that
 * differ per brush. Background changes also queue a GIF background reapply or reset on the
 * dispatcher.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;

namespace Graphics.Objects {
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText {
        /// <summary>
        /// Handles the Field Value Changed
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Without a built component there is nothing to update, so every notification is
            // ignored.
            if (_component == null)
                return;
            // These notifications are dropped before any sender check, so they neither touch the
            // control nor mark anything changed.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            if (sender == textExpression || sender == formatFont) {
                // Text and font changes both re-render the text first. An AcceptReservedWords
                // change stops after this, so SetChanged is never called for it.
                UpdateText();
                if (e.PropertyName == "AcceptReservedWords")
                    return;
                if (sender == textExpression) {
                    SetChanged("Text");
                } else {
                    // The font object only supplies the family here; the rest of its effect comes
                    // through UpdateText above.
                    checkBox.FontFamily = formatFont.GetFontFamily();
                    SetChanged("Format");
                }
            } else if (sender == expressionTag) {
                // When not subscribed, a non-empty expression without a leading "@" and with no
                // '#' gets "@" prepended, for example "Tank1" becomes "@Tank1" while "@Tank1" or
                // "A#B" are left alone. If the assignment raises this handler again, the re-entry
                // sees the prefix and skips this block.
                if (!IsSubscribed && !string.IsNullOrEmpty(expressionTag.Expression) && !expressionTag.Expression.StartsWith("@") && expressionTag.Expression.IndexOf('#') == -1) {
                    expressionTag.InUndoRedo = true;
                    expressionTag.Expression = "@" + expressionTag.Expression;
                    expressionTag.InUndoRedo = false;
                }
                if (IsThreeState.Value) {
                    // In three-state mode only the text before the current culture's decimal
                    // separator is compared with "-1". With "," as the separator, "-1,0" gives
                    // "-1" and the indeterminate (null) state, while "1,5" gives "1" and falls
                    // back to ExpressionBool.
                    string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    string value = expressionTag.Expression.Contains(separator) ? expressionTag.Expression.Split(separator, StringSplitOptions.None)[0] : expressionTag.Expression;
                    if (value == "-1")
                        checkBox.IsChecked = null;
                    else
                        checkBox.IsChecked = expressionTag.ExpressionBool;
                } else
                    checkBox.IsChecked = expressionTag.ExpressionBool;
                SetChanged("Tag");
            } else if (sender == threeStateFlag) {
                SetChanged("IsThreeState");
            } else if (sender == esignConfig) {
                SetChanged("Esign");
            } else if (sender == foregroundBrush) {
                // The CheckBox is taken as the first child of the host Grid, and
                // ContentControlComponent is used in preference to Component when it exists.
                if (ContentControlComponent != null)
                    ((CheckBox)((Grid)ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                else
                    ((CheckBox)((Grid)Component).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                SetChanged("Foreground");
            } else if (sender == foregroundBrush.Expression) {
                // A foreground expression is applied only while subscribed and when the brush is
                // dynamic.
                if (IsSubscribed && foregroundBrush.IsDynamic) {
                    var value = foregroundBrush.ConvertToBrush(true);
                    if (value != null) {
                        if (ContentControlComponent != null)
                            ((CheckBox)((Grid)ContentControlComponent).Children[0]).Foreground = value;
                        else
                            ((CheckBox)((Grid)Component).Children[0]).Foreground = value;
                        // DynamicChanged is set only when a brush was actually produced.
                        foregroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
            } else if (sender == backgroundBrush) {
                if (ContentControlComponent != null) {
                    ((Grid)ContentControlComponent).Background = backgroundBrush.SelectedBrush;
                    // The GIF background is reapplied asynchronously after the Grid background is
                    // replaced; nothing is queued when DispatcherObject is null.
                    DispatcherObject?.InvokeAsync(() => {
                        ReapplyContentGifBackground();
                    });
                } else {
                    ((Grid)Component).Background = backgroundBrush.SelectedBrush;
                    DispatcherObject?.InvokeAsync(() => {
                        ReapplyComponentGifBackground();
                    });
                }
                SetChanged("Background");
            } else if (sender == backgroundBrush.Expression) {
                // Unlike the foreground case, the background expression is applied without
                // checking IsSubscribed.
                if (backgroundBrush.IsDynamic) {
                    var value = backgroundBrush.ConvertToBrush(true);
                    if (value != null) {
                        if (ContentControlComponent != null) {
                            ((Grid)ContentControlComponent).Background = value;
                            DispatcherObject?.InvokeAsync(() => {
                                // The expression path resets the GIF background instead of
                                // reapplying it.
                                ResetContentGifBackground();
                            });
                        } else {
                            ((Grid)Component).Background = value;
                            DispatcherObject?.InvokeAsync(() => {
                                ResetComponentGifBackground();
                            });
                        }
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
            } else if (sender == selectionBorderBrush) {
                // The selection border brush is written to the CheckBox's own Background, not to
                // the Grid.
                if (ContentControlComponent != null)
                    ((CheckBox)((Grid)ContentControlComponent).Children[0]).Background = selectionBorderBrush.SelectedBrush;
                else
                    ((CheckBox)((Grid)Component).Children[0]).Background = selectionBorderBrush.SelectedBrush;
                SetChanged("SelectionBorder");
            } else if (selectionBorderBrush != null && sender == selectionBorderBrush.Expression) {
                if (IsSubscribed) {
                    var value = selectionBorderBrush.ConvertToBrush(true);
                    if (value != null) {
                        if (ContentControlComponent != null)
                            ((CheckBox)((Grid)ContentControlComponent).Children[0]).Background = value;
                        else
                            ((CheckBox)((Grid)Component).Children[0]).Background = value;
                        selectionBorderBrush.DynamicChanged = true;
                    }
                }
                SetChanged("SelectionBorder.Expression");
            } else if (sender == numberOfDecimals) {
                SetChanged("NumberOfDecimals");
            } else {
                // Senders not handled above, such as inherited properties, are processed by the
                // base class.
                base.ProcessPropertyChanged(sender, e);
            }
        }
    }
}
