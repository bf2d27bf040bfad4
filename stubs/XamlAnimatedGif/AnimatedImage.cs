// Stands in for XamlAnimatedGif: the animated picture of an element whose source AnimationBehavior set.
using System.Windows;
using System.Windows.Media;

namespace XamlAnimatedGif
{
    public static class AnimatedImage
    {
        /// <summary>
        /// An image showing the element's animation frame by frame (a brush can take it), or null when the
        /// element has no animated source.
        /// </summary>
        public static ImageSource GetImage(DependencyObject obj)
        {
            return AnimationBehavior.GetPicture(obj);
        }
    }
}
