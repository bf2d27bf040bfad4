// Stands in for XamlAnimatedGif: an animated image brush. Its ImageBrush shows the current frame of the
// animation; controls take it as their Background or Fill (or are given it, by the constructor that takes
// the element).
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace XamlAnimatedGif
{
    public class BrushAnimator : Animator
    {
        private BrushAnimator(GifFrames frames, RepeatBehavior repeatBehavior) : base(frames, repeatBehavior)
        {
            Brush = new ImageBrush();
            ShowFirstFrame();
        }

        /// <summary>
        /// Loads the image file and shows it, looping, as the element's background (a Shape's fill).
        /// </summary>
        public BrushAnimator(FrameworkElement element, string path)
            : this(GifFrames.Load(new Uri(System.IO.Path.GetFullPath(path))), RepeatBehavior.Forever)
        {
            if (element is Control control)
                control.Background = Brush;
            else if (element is Panel panel)
                panel.Background = Brush;
            else if (element is Border border)
                border.Background = Brush;
            else if (element is Shape shape)
                shape.Fill = Brush;
            Play();
        }

        public ImageBrush Brush { get; }

        /// <summary>
        /// Loads the image (on the calling thread, which must be a dispatcher's) and makes its brush,
        /// showing the first frame; Play starts it. The progress, when given, is told 100 once loaded.
        /// </summary>
        public static Task<BrushAnimator> CreateAsync(Uri sourceUri, RepeatBehavior repeatBehavior, IProgress<int> progress = null)
        {
            BrushAnimator animator = new BrushAnimator(GifFrames.Load(sourceUri), repeatBehavior);
            progress?.Report(100);
            return Task.FromResult(animator);
        }

        public static Task<BrushAnimator> CreateAsync(Stream sourceStream, RepeatBehavior repeatBehavior, IProgress<int> progress = null)
        {
            BrushAnimator animator = new BrushAnimator(GifFrames.Load(sourceStream), repeatBehavior);
            progress?.Report(100);
            return Task.FromResult(animator);
        }

        protected override void ShowFrame(ImageSource frame)
        {
            Brush.ImageSource = frame;
        }
    }
}
