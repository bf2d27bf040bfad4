/*
 * Handles editing and runtime behaviour for the video player object: it relays change
 * notifications from its source, port and audio settings, subscribes those settings to the engine,
 * and resets or rebuilds the preview media player. ProcessPropertyChanging is registered on the
 * three settings by SetNotificationChange, but only in design mode before the object is
 * subscribed. SetObjectInitValues and Subscribe with activate false clear isPlayerReady, so the
 * next InitializeCacheFunctions call runs SetMrl again. Deserialization rebuilds missing source
 * configuration. VideoType classifies the current source expression so the proper player can be
 * chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.VideoPlayerObjects;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects
{
    /// <summary>
    /// Video player graphic object
    /// </summary>
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
		#region Protected Methods

        /// <summary>
        /// The sender is mapped to a property name first, so a compound marker raised by the
        /// source, port or audio setting also marks that property as changing. The mrlConfig null
        /// checks come before SrcFile and SourceFile are read, so a missing configuration simply
        /// matches nothing.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == mrlConfig || (null != mrlConfig && null != mrlConfig.SrcFile && obj == mrlConfig.SrcFile.SourceFile))
            {
                base.SetChanging("MRL");
            }
            else if (obj == portEditor)
            {
                base.SetChanging("Port");
            }
            else if (obj == enableAudioProp)
            {
                base.SetChanging("Audio");
            }

            // Compound markers are forwarded to the nearest GView ancestor of Component; if there
            // is none, the marker is ignored.
            if (e.PropertyName == "BeginCompoundDo")
            {
                GView pTopViewer = WPFHelpers.WPFHelper.GetVisualParent<GView>(Component);
                if (pTopViewer is not null)
                { 
                    pTopViewer.BeginCompoundDo();
                }
                return;
            }

            if (e.PropertyName == "EndCompoundDo")
            {
                GView pTopViewer = WPFHelpers.WPFHelper.GetVisualParent<GView>(Component);
                if (pTopViewer is not null)
                {
                    pTopViewer.EndCompoundDo();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set Notification Change
        /// </summary>
        public override bool SetNotificationChange()
        {
            // Property changed handlers are registered on every call unless the application is
            // being validated. The changing handlers and the expression value handler are
            // registered only when the object is neither subscribed nor running. Every path
            // returns true.
            base.SetNotificationChange();

            // Subscribe on property changed events
            if (!LogicalCompiler.ValidatingApplication)
            {
                portEditor.RegisterOnPropertyChanged(ProcessPropertyChanged);
                mrlConfig.SrcFile.SourceFile.RegisterOnPropertyChanged(ProcessPropertyChanged);
                enableAudioProp.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // On the early exit the expression value handler is removed, so AcceptExpression
                // stays detached once the object is subscribed or running.
                mrlConfig.SrcFile.SourceFile.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                return true;
            }

            // Subscribe on property changing events
            if (!LogicalCompiler.ValidatingApplication)
            {
                portEditor.RegisterOnPropertyChanging(ProcessPropertyChanging);
                mrlConfig.SrcFile.SourceFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
                enableAudioProp.RegisterOnPropertyChanging(ProcessPropertyChanging);
            }

            // Subscribe on tag expression value, if it is not runtime
            mrlConfig.SrcFile.SourceFile.RegisterOnAcceptExpressionValueEvent(AcceptExpression);

            return true;
        }

        /// <summary>
        /// Create the logic that will be registered with logic compiler
        /// </summary>
        /// <param name="units">Logics to be creted</param>
        public override void GetLogics(IList<ILogicalUnit> units)
        {
            // No logic units are added beyond those from the base class.
            base.GetLogics(units);
        }

        /// <summary>
        /// Initializes cache functions
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // SetMrl runs only while the player is not marked ready. SetObjectInitValues and a
            // deactivating Subscribe clear the flag so that it runs again.
            if (!isPlayerReady)
                SetMrl();
        }

        /// <summary>
        /// Set Initial values to this object 
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (mrlConfig != null)
            {
                if (mrlConfig.SrcFile != null)
                {
                    if (mrlConfig.SrcFile.SourceFile != null)
                    {
                        // The expression is reset to its initial value only when no tag expression
                        // drives it. The nested null checks skip the reset silently when any part
                        // of the configuration is missing.
                        if (mrlConfig.SrcFile.SourceFile.LogicalExpr == null || !mrlConfig.SrcFile.SourceFile.LogicalExpr.HasTagExpression)
                            mrlConfig.SrcFile.SourceFile.Expression = mrlConfig.SrcFile.SourceFile.InitialValue;
                    }
                }
            }

            // Only a VideoView preview that holds a player is torn down. The player is stopped and
            // disposed, and both references are cleared so the old instance is not used again.
            if (previewElement is VideoView videoView)
            {
                if (videoView.MediaPlayer != null)
                {
                    videoView.MediaPlayer.Stop();
                    videoView.MediaPlayer.Dispose();
                    videoView.MediaPlayer = null;
                    mediaPlayer = null;
                }
            }

            isPlayerReady = false;
        }

        /// <summary>
        /// Subscribe to the given engine
        /// </summary>
        /// <param name="e">Reference to server engine.Engine</param>
        /// <param name="activate">flag indicating whether to activate subscriptions</param>
        public override void Subscribe(IEngine e, bool activate)
        {
            // The source expression's qualities and dynamic size are subscribed along with the
            // port editor. Deactivation marks the player as not ready.
            base.Subscribe(e, activate);

            // Subscribe for all qualities, in active layer alse
            mrlConfig.SrcFile.SourceFile.SubscribeQualities(e, activate);
            mrlConfig.SrcFile.SourceFile.SubscribeDynamicSize(e, this, activate);
            portEditor.Subscribe(e, activate);

            if (!activate)
                isPlayerReady = false;
        }

        /// <summary>
        /// Subscribe to tag only
        /// </summary>
        public void SubscribeTag(IEngine eng, bool activate, IEventHandler evHandler, string tagName)
        {
            // An unknown tag name returns before anything else is checked. Because the method also
            // returns when activate is false, it never issues an unsubscribe call itself.
            ITagProperty prop = ViewerTagManager.GetTagProperty(TagKey.FormatTagName(tagName), false);
            if (prop == null)
                return;

            if (!activate)
                return;

            // A single PROPERTIESCHANGED event with Id 1 is routed to the supplied handler.
            IEvent pEvent = eng.CreateEvent(EngEventType.Single, TagEventType.PROPERTIESCHANGED);
            pEvent.Handler = evHandler;
            pEvent.Id = 1;
            prop.Subscribe(pEvent, activate, false);
        }

        /// <summary>
        /// Returns a dictinary with screen tags from the parent document
        /// </summary>
        private Dictionary<string, string> GetScreenTags()
        {
            // The document's own dictionary is returned, not a copy. If any link in the chain is
            // null, a new empty dictionary is returned, so callers always receive a non-null
            // result.
            if (ParentDocument != null)
                if(ParentDocument.ScreenTags != null)
                    if(ParentDocument.ScreenTags.Dic != null)
                        return ParentDocument.ScreenTags.Dic;

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// get the index
        /// </summary>
        /// <returns>The index string</returns>
        public override string getIndex()
        {
            // A fixed page name is returned regardless of the object's state.
            return "VideoPlayerObject.html";
        }


        /// <summary>
        ///  Get the Active Preview Object(Only graphic preview)
        /// </summary>
        /// <returns></returns>
        public VideoPlayerPreview GetPreviewObject()
        {
            // Returns null when the preview element is not a VideoPlayerPreview, for example when
            // it is a VideoView.
            return previewElement as VideoPlayerPreview;
        }

        /// <summary>
        /// Clone method
        /// </summary>
        public override object Clone()
        {
            // The source, port and audio settings are cloned separately so the copy does not share
            // these property objects with the original. A clone of an unexpected type becomes null
            // through the as cast.
            GVideoPlayer pRet = (GVideoPlayer)base.Clone();
            pRet.MRL = this.MRL.Clone() as GVideoFileConfig;
            pRet.Port = this.Port.Clone() as PropEditInt;
            pRet.EnableAudio = this.EnableAudio.Clone() as GPropBool;
            return pRet;
        }

        /// <summary>
        /// Configure valid CanEditDoActionPermissions and CanEsignPermissions values of given object
        /// </summary>
        /// <param name="expr">Object to configure Permission attributes</param>
        /// <param name="propertyName">The property name</param>
        private void ConfigureExpression(GExpr expr, string propertyName)
        {
            // A null expression is not configured, but the permission objects are still replaced.
            if (expr != null)
            {
                expr.IsEnabled = true;
                expr.PropertyName = propertyName;
                expr.AcceptDoubleTagIdentifier = true;
            }
            
            //Set Valid Edit/Do action and E-Signature permissions values
            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.DoGroup);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.DoEsign);
        }

        /// <summary>
        /// Method that is called during desirilization process. Listeners/ext. properties should be initialized here
        /// </summary>
        /// <param name="context">Streaming context</param>
        [OnDeserialized]
        private void RestoreSourceState(StreamingContext context)
        {
            // Runs after the fields have been deserialized. It creates a missing configuration or
            // browser so that later code can read mrlConfig.SrcFile.
            if (mrlConfig == null)
            {
                mrlConfig = new GVideoFileConfig();
            }

            if (mrlConfig.SrcFile == null)
                mrlConfig.SrcFile = new GVideoBrowser();

            ConfigureExpression(mrlConfig.SrcFile.SourceFile, "SourceFile");

            m_oCanEditDoActionPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.DoGroup);
            m_oCanEsignPermissions = new GLocalSecurityConfig(ConfigSuite.Security.EPermissionType.DoEsign);
        }

        #endregion

        #region Video Type Properties

        /// <summary>
        /// Type of Video, To open with the proper video player
        /// </summary>
        [Browsable(false)]
        public VideoTypeEnum VideoType
        {
            get 
            {
                string mrl = mrlConfig.SrcFile.SourceFile.Expression.ToLower();
                if (string.IsNullOrEmpty(mrl))
                {
                    return VideoTypeEnum.None;
                }

                // The short link forms are checked on their own because "y2u.be" and "youtu.be" do
                // not contain "youtube".
                if (mrl.Contains("http://y2u.be/"))
                {
                    return VideoTypeEnum.YouTube;
                }

                if (mrl.Contains("https://youtu.be/"))
                {
                    return VideoTypeEnum.YouTube;
                }

                if (mrl.Contains("youtube"))
                {
                    return VideoTypeEnum.YouTube;
                }

                // Check https
                if (mrl.Contains("https:"))
                {
                    return VideoTypeEnum.WebCam;
                }

                if (mrl.Contains("http:"))
                {
                    return VideoTypeEnum.WebCam;
                }

                if (mrl.Contains("rtsp:"))
                {
                    return VideoTypeEnum.WebCam;
                }

                return VideoTypeEnum.VideoFile;   
            }
        }
        #endregion
    }
}
