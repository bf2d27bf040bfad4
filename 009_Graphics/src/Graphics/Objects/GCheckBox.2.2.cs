using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using System.Windows.Threading;
using System.Windows;
using System.Globalization;
using Colors = Graphics.Objects.Properties.StandardColorDb;

namespace Graphics.Objects {
    public partial class GCheckBox : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText {

#if false // repeat of GCheckBox.cs
        /// <summary>
        /// In runtime the change is queued to the UI thread and the method returns; if no
        /// dispatcher is set, the change is dropped. In the designer it is applied at once on the
        /// calling thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e) {
			if (RuntimeConfiguration.Program.IsRuntime) {
				if (DispatcherObject != null) {
					DispatcherObject.BeginInvoke(new Action(() => ApplyPropertyChange(obj, e)));
				}
				return;
			}

            ApplyPropertyChange(obj, e);
        }
#endif

        private void ApplyPropertyChange(object obj, PropertyChangedEventArgs e) {
            if (_component == null)
                return;

            if (e.PropertyName == "IsCommonPropertyEqual")
                return;

            // Both the text expression and the font format change the shown text, so UpdateText
            // runs for either before the sender is told apart. An AcceptReservedWords change only
            // re-renders the text and records nothing.
            if (obj == (object)textExpression || obj == (object)fontFormat) {
                this.UpdateText();
                if (e.PropertyName == "AcceptReservedWords")
                    return;
                if (obj == (object)textExpression) {
                    SetChanged("Text");
                    return;
                }
                // Reaching here means the sender is the font format, so the font family is copied
                // to the control as well.
                CheckBoxControl.FontFamily = fontFormat.GetFontFamily();
                SetChanged("Format");
                return;
            }
            if (obj == (object)expressionTag) {
                // A plain expression typed while not subscribed gets an "@" prefix; expressions
                // that already start with "@" or contain "#" are left as they are. InUndoRedo is
                // raised around the rewrite so it is not taken as a user edit.
                if (!base.IsSubscribed && !string.IsNullOrEmpty(expressionTag.Expression)
                    && !expressionTag.Expression.StartsWith("@") && expressionTag.Expression.IndexOf('#') == -1) {
                    expressionTag.InUndoRedo = true;
                    expressionTag.Expression = "@" + expressionTag.Expression;
                    expressionTag.InUndoRedo = false;
                }
                // In three-state mode only the part before the current culture's decimal separator
                // is compared, so "-1" and, with a comma separator, "-1,0" both give the
                // indeterminate (null) state; anything else maps through ExpressionBool.
                if (IsThreeState.Value) {
                    string dec = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    var expr = (expressionTag.Expression.Contains(dec) ? expressionTag.Expression.Split(dec, StringSplitOptions.None)[0] : expressionTag.Expression);
                    if (expr == "-1")
                        CheckBoxControl.IsChecked = null;
                    else
                        CheckBoxControl.IsChecked = expressionTag.ExpressionBool;
                }
                else {
                    CheckBoxControl.IsChecked = expressionTag.ExpressionBool;
                }
                SetChanged("Tag");
                return;
            }
            if (obj == (object)ThreeState) {
                SetChanged("IsThreeState");
                return;
            }
            if (obj == (object)esignConfig) {
                SetChanged("Esign");
                return;
            }
            if (obj == (object)foregroundBrush) {
                // The checkbox is always taken as the first child of the Grid, which is
                // ContentControlComponent when set, otherwise Component.
                if (this.ContentControlComponent != null) {
                    ((CheckBox)((Grid)this.ContentControlComponent).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                } else {
                    ((CheckBox)((Grid)this.Component).Children[0]).Foreground = foregroundBrush.SelectedBrush;
                }
                SetChanged("Foreground");
                return;
            }
            // A dynamic colour is only applied when subscribed and dynamic. A null brush leaves
            // the current one, but the change is still recorded.
            if (obj == (object)foregroundBrush.Expression) {
                if (base.IsSubscribed && foregroundBrush.IsDynamic) {
                    Brush selectedBrush = foregroundBrush.ConvertToBrush(true);
                    if (selectedBrush != null) {

                        if(this.ContentControlComponent != null) {
                            ((CheckBox)((Grid)this.ContentControlComponent).Children[0]).Foreground = selectedBrush;
                        }
                        else {
                            ((CheckBox)((Grid)this.Component).Children[0]).Foreground = selectedBrush;
                        }

                        foregroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
                return;
            }
            if (obj == (object)backgroundBrush) {
                if (this.ContentControlComponent != null) {
                    ((Grid)this.ContentControlComponent).Background = backgroundBrush.SelectedBrush;
                    // The GIF background is applied through a later dispatcher call, after the new
                    // background brush is in place.
                    if (DispatcherObject != null)
                        DispatcherObject.InvokeAsync(ApplyContentGifBackgroundLoop);
                } else {
                    ((Grid)this.Component).Background = backgroundBrush.SelectedBrush;
                    if (DispatcherObject != null)
                        DispatcherObject.InvokeAsync(ApplyComponentGifBackground);
                }
                SetChanged("Background");
                return;
            }
            if (obj == (object)backgroundBrush.Expression) {
                // Unlike the foreground and selection-border expressions, this one does not
                // require a subscription.
                if (backgroundBrush.IsDynamic) {
                    Brush selectedBrush2 = backgroundBrush.ConvertToBrush(true);
                    if (selectedBrush2 != null) {
                        if (this.ContentControlComponent != null) {
                            ((Grid)this.ContentControlComponent).Background = selectedBrush2;
                            if (DispatcherObject != null)
                                DispatcherObject.InvokeAsync(ApplyContentGifBackgroundAlt);
                        } else {
                            ((Grid)this.Component).Background = selectedBrush2;
                            if (DispatcherObject != null)
                                DispatcherObject.InvokeAsync(ApplyComponentGifBackgroundAlt);
                        }
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
                return;
            }
            if (obj == (object)selectionBorderBrush) {
                if (this.ContentControlComponent != null) {
                    ((CheckBox)((Grid)this.ContentControlComponent).Children[0]).Background = selectionBorderBrush.SelectedBrush;
                } else {
                    ((CheckBox)((Grid)this.Component).Children[0]).Background = selectionBorderBrush.SelectedBrush;
                }
                SetChanged("SelectionBorder");
                return;
            }
            // The null check comes before the dereference of Expression; the earlier brush
            // comparisons compare references only and do not dereference.
            if (selectionBorderBrush != null && obj == (object)selectionBorderBrush.Expression) {
                if (base.IsSubscribed) {
                    Brush selectedBrush3 = selectionBorderBrush.ConvertToBrush(true);
                    if (selectedBrush3 != null) {
                        if (this.ContentControlComponent != null) {
                            ((CheckBox)((Grid)this.ContentControlComponent).Children[0]).Background = selectedBrush3;
                        } else {
                            ((CheckBox)((Grid)this.Component).Children[0]).Background = selectedBrush3;
                        }
                        selectionBorderBrush.DynamicChanged = true;
                    }
                }
                SetChanged("SelectionBorder.Expression");
                return;
            }
            if (obj == (object)NumberOfDecimals2) {
                SetChanged("NumberOfDecimals");
                return;
            }

            // Senders not handled above go to the base class; every handled branch returns first,
            // so a change is never processed twice.
            base.ProcessPropertyChanged(obj, e);
        }
	}
}
