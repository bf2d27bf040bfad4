using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Resources
{
    /// <summary>
    /// The element the multi-tag viewer shows over its grid while its rows load: declared nowhere in the
    /// first commit, written from its callers. A running progress bar on a light veil.
    /// </summary>
    public class LoadingWait : Border
    {
        public LoadingWait()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xFF, 0xFF));
            IsHitTestVisible = false;
            Child = new ProgressBar
            {
                IsIndeterminate = true,
                Width = 120,
                Height = 12,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }
    }
}
