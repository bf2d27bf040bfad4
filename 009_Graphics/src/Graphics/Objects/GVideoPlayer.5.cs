/*
 * Backs a video player widget. Its properties (MRL, Port, EnableAudio) feed the property grid. At
 * runtime it reads playback time from a LibVLC MediaPlayer hosted in a WPF VideoView. For HTML
 * export it builds CSS, script and tooltip snippets keyed on the widget's Name. Dispose releases
 * the player, the view's event handlers, the LibVLC instance and the property objects, and
 * ProcessEvent calls Subscribe on the shared _engine again when the source expression is set.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using System.IO;

namespace Graphics.Objects
{
    /// <summary>
    /// used to display a video link url in VideoPlayer widget
    /// </summary>
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        #region Properties

        #region MRL

        /// <summary>
        /// The setter only stores the config object; nothing else is refreshed or notified when it
        /// is replaced.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        [AttributeDisplayName("DisplayName_Url"), AttributeDescription("Description_Url")]
        [AttributeTooltip("PropertyGrid_Config_URLVideoToOpen")]
        public GVideoFileConfig MRL
        {
            get { return mrlConfig; }
            set
            {
                mrlConfig = value;
            }
        }

        #endregion

        #region Port

        [AttributeDisplayName("DisplayName_Port")]
        [AttributeDescription("Description_Port")]
        [AttributeTooltip("PropertyGrid_Config_Port")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        public PropEditInt Port
        {
            get => port;
            set
            {
                port = value;
            }
        }

        #endregion

        #region Enable audio

        /// <summary>
        /// Browsable(false) hides this from the property grid, so its category and order attributes
        /// have no visible effect there.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [System.ComponentModel.Browsable(false)]
        [OrderCategory(2)]
        [AttributeDisplayName("DisplayName_EnableAudio"), AttributeDescription("Description_EnableAudio")]
        public GPropBool EnableAudio
        {
            get => _enableAudio;
            set
            {
                _enableAudio = value;
            }
        }

        #endregion

        #endregion

        #region Public Methods
        /// <summary>
        /// Converts MediaPlayer.Time from milliseconds to seconds, rounded to two decimals when
        /// round is true; for example, 12346 ms gives 12.346 unrounded and 12.35 rounded. It
        /// returns 0 when there is no view or player, when nothing is playing, or when an exception
        /// is caught and logged.
        /// </summary>
        public double CurrentTime(bool round)
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
                return 0;

            // The lock is re-entrant on the same thread, which lets TotalTime call this method
            // while it already holds the lock on the same videoView.
            lock (videoView)
            {
                try
                {
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        var ct = ((VideoView)videoView).MediaPlayer.Time;
                        return round ? Math.Round(ct / 1000.0, 2) : ct / 1000.0;
                    }
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Project,
                        e);
                }
            }
            return 0;
        }

        /// <summary>
        /// Estimates the total length in whole seconds as elapsed seconds divided by the value from
        /// Position(false), rounded up. For example, 30 seconds at 0.25 gives 120. It returns 0
        /// when not playing, when that value is not positive, or after a logged exception.
        /// </summary>
        public int TotalTime()
        {
            if (videoView == null || ((VideoView)videoView).MediaPlayer == null)
                return 0;

            lock (videoView)
            {
                try
                {
                    if (((VideoView)videoView).MediaPlayer.IsPlaying)
                    {
                        var ct = CurrentTime(false);
                        var f = Position(false);
                        // Guarding against zero or negative values avoids dividing by zero before
                        // playback has advanced.
                        if (f > 0)
                        {
                            var tt = (int) Math.Ceiling(ct / f);
                            return tt;
                        }
                    }
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Project,
                        e);
                }
            }
            return 0;
        }
        #endregion

        #region Overloads

        #region HTML

        #region HTMLHeadCode

        /// <summary>
        /// Doubled braces in the format strings produce literal CSS braces. The rules are scoped to
        /// the div whose id is "div" plus Name.Text, matching HTMLToolTipPrefix.
        /// </summary>
        public override string HTMLHeadCode => base.HTMLHeadCode +
                                               "\t\t<style type='text/css'>\n" +
                                               string.Format("\t\t#div{0} table thead tr th {{\n", Name.Text) +
                                               "\t\t\tvertical-align: top;\n" +
                                               "\t\t\tborder-right: 1px solid black;\n" +
                                               "\t\t\tborder-bottom: 1px solid black;\n" +
                                               "\t\t\tborder-collapse: collapse;\n" +
                                               "\t\t}\n\n" +
                                               string.Format("\t\t#div{0} table tbody tr td {{\n", Name.Text) +
                                               "\t\t\tvertical-align: top;\n" +
                                               "\t\t\tborder-right: 1px solid black;\n" +
                                               "\t\t\tborder-bottom: 1px solid black;\n" +
                                               "\t\t\tborder-collapse: collapse;\n" +
                                               "\t\t}\n\n" +
                                               "\t\t</style>\n";

        #endregion

        #region HTMLHeadScript

        public override string HTMLHeadScript
        {
            get
            {
                var headCode = base.HTMLHeadScript;
                // Only webcam-type players add a call to the function named func_ plus Name.Text
                // to the head script.
                if (VideoType == VideoTypeEnum.WebCam)
                    headCode += $"\t\t\t\tfunc_{Name.Text}();\n";
                return headCode;
            }
        }
        #endregion

        #region HTMLToolTipPrefix
        /// <summary>
        /// This prefix plus Name.Text forms the element id that HTMLLanguageCode and the CSS in
        /// HTMLHeadCode target.
        /// </summary>
        public override string HTMLToolTipPrefix => "div";
        #endregion

        #region HTMLExpressions

        public override string HTMLExpressions
        {
            get
            {
                var res = base.HTMLExpressions;

                // With language support off or no tooltip expression, the base expressions are
                // returned unchanged.
                if (!LanguageHelper.IsLanguageEnabled || string.IsNullOrEmpty(Tooltip.Expression))
                    return res;

                // The expression is parsed lazily here; the second null check catches a parse that
                // left LogicalExpr unset.
                if (Tooltip.LogicalExpr == null)
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);

                if (Tooltip.LogicalExpr == null)
                    return res;

                // Tooltips whose expression depends on tags use HTMLToolTipCode instead of the
                // static language title.
                if (Tooltip.LogicalExpr.HasTagExpression)
                    return res + HTMLToolTipCode;

                // Wrapping the code in $(document).ready defers the title assignment until the
                // element exists in the page.
                var langCode = HTMLLanguageCode;
                if(!string.IsNullOrEmpty(langCode))
                    res += "\n" +
                       "\t\t\t$(document).ready(function() {\n" +
                       langCode +
                       "\t\t\t});\n";
                return res;
            }
        }
        #endregion

        #region HTMLLanguageCode
        public override string HTMLLanguageCode
        {
            get
            {
                // Emits a script line that sets the title attribute of the widget's div to the
                // language-resolved tooltip text.
                return "\t\t\t\tdocument.getElementById('" + HTMLToolTipPrefix + Name.Text + "')." + "title = " +
                       LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
            }
        }
        #endregion

        #endregion

        #region ValidateMandatoryFields

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // Only errors and fileName are passed to the base validation; filePath is not
            // forwarded.
            return base.Validate(ref errors, fileName);
        }        

        #endregion

        #region Dispose

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. The player is stopped before it is
        /// disposed. The view's Loaded and Unloaded handlers are detached so the view stops calling
        /// back into this object. LibVLC is released after the MediaPlayer created from it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Dispose();
                mediaPlayer = null;
            }

            if (videoView != null)
            {
                videoView.Loaded -= OnLoadedAsync;
                videoView.Unloaded -= StopPlayerOnUnloaded;
                videoView = null;
            }

            if (libVlc != null)
            {
                libVlc.Dispose();
                libVlc = null;
            }

            if (MRL != null)
            {
                MRL.Dispose();
                MRL = null;
            }

            if (Port != null)
            {
                Port.Dispose();
                Port = null;
            }

            if (EnableAudio != null)
            {
                EnableAudio.Dispose();
                EnableAudio = null;
            }

            // Clearing this flag together with the player and view leaves the object in its
            // unconfigured state before base disposal runs.
            isMrlSet = false;
            base.Dispose(disposing);
            disposed = true;
        }

        #endregion
        #region IEventHandler

        /// <summary>
        /// Without an MRL config the event is ignored. When a source expression exists, it calls
        /// Subscribe on _engine with false and then true, in that order.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            if (MRL == null)
                return;
            string expression = MRL.SrcFile.SourceFile.Expression;

            if (!string.IsNullOrEmpty(expression))
            {
                Subscribe(_engine, false);
                Subscribe(_engine, true);
            }
        }

        #endregion

        #endregion
    }
}
