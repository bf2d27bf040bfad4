using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Kernel.Helpers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// The picture a multi-tag viewer image cell takes from its value: declared nowhere in the first
    /// commit, written from its callers (the image column's binding on the row's "Image_DynSrc" and
    /// "Image_DynImages", the row's ConvertToImageSource). An entry matches as GGenericDynamicImage's
    /// own choice does: true and false also match "TRUE"/"1" and "FALSE"/"0", numbers by value, any other
    /// value its exact text; without a match the "_default_" entry's picture. Pictures are files under the
    /// project's images folder.
    /// </summary>
    public class DynamicImageMultiConverter : IMultiValueConverter
    {
        public static BitmapImage GetImage(object value, IEnumerable<DynamicImagesColumns> images)
        {
            if (images == null)
                return null;

            string text = value?.ToString() ?? "";
            string file = null;
            foreach (DynamicImagesColumns entry in images)
            {
                if (entry?.Value == null || entry.Value == DynamicImagesColumns.DefaultImageValue)
                    continue;
                bool number = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double x)
                    && double.TryParse(entry.Value, NumberStyles.Float, CultureInfo.CurrentCulture, out double y) && x == y;
                if (number || (value != null && DynamicColorMultiConverter.Matches(value, text, entry.Value)))
                {
                    file = entry.Image;
                    break;
                }
            }

            if (file == null)
            {
                foreach (DynamicImagesColumns entry in images)
                {
                    if (entry?.Value == DynamicImagesColumns.DefaultImageValue)
                    {
                        file = entry.Image;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(file))
                return null;

            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = Paths.GetStream(Paths.ImagesPath + file, FileMode.Open, FileAccess.Read, true, true);
                image.EndInit();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return null;
            return GetImage(values[0], values[1] as IEnumerable<DynamicImagesColumns>);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
