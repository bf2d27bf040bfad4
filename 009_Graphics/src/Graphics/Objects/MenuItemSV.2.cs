/*
 * Extends the WPF menu item with a SelectedColor brush, stored as a dependency property so it can
 * take part in binding and styling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
  public class MenuItemSV : MenuItem
  {
    public Brush SelectedColor//kaker color bo imel item ko bo selectan
    {
      get => (Brush)GetValue(SelectedColorProperty);
      set => SetValue(SelectedColorProperty, value);
    }

    /// <summary>
    /// Until a value is set, SelectedColor reads as Brushes.Transparent rather than null.
    /// </summary>
    public static readonly DependencyProperty SelectedColorProperty =
        DependencyProperty.Register("SelectedColor", typeof(Brush), typeof(MenuItemSV),
          new PropertyMetadata(Brushes.Transparent));
  }
}
