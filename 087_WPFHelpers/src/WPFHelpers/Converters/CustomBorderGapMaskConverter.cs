/*
 * Builds a black-and-transparent VisualBrush the size of a border, leaving a transparent gap
 * across the top 20 units where a header of the given width sits. Convert takes the header width,
 * the width, the height and a corner radius, plus a left offset given as a number or a string
 * parameter. It checks every input, picks the width of the first column, then places three black
 * rectangles in a grid of three columns and two rows that the brush draws. ConvertBack only hands
 * back Binding.DoNothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Globalization;
using System.Reflection;

////////////////////////////////////////////////////////////////////////////////
namespace WPFHelpers.Converters
{

    public class CustomBorderGapMaskConverter : IMultiValueConverter
    {

        #region IMultiValueConverter members
        // ################################################################################
        /// <summary>
        /// Convert.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var type = typeof(double);
            if (parameter == null)
                return DependencyProperty.UnsetValue;

            // Exactly four values are expected: header width, width, height and a corner radius.
            // Any other count yields UnsetValue rather than a partial mask.
            if (values == null || values.Length != 4)
                return DependencyProperty.UnsetValue;

            // If any value is not double, return the unset value.
            if ((values[0] == null) || !typeof(double).IsAssignableFrom(values[0].GetType()))
                return DependencyProperty.UnsetValue;
            if ((values[1] == null) || !typeof(double).IsAssignableFrom(values[1].GetType()))
                return DependencyProperty.UnsetValue;
            if ((values[2] == null) || !typeof(double).IsAssignableFrom(values[2].GetType()))
                return DependencyProperty.UnsetValue;

            var typeFromHandle = parameter.GetType();
            // The parameter must be a boxed double or a string; anything else, such as a boxed
            // int, yields UnsetValue.
            if (!type.IsAssignableFrom(typeFromHandle) && !typeof(string).IsAssignableFrom(typeFromHandle))
                return DependencyProperty.UnsetValue;

            var headerWidth = (double)values[0];
            var width = (double)values[1];
            var height = (double)values[2];

            // A zero width or height gives a null brush instead of a grid with no size.
            if (width == 0 || height == 0)
                return null;

            double nonCutSpace;
            // Strings are parsed with the invariant culture, so "4.5" parses the same whatever the
            // UI culture is; a non-numeric string makes double.Parse throw.
            if (parameter is string parameterString)
                nonCutSpace = double.Parse(parameterString, NumberFormatInfo.InvariantInfo);
            else
                nonCutSpace = (double)parameter;

            // -1 marks that values[3] was not a CornerRadius, and the first column then falls back
            // to the parameter offset.
            double cutWidth = -1;
            if (values[3] is CornerRadius topLeft)
            {
                // A top-left radius above 15 puts the gap flush with the left edge. Example: with
                // parameter "4", a radius of 20 gives a first column 0 wide and a radius of 5
                // gives one 4 wide.
                if (topLeft.TopLeft > 15)
                    cutWidth = 0;
                else
                    cutWidth = nonCutSpace;
            }

            var grid = new Grid { Width = width, Height = height };
            var gridColumn1 = new ColumnDefinition();
            var gridColumn2 = new ColumnDefinition();
            var gridColumn3 = new ColumnDefinition();
            gridColumn1.Width = new GridLength(cutWidth >= 0 ? cutWidth : nonCutSpace);
            gridColumn2.Width = new GridLength(headerWidth);
            // Example: width 200, header 50 and offset 4 give columns 4, 50 and 146 wide.
            gridColumn3.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(gridColumn1);
            grid.ColumnDefinitions.Add(gridColumn2);
            grid.ColumnDefinitions.Add(gridColumn3);

            var gridRow1 = new RowDefinition();
            var gridRow2 = new RowDefinition();
            // The 20-unit top row sets the height of the gap; below it the header column is
            // covered again.
            gridRow1.Height = new GridLength(20);
            gridRow2.Height = new GridLength(1, GridUnitType.Star);
            grid.RowDefinitions.Add(gridRow1);
            grid.RowDefinitions.Add(gridRow2);

            var rectangle1 = new Rectangle();
            var rectangle2 = new Rectangle();
            var rectangle3 = new Rectangle();
            rectangle1.Fill = Brushes.Black;
            rectangle2.Fill = Brushes.Black;
            rectangle3.Fill = Brushes.Black;

            Grid.SetRowSpan(rectangle1, 2);
            Grid.SetRow(rectangle1, 0);
            Grid.SetColumn(rectangle1, 0);
            // The middle rectangle fills only the lower row, so the top of the header column stays
            // transparent and forms the gap, while the outer rectangles span both rows.
            Grid.SetRow(rectangle2, 1);
            Grid.SetColumn(rectangle2, 1);
            Grid.SetRowSpan(rectangle3, 2);
            Grid.SetRow(rectangle3, 0);
            Grid.SetColumn(rectangle3, 2);

            grid.Children.Add(rectangle1);
            grid.Children.Add(rectangle2);
            grid.Children.Add(rectangle3);

            return new VisualBrush(grid);
        }

        // ################################################################################
        /// <summary>
        ///  ConvertBack
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
        #endregion
    }
}
