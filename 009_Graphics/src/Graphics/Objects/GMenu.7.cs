/*
 * Routes change notifications from the menu's editing objects to the rendered WPF menu. One
 * handler compares the sender against the menu configuration, the font, the background, foreground
 * and pressed brushes and their expressions, the orientation combo and the size. It then applies
 * the matching visual update, repaints the header with PaintHeader and reports a category name
 * through SetChanged. The configuration, font and orientation branches also rebuild the items with
 * FromGTree first. Unmatched senders, and every Size change, reach the base class's
 * ProcessPropertyChanged.
 */
using ConfigSuite.Internationalization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GMenu
    {
        private void HandleSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Until a component exists the event is dropped entirely, without even the base-class
            // handling.
            if (_component == null)
            {
                return;
            }
            // These two property names are ignored whatever the sender is.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (e.PropertyName == "AllowColumnConfig")
            {
                return;
            }

            if (sender == menuConfig)
            {
                // Selection, group-box visibility and key-enable changes on the configuration stop
                // here, so they cause no rebuild, repaint or change report.
                if (e.PropertyName == "SelectedItem" || e.PropertyName == "GroupBoxVisibility" || e.PropertyName == "EnableKey")
                {
                    return;
                }
                // Every other configuration change rebuilds the menu items from the configuration
                // tree before the header is repainted.
                FromGTree(menuConfig.TreeViewItems);
                PaintHeader();
                SetChanged("MenuConfig");
            }
            else if (sender == font)
            {
                // The font family is set on the menu first and the remaining font settings are
                // loaded onto it; only then are the items rebuilt.
                m_oMenu.FontFamily = font.GetFontFamily();
                font.Load(m_oMenu);
                FromGTree(menuConfig.TreeViewItems);
                PaintHeader();
                SetChanged("Format");
            }
            else if (sender == backgroundBrush)
            {
                // When subscribed, the brush goes on the scroll viewer and the menu is made
                // transparent so the viewer's background shows through. Otherwise the brush goes
                // on the menu itself. The GIF render is queued on the dispatcher instead of
                // running inline, and is skipped when DispatcherObject is null.
                if (IsSubscribed)
                {
                    m_oMenu.Background = Brushes.Transparent;
                    scrollViewer.Background = backgroundBrush.SelectedBrush;
                    DispatcherObject?.InvokeAsync(new Action(RenderGifOnScrollerRetry));
                }
                else
                {
                    m_oMenu.Background = backgroundBrush.SelectedBrush;
                    DispatcherObject?.InvokeAsync(new Action(RenderGifOnMenuRetry));
                }
                PaintHeader();
                SetChanged("Background");
            }
            else if (sender == foregroundBrush)
            {
                m_oMenu.Foreground = foregroundBrush.SelectedBrush;
                PaintHeader();
                SetChanged("Foreground");
            }
            else if (sender == pressedBrush)
            {
                // The pressed brush is never assigned to the menu here; the change only triggers a
                // header repaint.
                PaintHeader();
                SetChanged("PressedBrush");
            }
            else if (sender == backgroundBrush.Expression)
            {
                // An expression change acts only when the brush is dynamic and converts to a
                // non-null brush. It then applies the brush as in the static case, but queues the
                // Loop render variants and sets DynamicChanged. The change is reported even when
                // nothing was applied.
                if (backgroundBrush.IsDynamic)
                {
                    Brush brush = backgroundBrush.ConvertToBrush(true);
                    if (brush != null)
                    {
                        if (IsSubscribed)
                        {
                            m_oMenu.Background = Brushes.Transparent;
                            scrollViewer.Background = brush;
                            DispatcherObject?.InvokeAsync(new Action(RenderGifOnScrollerLoop));
                        }
                        else
                        {
                            m_oMenu.Background = brush;
                            DispatcherObject?.InvokeAsync(new Action(RenderGifOnMenuLoop));
                        }
                        PaintHeader();
                        backgroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Background.Expression");
            }
            else if (sender == foregroundBrush.Expression)
            {
                if (foregroundBrush.IsDynamic)
                {
                    Brush brush = foregroundBrush.ConvertToBrush(true);
                    if (brush != null)
                    {
                        m_oMenu.Foreground = brush;
                        PaintHeader();
                        foregroundBrush.DynamicChanged = true;
                    }
                }
                SetChanged("Foreground.Expression");
            }
            else if (sender == pressedBrush.Expression)
            {
                // The converted brush is only tested for null and then discarded; the repaint does
                // the visible work.
                if (pressedBrush.IsDynamic && pressedBrush.ConvertToBrush(true) != null)
                {
                    PaintHeader();
                    pressedBrush.DynamicChanged = true;
                }
                SetChanged("PressedBrush.Expression");
            }
            else if (sender == orientationCombo)
            {
                // Vertical places the items in a transparent, left-aligned StackPanel running top
                // to bottom, and aligns the menu left. Otherwise the items run in a row aligned to
                // the top.
                if (orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical)
                {
                    FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(StackPanel));
                    frameworkElementFactory.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
                    frameworkElementFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    frameworkElementFactory.SetValue(Panel.BackgroundProperty, Brushes.Transparent);

                    m_oMenu.ItemsPanel = new ItemsPanelTemplate(frameworkElementFactory);

                    m_oMenu.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                }
                else
                {
                    var factory = new FrameworkElementFactory(typeof(StackPanel));
                    factory.SetValue(System.Windows.Controls.StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                    factory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
                    factory.SetValue(Panel.BackgroundProperty, Brushes.Transparent);

                    m_oMenu.ItemsPanel = new ItemsPanelTemplate(factory);
                }
                FromGTree(menuConfig.TreeViewItems);
                PaintHeader();
                SetChanged("Orientation");
            }
            else if (sender == Size)
            {
                // Outside the viewer, size changes go straight to the base handler.
                if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                {
                    base.ProcessPropertyChanged(sender, e);
                    return;
                }

                // The first item's Height and Width stand in for every item; both stay zero when
                // the menu is empty.
                double itemHeight = 0d;
                double itemWidth = 0d;
                if (m_oMenu.Items.Count > 0)
                {
                    // This relies on the generator's items being FrameworkElements; any other item
                    // type throws here.
                    itemHeight = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Height;
                    itemWidth = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Width;
                }

                // This relies on Component being a ScrollViewer.
                ScrollViewer viewer = (ScrollViewer)Component;
                if (orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical)
                {
                    // With five items 30 high and a height of 120, the items need 150 > 120. The
                    // vertical scrollbar then shows and the menu is sized to 150 so the viewer has
                    // content to scroll. An unset Height is NaN, which makes the comparison false
                    // and hides both scrollbars.
                    if (m_oMenu.Items.Count > 0 && itemHeight * m_oMenu.Items.Count > Size._Height)
                    {
                        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        m_oMenu.Height = itemHeight * m_oMenu.Items.Count;
                    }
                    else
                    {
                        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                }
                else
                {
                    // The horizontal case only toggles the scrollbars; the menu's width is not
                    // set.
                    if (m_oMenu.Items.Count > 0 && itemWidth * m_oMenu.Items.Count > Size._Width)
                    {
                        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                    else
                    {
                        viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                }
                // The base handler still runs after the scrollbars have been adjusted.
                base.ProcessPropertyChanged(sender, e);
            }
            else
            {
                base.ProcessPropertyChanged(sender, e);
            }
        }
    }
}
