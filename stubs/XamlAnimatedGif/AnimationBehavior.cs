// Stands in for XamlAnimatedGif: the attached properties that animate an Image. Setting SourceUri or
// SourceStream loads the image and puts an animator on the element (GetAnimator); it shows the first
// frame at once and starts, when AutoStart (true by default) says so, once the caller's current work on
// the dispatcher is done, so AutoStart and RepeatBehavior set right after the source apply to that start.
// Setting the source to null takes the animator and its picture away; an Image whose Source is set by
// other code stops being animated.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace XamlAnimatedGif
{
    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(
            "SourceUri", typeof(Uri), typeof(AnimationBehavior), new PropertyMetadata(null, (d, e) => Load(d, e.NewValue)));

        public static readonly DependencyProperty SourceStreamProperty = DependencyProperty.RegisterAttached(
            "SourceStream", typeof(Stream), typeof(AnimationBehavior), new PropertyMetadata(null, (d, e) => Load(d, e.NewValue)));

        public static readonly DependencyProperty AutoStartProperty = DependencyProperty.RegisterAttached(
            "AutoStart", typeof(bool), typeof(AnimationBehavior), new PropertyMetadata(true, OnAutoStartChanged));

        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached(
            "RepeatBehavior", typeof(RepeatBehavior), typeof(AnimationBehavior), new PropertyMetadata(default(RepeatBehavior), OnRepeatBehaviorChanged));

        private static readonly DependencyProperty AnimatorProperty = DependencyProperty.RegisterAttached(
            "Animator", typeof(Animator), typeof(AnimationBehavior), new PropertyMetadata(null));

        public static Uri GetSourceUri(DependencyObject obj)
        {
            return (Uri)obj.GetValue(SourceUriProperty);
        }

        public static void SetSourceUri(DependencyObject obj, Uri value)
        {
            obj.SetValue(SourceUriProperty, value);
        }

        public static Stream GetSourceStream(DependencyObject obj)
        {
            return (Stream)obj.GetValue(SourceStreamProperty);
        }

        public static void SetSourceStream(DependencyObject obj, Stream value)
        {
            obj.SetValue(SourceStreamProperty, value);
        }

        public static bool GetAutoStart(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoStartProperty);
        }

        public static void SetAutoStart(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoStartProperty, value);
        }

        public static RepeatBehavior GetRepeatBehavior(DependencyObject obj)
        {
            return (RepeatBehavior)obj.GetValue(RepeatBehaviorProperty);
        }

        public static void SetRepeatBehavior(DependencyObject obj, RepeatBehavior value)
        {
            obj.SetValue(RepeatBehaviorProperty, value);
        }

        /// <summary>
        /// The animator of the element's current source, or null.
        /// </summary>
        public static Animator GetAnimator(DependencyObject obj)
        {
            return (Animator)obj.GetValue(AnimatorProperty);
        }

        private static void Load(DependencyObject d, object source)
        {
            Animator old = GetAnimator(d);
            if (old != null)
            {
                old.Dispose();
                d.ClearValue(AnimatorProperty);
                if (d is Image oldImage && ((ImageAnimator)old).Shows(oldImage.Source))
                    oldImage.Source = null;
            }
            if (source == null)
                return;

            GifFrames frames = source is Uri uri ? GifFrames.Load(uri) : GifFrames.Load((Stream)source);
            ImageAnimator animator = new ImageAnimator(d as Image, frames, GetRepeatBehavior(d));
            d.SetValue(AnimatorProperty, animator);
            animator.ShowFirstFrame();
            d.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (GetAnimator(d) == animator && GetAutoStart(d) && animator.IsPaused)
                    animator.Play();
            }));
        }

        private static void OnAutoStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Animator animator = GetAnimator(d);
            if ((bool)e.NewValue && animator != null && animator.IsPaused)
                animator.Play();
        }

        private static void OnRepeatBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Animator animator = GetAnimator(d);
            if (animator != null)
                animator.RepeatBehavior = (RepeatBehavior)e.NewValue;
        }

        /// <summary>
        /// The picture of the element's animation as it plays (each frame in turn), or null.
        /// </summary>
        internal static ImageSource GetPicture(DependencyObject obj)
        {
            return (GetAnimator(obj) as ImageAnimator)?.Picture;
        }

        /// <summary>
        /// The animator of an Image: its frames become the image's Source. On another element it
        /// shows its frames only in its Picture.
        /// </summary>
        private sealed class ImageAnimator : Animator
        {
            private readonly Image image;
            private readonly ImageDrawing drawing;
            private ImageSource shown;

            public ImageAnimator(Image image, GifFrames frames, RepeatBehavior repeatBehavior) : base(frames, repeatBehavior)
            {
                this.image = image;
                ImageSource first = frames.Frames[0];
                drawing = new ImageDrawing(first, new Rect(0, 0, first.Width, first.Height));
                Picture = new DrawingImage(drawing);
            }

            /// <summary>
            /// An image that always shows the current frame.
            /// </summary>
            public DrawingImage Picture { get; }

            public bool Shows(ImageSource source)
            {
                return source != null && source == shown;
            }

            protected override void ShowFrame(ImageSource frame)
            {
                if (drawing != null)
                    drawing.ImageSource = frame;
                if (image == null)
                    return;
                if (shown != null && image.Source != shown)
                {
                    // Other code put its own picture in the image: this animation ends there.
                    Dispose();
                    image.ClearValue(AnimatorProperty);
                    return;
                }
                shown = frame;
                image.Source = frame;
            }
        }
    }
}
