/*
 * Routes change notifications from a group box's settings objects (expression, font, thickness,
 * corner radius, background, foreground and border brushes with their expressions, and decimals)
 * to the WPF GroupBox it draws, then records the change under a named key. HandlePropertyChanged
 * compares the sender by reference against each settings object in a fixed order, applies the
 * visual update, calls SetChanged and returns. Senders it does not match go to
 * base.ProcessPropertyChanged. ProcessPropertyChanging is the before-change counterpart and
 * reports "GB"-prefixed keys through SetChanging. Brush updates target ContentControlComponent
 * when it exists, otherwise Component, and both are cast to GroupBox.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using GroupBox = System.Windows.Controls.GroupBox;
using Graphics.Helpers;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects {
    public partial class GGroupbox : AbstractGObjectWithAction, INumberOfDecimals, IEventHandler, IScriptSetText {
        /// <summary>
        /// Nothing is applied until _component is set. IsCommonPropertyEqual and Error
        /// notifications are dropped whatever the sender.
        /// </summary>
        private void HandlePropertyChanged(object obj, PropertyChangedEventArgs e) {
            if (_component == null) {
                return;
            }

            if (e.PropertyName == "IsCommonPropertyEqual") {
                return;
            }

            if (e.PropertyName == "Error") {
                return;
            }

            // Expression and font changes share the text refresh. An AcceptReservedWords change
            // from either sender skips this block and continues to the later checks.
            if ((obj == _expression || obj == FontSettings) && e.PropertyName != "AcceptReservedWords") {
                UpdateText();
                if (obj == _expression) {
                    SetChanged("Expression");
                    return;
                }

                // Only font changes reach this line, because expression changes have already
                // returned.
                GroupboxContentComponent.FontFamily = FontSettings.GetFontFamily();
                SetChanged("Format");
                return;
            }

            if (obj == Thickness) {
                // The single numeric thickness is applied to all four sides, so 2 becomes
                // Thickness(2,2,2,2). Borders are updated and the change recorded only when the
                // value differs, so a repeated notification with the same value records nothing.
                var thickness = new Thickness(Thickness.Thickness);
                if (GroupboxContentComponent.BorderThickness != thickness) {
                    GroupboxContentComponent.BorderThickness = thickness;
                    UpdateBorders();
                    SetChanged("Thickness");
                }
                return;
            }

            if (obj == CornerRadius) {
                // The corner radius is applied by rebuilding the whole style through
                // GetGroupBoxStyle, not by setting a single property.
                if (GroupboxContentComponent != null) {
                    GroupboxContentComponent.Style = GetGroupBoxStyle();
                }
                SetChanged("CornerRadius");
                return;
            }

            if (obj == BackgroundBrush) {
                // With no content control, the brush is assigned to Component without comparison.
                // With one, it is assigned only when it differs. The dispatcher refresh is queued,
                // so it runs after this handler returns.
                if (ContentControlComponent == null) {
                    ((GroupBox)Component).Background = BackgroundBrush.SelectedBrush;
                    DispatcherObject?.InvokeAsync(RefreshComponentBackground);
                } else if (((GroupBox)ContentControlComponent).Background != BackgroundBrush.SelectedBrush) {
                    ((GroupBox)ContentControlComponent).Background = BackgroundBrush.SelectedBrush;
                    DispatcherObject?.InvokeAsync(RefreshContentBackground);
                }
                SetChanged("Background");
                return;
            }

            // Unlike the foreground and border expressions, this branch does not check IsDynamic
            // first. DynamicChanged is set only when ConvertToBrush yields a brush, while the
            // change is recorded either way.
            if (obj == BackgroundBrush.Expression) {
                Brush brush = BackgroundBrush.ConvertToBrush(true);
                if (brush != null) {
                    if (ContentControlComponent == null) {
                        ((GroupBox)Component).Background = brush;
                        DispatcherObject?.InvokeAsync(RefreshComponentBackgroundExpression);
                    } else {
                        ((GroupBox)ContentControlComponent).Background = brush;
                        DispatcherObject?.InvokeAsync(RefreshContentBackgroundExpression);
                    }
                    BackgroundBrush.DynamicChanged = true;
                }
                SetChanged("Background.Expression");
                return;
            }

            if (obj == ForegroundBrush) {
                if (ContentControlComponent == null) {
                    ((GroupBox)Component).Foreground = ForegroundBrush.SelectedBrush;
                } else if (((GroupBox)ContentControlComponent).Foreground != ForegroundBrush.SelectedBrush) {
                    ((GroupBox)ContentControlComponent).Foreground = ForegroundBrush.SelectedBrush;
                }
                SetChanged("Foreground");
                return;
            }

            if (obj == ForegroundBrush.Expression) {
                // The expression brush is applied only while the foreground brush is dynamic.
                // "Foreground.Expression" is still recorded otherwise.
                if (ForegroundBrush.IsDynamic) {
                    Brush brush = ForegroundBrush.ConvertToBrush(true);
                    if (brush != null) {
                        if (ContentControlComponent != null) {
                            ((GroupBox)ContentControlComponent).Foreground = brush;
                        } else {
                            ((GroupBox)Component).Foreground = brush;
                        }
                        ForegroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
                return;
            }

            if (obj == BorderBrush) {
                // UpdateBorders runs only when a brush is actually assigned. When the content
                // control already has the same brush, only the change key is recorded.
                if (ContentControlComponent == null) {
                    ((GroupBox)Component).BorderBrush = BorderBrush.SelectedBrush;
                    UpdateBorders();
                } else if (((GroupBox)ContentControlComponent).BorderBrush != BorderBrush.SelectedBrush) {
                    ((GroupBox)ContentControlComponent).BorderBrush = BorderBrush.SelectedBrush;
                    UpdateBorders();
                }
                SetChanged("BorderBrush");
                return;
            }

            // The expression brush goes to the content control when one exists, else to Component.
            // Borders are refreshed and the change reported even if no brush was produced.
            if (obj == BorderBrush.Expression) {
                if (BorderBrush.IsDynamic) {
                    Brush brush = BorderBrush.ConvertToBrush(true);
                    if (brush != null) {
                        if (ContentControlComponent != null) {
                            ((GroupBox)ContentControlComponent).BorderBrush = brush;
                        } else {
                            ((GroupBox)Component).BorderBrush = brush;
                        }
                        BorderBrush.DynamicChanged = true;
                    }
                }
                UpdateBorders();
                SetChanged("BorderBrush.Expression");
                return;
            }

            // The decimals setting has no visual effect here and is only recorded.
            if (obj == NumberOfDecimals) {
                SetChanged("NumberOfDecimals");
                return;
            }

            base.ProcessPropertyChanged(obj, e);
        }

        /// <summary>
        /// A brush and its Expression map to one key, so both BackgroundBrush and
        /// BackgroundBrush.Expression report "GBBackground". The decimals key is
        /// "INumberOfDecimals", without the GB prefix. The keys differ from the ones
        /// HandlePropertyChanged records after the change, such as "Background.Expression".
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e) {
            if (obj == _expression)
                base.SetChanging("GBExpression");
            else if (obj == FontSettings)
                base.SetChanging("GBFormat");
            else if (obj == Thickness)
                base.SetChanging("GBThickness");
            else if (obj == CornerRadius)
                base.SetChanging("GBCornerRadius");
            else if (obj == BackgroundBrush | obj == BackgroundBrush.Expression)
                base.SetChanging("GBBackground");
            else if (obj == ForegroundBrush | obj == ForegroundBrush.Expression)
                base.SetChanging("GBForeground");
            else if (obj == BorderBrush | obj == BorderBrush.Expression)
                base.SetChanging("GBBorderBrush");
            else if (obj == NumberOfDecimals)
                base.SetChanging("INumberOfDecimals");
            else
                base.ProcessPropertyChanging(obj, e);
        }
    }
}
