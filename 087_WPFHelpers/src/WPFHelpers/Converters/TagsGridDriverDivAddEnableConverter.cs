/*
 * Turns a tag reference into a yes/no flag. The value's text goes to TagManager.GetITag, and only
 * a returned tag of type Float or Boolean gives true. ConvertBack joins the value and parameter
 * text with '¨'.
 */
using Kernel;
using Kernel.Tag;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFHelpers.Converters
{
    public class TagsGridDriverDivAddEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                ITag tag = TagManager.GetITag(value.ToString());
                if(tag != null)
                {
                    if(tag.Type == EnumTagType.Float || tag.Type == EnumTagType.Boolean)
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            // A missing parameter gives an empty string even when a value is present.
            if (parameter == null) return "";
            return $"{value.ToString()}¨{parameter?.ToString()}";
        }
    }
}
