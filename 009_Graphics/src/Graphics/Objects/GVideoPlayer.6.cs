/*
 * Loading the control sets the media location once, only when a video view exists and isMrlSet is
 * still false. PlayAsync first starts the media player if the player or its media is missing, then
 * plays it unless it is already playing.
 */
using ConfigSuite.ProjectSettings;
using Graphics.SharedComponents;
using Kernel.Commands.FlowControl;
using Kernel.External.VLC;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LibVLCSharp.Shared;
using Microsoft.Win32;
using System;
using System.CodeDom;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Graphics.Objects
{
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        private async void videoPlayer_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (videoView != null)
            {
                if (!isMrlSet)
                {
                    await SetMrlAsync();
                }
            }
        }

        private async Task PlayAsync()
        {
            if (videoView != null)
            {
                try
                {
                    // A player that exists but has no media counts as not started.
                    if (videoView.MediaPlayer == null || videoView.MediaPlayer.Media == null)
                    {
                        await StartMediaPlayerAsync();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so the null check below still runs and
                    // skips Play if no player was created.
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Graphics, ex);
                }

                if (videoView.MediaPlayer != null)
                {
                    // The IsPlaying check and the Play call both run inside one lock on videoView.
                    lock (videoView)
                    {
                        if (!videoView.MediaPlayer.IsPlaying)
                        {
                            videoView?.MediaPlayer?.Play();
                        }
                    }
                }
            }
        }
    }
}
