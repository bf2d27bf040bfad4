/*
 * Wraps the LibVLC media player inside the preview element (a LibVLCSharp WPF VideoView) to pause,
 * stop, seek by fraction, read the fractional position and seek by seconds. Each method first
 * checks that the element and its player exist, then locks on the element, so these calls run one
 * at a time against each other. Each one acts only in certain player states. Exceptions are logged
 * rather than rethrown.
 */
using System;
using Kernel.Tag;
using System.Windows;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.ProjectSettings.LogLevel;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using LibVLCSharp.Shared;


namespace Graphics.Objects{
    #region Видео плеер

    // класс видеоплеер
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        #region Команды

        /// <summary>
        /// Метод, вызываемый по событию команды Pause
        /// </summary>
        public void Pause()
        {
            // With no element or no attached player, the call silently does nothing.
            if (previewElement != null && ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer != null)
            {
                FrameworkElement syncRoot = previewElement;
                // The element itself is the lock shared by every method here, so a seek cannot
                // interleave with a stop or pause.
                lock (syncRoot)
                {
                    try
                    {
                        // LibVLC's Pause toggles pause. This guard keeps a second Pause from
                        // resuming a paused video, and a paused or stopped player is left
                        // unchanged.
                        if (((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer.IsPlaying)
                        {
                            var v = (LibVLCSharp.WPF.VideoView)previewElement;
                            if (v != null)
                            {
                                var s = v.MediaPlayer;
                                if (s != null)
                                {
                                    s.Pause();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged under the Graphics source and swallowed, so the
                        // caller never learns the command failed.
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Метод, вызываемый по событию команды Stop
        /// </summary>
        public void Stop()
        {
            if (previewElement != null && ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer != null)
            {
                FrameworkElement syncRoot = previewElement;
                lock (syncRoot)
                {
                    try
                    {
                        // Stop acts while the video is playing or paused.
                        if (((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer.IsPlaying || ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer.State == LibVLCSharp.Shared.VLCState.Paused)
                        {
                            var v = (LibVLCSharp.WPF.VideoView)previewElement;
                            if (v != null)
                            {
                                var s = v.MediaPlayer;
                                if (s != null)
                                {
                                    // Stopping moves the player out of Playing, so the position
                                    // getter below returns 0 afterwards.
                                    s.Stop();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // As in Pause, a failed stop is logged and otherwise ignored.
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                    }
                }
            }
        }
        /// <summary>
        /// Метод, вызываемый по событию команды Position
        /// </summary>
        public void Position(float position)
        {
            if (previewElement != null && ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer != null)
            {
                FrameworkElement syncRoot = previewElement;
                lock (syncRoot)
                {
                    try
                    {
                        // Position is LibVLC's fraction of the media length, from 0 to 1; for
                        // example, 0.5 seeks to the middle. It is applied only while playing, so a
                        // seek sent while paused is dropped.
                        if (((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer.IsPlaying)
                        {
                            ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer.Position = position;
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                    }
                }
            }
        }
        #endregion
        #region Свойства/значения
        /// <summary>
        /// Метод, вызываемый по событию свойства Position
        /// </summary>
        public float Position(bool round)
        {
            if (previewElement != null && ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer != null)
            {
                FrameworkElement syncRoot = previewElement;
                lock (syncRoot)
                {
                    try
                    {
                        // Reading position happens under the same lock, so it never observes a
                        // half-finished seek from another thread.
                        var s = ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer;
                        if (s.IsPlaying)
                        {
                            // With round set, 0.4567 becomes 0.46; otherwise the raw fraction is
                            // returned.
                            return round ? (float)Math.Round(s.Position, 2) : s.Position;
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                    }
                }
            }
            // Returns 0 when there is no player, when it is paused or stopped, or after an error.
            // Callers cannot tell these cases from a true start position.
            return 0f;
        }
        /// <summary>
        /// Метод, вызываемый по событию свойства CurrentTime
        /// </summary>
        public void CurrentTime(double currentTime)
        {
            if (previewElement != null && ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer != null)
            {
                FrameworkElement syncRoot = previewElement;
                lock (syncRoot)
                {
                    try
                    {
                        var s = ((LibVLCSharp.WPF.VideoView)previewElement).MediaPlayer;

                        if (s.IsPlaying)
                        {
                            // Convert.ToInt64 rounds to the nearest whole second, with ties going
                            // to the even number. So 12.7 becomes 13 and 2.5 becomes 2, and
                            // sub-second precision is lost.
                            long time = Convert.ToInt64(currentTime);
                            // LibVLC's Time is in milliseconds, so 13 seconds is set as 13000. As
                            // with Position, nothing happens unless the player is playing.
                            s.Time = time * 1000;
                        }
                    }
                    catch (Exception ex)
                    {
                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                    }
                }
            }

        }
        #endregion
    }
    #endregion
}
