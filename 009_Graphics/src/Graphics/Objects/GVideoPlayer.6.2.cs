/*
 * Starts playback for this video object from its configured source expression, returning early
 * when the expression is empty. Addresses that look like YouTube links are rebuilt into a watch
 * URL and parsed over the network, and the first sub-item is played. Other sources are played
 * directly through a media player bound to the preview VideoView. Player creation and playback run
 * under a lock on the preview element, and isPlayerReady records whether Play was called; any
 * exception is logged and clears it.
 */
namespace Graphics.Objects
{
    using Kernel;
    using ConfigSuite;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using ConfigSuite.ProjectSettings.LogLevel;
    using ConfigSuite.RuntimeConfiguration;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Messages.Factories;
    using Kernel.Tag;
    using Kernel.Tag.ConfigObjectFactory;
    using LibVLCSharp.Shared;
    using LibVLCSharp.WPF;
    using System;
    using System.Drawing.Design;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Threading.Tasks;
    using WPFHelpers.Dialogs;
    using Application = System.Windows.Application;
    using Kernel.Clients;
    using System.Windows;

    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        #region Methods

        /// <summary>
        /// Initializes player objects
        /// </summary>
        /// <returns></returns>
        private async Task Init()
        {
            try
            {
                // Defaults to a single empty option; only the YouTube branch replaces these, and
                // only when audio is disabled.
                var options = new string[] { "" };
                string uri = this.mrlConfig.SrcFile.SourceFile.Expression;
                if (string.IsNullOrEmpty(uri))
                    return;

                // Matching is by substring, so any source containing "youtube", even a local file
                // path, takes this branch.
                if (uri.Contains("https://youtu.be/") || uri.Contains("http://y2u.be/") || uri.Contains("youtube"))
                {
                    // Rebuilding a canonical watch URL from the extracted id lets short-link forms
                    // resolve the same way as full links.
                    var uriId = YouTubeVideoIdFromUrl(this.mrlConfig.SrcFile.SourceFile.Expression);
                    var uriYoutube = "https://www.youtube.com/watch?v=" + uriId;

                    if (!this.EnableAudio.Value)
                        options = new string[] { ":no-audio", "--no-sout-audio", "--no-sout-display-audio" };

                    using (var media = new Media(this.libVlc, uriYoutube, FromType.FromLocation, options))
                    {
                        // A timeout of -1 waits without a time limit, so an unreachable page can
                        // hold this call indefinitely.
                        await media.Parse(MediaParseOptions.ParseNetwork, timeout: -1);

                        lock (this.previewElement)
                        {
                            // The playable stream comes back as a sub-item; when there is none,
                            // nothing plays and isPlayerReady keeps its earlier value.
                            if (media.SubItems.Count > 0)
                            {
                                var subItem = media.SubItems.First();

                                // The first call creates the player and binds it to the view;
                                // later calls reuse the player for the new sub-item.
                                if (this.mediaPlayer == null)
                                {
                                    this.mediaPlayer = new MediaPlayer(subItem);
                                    ((VideoView)this.previewElement).MediaPlayer = this.mediaPlayer;
                                    this.mediaPlayer.Play();
                                }
                                else
                                    this.mediaPlayer.Play(subItem);

                                this.isPlayerReady = true;
                            }
                        }
                    }

                    // Returning here keeps YouTube sources out of the direct-play path below.
                    return;
                }

                lock (this.previewElement)
                {
                    if (this.mediaPlayer == null)
                    {
                        this.mediaPlayer = new MediaPlayer(this.libVlc);
                        ((VideoView)this.previewElement).MediaPlayer = this.mediaPlayer;
                    }

                    uri = this.mrlConfig.SrcFile.SourceFile.Expression;

                    // Remote viewers play playlist videos from a local copy, looked up by file
                    // name only.
                    if (Program.IsRemoteViewer && this.VideoType == VideoTypeEnum.Playlist)
                    {
                        var localPath = Kernel.Helpers.Paths.FormPath(Kernel.Helpers.Paths.RemoteVideosPath, Path.GetFileName(uri));

                        if (File.Exists(localPath))
                        {
                            uri = localPath;
                        }
                        else
                        {
                            ProgressBarPopup.Start(StringTable.Video_RemoteDownload, 0, 0, true);

                            try
                            {
                                var client = new FileServiceClients();

                                // If the download throws, uri still holds the remote address, and
                                // playback is attempted with it after the error is logged.
                                client.DownloadVideo(uri);

                                client.Close();

                                uri = localPath;
                            }
                            catch (Exception ex)
                            {
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.DataAccess, string.Format(StringTable.Video_RemoteDownload_Error, ex.Message));
                            }

                            // Sits outside the inner try, so the popup is closed whether or not
                            // the download succeeded.
                            ProgressBarPopup.Close();
                        }
                    }

                    // new Uri throws for a relative or malformed path, which ends in the outer
                    // catch and leaves the player not ready.
                    using (var media = new Media(this.libVlc, new Uri(uri), options))
                    {
                        ((VideoView)this.previewElement).MediaPlayer.Play(media);
                        this.isPlayerReady = true;
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.DataAccess, ex);
                this.isPlayerReady = false;
            }
        }

        #endregion
    }
}
