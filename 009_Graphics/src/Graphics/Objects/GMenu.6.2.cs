/*
 * Pushes property-change notifications from the menu's configuration objects (menu tree config,
 * font, brushes, brush expressions, orientation combo and size) onto the rendered WPF menu. Each
 * sender is matched by reference. The matching branch applies its visual update, repaints the
 * header and records a named change through SetChanged. Size changes, after viewer-only scrollbar
 * handling, and any sender not matched here go to the base ProcessPropertyChanged.
 */
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
		/// <summary>
		/// Each branch returns, so only the first sender that matches by reference is handled.
		/// </summary>
		private void OnSourcePropertyChanged(object a, System.ComponentModel.PropertyChangedEventArgs b)
        {
			// Nothing is applied before the component has been created.
			if (_component == null)
			{
				return;
			}
			// These two property names are ignored whatever the sender is.
			if (b.PropertyName == "IsCommonPropertyEqual" || b.PropertyName == "AllowColumnConfig")
			{
				return;
			}

			if (a == menuConfig)
			{
				// These menu config properties return without rebuilding items, repainting or
				// marking the object changed.
				if (b.PropertyName == "SelectedItem" || b.PropertyName == "GroupBoxVisibility" || b.PropertyName == "EnableKey")
				{
					return;
				}
				// Any other menu config property rebuilds all menu items from the tree before
				// repainting.
				FromGTree(menuConfig.TreeViewItems);
				PaintHeader();
				SetChanged("MenuConfig");
				return;
			}

			if (a == font)
			{
				// Items are rebuilt only after the font family and font settings are on the menu.
				m_oMenu.FontFamily = font.GetFontFamily();
				font.Load(m_oMenu);
				FromGTree(menuConfig.TreeViewItems);
				PaintHeader();
				SetChanged("Format");
				return;
			}

			if (a == backgroundBrush)
			{
				// When subscribed, the menu goes transparent and the brush moves to the scroll
				// viewer so it shows behind the menu. Otherwise the menu carries the brush itself.
				// In both cases the render call is queued asynchronously and skipped if there is
				// no dispatcher.
				if (!base.IsSubscribed)
				{
					m_oMenu.Background = backgroundBrush.SelectedBrush;
					Dispatcher dispatcher = base.DispatcherObject;
					if (dispatcher != null)
					{
						dispatcher.InvokeAsync(new Action(RenderMenuGifWhileActive));
					}
				}
				else
				{
					m_oMenu.Background = Brushes.Transparent;
					scrollViewer.Background = backgroundBrush.SelectedBrush;
					Dispatcher dispatcher = base.DispatcherObject;
					if (dispatcher != null)
					{
						dispatcher.InvokeAsync(new Action(RenderScrollerGifWhileActive));
					}
				}
				PaintHeader();
				SetChanged("Background");
				return;
			}

			if (a == foregroundBrush)
			{
				m_oMenu.Foreground = foregroundBrush.SelectedBrush;
				PaintHeader();
				SetChanged("Foreground");
				return;
			}

			// The pressed brush is not assigned to the menu here. Only the header is repainted.
			if (a == m_oPressedBrush)
			{
				PaintHeader();
				SetChanged("PressedBrush");
				return;
			}

			if (a == backgroundBrush.Expression)
			{
				// Expression branches apply a brush only if it is dynamic and converts to
				// non-null. SetChanged runs either way.
				if (backgroundBrush.IsDynamic)
				{
					Brush c = backgroundBrush.ConvertToBrush(true);
					if (c != null)
					{
						if (base.IsSubscribed)
						{
							m_oMenu.Background = Brushes.Transparent;
							scrollViewer.Background = c;
							Dispatcher dispatcher = base.DispatcherObject;
							if (dispatcher != null)
							{
								dispatcher.InvokeAsync(new Action(RenderScrollerGifWhileVisible));
							}
						}
						else
						{
							m_oMenu.Background = c;
							Dispatcher dispatcher = base.DispatcherObject;
							if (dispatcher != null)
							{
								dispatcher.InvokeAsync(new Action(RenderMenuGifWhileVisible));
							}
						}
						PaintHeader();
						// Marks the dynamic brush as changed after it was applied.
						backgroundBrush.DynamicChanged = true;
					}
				}
				SetChanged("Background.Expression");
				return;
			}

			if (a == foregroundBrush.Expression)
			{
				if (foregroundBrush.IsDynamic)
				{
					Brush i = foregroundBrush.ConvertToBrush(true);
					if (i != null)
					{
						m_oMenu.Foreground = i;
						PaintHeader();
						foregroundBrush.DynamicChanged = true;
					}
				}
				SetChanged("Foreground.Expression");
				return;
			}

			if (a == m_oPressedBrush.Expression)
			{
				// The converted pressed brush is only tested for null, not stored.
				if (m_oPressedBrush.IsDynamic && m_oPressedBrush.ConvertToBrush(true) != null)
				{
					PaintHeader();
					m_oPressedBrush.DynamicChanged = true;
				}
				SetChanged("PressedBrush.Expression");
				return;
			}

			if (a == orientationCombo)
			{
				// Vertical builds a left-aligned vertical StackPanel items panel. Any other value
				// builds a top-aligned horizontal one. Both panels are transparent.
				if (orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical)
				{
					FrameworkElementFactory e = new FrameworkElementFactory(typeof(StackPanel));
					e.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Vertical);
					e.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
					e.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
					m_oMenu.ItemsPanel = new ItemsPanelTemplate(e);
					m_oMenu.HorizontalAlignment = HorizontalAlignment.Left;
					e = null;
				}
				else
				{
					FrameworkElementFactory f = new FrameworkElementFactory(typeof(StackPanel));
					f.SetValue(StackPanel.OrientationProperty, System.Windows.Controls.Orientation.Horizontal);
					f.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
					f.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
					m_oMenu.ItemsPanel = new ItemsPanelTemplate(f);
					f = null;
				}
				FromGTree(menuConfig.TreeViewItems);
				PaintHeader();
				SetChanged("Orientation");
				return;
			}

			if (a == Size)
			{
				// Scrollbars are adjusted only when running as the viewer.
				if (ConfigSuite.RuntimeConfiguration.Program.IsViewer)
				{
					double g = 0.0;
					double h = 0.0;
					if (m_oMenu.Items.Count > 0)
					{
						// The first item's height and width stand in for every item's size.
						g = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Height;
						h = ((FrameworkElement)m_oMenu.ItemContainerGenerator.Items[0]).Width;
					}
					if (orientationCombo.SelectedValue == StringTable.GMenuOrientation_Vertical)
					{
						// Example: 5 items of height 30 give 150, which exceeds a height of 100.
						// The vertical scrollbar is shown and the menu height is set to 150.
						if (m_oMenu.Items.Count > 0 && g * m_oMenu.Items.Count > Size._Height)
						{
							((ScrollViewer)base.Component).VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
							((ScrollViewer)base.Component).HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
							m_oMenu.Height = g * m_oMenu.Items.Count;
						}
						else
						{
							((ScrollViewer)base.Component).VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
							((ScrollViewer)base.Component).HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
						}
					}
					else
					{
						// The horizontal case shows the scrollbar but leaves the menu width
						// unchanged.
						if (m_oMenu.Items.Count > 0 && h * m_oMenu.Items.Count > Size._Width)
						{
							((ScrollViewer)base.Component).HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
							((ScrollViewer)base.Component).VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
						}
						else
						{
							((ScrollViewer)base.Component).VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
							((ScrollViewer)base.Component).HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
						}
					}
				}
				// Size changes still reach the base handler after scrollbar handling.
				base.ProcessPropertyChanged(a, b);
				return;
			}

			// Senders not matched above are left to the base class.
			base.ProcessPropertyChanged(a, b);
		}
	}
}
