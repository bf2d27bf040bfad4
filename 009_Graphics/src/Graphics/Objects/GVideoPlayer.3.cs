
/*
 * Builds the web-export markup for a video object and drives its in-editor LibVLC playback.
 * GetHTMLBodyCode wraps the player in an absolutely positioned div, then runs two switches on
 * VideoType. The first switch emits the visible element and the second appends the matching
 * script. The second switch reads the YouTube id that the first switch stores in a local. The
 * playback methods do nothing unless videoView and libVlc are set, and they route through
 * StartMediaPlayerAsync, which reloads the source from the MRL expression.
 */
using ConfigSuite.Internationalization;

using ConfigSuite.ProjectSettings;

using Editors.PropertyObjects;


using Graphics.Objects.ChartObjects;

using Graphics.Objects.Properties;


using Kernel.Helpers;

using Kernel.Messages;

using Kernel.Tag;

using LibVLCSharp.Shared;

using System;

using System.Collections.Specialized;

using System.IO;

using System.Linq;


using System.Threading.Tasks;

using System.Web;

using System.Windows;

namespace Graphics.Objects
{
    /// <summary>
    /// Video player object
    /// </summary>
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        public static string? YouTubeVideoIdFromUrl(string url)
        {
            if (url.Contains("https://youtu.be/"))
                return url.Replace("https://youtu.be/", "").Split('?', '#')[0];
            else if (url.Contains("http://y2u.be/"))
                return url.Replace("http://y2u.be/", "").Split('?', '#')[0];
            else
            {
                var uri = new Uri(url);
                NameValueCollection str = HttpUtility.ParseQueryString(uri.Query);
                if (str.AllKeys.Contains("v"))
                    return str["v"];
                else
                    return null;
            }
        }

        /// <summary>
        /// Get HTML body code
        /// </summary>
        public override string HTMLBodyCode { get => GetHTMLBodyCode(ProjectSettingsHandler.DefaultWebFolder); }


        /// <summary>
        /// webpath is only used as the folder that a webm source is copied into. HTMLBodyCode
        /// passes the project default, and a null or empty argument falls back to that default too.
        /// </summary>
        public string GetHTMLBodyCode(string webpath)
        {


            string html = "";

            if (string.IsNullOrEmpty(webpath))
            {
                webpath = ProjectSettingsHandler.DefaultWebFolder;

            }

            string tabs = "\t\t\t";

            var tooltip = GetTooltipValue();

            // Location and size are truncated to whole pixels. Name.Text is the basis of every
            // element id, script variable and function name built below, so two objects with the
            // same name produce clashing ids.
            html = tabs + "<div id='div" + Name.Text + "' name='div" + Name.Text + "' style='position:absolute; top:" + (int)Location._Top + "px; left:" + (int)Location._Left +
                "px; z-index:" + ZIndex + "; width:" + (int)Size._Width + "px;'  title='" + tooltip + "'>\n";

            var type = VideoType;



            String MRL = mrlConfig.SrcFile.SourceFile.Expression;


            // Kept as a JavaScript literal rather than a quoted string, because it is inserted
            // unquoted as the audio field of the webcam request.
            var enableAudio = "false";
            if (EnableAudio.Value)
            {
                enableAudio = "true";
            }

            var _tag = "";

            // Only the YouTube case of the first switch assigns this, and only the YouTube case of
            // the second switch reads it. If the URL has no v parameter, it is empty in the
            // generated videoId.
            string? yv = null;



            switch (type)
            {
                case VideoTypeEnum.HTML5:
                    html += tabs + "\t<video id='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + (int)Size._Width + "' height='" + (int)Size._Height +
                "'></video>\n";
                    break;

                case VideoTypeEnum.HTML5_webm:
                    html += tabs + "\t<video id='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + (int)Size._Width + "' height='" + (int)Size._Height +
                "'>\n";

                    string INPUT = MRL.ToLower().Replace("file:\\\\", "").Replace("file://", "");


                    // The copied file name is lowercased so that it matches the src written into
                    // the source tag below.
                    string OUTPUT = webpath + @"\videos\" + Path.GetFileName(INPUT).ToLower();

                    try
                    {
                        if (!Directory.Exists(webpath + @"\videos\"))
                        {
                            Directory.CreateDirectory(webpath + @"\videos\");
                        }
                        // Overwrite is enabled, so exporting again replaces an earlier copy. Only
                        // IOException is caught and logged as a warning, and the source tag is
                        // still emitted whether or not the copy succeeded.
                        File.Copy(INPUT, OUTPUT, true);
                    }
                    catch (IOException iox)
                    {
                        var msg = string.Format(StringTable.GVideoPlayer_Error_CopyVideoTryCatch, iox.Message, Name.Text);
                        Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(msg, ParentDocument.FullNameDocument));
                    }

                    // The src is built from the document's web-relative path plus the videos
                    // subfolder, using forward slashes for the browser.
                    html += tabs + "\t\t<source src='" + ParentDocument.WebRelativePath + "videos/" + Path.GetFileName(INPUT).ToLower() + "'/>\n";
                    html += tabs + "\t</video>\n";
                    break;

                case VideoTypeEnum.YouTube:


                    yv = YouTubeVideoIdFromUrl(mrlConfig.SrcFile.SourceFile.Expression);


                    // An empty placeholder whose id is the bare object name, which the YT.Player
                    // call in the second switch targets.
                    html += tabs + "<div id='" + Name.Text + "'/>";

                    break;

                case VideoTypeEnum.WebCam:
                    // The webcam video element gets no src here, because the script below assigns
                    // the stream URL after the server accepts the start request.
                    html += "\t\t\t\t<video id='video" + Name.Text + "' name='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + (int)Size._Width + "' height='" + (int)Size._Height + "' controls>\n";
                    html += "\t\t\t\t\tYour browser does not support the video tag.\n";
                    html += "\t\t\t\t</video>\n";
                    break;
                default:
                    break;
            }

            switch (type)
            {
                case VideoTypeEnum.HTML5:
                case VideoTypeEnum.HTML5_webm:
                    _tag = "func_" + Name.Text + "()";
                    html = html + "\t\t\t\t<script>\n";
                    html = html + "\t\t\t\tfunction " + _tag + "{\n";
                    html = html + "\t\t\t\t}\n";
                    html = html + "\t\t\t\t</script>\n";
                    break;
                case VideoTypeEnum.YouTube:

                    // Loads the YouTube iframe API script and defines the global
                    // onYouTubeIframeAPIReady callback, which builds the player in the placeholder
                    // div with the object's size and video id. The onReady handler mutes the
                    // player and then starts playback.
                    html += $@"
                            <script>
                                var tag = document.createElement('script');

                                tag.src = ""https://www.youtube.com/iframe_api"";
                                var firstScriptTag = document.getElementsByTagName('script')[0];
                                firstScriptTag.parentNode.insertBefore(tag, firstScriptTag);
                                var player{Name.Text};
                                function onYouTubeIframeAPIReady() {{
                                player{Name.Text} = new YT.Player('{Name.Text}', {{
                                        height: '{(int)Size._Height}',
                                        width: '{(int)Size._Width}',
                                        videoId: '{yv}',
                                        events: {{
                                            'onReady': onPlayerReady,
                                        }}
                                    }});
                                }}
                                function onPlayerReady(event) {{
                                    event.target.mute();
                                    event.target.playVideo();
                                }}
                            </script>
                        ";
                    break;
                case VideoTypeEnum.WebCam:
                    _tag = "func_" + Name.Text + "()";
                    // The page reads from the port in _port.Value, and the same value is sent
                    // as outputPort, so both sides use one port.
                    var streamUrl = "http://127.0.0.1:" + _port.Value + "/stream";

                    // The generated function posts the source MRL, the port and the audio flag to
                    // VideoPlayer/StartVideoPlayer through getServerData. Only a response equal to
                    // the string "true" makes it point the video at the stream URL and load it.
                    html = html + "\t\t\t\t<script>\n";
                    html = html + "\t\t\t\t\tfunction " + _tag + "{\n";
                    html = html + "\t\t\t\t\t\tvar param" + Name.Text + " = JSON.stringify({\n";
                    html = html + "\t\t\t\t\t\tsourceUrl: \"" + MRL + "\",\n";
                    html = html + "\t\t\t\t\t\toutputPort: \"" + _port.Value + "\",\n";
                    html = html + "\t\t\t\t\t\taudio: " + enableAudio + "\n";
                    html = html + "\t\t\t\t\t});\n";

                    html = html + "\t\t\t\t\tvar ret = getServerData(\"POST\", 'VideoPlayer/StartVideoPlayer', param" + Name.Text + ");\n";

                    html = html + "\t\t\t\t\tif(ret == \"true\") {\n";
                    html = html + "\t\t\t\t\t\tvar video" + Name.Text + " = document.getElementById('video" + Name.Text + "');\n";
                    html = html + "\t\t\t\t\t\tvideo" + Name.Text + ".src = '" + streamUrl + "';\n";
                    html = html + "\t\t\t\t\t\tvideo" + Name.Text + ".load();\n";
                    // The error and ended handlers both call the same function again, so a failed
                    // or finished stream triggers a new start request.
                    html = html + "\t\t\t\t\t\tvideo" + Name.Text + ".onerror = function() { " + _tag + "; };\n";
                    html = html + "\t\t\t\t\t\tvideo" + Name.Text + ".onended = function() { " + _tag + "; };\n";
                    html = html + "\t\t\t\t\t}\n";
                    html = html + "\t\t\t\t}\n";
                    html = html + "\t\t\t\t</script>\n";
                    break;
                default:
                    break;
            }

            // Closes the wrapper div for every type, including types that fall to default and emit
            // no inner markup.
            html += tabs + "</div>\n\n";

            return html;
        }



        /// <summary>
        /// Start media title playing
        /// </summary>
        public async Task StartMediaPlayerAsync()
        {
            // Init loads the source of the MRL expression into the view's player and plays it.
            await Init();
        }

        /// <summary>
        /// Set MRL - Sets the media resource locator
        /// </summary>
        public void SetMrl()
        {
            // The returned task is not awaited. The call therefore returns when SetMrlAsync first
            // yields, and any exception stays in the discarded task.
            SetMrlAsync();
        }

        /// <summary>
        /// Set MRL - Sets the media resource locator
        /// </summary>
        public async Task SetMrlAsync()
        {
            // The source is read again from the MRL expression, so a changed source replaces the media.
            if (videoView != null && libVlc != null)
                await StartMediaPlayerAsync();
        }

        /// <summary>
        /// Restart media player
        /// </summary>
        public void Restart()
        {
            // Same fire-and-forget pattern as SetMrl, so the caller cannot observe when playback
            // has actually started.
            PlayAsync();
        }

        /// <summary>
        /// Start media player
        /// </summary>
        public async Task PlayAsync()
        {
            // With no view or LibVLC instance, nothing can play, so the call does nothing.
            if (videoView == null || libVlc == null)
                return;
            // With no player or no media loaded, a full initialisation runs. A player that already
            // has media but is paused or stopped resumes with Play, and one that is already
            // playing is left unchanged.
            if (mediaPlayer == null || mediaPlayer.Media == null)
                await StartMediaPlayerAsync();
            else if (!mediaPlayer.IsPlaying)
                mediaPlayer.Play();
        }
    }
}
