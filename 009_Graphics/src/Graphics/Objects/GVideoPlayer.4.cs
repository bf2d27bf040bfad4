/*
 * Drives the LibVLC media player held by the videoView field: pause, stop, seek by fraction or by
 * seconds, and read the current position. Each method returns early when the view or its
 * MediaPlayer is null, then locks on videoView so these calls are serialized with any other code
 * locking the same object. Exceptions are logged to the runtime logger rather than thrown, so
 * callers never see a failure.
 */
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LibVLCSharp.WPF;
using System;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        #region player functions

        public void Pause()
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
            {
                return;
            }

            lock (videoView)
            {
                try
                {
                    // Pause is only issued while playing; a paused or stopped player is left
                    // unchanged.
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        ((VideoView)videoView)?.MediaPlayer?.Pause();
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.WIDGET, ex);
                }
            }
        }

        public void Stop()
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
            {
                return;
            }

            lock (videoView)
            {
                try
                {
                    // Stop acts on a playing or a paused player; any other state skips the call.
                    if (((VideoView)videoView).MediaPlayer.IsPlaying || ((VideoView)videoView).MediaPlayer.State == LibVLCSharp.Shared.VLCState.Paused)
                    {
                        ((VideoView)videoView)?.MediaPlayer?.Stop();
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.WIDGET, ex);
                }
            }
        }


        /// <summary>
        /// The position is a fraction of the media length, 0 to 1, passed unchanged to the player;
        /// it is ignored unless the player is playing.
        /// </summary>
        public void Position(float position)
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
            {
                return;
            }

            lock (videoView)
            {
                try
                {
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        ((VideoView)videoView).MediaPlayer.Position = position;
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.WIDGET, ex);
                }
            }
        }


        /// <summary>
        /// Returns 0 when there is no player, when it is not playing, or after a logged exception,
        /// so a result of 0 cannot be told apart from the start of the media.
        /// </summary>
        public float Position(bool round)
        {
            float position;
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
            {
                return 0;
            }

            lock (videoView)
            {
                try
                {
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        if (round)
                        {
                            // Rounding keeps two decimals; for example, 0.4567 becomes 0.46.
                            position = (float)Math.Round(((VideoView)videoView).MediaPlayer.Position, 2);
                        }
                        else
                        {
                            position = ((VideoView)videoView).MediaPlayer.Position;
                        }
                        return position;
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.WIDGET, ex);
                }
            }
            return 0;
        }

        public void CurrentTime(double currentTime)
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
            {
                return;
            }

            lock (videoView)
            {
                try
                {
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        // currentTime is in seconds and Convert.ToInt64 rounds to the nearest
                        // whole number, with halves going to even. For example, 12.6 becomes 13,
                        // which becomes 13000 milliseconds for MediaPlayer.Time, so fractions of a
                        // second are lost.
                        long shiftTime = Convert.ToInt64(currentTime);
                        ((VideoView)videoView).MediaPlayer.Time = shiftTime * 1000;
                    }
                }
                catch (Exception ex)
                {
                    RuntimeLogger.Log(MessageSeverity.ERROR, RuntimeSource.WIDGET, ex);
                }
            }
        }


        #endregion
    }
}
