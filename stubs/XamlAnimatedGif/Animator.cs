// Stands in for XamlAnimatedGif: the player of an animation's frames. Each frame stays for its own delay
// (a dispatcher timer); at the end of the frames the animation starts over while its repeat behaviour
// allows (Forever, a count of loops, or a duration; a count of 0, the default value, plays once), and
// otherwise stops on the last frame and is complete.
using System;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace XamlAnimatedGif
{
    public abstract class Animator : IDisposable
    {
        private readonly GifFrames frames;
        private readonly DispatcherTimer timer;
        private int loops;
        private TimeSpan elapsed;
        private bool disposed;

        internal Animator(GifFrames frames, RepeatBehavior repeatBehavior)
        {
            this.frames = frames;
            RepeatBehavior = repeatBehavior;
            IsPaused = true;
            timer = new DispatcherTimer();
            timer.Tick += OnTick;
        }

        /// <summary>
        /// True while the animation is not running and not complete (also before it first plays).
        /// </summary>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// True once the animation has stopped at its end.
        /// </summary>
        public bool IsComplete { get; private set; }

        public int FrameCount
        {
            get { return frames.Frames.Count; }
        }

        public int CurrentFrameIndex { get; private set; }

        public RepeatBehavior RepeatBehavior { get; set; }

        public void Play()
        {
            if (disposed)
                return;
            if (IsComplete)
                Rewind();
            IsPaused = false;
            if (frames.Frames.Count < 2)
                return;
            timer.Interval = frames.Delays[CurrentFrameIndex];
            timer.Start();
        }

        public void Pause()
        {
            if (disposed || IsComplete)
                return;
            timer.Stop();
            IsPaused = true;
        }

        /// <summary>
        /// Back to the first frame and the first loop; a running animation goes on running, a complete
        /// one waits, paused, for Play.
        /// </summary>
        public void Rewind()
        {
            if (disposed)
                return;
            loops = 0;
            elapsed = TimeSpan.Zero;
            CurrentFrameIndex = 0;
            if (IsComplete)
            {
                IsComplete = false;
                IsPaused = true;
            }
            timer.Interval = frames.Delays[0];
            ShowFrame(frames.Frames[0]);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            timer.Stop();
            timer.Tick -= OnTick;
            disposed = true;
        }

        /// <summary>
        /// Shows the first frame without starting the animation.
        /// </summary>
        internal void ShowFirstFrame()
        {
            ShowFrame(frames.Frames[0]);
        }

        /// <summary>
        /// Puts a frame (a whole picture) where the animation is seen.
        /// </summary>
        protected abstract void ShowFrame(ImageSource frame);

        private void OnTick(object sender, EventArgs e)
        {
            elapsed += timer.Interval;
            int next = CurrentFrameIndex + 1;
            if (next >= frames.Frames.Count)
            {
                loops++;
                if (!RepeatsAgain())
                {
                    Complete();
                    return;
                }
                next = 0;
            }
            if (RepeatBehavior.HasDuration && elapsed >= RepeatBehavior.Duration)
            {
                Complete();
                return;
            }
            CurrentFrameIndex = next;
            ShowFrame(frames.Frames[next]);
            timer.Interval = frames.Delays[next];
        }

        private bool RepeatsAgain()
        {
            if (RepeatBehavior == RepeatBehavior.Forever)
                return true;
            if (RepeatBehavior.HasDuration)
                return elapsed < RepeatBehavior.Duration;
            return loops < Math.Max(1d, RepeatBehavior.Count);
        }

        private void Complete()
        {
            timer.Stop();
            IsPaused = false;
            IsComplete = true;
        }
    }
}
