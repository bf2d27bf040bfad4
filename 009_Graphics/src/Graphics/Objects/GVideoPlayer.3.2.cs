/*
 * Produces the HTML and inline script for a video player object and holds a few playback helpers
 * around it. GetHTMLBodyCode wraps the player in an absolutely positioned div and picks its markup
 * from VideoType. MPEG uses a local file copied into the web folder's videos subfolder. YOUTUBE
 * loads the YouTube iframe API. OTHER emits a script that asks the server to start a stream and
 * then points the video element at a loopback port. The remaining methods build the same loopback
 * stream address and wrap their async counterparts in fire-and-forget calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        public static string YouTubeVideoIdFromUrl(string url)
        {
            if (url.Contains("https://youtu.be/"))
                return url.Replace("https://youtu.be/", "").Split('?', '#')[0];

            if (url.Contains("http://y2u.be/"))
                return url.Replace("http://y2u.be/", "").Split('?', '#')[0];

            var uri = new Uri(url);
            var qscoll = HttpUtility.ParseQueryString(uri.Query);
            if (qscoll.AllKeys.Contains("v"))
                return qscoll["v"];
            
            return null;
        }

        /// <summary>
        /// The property form always renders against the project's default web folder.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                return GetHTMLBodyCode(ProjectSettingsHandler.DefaultWebFolder);
            }
        }

        /// <summary>
        /// Builds the markup in two passes over VideoType. The MPEG video tag is left open by the
        /// first pass and closed by the second, after the file copy has set name. The copy must
        /// stay between the two switches, because the source element needs the copied file name.
        /// </summary>
        public string GetHTMLBodyCode(string webpath)
        {
            string strBody = "";
            string tabs = "\t\t\t";
            string logText;
            // This is lowercased because it is written straight into the generated JavaScript as a
            // boolean literal.
            string audio = EnableAudio.Value ? "true" : "false";

            if (string.IsNullOrEmpty(webpath))
                webpath = ProjectSettingsHandler.DefaultWebFolder;

            string tooltip = GetTooltipValue();

            // Casting to int truncates the coordinates, so a left of 12.7 is written as 12px. The
            // tooltip is inserted into a single-quoted attribute as is.
            strBody += tabs + "<div id='div" + Name.Text + "' name='div" + Name.Text + "' style='position:absolute; top:" + ((int)Location._Top).ToString() + "px; left:" + ((int)Location._Left).ToString() + "px; z-index:" + ZIndex + "; width:" + ((int)Size._Width).ToString() + "px;'  title='" + tooltip + "'>\n";

            var res = VideoType;

            string sourceName = mrlConfig.SrcFile.SourceFile.Expression;
            string name = null;

            switch (res)
            {
                case VideoTypeEnum.MPEG4:
                    {
                        strBody += tabs + "\t<video id='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + ((int)Size._Width).ToString() + "' height='" + ((int)Size._Height).ToString() + "'></video>\n";
                    }
                    break;
                case VideoTypeEnum.MPEG:
                    {
                        // This start tag is not closed here; the source element and closing tag
                        // are added in the second switch.
                        strBody += tabs + "\t<video id='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + ((int)Size._Width).ToString() + "' height='" + ((int)Size._Height).ToString() + "'>\n";
                    }
                    break;
                case VideoTypeEnum.YOUTUBE:
                    {
                        // Interpolating a null id writes an empty videoId into the script.
                        string YouTubeUrl = YouTubeVideoIdFromUrl(mrlConfig.SrcFile.SourceFile.Expression);

                        // YT.Player replaces this placeholder div, found by the object's name,
                        // with its iframe.
                        strBody += tabs + "<div id='" + Name.Text + "'/>";

                        // The script inserts the iframe API loader before the first script on the
                        // page. When the API is ready it creates player<Name>, and onPlayerReady
                        // mutes and then starts playback.
                        strBody += @$"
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
                                        videoId: '{YouTubeUrl}',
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
                    }
                case VideoTypeEnum.OTHER:
                    {
                        // This element gets no src here; the generated func_<Name> script sets it
                        // once the server reports success.
                        strBody += tabs + "\t<video id='video" + Name.Text + "' name='video" + Name.Text + "' controls='controls' autoplay='autoplay' muted='muted' width='" + ((int)Size._Width).ToString() + "' height='" + ((int)Size._Height).ToString() + "' controls>\n";
                        strBody += tabs + "\t\tYour browser does not support the video tag.\n";
                        strBody += tabs + "\t</video>\n";
                    }
                    break;
            }

            if (res == VideoTypeEnum.MPEG)
            {
                name = sourceName.ToLower().Replace("file:\\\\", "").Replace("file://", "");

                // With webpath "C:\web", the destination is "C:\web\videos\a.mp4". The copy
                // overwrites an existing file of that name.
                string dest = webpath + "\\videos\\" + Path.GetFileName(name).ToLower();

                try
                {
                    if (Directory.Exists(webpath + "\\videos\\"))
                        File.Copy(name, dest, true);
                    else
                    {
                        // A missing videos folder is created before copying.
                        Directory.CreateDirectory(webpath + "\\videos\\");
                        File.Copy(name, dest, true);
                    }
                }
                catch (IOException err)
                {
                    logText = string.Format(StringTable.GVideoPlayer_Error_CopyVideoTryCatch, err.Message, Name.Text);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(logText, ParentDocument.FullNameDocument));
                }
            }

            switch (res)
            {
                case VideoTypeEnum.MPEG4:
                    {
                        strBody += tabs + "\t<script>\n";

                        string funcFocus = "func_" + Name.Text + "()";

                        strBody += tabs + "\tfunction " + funcFocus + "{\n";
                        strBody += tabs + "\t}\n";

                        strBody += tabs + "\t</script>\n";
                    }
                    break;
                case VideoTypeEnum.MPEG:
                    {
                        // This URL is built from the parent document's relative web path with
                        // forward slashes. It uses the same lowercased file name the copy wrote.
                        strBody += tabs + "\t\t<source src='" + ParentDocument.WebRelativePath + "videos/" + Path.GetFileName(name).ToLower() + "'/>\n";
                        strBody += tabs + "\t</video>\n";

                        strBody += tabs + "\t<script>\n";

                        string funcFocus = "func_" + Name.Text + "()";

                        strBody += tabs + "\tfunction " + funcFocus + "{\n";
                        strBody += tabs + "\t}\n";

                        strBody += tabs + "\t</script>\n";
                    }
                    break;
                case VideoTypeEnum.OTHER:
                    {
                        string funcFocus = "func_" + Name.Text + "()";
                        // The stream URL is the loopback address on the port held by portEditor.
                        string source = "http://127.0.0.1:" + portEditor.Value + "/stream";

                        strBody += tabs + "\t<script>\n";

                        strBody += tabs + "\t\tfunction " + funcFocus + "{\n";

                        // The JSON body carries the source expression, the output port as a
                        // string, and the audio flag as a bare boolean.
                        strBody += tabs + "\t\t\tvar param" + Name.Text + " = JSON.stringify({\n";
                        strBody += tabs + "\t\t\tsourceUrl: \"" + mrlConfig.SrcFile.SourceFile.Expression + "\",\n";
                        strBody += tabs + "\t\t\toutputPort: \"" + portEditor.Value + "\",\n";
                        strBody += tabs + "\t\t\taudio: " + audio + "\n";
                        strBody += tabs + "\t\t});\n";
                        // Playback is wired up only when getServerData returns exactly the string
                        // "true".
                        strBody += tabs + "\t\tvar ret = getServerData(\"POST\", 'VideoPlayer/StartVideoPlayer', param" + Name.Text + ");\n";
                        strBody += tabs + "\t\tif(ret == \"true\") {\n";

                        strBody += tabs + "\t\t\tvar video" + Name.Text + " = document.getElementById('video" + Name.Text + "');\n";
                        strBody += tabs + "\t\t\tvideo" + Name.Text + ".src = '" + source + "';\n";
                        strBody += tabs + "\t\t\tvideo" + Name.Text + ".load();\n";
                        // The error and ended handlers call the same function again, so a failed
                        // or finished stream sends a new start request and reloads the video.
                        strBody += tabs + "\t\t\tvideo" + Name.Text + ".onerror = function() { " + funcFocus + "; };\n";
                        strBody += tabs + "\t\t\tvideo" + Name.Text + ".onended = function() { " + funcFocus + "; };\n";

                        strBody += tabs + "\t\t}\n";
                        strBody += tabs + "\t}\n";

                        strBody += tabs + "\t</script>\n";
                    }
                    break;
            }

            strBody += tabs + "</div>\n\n";

            return strBody;
        }

        /// <summary>
        /// Any exception from the try body is formatted with the embedded-player message and the
        /// object name, then logged against the parent document.
        /// </summary>
        public async Task StartMediaPlayerAsync()
        {
            try
            {
            }
            catch (Exception err)
            {
                string logText = string.Format(StringTable.GMediaPlayer_Error_EmbeddedPlayer, err.Message, Name.Text);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(logText, ParentDocument.FullNameDocument));
            }
        }

        /// <summary>
        /// This starts SetMrlAsync without awaiting it, so the caller does not wait on or observe
        /// the returned Task.
        /// </summary>
        public void SetMrl()
        {
            SetMrlAsync();
        }

        /// <summary>
        /// This builds the loopback stream URL for MPEG, MPEG4 and OTHER, and not for YOUTUBE.
        /// Exceptions are logged with their message only.
        /// </summary>
        public async Task SetMrlAsync()
        {
            string[] mrl = new string[2];
            string urlVideo;

            try
            {
                if (VideoType == VideoTypeEnum.MPEG || VideoType == VideoTypeEnum.MPEG4 || VideoType == VideoTypeEnum.OTHER)
                    urlVideo = "http://127.0.0.1:" + portEditor.Value + "/stream";
            }
            catch (Exception err)
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(err.Message, ParentDocument.FullNameDocument));                               
            }
        }

        /// <summary>
        /// This starts PlayAsync without awaiting it, so Restart returns as soon as the delay
        /// begins.
        /// </summary>
        public void Restart()
        {
            PlayAsync();
        }

        /// <summary>
        /// This completes after an asynchronous delay of about five milliseconds.
        /// </summary>
        public async Task PlayAsync()
        {
            await Task.Delay(5);
        }
    }
}
