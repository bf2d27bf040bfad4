using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace Point3DConverters
{
    /// <summary>
    /// Value converter for binding a Point3D to its negation, e.g. (1, -2, 3) becomes (-1, 2, -3).
    /// </summary>
    internal class Point3DNegateConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Subtracting from the origin yields a Vector3D, which is cast back to a Point3D.
            return (Point3D)(new Point3D(0, 0, 0) - (Point3D)value);
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
