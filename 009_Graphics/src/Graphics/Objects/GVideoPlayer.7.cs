/*
 * Starts libVLC playback of the configured source on the video view. YouTube-style links are
 * rebuilt as a watch URL, parsed over the network, and the first sub-item is played. Any other
 * source is played as a URI. In remote-viewer mode, video files are first resolved to a local
 * copy, and the file is downloaded if that copy is missing. The player is created lazily under a
 * lock on videoView and reused afterwards, and isMrlSet records whether media was handed to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;

namespace Graphics.Objects {
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler {
        private async Task Init() {
            // The default option list holds one empty string and is replaced only when a YouTube
            // source has audio disabled.
            string[] arguments = new[] { "" };
            try {
                var source = mrlConfig.SrcFile.SourceFile.Expression;
                if (!string.IsNullOrEmpty(source)) {
                    // A source containing any one of the three patterns takes the YouTube path.
                    if (source.Contains("youtube")
                        || source.Contains("https://youtu.be/")
                        || source.Contains("http://y2u.be/")) {
                        string youTubeId = YouTubeVideoIdFromUrl(mrlConfig.SrcFile.SourceFile.Expression);
                        // The extracted id is put into one canonical watch URL, whichever link
                        // form was configured.
                        string url = "https://www.youtube.com/watch?v=" + youTubeId;
                        if (!EnableAudio.Value)
                            arguments = new[] { ":no-audio", "--no-sout-audio", "--no-sout-display-audio" };
                        using (Media media = new Media(libVlc, url, FromType.FromLocation, arguments)) {
                            // Network parsing lets libVLC expand the page into sub-items; if none
                            // result, nothing plays and isMrlSet keeps its previous value.
                            await media.Parse(MediaParseOptions.ParseNetwork);
                            // Both branches lock videoView so that creating the player and
                            // attaching it to the view cannot interleave.
                            lock (videoView) {
                                if (media.SubItems.Count > 0) {
                                    Media sub = media.SubItems.First();
                                    // The first call builds the player from the sub-item and
                                    // attaches it, and later calls replay on the same player.
                                    if (mediaPlayer is null) {
                                        mediaPlayer = new MediaPlayer(sub);
                                        ((VideoView)(videoView))
                                            .MediaPlayer =
                                            mediaPlayer;
                                        mediaPlayer.Play();
                                    }
                                    else {
                                        mediaPlayer.Play(sub);
                                    }

                                    isMrlSet = true;
                                }
                            }
                        }
                    }
                    else {
                        object lockObject = videoView;
                        lock (lockObject) {
                            if (mediaPlayer is null) {
                                mediaPlayer = new MediaPlayer(libVlc);
                                ((VideoView) (videoView)).MediaPlayer = mediaPlayer;
                            }

                            string url = mrlConfig.SrcFile.SourceFile.Expression;
                            // For example, a url ending in a.mp4 becomes RemoteVideosPath combined
                            // with a.mp4.
                            if (ConfigSuite.RuntimeConfiguration.Program.IsRemoteViewer) {
                                if (VideoType == Kernel.Helpers.VideoTypeEnum.VideoFile) {
                                    string filename = Path.GetFileName(url);
                                    string fullPath = Kernel.Helpers.Paths.FormPath
                                        (Kernel.Helpers.Paths.RemoteVideosPath, filename);
                                    if (!File.Exists(fullPath))
                                    {
                                        // The popup is closed afterwards whether or not the
                                        // download throws, because the inner catch absorbs the
                                        // failure.
                                        WPFHelpers.Dialogs.ProgressBarPopup
                                            .Start(ConfigSuite.Internationalization.StringTable.Video_RemoteDownload,
                                                0, 0, true);
                                        try {
                                            var cli = new Kernel.
                                                Clients.FileServiceClients();
                                            cli.DownloadVideo(url);
                                            cli.Close();
                                            // The local path is used only if DownloadVideo
                                            // returned normally; otherwise the original url is
                                            // kept and the error is logged.
                                            url = fullPath;
                                        }
                                        catch (Exception ex) {
                                            Kernel.Helpers.RuntimeLogger.Log(
                                                ConfigSuite.ProjectSettings.
                                                    LogLevel.MessageSeverity.Error,
                                                Kernel.Messages.RuntimeSource.Headless,
                                                string.Format(
                                                    ConfigSuite.Internationalization.StringTable.Video_RemoteDownload_Error,
                                                    ex.Message));
                                        }

                                        WPFHelpers.Dialogs.ProgressBarPopup.Close();
                                    }
                                    else
                                        url = fullPath;
                                }
                            }

                            // new Uri needs an absolute path or URI; a relative one throws, and
                            // the outer catch handles it.
                            using (Media media = new Media(libVlc, new Uri(url), arguments)) {
                                ((VideoView) (videoView))
                                    .MediaPlayer
                                    .Play(media);
                                isMrlSet = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // A failure anywhere in either branch is logged and leaves isMrlSet false.
                Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error,
                    Kernel.Messages.RuntimeSource.Headless, ex);
                isMrlSet = false;
            }
        }
    }
}
