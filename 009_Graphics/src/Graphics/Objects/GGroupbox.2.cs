/*
 * Pushes changes from the group box's sub-objects (expression, format, thickness, corner radius,
 * three brushes and decimals) onto the WPF GroupBox and records which property changed.
 * GroupBox_PropertyChanged matches the sender against each sub-object field, applies the new value
 * to the content control when one exists and otherwise to the component, then calls SetChanged.
 * Senders it does not match go to the base ProcessPropertyChanged. ProcessPropertyChanging maps
 * the same senders to change names before a change happens, and background updates may queue
 * follow-up work on the dispatcher.
 */
using System;
using System.ComponentModel;
using Kernel;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using WPFHelpers;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using WPFHelpers.Converter;
using TagsGroupEditor;
using Editors;
using System.Windows.Media;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GGroupbox : AbstractGObjectWithAction, INumberOfDecimals, Kernel.Tag.IEventHandler, IScriptSetText
    {
        /// <summary>
        /// The branches are exclusive and checked in order, so only the first sender match is
        /// handled.
        /// </summary>
        private void GroupBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Until the component exists, notifications are dropped without recording any change.
            if (_component == null)
                return;
            // These two property names are ignored for every sender, so they reach neither
            // SetChanged nor the base handler.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (e.PropertyName == "Error")
                return;

            // An AcceptReservedWords change on expression or format skips this branch and,
            // matching none of the later senders, ends in base.ProcessPropertyChanged.
            if ((sender == expression || sender == format) && e.PropertyName != "AcceptReservedWords")
            {
                UpdateText();
                if (sender == expression)
                {
                    SetChanged("Expression");
                }
                else
                {
                    // A format change also copies its font family, so text and font stay
                    // consistent.
                    GroupboxContentComponent.FontFamily = format.GetFontFamily();
                    SetChanged("Format");
                }
            }
            else if (sender == Thickness)
            {
                // A single value becomes a uniform thickness; for example 2 sets 2 on all four
                // sides.
                System.Windows.Thickness newThickness = new System.Windows.Thickness(Thickness.Thickness);
                // An equal thickness skips UpdateBorders and SetChanged entirely.
                if (GroupboxContentComponent.BorderThickness != newThickness)
                {
                    GroupboxContentComponent.BorderThickness = newThickness;
                    UpdateBorders();
                    SetChanged("Thickness");
                }
            }
            else if (sender == cornerRadius)
            {
                // The corner radius is applied by reassigning the style from GetGroupBoxStyle.
                // SetChanged still runs when the content component is null.
                if (GroupboxContentComponent != null)
                    GroupboxContentComponent.Style = GetGroupBoxStyle();
                SetChanged("CornerRadius");
            }
            else if (sender == background)
            {
                // The content control, when present, takes precedence over Component as the target
                // GroupBox.
                if (ContentControlComponent != null)
                {
                    // An unchanged brush skips the assignment and the dispatcher callback, but
                    // SetChanged below still runs.
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).Background != background.SelectedBrush)
                    {
                        (ContentControlComponent as System.Windows.Controls.GroupBox).Background = background.SelectedBrush;
                        // The callback is queued asynchronously, so it runs after this handler
                        // returns. It is skipped when no dispatcher is set.
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(new Action(OnContentBackgroundChanged));
                    }
                }
                else
                {
                    (Component as System.Windows.Controls.GroupBox).Background = background.SelectedBrush;
                    if (DispatcherObject != null)
                        DispatcherObject.InvokeAsync(new Action(OnComponentBackgroundChanged));
                }
                SetChanged("Background");
            }
            else if (sender == background.Expression)
            {
                // When ConvertToBrush returns null, the brush is left as is and DynamicChanged is
                // not set, yet the change is still recorded.
                System.Windows.Media.Brush tempBrush = background.ConvertToBrush(true);
                if (tempBrush != null)
                {
                    if (ContentControlComponent != null)
                    {
                        (ContentControlComponent as System.Windows.Controls.GroupBox).Background = tempBrush;
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(new Action(OnContentBackgroundExpressionChanged));
                    }
                    else
                    {
                        (Component as System.Windows.Controls.GroupBox).Background = tempBrush;
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(new Action(OnComponentBackgroundExpressionChanged));
                    }
                    // Marks the background as carrying an expression-driven value.
                    background.DynamicChanged = true;
                }
                SetChanged("Background.Expression");
            }
            else if (sender == foreground)
            {
                if (ContentControlComponent != null)
                {
                    // Unlike background, foreground changes queue no dispatcher callback.
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).Foreground != foreground.SelectedBrush)
                        (ContentControlComponent as System.Windows.Controls.GroupBox).Foreground = foreground.SelectedBrush;
                }
                else
                    (Component as System.Windows.Controls.GroupBox).Foreground = foreground.SelectedBrush;
                SetChanged("Foreground");
            }
            else if (sender == foreground.Expression)
            {
                // The foreground expression is applied only when IsDynamic is set; the background
                // expression branch has no such check.
                if (foreground.IsDynamic)
                {
                    System.Windows.Media.Brush tempBrush = foreground.ConvertToBrush(true);
                    if (tempBrush != null)
                    {
                        if (ContentControlComponent != null)
                            (ContentControlComponent as System.Windows.Controls.GroupBox).Foreground = tempBrush;
                        else
                            (Component as System.Windows.Controls.GroupBox).Foreground = tempBrush;
                        foreground.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
            }
            else if (sender == borderBrush)
            {
                if (ContentControlComponent != null)
                {
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).BorderBrush != borderBrush.SelectedBrush)
                    {
                        (ContentControlComponent as System.Windows.Controls.GroupBox).BorderBrush = borderBrush.SelectedBrush;
                        UpdateBorders();
                    }
                }
                else
                {
                    (Component as System.Windows.Controls.GroupBox).BorderBrush = borderBrush.SelectedBrush;
                    UpdateBorders();
                }
                SetChanged("BorderBrush");
            }
            else if (sender == borderBrush.Expression)
            {
                // The brush from the expression is only applied for a dynamic border brush.
                if (borderBrush.IsDynamic)
                {
                    System.Windows.Media.Brush tempBrush = borderBrush.ConvertToBrush(true);
                    if (tempBrush != null)
                    {
                        if (ContentControlComponent != null)
                            (ContentControlComponent as System.Windows.Controls.GroupBox).BorderBrush = tempBrush;
                        else
                            (Component as System.Windows.Controls.GroupBox).BorderBrush = tempBrush;
                        borderBrush.DynamicChanged = true;
                    }
                }
                // Borders are refreshed even when no new brush was applied.
                UpdateBorders();
                SetChanged("BorderBrush.Expression");
            }
            else if (sender == numberOfDecimals)
            {
                // A decimals change only records the change; nothing is redrawn here.
                SetChanged("NumberOfDecimals");
            }
            else
            {
                base.ProcessPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Reports a pending change before it happens. Unlike the changed handler, it does not
        /// check _component or filter property names. Each brush and its Expression share one
        /// change name.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            // Change names here differ from the SetChanged names, such as the GB prefix and
            // INumberOfDecimals.
            if (obj == expression)
                SetChanging("GBExpression");
            else if (obj == format)
                SetChanging("GBFormat");
            else if (obj == Thickness)
                SetChanging("GBThickness");
            else if (obj == cornerRadius)
                SetChanging("GBCornerRadius");
            else if (obj == background || obj == background.Expression)
                SetChanging("GBBackground");
            else if (obj == foreground || obj == foreground.Expression)
                SetChanging("GBForeground");
            else if (obj == borderBrush || obj == borderBrush.Expression)
                SetChanging("GBBorderBrush");
            else if (obj == numberOfDecimals)
                SetChanging("INumberOfDecimals");
            else
                base.ProcessPropertyChanging(obj, e);
        }
    }
}
