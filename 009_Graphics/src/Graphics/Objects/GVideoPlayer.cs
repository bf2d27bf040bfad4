/*
 * Shows a video through LibVLC at runtime and a preview element in the editor. CreateComponent
 * builds the visual once and caches it in videoView, and at runtime it also creates the LibVLC
 * instance and hooks the view's Loaded and Unloaded events. The first Loaded attaches size
 * tracking and sets isMrlSet; Unloaded stops a playing player while holding a lock on the view.
 * Changes from the MRL config, its source file, the audio flag or the port become change
 * notifications named MRL, Audio and Port, and other changes go to the base class. At runtime this
 * change handling is queued onto the object's dispatcher.
 */
namespace Graphics.Objects
{
    using ConfigSuite.RuntimeConfiguration;
    using Editors.PropertyObjects;
    using global::Graphics.Objects;
    using global::Graphics.Objects.Properties;
    using global::Graphics.Objects.ScriptObjects;
    using global::Graphics.Objects.VideoPlayerObjects;
    using Kernel.Helpers;
    using Kernel.Tag;
    using LibVLCSharp.Shared;
    using LibVLCSharp.WPF;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Windows;
    using WPFHelpers.MockHelper;
    using LibVLCSharp.Shared.Structures;
    using ConfigSuite.Internationalization;

    [DataContract(Name = "GVideoPlayer", Namespace = "Graphics.Objects.ChartObjects")]
    public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
    {
        [System.ComponentModel.BrowsableAttribute(false)]
        public override string NamePrefix
        {
            get
            {
                return StringTable.GVideoPlayer_NamePrefix;
            }
        }
        #region "Attributes"
        /// <summary>
        /// Its SrcFile.SourceFile gets this object as Container in LoadContainer and loses it in
        /// CleanContainer.
        /// </summary>
        [DataMember(Name = "MRL")]
        private GVideoFileConfig mrlConfig;
        [DataMember(Name = "Port")]
        private PropEditInt _port;
        [DataMember(Name = "EnableAudio")]
        private GPropBool _enableAudio;
        private FrameworkElement videoView = null;
		private LibVLC libVlc;
		private MediaPlayer mediaPlayer;
        /// <summary>
        /// Set on the first Loaded of a runtime VideoView, so a true value also means videoView is
        /// a VideoView.
        /// </summary>
        private bool isMrlSet;
        private DirectoryInfo libVlcDirectory;
        #endregion
        #region "Constructors"
        public GVideoPlayer() : base()
        {
            mrlConfig = new GVideoFileConfig();
            _port = new Editors.PropertyObjects.PropEditInt();
            _enableAudio = new GPropBool() { Value = true };
            SetDefaults();
        }
        public virtual void SetDefaults()
        {
            _port.Value = 8080;
            // A pointer size of 4 bytes selects the win-x86 folder, and any other size selects
            // win-x64.
            libVlcDirectory = new DirectoryInfo(Path.Combine(Paths.InstallPath, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));
        }
        #endregion
        #region "Events"

        /// <summary>
        /// This detaches only the Loaded handler, and does nothing when the view is the editor
        /// preview.
        /// </summary>
        public void RemoveOnLoadEventHandler()
        {
            if (this.videoView is VideoView view2)
            {
             view2.Loaded -= this.OnLoadedAsync;
            }
        }
        #endregion
        #region "Methods"
        protected override FrameworkElement CreateComponent()
        {
            // Once disposed, no view is created or returned.
            if (this.disposed)
            {
                return null;
            }
            // The view is cached, so its event handlers are attached only on the first call.
            if (this.videoView == null)
            {
                if (Program.IsRuntime)
                {
                    this.libVlc = new LibVLC(Array.Empty<string>());
                    this.videoView = new VideoView();
                    ((VideoView)this.videoView).Loaded += new RoutedEventHandler(this.OnLoadedAsync);
                    ((VideoView)this.videoView).Unloaded += this.StopPlayerOnUnloaded;
                    // This covers objects built without the constructor, such as by data-contract
                    // deserialization, which skips it.
                    if (this.libVlcDirectory == null)
                    {
			            this.libVlcDirectory = new DirectoryInfo(Path.Combine(Paths.InstallPath, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));
                    }
                }
                else
                {
                    // Outside runtime a preview element is used and no LibVLC instance is created.
                    this.videoView = new VideoPlayerPreview();
                }
            }

			return this.videoView;
        }
        private void StopPlayerOnUnloaded(object sender, RoutedEventArgs e)
        {
            // isMrlSet is checked first, so the cast to VideoView runs only after a VideoView has
            // loaded and never for the preview element.
            if (this.isMrlSet && this.videoView != null && ((VideoView)this.videoView).MediaPlayer != null)
            {
                object threadLock = this.videoView;
                bool lockWasTaken = false;
                try
                {
                    // With the ref flag, Monitor.Exit runs in the finally block only if the lock
                    // was actually taken.
                    Monitor.Enter(threadLock, ref lockWasTaken);
                    try
                    {
                        if (((VideoView)this.videoView).MediaPlayer.IsPlaying)
                        {
                            ((VideoView)this.videoView).MediaPlayer?.Stop();
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure while stopping is logged and not rethrown, so unloading
                        // continues.
                        RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, Kernel.Messages.RuntimeSource.TAG_LIB, exception);
                    }
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(threadLock);
                    }
                }
            }
        }
        /// <summary>
        /// The method contains no await, so it runs to completion on the thread that raised Loaded.
        /// </summary>
        private async void OnLoadedAsync(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!this.isMrlSet && this.videoView != null)
            {
                this.videoView.SizeChanged += new System.Windows.SizeChangedEventHandler(this.OnComponentSizeChanged);
                this.UpdateWrap();
                // Set after hooking SizeChanged, so a second Loaded does not add the handler
                // twice.
                this.isMrlSet = true;
            }
        }
        private void OnWrapRequested(object sender, System.EventArgs eventArgs)
        {
            this.UpdateWrap();
        }

        protected void UpdateWrap()
        {
            ;
		}
        private void OnComponentSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            System.Windows.Size mockSize;
            double width;
            double height;
            mockSize = Mock.GetSizeChangedValues(e, 0);
            width = mockSize.Width;
            mockSize = Mock.GetSizeChangedValues(e, 0);
            height = mockSize.Height;
            // A NaN dimension falls back to the minimum size, so the view keeps a concrete height
            // and width.
            this.videoView.Height = double.IsNaN(height) ? this.getMinimumSize().Height : height;
            this.videoView.Width = double.IsNaN(width) ? this.getMinimumSize().Width : width;
            return;
        }
        protected override void LoadComponentData()
        {
            if (this.CheckViability())
            {
                // The base data is loaded only when CheckViability returns true.
                base.LoadComponentData();
            }
        }
        public override Size getDefaultSize()
        {
            return new Size(250.0, 250.0);
        }
        public override Type getScriptWrapper()
        {
            return typeof(IVideoPlayer);
        }

		public override IVideoPlayer getScriptWrapperObject()
		{
            return new VideoPlayerScripts.ScriptVideoPlayer(this);
		}
		public override void LoadContainer()
        {
            // On the thread named SaveHTMLThread nothing is loaded, and the source file's
            // Container is not set.
            if (Thread.CurrentThread.Name == "SaveHTMLThread") { return; }
            base.LoadContainer();
            this.mrlConfig.SrcFile.SourceFile.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();
            this.mrlConfig.SrcFile.SourceFile.Container = null;
        }

        protected override void ProcessPropertyChanged(object obj, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                // If there is no dispatcher, the change is dropped at runtime rather than handled
                // inline.
                System.Windows.Threading.Dispatcher currentDispatcher = DispatcherObject;
                if (currentDispatcher != null)
                {
                    // BeginInvoke queues the handling, so it runs later on the dispatcher thread
                    // and not within the raising call.
                    currentDispatcher.BeginInvoke(new Action(() => { OnChildPropertyChanged(obj, e); }));
                }
                return;
            }
            OnChildPropertyChanged(obj, e);
        }

        private void OnChildPropertyChanged(object a, PropertyChangedEventArgs b)
        {
            // Notifications for IsCommonPropertyEqual are ignored entirely.
            if (b.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            // The null checks let isSourceFile be false when the config or its SrcFile is missing.
            bool isSourceFile = this.mrlConfig != null && this.mrlConfig.SrcFile != null && a == this.mrlConfig.SrcFile.SourceFile;
            // Senders that are not this object's own members go straight to the base handler.
            if (a != this.mrlConfig && a != this._enableAudio && a != this._port && !isSourceFile)
            {
                base.ProcessPropertyChanged(a, b);
            }
            else if (b.PropertyName == "AcceptReservedWords")
            {
                // Even from the object's own members, AcceptReservedWords is passed to the base
                // rather than mapped.
                base.ProcessPropertyChanged(a, b);
            }
            else if (b.PropertyName == "Error")
            {
                // Error notifications from the object's own members also reach the base handler
                // unchanged.
                base.ProcessPropertyChanged(a, b);
            }
            else if (a == this.mrlConfig || isSourceFile)
            {
                // A change in the config or in its source file both appear as a change of MRL.
                this.SetChanged(nameof(MRL));
            }
            else if (a == this._enableAudio)
            {
                this.SetChanged("Audio");
            }
            else if (a == this._port)
            {
                this.SetChanged(nameof(Port));
            }
        }
        #endregion
    }
}
