using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Stand-in for Aga.Controls' RowExpander: put in a row's cell, it indents the row by its level and shows
    /// a toggle button that expands and collapses the row (its TreeNode, the cell's data), hidden when the
    /// row's item can have no children.
    /// </summary>
    public class RowExpander : ContentControl
    {
        public RowExpander()
        {
            var toggle = new ToggleButton { Width = 16, Height = 16, Focusable = false, VerticalAlignment = VerticalAlignment.Center };
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
            toggle.SetBinding(ContentProperty, new Binding("IsExpanded") { Converter = RowConverter.Sign });
            toggle.SetBinding(VisibilityProperty, new Binding("IsExpandable") { Converter = RowConverter.Shown });
            SetBinding(MarginProperty, new Binding("Level") { Converter = RowConverter.Indent });
            Content = toggle;
        }

        private sealed class RowConverter : IValueConverter
        {
            public static readonly RowConverter Sign = new RowConverter(0);
            public static readonly RowConverter Shown = new RowConverter(1);
            public static readonly RowConverter Indent = new RowConverter(2);

            private readonly int kind;

            private RowConverter(int kind)
            {
                this.kind = kind;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (kind == 0)
                    return true.Equals(value) ? "-" : "+";
                if (kind == 1)
                    return true.Equals(value) ? Visibility.Visible : Visibility.Hidden;
                return new Thickness(16 * (value is int level ? level : 0), 0, 2, 0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
