using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// The colour a multi-tag viewer cell takes from its value: declared nowhere in the first commit,
    /// written from its callers (the row's GetBackgroundBrush and GetForegroundBrush, and the text
    /// column's background binding on the row's "Text_Background" and "Text_DynamicColors"). An entry
    /// matches as the brush's web export matches: true and false also match "TRUE"/"1" and
    /// "FALSE"/"0", any other value its exact text.
    /// </summary>
    public class DynamicColorMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// The colour of the entry matching the value; null when none matches.
        /// </summary>
        public static Brush GetColor(object value, IEnumerable<DynamicColorColumns> colors)
        {
            if (value == null || colors == null)
                return null;

            string text = value.ToString();
            foreach (DynamicColorColumns entry in colors)
            {
                if (entry?.Value == null || entry.Value == DynamicColorColumns.DefaultColorValue)
                    continue;
                if (Matches(value, text, entry.Value))
                    return entry.Color;
            }
            return null;
        }

        internal static bool Matches(object value, string text, string entryValue)
        {
            if (value is bool flag)
            {
                string upper = entryValue.Trim().ToUpperInvariant();
                return flag ? upper == "TRUE" || entryValue == "1" : upper == "FALSE" || entryValue == "0";
            }
            return entryValue == text;
        }

        /// <summary>
        /// values: the cell's value, its colour entries. Without a match the "_default_" entry's colour.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2 || !(values[1] is IEnumerable<DynamicColorColumns> colors))
                return null;

            Brush brush = GetColor(values[0], colors);
            if (brush != null)
                return brush;

            foreach (DynamicColorColumns entry in colors)
            {
                if (entry?.Value == DynamicColorColumns.DefaultColorValue)
                    return entry.Color;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
