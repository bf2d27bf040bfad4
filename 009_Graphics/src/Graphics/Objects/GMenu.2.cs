/*
 * Builds the WPF menu control for GMenu, adds measured menu items to it, and attaches or detaches
 * this object as the container of its brush expressions and item logic. CreateComponent creates
 * the Menu once, rebuilds its items panel for the chosen orientation on every call and passes the
 * configured tree items to FromGTree. Outside the viewer it returns the bare menu; in the viewer
 * it wraps the menu in a ScrollViewer sized to the object and shows a scroll bar when the items
 * overflow. AddMenu does nothing until the Menu exists. It tracks the largest item size in
 * cachedWidth and cachedHeight. LoadContainer and CleanContainer set and clear the brush
 * expression containers as a pair.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Logic;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        protected override FrameworkElement CreateComponent()
        {
            // A disposed object yields no component, so callers get null here.
            if (disposed)
                return null;

            // The Menu is kept across calls, so this default horizontal panel is only a starting
            // point; the orientation branch below always replaces it.
            if (m_oMenu == null)
            {
                m_oMenu = new Menu() { HorizontalAlignment = HorizontalAlignment.Left};

                FrameworkElementFactory itemDataTemplateFactory = new FrameworkElementFactory(typeof(StackPanel));
                itemDataTemplateFactory.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                itemDataTemplateFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
                itemDataTemplateFactory.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
                m_oMenu.ItemsPanel = new ItemsPanelTemplate(itemDataTemplateFactory);
            }

            List<string> a_oMenuOrientation = new List<string>()
            {
                StringTable.GMenuOrientation_Horizontal, StringTable.GMenuOrientation_Vertical
            };
            // The options are reset on every call to the two localized orientation labels.
            orientationCombo.Options = a_oMenuOrientation;

            // Any value other than the vertical label, including no selection, falls through to
            // the horizontal layout.
            if ((orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical))
            {
                FrameworkElementFactory itemDataTemplateFactory = new FrameworkElementFactory(typeof(StackPanel));
                itemDataTemplateFactory.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
                itemDataTemplateFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                itemDataTemplateFactory.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
                m_oMenu.ItemsPanel = new ItemsPanelTemplate(itemDataTemplateFactory);
                m_oMenu.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                FrameworkElementFactory itemDataTemplateFactory = new FrameworkElementFactory(typeof(StackPanel));
                itemDataTemplateFactory.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
                itemDataTemplateFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top); 
                itemDataTemplateFactory.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
                m_oMenu.ItemsPanel = new ItemsPanelTemplate(itemDataTemplateFactory);
            }

            if (menuConfig != null)
            {
                FromGTree(menuConfig.TreeViewItems);
            }

            // Only the viewer gets the scrolling wrapper; elsewhere the menu is returned
            // unwrapped.
            if (!Program.IsViewer)
                return m_oMenu;

            double oItemHeight = 0;
            double oItemWidth = 0;
            if (m_oMenu.Items.Count > 0)
            {
                // The first item's size stands for every item. If AddMenu never set a size, Height
                // and Width stay NaN, every overflow test below is false, and both scroll bars
                // stay hidden.
                oItemHeight = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Height;
                oItemWidth = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Width;
            }

            // The ScrollViewer's size and background are fixed when it is created; later calls
            // reuse it with those values.
            if (scrollViewer == null)
            {
                ScrollViewer om_oScrollView = new ScrollViewer();
                om_oScrollView.Height = Size._Height;
                om_oScrollView.Width = Size._Width;
                om_oScrollView.Background = this.Background.SelectedBrush;
                scrollViewer = om_oScrollView;
            }

            if ((orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical))
            {
                // For example, three items 20 high in an object 50 high give 60 > 50. The vertical
                // bar is shown and the menu is stretched to 60 so the bar can scroll through every
                // item.
                if (m_oMenu.Items.Count > 0 && oItemHeight * m_oMenu.Items.Count > Size._Height)
                {
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    m_oMenu.Height = oItemHeight * m_oMenu.Items.Count;
                }
                else
                {
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            }
            else
            {
                if (m_oMenu.Items.Count > 0 && oItemWidth * m_oMenu.Items.Count > Size._Width)
                {
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    m_oMenu.Width = oItemWidth * m_oMenu.Items.Count;
                }
                else
                {
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            }

            // The menu is reassigned as content on every call, because the ScrollViewer may
            // already exist from an earlier call.
            scrollViewer.Content = m_oMenu;

            return scrollViewer;
        }

        public void AddMenu(string s, Style style = null)
        {
            if (m_oMenu == null)
                return;

            MenuItemSV m_oMenuItem = new MenuItemSV() { Header = s };
            if (style != null)
                m_oMenuItem.Style = style;
            // Items are measured only when a positive font size is set; otherwise their width and
            // height are left unset.
            if (Format.Size > 0)
            {
                System.Drawing.Font f = new System.Drawing.Font(Format.Family, float.Parse(Format.Size.ToString()), System.Drawing.GraphicsUnit.Point);

                // A 1x1 bitmap supplies a GDI+ surface just for MeasureString; nothing is drawn on
                // it.
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
                m_oMenuItem.Width = g.MeasureString(m_oMenuItem.Header.ToString(), f).Width;
                m_oMenuItem.Height = f.Height;
                g.Dispose();
                f.Dispose();
            }

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value,
            // so a measured 12.5 is cached as 12.
            if (m_oMenuItem.Width > cachedWidth)
                cachedWidth = Convert.ToInt32(m_oMenuItem.Width);

            if (m_oMenuItem.Height > cachedHeight)
                cachedHeight = Convert.ToInt32(m_oMenuItem.Height);

            m_oMenu.Items.Add(m_oMenuItem);
        }

        public override void LoadContainer()
        {
            // Container wiring is skipped entirely on the thread named SaveHTMLThread.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            backgroundBrush.Expression.Container = this;
            foregroundBrush.Expression.Container = this;
            pressedBrush.Expression.Container = this;
            // Each configured tree item's logic is attached too, but CleanContainer below clears
            // only the three brush expressions.
            foreach (GTreeItem oMenuItem in MenuConfig.AllGTreeItems)
                oMenuItem.Logic.Container = this;
        }

        public override void CleanContainer()
        {
            // While the application is being validated, containers are left attached and the base
            // cleanup is skipped.
            if (LogicalCompiler.ValidatingApplication)
                return;

            base.CleanContainer();

            backgroundBrush.Expression.Container = null;
            foregroundBrush.Expression.Container = null;
            pressedBrush.Expression.Container = null;
        }
    }
}
