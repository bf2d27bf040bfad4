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
        /// Routes a change notification from one of the group box's property objects to the
        /// matching on-screen update and records the change. The sender is compared by reference,
        /// so each property object must be the same instance that raised the event.
        /// </summary>
        private void GroupBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications can arrive before the component exists or after it is gone; nothing is
            // updated or recorded then.
            if (_component == null)
                return;
            // These two property names carry no visual or saved change, so they are ignored rather
            // than recorded.
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            if (e.PropertyName == "Error")
                return;

            // Both the expression and the format affect the displayed text. A change to
            // AcceptReservedWords on either is skipped without redrawing or recording.
            if ((sender == wUmSPNj4Jc || sender == PfJSBoshfd) && e.PropertyName != "AcceptReservedWords")
            {
                // The text is refreshed before the change is recorded, for either sender.
                UpdateText();
                if (sender == wUmSPNj4Jc)
                {
                    SetChanged("Expression");
                }
                else
                {
                    // The font family is copied to the box only for a format change, because the
                    // expression does not carry a font.
                    QbCS8EteyQ.FontFamily = PfJSBoshfd.GetFontFamily();
                    SetChanged("Format");
                }
            }
            else if (sender == j5sSxFljIR)
            {
                // A single thickness value is applied to all four sides.
                System.Windows.Thickness newThickness = new System.Windows.Thickness(j5sSxFljIR.Thickness);
                // Borders are redrawn and the change is recorded only when the thickness actually
                // differs, so repeated notifications with the same value do nothing.
                if (QbCS8EteyQ.BorderThickness != newThickness)
                {
                    QbCS8EteyQ.BorderThickness = newThickness;
                    UpdateBorders();
                    SetChanged("Thickness");
                }
            }
            else if (sender == V7BSF4lIag)
            {
                // The corner radius is applied through the style rather than a property, so the
                // whole style is rebuilt.
                if (QbCS8EteyQ != null)
                    QbCS8EteyQ.Style = GetGroupBoxStyle();
                SetChanged("CornerRadius");
            }
            else if (sender == kwwS5eUUBe)
            {
                // When a content control exists, the colour goes to it; otherwise it goes to the
                // base component. The same choice is made for background, foreground and border
                // colour.
                if (ContentControlComponent != null)
                {
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).Background != kwwS5eUUBe.SelectedBrush)
                    {
                        (ContentControlComponent as System.Windows.Controls.GroupBox).Background = kwwS5eUUBe.SelectedBrush;
                        // The follow-up runs later on the dispatcher, after the new brush is set,
                        // and only when a dispatcher is present.
                        if (DispatcherObject != null)
                            DispatcherObject.InvokeAsync(new Action(OnContentBackgroundChanged));
                    }
                }
                else
                {
                    (Component as System.Windows.Controls.GroupBox).Background = kwwS5eUUBe.SelectedBrush;
                    if (DispatcherObject != null)
                        DispatcherObject.InvokeAsync(new Action(OnComponentBackgroundChanged));
                }
                SetChanged("Background");
            }
            else if (sender == kwwS5eUUBe.Expression)
            {
                // A null brush from the expression leaves the current background unchanged, but
                // the change is still recorded.
                System.Windows.Media.Brush tempBrush = kwwS5eUUBe.ConvertToBrush(true);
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
                    // This marks that the brush now comes from the expression rather than a fixed
                    // selection.
                    kwwS5eUUBe.DynamicChanged = true;
                }
                SetChanged("Background.Expression");
            }
            else if (sender == YYwSN90cfy)
            {
                if (ContentControlComponent != null)
                {
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).Foreground != YYwSN90cfy.SelectedBrush)
                        (ContentControlComponent as System.Windows.Controls.GroupBox).Foreground = YYwSN90cfy.SelectedBrush;
                }
                else
                    (Component as System.Windows.Controls.GroupBox).Foreground = YYwSN90cfy.SelectedBrush;
                SetChanged("Foreground");
            }
            else if (sender == YYwSN90cfy.Expression)
            {
                // Expression changes only alter the foreground when the colour is dynamic;
                // otherwise only the change is recorded.
                if (YYwSN90cfy.IsDynamic)
                {
                    System.Windows.Media.Brush tempBrush = YYwSN90cfy.ConvertToBrush(true);
                    if (tempBrush != null)
                    {
                        if (ContentControlComponent != null)
                            (ContentControlComponent as System.Windows.Controls.GroupBox).Foreground = tempBrush;
                        else
                            (Component as System.Windows.Controls.GroupBox).Foreground = tempBrush;
                        YYwSN90cfy.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
            }
            else if (sender == tdMShQV6fG)
            {
                // Borders are redrawn only after the border colour is set, so the redraw uses the
                // new brush.
                if (ContentControlComponent != null)
                {
                    if ((ContentControlComponent as System.Windows.Controls.GroupBox).BorderBrush != tdMShQV6fG.SelectedBrush)
                    {
                        (ContentControlComponent as System.Windows.Controls.GroupBox).BorderBrush = tdMShQV6fG.SelectedBrush;
                        UpdateBorders();
                    }
                }
                else
                {
                    (Component as System.Windows.Controls.GroupBox).BorderBrush = tdMShQV6fG.SelectedBrush;
                    UpdateBorders();
                }
                SetChanged("BorderBrush");
            }
            else if (sender == tdMShQV6fG.Expression)
            {
                if (tdMShQV6fG.IsDynamic)
                {
                    System.Windows.Media.Brush tempBrush = tdMShQV6fG.ConvertToBrush(true);
                    if (tempBrush != null)
                    {
                        (Component as System.Windows.Controls.GroupBox).BorderBrush = tempBrush;
                        tdMShQV6fG.DynamicChanged = true;
                    }
                }
                // Borders are redrawn even when no new brush was produced.
                UpdateBorders();
                SetChanged("BorderBrush.Expression");
            }
            else if (sender == KoOSIH7n9r)
            {
                // Nothing is redrawn here; only the change is recorded.
                SetChanged("NumberOfDecimals");
            }
            else
            {
                // Senders not handled here fall through to the base class handling.
                base.ProcessPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Records which property is about to change, before the change happens. A colour and its
        /// expression share one name, so both map to the same changing entry.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == wUmSPNj4Jc)
                SetChanging("GBExpression");
            else if (obj == PfJSBoshfd)
                SetChanging("GBFormat");
            else if (obj == j5sSxFljIR)
                SetChanging("GBThickness");
            else if (obj == V7BSF4lIag)
                SetChanging("GBCornerRadius");
            else if (obj == kwwS5eUUBe || obj == kwwS5eUUBe.Expression)
                SetChanging("GBBackground");
            else if (obj == YYwSN90cfy || obj == YYwSN90cfy.Expression)
                SetChanging("GBForeground");
            else if (obj == tdMShQV6fG || obj == tdMShQV6fG.Expression)
                SetChanging("GBBorderBrush");
            else if (obj == KoOSIH7n9r)
                SetChanging("INumberOfDecimals");
            else
                base.ProcessPropertyChanging(obj, e);
        }
    }
}
