/*
 * Starts playback of the preview video view, loading media into its player first when none is
 * loaded, and parses the loaded media to record whether the player is ready; both entry points do
 * nothing while previewElement is null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using Kernel.Exceptions;

using LibVLCSharp.Shared;
using ControlsEditor.TabControls.PropertiesControls;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Helpers;
using Kernel.Helpers.TimeService.Interfaces;
using Kernel.Messages;
using Kernel.Tag;
using LibVLCSharp.WPF;
using Editors.Controls.WPF.AFP;

namespace Graphics.Objects
{
    /// <summary>
    /// Видео проигрыватель.
    /// </summary>
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        private async Task StartPlay()
        {
            if (previewElement == null)
                return;

            // A failure while starting the media player is logged rather than thrown, so playback
            // is still attempted if a MediaPlayer exists.
            try
            {
                if (((VideoView)previewElement).MediaPlayer?.Media == null)
                    await StartMediaPlayerAsync();
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, e);
            }

            if (((VideoView)previewElement).MediaPlayer != null)
            {
                // Holding the lock makes the IsPlaying check and the Play call one step for
                // callers locking the same element.
                lock (previewElement)
                {
                    if (!((VideoView)previewElement).MediaPlayer.IsPlaying)
                        ((VideoView)previewElement)?.MediaPlayer?.Play();
                }
            }
        }

        private async void SetMrl()
        {
            // Parsing repeats on each call until one parse has succeeded.
            if (previewElement != null && !isPlayerReady)
                await SetMrlAsync();
        }

        private async Task SetMrlAsync()
        {
            if (((VideoView)previewElement).MediaPlayer.Media is not null and Media media)
            {
                var parseStatus = await media.Parse(IMediaPlayer.VideoTrackTimeout);
                // Only a Done status marks the player ready, so a failed or timed-out parse leaves
                // isPlayerReady false and a later SetMrl call parses again.
                isPlayerReady = parseStatus == MediaParsedStatus.Done;
            }
        }

    }
}
