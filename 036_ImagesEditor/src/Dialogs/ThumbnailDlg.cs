using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace ImagesEditor.Dialogs
{
    /// <summary>
    /// Shows one image of the images folder at its own size (ImagesView opens it on a double click on a
    /// thumbnail); a GIF is animated. The file is read at once, so it stays free to be replaced or deleted.
    /// </summary>
    public class ThumbnailDlg : Window, IDisposable
    {
        private readonly Image image;

        public ThumbnailDlg(string path, int height, int width)
        {
            Title = Path.GetFileName(path);
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            image = new Image { Width = width, Height = height, Stretch = Stretch.Uniform };
            if (string.Equals(Path.GetExtension(path), ".gif", StringComparison.OrdinalIgnoreCase))
            {
                XamlAnimatedGif.AnimationBehavior.SetSourceUri(image, new Uri(path));
                XamlAnimatedGif.AnimationBehavior.SetRepeatBehavior(image, RepeatBehavior.Forever);
            }
            else
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(path);
                bitmap.EndInit();
                image.Source = bitmap;
            }
            Content = image;
        }

        public void Dispose()
        {
            XamlAnimatedGif.AnimationBehavior.SetSourceUri(image, null);
            image.Source = null;
        }
    }
}
