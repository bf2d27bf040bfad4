/*
 * Connects a video player object to the editor's property-change, undo and runtime-subscription
 * machinery, and classifies its video source. ProcessPropertyChanging maps changes on the source
 * config, its source expression, the port and the audio flag to undo property names, and passes
 * compound-do markers to the parent GView. SetNotificationChange registers the handlers, adding
 * the changing and expression-value handlers only outside runtime and subscribed mode.
 * SetObjectInitValues resets the expression and tears down the media player, and it and
 * Subscribe(…, false) clear isMrlSet so the next InitializeCacheFunctions calls SetMrl again.
 * Clone copies the three property objects, deserialization rebuilds a missing config, and
 * VideoType picks a source kind by substring checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System.Timers;
using System.Windows.Media;
using System.Windows.Threading;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;

namespace Graphics.Objects
{
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        /// <summary>
        /// Notify the undo system of current property changing.
        /// </summary>
        /// <param name="obj">Source object.</param>
        /// <param name="e">Event data.</param>
        protected override void ProcessPropertyChanging(object obj, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // The parent view is looked up first because the compound-do markers below need it;
            // when the component has no GView ancestor it is null and the markers are ignored.
            GView oTmpView = WPFHelpers.WPFHelper.GetVisualParent<GView>(Component);

            if (obj == mrlConfig)
            {
                // The config object and its source file expression both report as "MRL", so the
                // undo system sees one property whichever of them raised the change.
                SetChanging("MRL");
            }
            else if (mrlConfig != null && mrlConfig.SrcFile != null && obj == mrlConfig.SrcFile.SourceFile)
            {
                SetChanging("MRL");
            }
            else if (obj == _port)
            {
                SetChanging("Port");
            }
            else if (obj == _enableAudio)
            {
                SetChanging("Audio");
            }


            // This switch runs after the mapping above and does not depend on which object sent
            // the event, so any of the watched objects can send BeginCompoundDo or EndCompoundDo
            // to the view.
            switch (e.PropertyName)
            {
                case "BeginCompoundDo":
                    {
                        if (oTmpView != null)
                            oTmpView.BeginCompoundDo();
                        break;
                    }
                case "EndCompoundDo":
                    {
                        if (oTmpView != null)
                            oTmpView.EndCompoundDo();
                        break;
                    }
            }
        }

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // While LogicalCompiler is validating the application, no change handlers are
            // attached.
            if (!LogicalCompiler.ValidatingApplication)
            {
                _port.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                mrlConfig.SrcFile.SourceFile.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                _enableAudio.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
            }

            // In runtime or once subscribed, the expression-value handler is removed and no undo
            // notifications are wired; only in editor mode are the changing handlers and that
            // handler added.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                mrlConfig.SrcFile.SourceFile.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(this.AcceptExpression));
            }
            else
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    _port.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    mrlConfig.SrcFile.SourceFile.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    _enableAudio.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                }

                // Unlike the changing handlers, this registration is not skipped during
                // validation.
                mrlConfig.SrcFile.SourceFile.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(this.AcceptExpression));
            }

            return true;
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
        }

        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            // isMrlSet is cleared by SetObjectInitValues and by Subscribe with activate false, so
            // after either of those the next cache initialisation calls SetMrl again.
            if (!isMrlSet)
            {
                SetMrl();
            }
        }

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (mrlConfig != null && mrlConfig.SrcFile != null)
            {
                // Only a source expression with no tag expression is reset to its InitialValue; a
                // tag-driven expression keeps its current value.
                if (mrlConfig.SrcFile.SourceFile != null && mrlConfig.SrcFile.SourceFile.LogicalExpr != null && !mrlConfig.SrcFile.SourceFile.LogicalExpr.HasTagExpression)
                {
                    mrlConfig.SrcFile.SourceFile.Expression = mrlConfig.SrcFile.SourceFile.InitialValue;
                }
            }

            // The as cast gives null when videoView is not a VideoView, and then the player
            // teardown is skipped.
            VideoView elementChild = videoView as VideoView;

            if (elementChild != null && elementChild.MediaPlayer != null)
            {
                // The player is stopped before it is disposed, then both the view's reference and
                // the mediaPlayer field are cleared so the disposed instance cannot be reached
                // again.
                elementChild.MediaPlayer.Stop();

                elementChild.MediaPlayer.Dispose();

                elementChild.MediaPlayer = null;

                mediaPlayer = null;
            }

            isMrlSet = false;
        }

        /// <summary>
        /// Ask the object to subscribe to run time events. Applies to triggers
        /// and Runtime Objects.
        /// </summary>
        /// <param name="e">Engine that raised these notifications</param>
        /// <param name="activate">true to subscribe</param>
        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);

            mrlConfig.SrcFile.SourceFile.SubscribeQualities(e, activate);

            mrlConfig.SrcFile.SourceFile.SubscribeDynamicSize(e, this, activate);

            _port.Subscribe(e, activate);

            // Only deactivation clears the flag; activating leaves an already set MRL alone.
            if (!activate)
                isMrlSet = false;
        }

        /// <summary>
        /// Ask the object to subscribe to run time events for a specific tag.
        /// </summary>
        /// <param name="eng">Engine that raised these notifications</param>
        /// <param name="activate">true to subscribe</param>
        public void SubscribeTag(IEngine eng, bool activate, IEventHandler evHandler, string tagName)
        {
            // Deactivation returns at once and does not undo an earlier tag subscription.
            if (!activate)
                return;

            // The name is formatted with TagKey.FormatTagName before lookup; an unknown tag makes
            // the call do nothing.
            ITagProperty tag = ViewerTagManager.GetTagProperty(ServiceCommonTypes.Tags.TagKey.FormatTagName(tagName), false);
            if (tag == null)
                return;

            // The event carries the caller's handler and the fixed Id 1, and it is subscribed with
            // activate, which is always true at this point.
            IEvent ev = eng.CreateEvent(EngEventType.ObjectCreated, TagEventType.TagModified);
            ev.Handler = evHandler;
            ev.Id = 1;

            tag.Subscribe(ev, activate, false);
        }

        /// <summary>
        /// Returns the screen tags of the parent document.
        /// </summary>
        private Dictionary<string, string> GetScreenTags()
        {
            // Callers get an empty dictionary rather than null when the document, its screen tags
            // or their dictionary is missing.
            if (ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
                return ParentDocument.ScreenTags.Dic;

            return new Dictionary<string, string>();
        }

        public override string getIndex()
        {
            return "VideoPlayerObject.html";
        }

        public Graphics.Objects.VideoPlayerObjects.VideoPlayerPreview GetPreviewObject()
        {
            // Returns null when videoView is not a VideoPlayerPreview.
            return videoView as Graphics.Objects.VideoPlayerObjects.VideoPlayerPreview;
        }

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns>The new object.</returns>
        public override object Clone()
        {
            GVideoPlayer clone;
            clone = (GVideoPlayer)base.Clone();
            // The source config, port and audio flag are replaced with their own clones so the
            // copy holds its own instances; a failed as cast would leave the property null.
            clone.MRL = MRL.Clone() as GVideoFileConfig;
            clone.Port = Port.Clone() as PropEditInt;
            clone.EnableAudio = EnableAudio.Clone() as GPropBool;
            return clone;
        }

        private void ConfigureSourceExpression(GExpr expr, string prpName)
        {
            // A null expression skips the expression settings, but both permission objects are
            // still recreated.
            if (expr != null)
            {
                expr.IsEnabled = true;
                expr.PropertyName = prpName;
                expr.AcceptDoubleTagIdentifier = true;

            }


            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.CHANGE);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.KEY);

        }

        /// <summary>
        /// This function performs all required operations after deserialization of the object.
        /// </summary>
        /// <param name="context">Current streaming context.</param>
        [OnDeserialized]
        void InitializeAfterDeserialization(StreamingContext context)
        {
            // Missing config and browser objects are created before SrcFile.SourceFile is read on
            // the next line.
            if (mrlConfig == null) { mrlConfig = new GVideoFileConfig(); }
            if (mrlConfig.SrcFile == null) { mrlConfig.SrcFile = new GVideoBrowser(); }
            ConfigureSourceExpression(mrlConfig.SrcFile.SourceFile, "SourceFile");
            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.CHANGE);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.KEY);
        }

        [Browsable(false)]
        public VideoTypeEnum VideoType
        {
            get
            {

                var path = mrlConfig.SrcFile.SourceFile.Expression.ToLower();
                if (string.IsNullOrEmpty(path))
                {

                    return VideoTypeEnum.None;
                }

                if (path.Contains("https://youtu.be/"))
                {
                    return VideoTypeEnum.YouTubeLink;
                }

                if (path.Contains("http://y2u.be/"))
                {
                    return VideoTypeEnum.YouTubeLink;
                }

                // A link with or without a scheme, such as "youtube.com/watch", is a YouTubeLink.
                // Anything that matches no check is treated as a local file.
                if (path.Contains("youtube"))
                {
                    return VideoTypeEnum.YouTubeLink;
                }

                if (path.Contains("rtsp:"))
                {

                    return VideoTypeEnum.HttpLink;
                }

                if (path.Contains("http:"))
                {

                    return VideoTypeEnum.HttpLink;
                }

                if (path.Contains("https:"))
                {

                    return VideoTypeEnum.HttpLink;
                }

                return VideoTypeEnum.VideoFile;
            }
        }
    }
}
