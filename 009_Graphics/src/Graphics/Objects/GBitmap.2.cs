/*
 * Models a picture element that can be shown in a WPF designer and at runtime and can be exported
 * as HTML. It holds a source configuration (either one static file or a dynamic image set picked
 * by an expression), a stretch choice, and GIF playback settings. CreateComponent builds an Image
 * inside a Grid. SetNotificationChange wires the nested property objects to
 * ProcessPropertyChanging and ProcessPropertyChanged, which route edits to UpdatePreview;
 * UpdatePreview then picks the design-time URI loader or the runtime stream loader. Dispose
 * unhooks those handlers and releases the image on its dispatcher thread, while the HTML
 * properties build the img tag, CSS, lookup table and ready handlers from the same configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Graphics.Objects.ScriptObjects;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using System.Diagnostics;
using Editors;
using ConfigSuite.RuntimeConfiguration;
using System.Runtime.Serialization;
using System.ComponentModel;
using WPFHelpers.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using Kernel.Messages;
using WPFHelpers.Exceptions;
using Kernel.Helpers;
using Graphics.Objects.Properties;
using ImagesEditor;
using System.Xml.Serialization;
using Graphics.Util;
using System.Threading;
using Kernel.AppClient;
using Kernel.Engine;
using XamlAnimatedGif;
using BitmapScripting;
using Logger = Kernel.Helpers.Logger;

namespace Graphics.Objects
{
    /// <summary>
    /// This class creates a representation of a picture object
    /// </summary>
    [DataContract(Name="GBitmap", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GBitmap")]
    public class GBitmap : AbstractGObjectWithActionRotatable, ICloneable, IDisposable
    {
        /// <summary>
        /// The design-time size is set to 200 by 200 here, which differs from the 80 by 80 that
        /// getDefaultSize returns. The stretch options are filled before index 1 is selected, so
        /// the default entry is Uniform in both the list and Transform.
        /// </summary>
        [Browsable(false)]
        public GBitmap()
        {
            this.Size._Height = 200;
            this.Size._Width = 200;

            Source.SrcFile.SourceFile = string.Empty;

            InitBMStretch();
            Stretch.SelectedIndex = 1;
        }

        private string imgSource = Paths.AppendInstallPath("../Graphics/Icons/blankPicture.png");

        /// <summary>
        /// Serialized as "Source". It holds the static file, the dynamic flag and the dynamic image
        /// set. Dispose nulls it, and OnDeserialized recreates it when a stream lacks it.
        /// </summary>
        [DataMember(Name = "Source")]
        private GBitmapConfig _source = new GBitmapConfig();

        /// <summary>
        /// Only the selected index drives rendering. Indexes 0 to 3 map to WPF Stretch through
        /// Transform and to CSS object-fit through GetStyle. The option texts are refilled by
        /// InitBMStretch on construction and after every deserialization.
        /// </summary>
        [DataMember(Name = "Stretch")]
        private GPropCombo _bmStretch = new GPropCombo();

        /// <summary>
        /// Defaults to true, and OnDeserialized restores the same default when the member is
        /// absent.
        /// </summary>
        [DataMember(Name = "GifAutoPlay")]
        private GPropBool _gifAutoPlay = new GPropBool() { Value = true };

        /// <summary>
        /// Turned into a WPF RepeatBehavior wherever a GIF is started: an infinite loop becomes
        /// Forever, a duration becomes a TimeSpan behavior, and anything else becomes an iteration
        /// count.
        /// </summary>
        [DataMember(Name = "GifRepeatBehavior")]
        private GRepeatBehavior _gifRepeatBehavior = new GRepeatBehavior();

        /// <summary>
        /// the wpf image container
        /// </summary>
        private System.Windows.Controls.Image _usrComponent;

        /// <summary>
        /// Grid returned as the component, hosting the Image. Its background is white while the
        /// blank placeholder shows and transparent once a real image is loaded.
        /// </summary>
        private Grid _customComponent;

		/// <summary>
		/// source file
		/// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_SrcFile")]
        [AttributeDescription("Description_SrcFile")]
        [AttributeTooltip("PropertyGrid_Config_SourceFile")]
        [OrderCategory((short)1)]
		public GBitmapConfig Source
		{
			get
			{
				return this._source;
			}
			set
			{
				this._source = value;
			}
		}

        /// <summary>
        /// image tranformation (fill , stretch, ...)
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_Stretch")]
        [AttributeDescription("Description_Stretch")]
        [AttributeTooltip("PropertyGrid_Config_Stretch")]
        [OrderCategory((short)2)]
		public GPropCombo Stretch
		{
			get
			{
				return this._bmStretch;
			}
			set
			{
                if (this._bmStretch != value)
                {
                    this._bmStretch = value;
                }
			}
		}

        [AttributeTooltip("PropertyGrid_Config_GIFAutoPlay")]
        [AttributeDescription("Description_GifAutoPlay")]
        [AttributeDisplayName("DisplayName_GifAutoPlay")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory((short)3)]
        public GPropBool GIFAutoPlay
        {
            get
            {
                return this._gifAutoPlay;
            }
            set
            {
                this._gifAutoPlay = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [AttributeDisplayName("DisplayName_GifRepeatBehavior")]
        [AttributeDescription("Description_GifRepeatBehavior")]
        [AttributeTooltip("PropertyGrid_Config_GIFRepeat Behavior")]
        [OrderCategory((short)4)]
        public GRepeatBehavior GIFRepeatBehavior
        {
            get
            {
                return this._gifRepeatBehavior;
            }
            set
            {
                this._gifRepeatBehavior = value;
            }
        }

        /// <summary>
        /// Returns null once the object is disposed. The Image and Grid are built only on the first
        /// call, so later calls hand back the same Grid. The Image is pinned to the top-left so
        /// that a Stretch of None draws from the grid's origin.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;

            if (_usrComponent == null)
            {
                _usrComponent = new System.Windows.Controls.Image();
                _usrComponent.HorizontalAlignment = HorizontalAlignment.Left;
                _usrComponent.VerticalAlignment = VerticalAlignment.Top;

                _customComponent = new Grid();
                _customComponent.Background = Brushes.White;
                _customComponent.Children.Add(_usrComponent);
            }

            return _customComponent;
        }

        #region Methods

        /// <summary>
        /// Size used when a new instance is placed by its caller; the constructor sets 200 by 200
        /// instead.
        /// </summary>
        public override Size getDefaultSize()
        {
            return new Size(80, 80);
        }

        /// <summary>
        /// The scripting layer sees this object through the IBitmap interface and through a
        /// BitmapScriptObject that wraps this instance.
        /// </summary>
        public override Type getScriptWrapper()
        {
            return typeof(IBitmap);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new BitmapScriptObject(this);
        }

        [Browsable(false)]
        public override String NamePrefix
        {
            get
            {
                return StringTable.GBitmap_NamePrefix;
            }
        }

        /// <summary>
        /// After the base copy, each of the four property objects is replaced by its own clone, so
        /// edits on the copy land in separate instances. A Clone result of another type becomes
        /// null through the "as" casts.
        /// </summary>
        public override Object Clone()
        {
           GBitmap obj = ((GBitmap)base.Clone());

            obj.GIFAutoPlay = GIFAutoPlay.Clone() as GPropBool;
            obj.GIFRepeatBehavior = GIFRepeatBehavior.Clone() as GRepeatBehavior;
            obj.Source = Source.Clone() as GBitmapConfig;
            obj.Stretch = Stretch.Clone() as GPropCombo;


           return obj;
        }

        /// <summary>
        /// Routing by mode. When Program.IsRuntime is true, the runtime loader runs whether or not
        /// the object is subscribed. When it is false but IsSubscribed is true, nothing is
        /// refreshed. Only when both are false does the design preview run.
        /// </summary>
        public void UpdatePreview()
        {
            if (IsSubscribed || Program.IsRuntime)
            {
                if (Program.IsRuntime)
                {
                    UpdateImageSourceAtRuntime();
                }
            }
            else
            {
                UpdateDesignPreview();
            }
        }

        /// <summary>
        /// Loads the designer picture in one of three cases: a dynamic source, a static file that
        /// is missing or unnamed (shown as a placeholder), or a static file loaded by URI. It uses
        /// the controls made by CreateComponent, and any exception clears the image and logs a
        /// warning.
        /// </summary>
        private void UpdateDesignPreview()
        {
            bool repaintAtRuntime = false;
            BitmapImage imageSource = null;

            try
            {
                // If datasource is dynamic
                if (this.Source.IsDynamic.Value)
                {
                    repaintAtRuntime = false;
                    // GetImage returns the image for the current expression value and sets
                    // repaintAtRuntime by reference. True means the image is played through
                    // AnimationBehavior; false means it is shown as a still Image.Source.
                    imageSource = this.Source.DynamicSource.GetImage(ref repaintAtRuntime);

                    // With no image, or an image without a URI, the placeholder is shown and the
                    // method stops. The URI is needed because the animated branch is driven by it.
                    if (imageSource == null || imageSource.UriSource == null)
                    {
                        ShowBlankPicture();
                        return;
                    }

                    _customComponent.Background = Brushes.Transparent;
                    _usrComponent.Stretch = Transform(_bmStretch.SelectedIndex);

                    if (repaintAtRuntime)
                    {
                        // A stream set earlier by the runtime loader or Restart is cleared first,
                        // so the animation is driven by the URI assigned next.
                        if (AnimationBehavior.GetSourceStream(_usrComponent) != null)
                            AnimationBehavior.SetSourceStream(_usrComponent, null);

                        AnimationBehavior.SetSourceUri(_usrComponent, imageSource.UriSource);
                        AnimationBehavior.SetAutoStart(_usrComponent, this.GIFAutoPlay.Value);
                        // Example: with IsInfinityLoop false and IsDuration true, a
                        // TimeSpanDuration of 5 seconds plays the GIF for 5 seconds. With both
                        // false, a Count of 3 plays it three times.
                        AnimationBehavior.SetRepeatBehavior(_usrComponent, GIFRepeatBehavior.IsInfinityLoop ? System.Windows.Media.Animation.RepeatBehavior.Forever : (GIFRepeatBehavior.IsDuration ? new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.TimeSpanDuration) : new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.Count)));
                    }
                    else
                    {
                        // The animated URI is cleared so that the still Image.Source assigned next
                        // is what shows.
                        AnimationBehavior.SetSourceUri(_usrComponent, null);
                        _usrComponent.Source = imageSource;
                    }
                }
                else if (string.IsNullOrEmpty(this.Source.SrcFile.SourceFile) || !File.Exists(this.Source.SrcFile.Path))
                {
                    // Reached when SourceFile is empty or the resolved Path does not exist.
                    // Emptiness is tested on the file name, but existence on the full Path.
                    ShowBlankPicture();
                }
                else
                {
                    Uri sourceUri = new Uri(this.Source.SrcFile.Path);

                    _customComponent.Background = Brushes.Transparent;
                    _usrComponent.Stretch = Transform(_bmStretch.SelectedIndex);

                    // The extension test is lowercased, so "Logo.GIF" also takes the animated
                    // branch. Only the ".gif" suffix decides this, not the file content.
                    if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif"))
                    {
                        if (AnimationBehavior.GetSourceStream(_usrComponent) != null)
                            AnimationBehavior.SetSourceStream(_usrComponent, null);

                        AnimationBehavior.SetSourceUri(_usrComponent, sourceUri);
                        AnimationBehavior.SetAutoStart(_usrComponent, this.GIFAutoPlay.Value);
                        AnimationBehavior.SetRepeatBehavior(_usrComponent, GIFRepeatBehavior.IsInfinityLoop ? System.Windows.Media.Animation.RepeatBehavior.Forever : (GIFRepeatBehavior.IsDuration ? new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.TimeSpanDuration) : new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.Count)));
                    }
                    else
                    {
                        // OnLoad makes WPF read the whole file during EndInit, so no file handle
                        // stays open afterwards. Freeze makes the bitmap immutable and shareable
                        // across threads.
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.CacheOption = BitmapCacheOption.OnLoad;
                        imageSource.UriSource = sourceUri;
                        imageSource.EndInit();
                        imageSource.Freeze();

                        _usrComponent.Source = imageSource;
                    }
                }
            }
            catch
            {
                // Any failure above, such as a bad URI or an unreadable file, leaves the control
                // empty and writes a warning that names the object and its source file.
                _usrComponent.Source = null;

                string message = string.Format(StringTable.Image_SourceNotFound, Name.Text, this.Source.SrcFile.SourceFile);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, message);
            }
        }

        /// <summary>
        /// Placeholder shown in the designer: a white background plus the blankPicture icon loaded
        /// as a pack resource of the Graphics assembly. Stretch is still applied, so the icon
        /// follows the chosen mode.
        /// </summary>
        private void ShowBlankPicture()
        {
            _customComponent.Background = Brushes.White;
            _usrComponent.Stretch = Transform(_bmStretch.SelectedIndex);

            BitmapImage blankImage = new BitmapImage();
            blankImage.BeginInit();
            blankImage.CacheOption = BitmapCacheOption.OnLoad;
            // The icon comes from an embedded resource rather than the install folder, so it needs
            // no file on disk.
            blankImage.UriSource = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/blankPicture.png", "Graphics");
            blankImage.EndInit();
            blankImage.Freeze();

            _usrComponent.Source = blankImage;
        }

        /// <summary>
        /// Runtime counterpart of UpdateDesignPreview. It loads through streams from
        /// Paths.GetStream instead of plain URIs, leaves the control empty instead of showing a
        /// placeholder, logs through RuntimeLogger, and in a remote viewer reads the file from
        /// RemoteImagesPath.
        /// </summary>
        protected void UpdateImageSourceAtRuntime() {
            bool repaintAtRuntime = false;
            BitmapImage imageSource = null;

            try {
                // If datasource is dynamic
                if (this.Source.IsDynamic.Value) {
                    repaintAtRuntime = false;
                    // Same contract as in the design preview: repaintAtRuntime comes back true
                    // when the image should play as an animation.
                    imageSource = this.Source.DynamicSource.GetImage(ref repaintAtRuntime);

                    _customComponent.Background = Brushes.Transparent;

                    // A missing image empties the control; stretch is updated only when there is
                    // an image to show.
                    if (imageSource == null)
                        _usrComponent.Source = null;
                    else
                        _usrComponent.Stretch = Transform(_bmStretch.SelectedIndex);

                    if (repaintAtRuntime) {
                        // Runtime animation is fed from the bitmap's StreamSource rather than its
                        // URI, unlike the design path.
                        AnimationBehavior.SetSourceStream(_usrComponent, imageSource.StreamSource);
                        AnimationBehavior.SetAutoStart(_usrComponent, this.GIFAutoPlay.Value);
                        AnimationBehavior.SetRepeatBehavior(_usrComponent, GIFRepeatBehavior.IsInfinityLoop ? System.Windows.Media.Animation.RepeatBehavior.Forever : (GIFRepeatBehavior.IsDuration ? new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.TimeSpanDuration) : new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.Count)));
                    }
                    else {
                        // Any earlier animation stream is cleared so that the still image assigned
                        // next is displayed.
                        AnimationBehavior.SetSourceStream(_usrComponent, null);
                        _usrComponent.Source = imageSource;
                    }
                }
                else {
                    // The bitmap is created up front but is filled only in the non-GIF branch
                    // below.
                    imageSource = new BitmapImage();
                    _customComponent.Background = Brushes.Transparent;

                    // An empty file name simply leaves the control blank; no warning is logged,
                    // unlike the missing-file case.
                    if (string.IsNullOrEmpty(this.Source.SrcFile.SourceFile)) {
                        _usrComponent.Source = null;
                        return;
                    }

                    _usrComponent.Stretch = Transform(_bmStretch.SelectedIndex);

                    if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif")) {
                        // Every call opens a fresh stream on the GIF and hands it to
                        // AnimationBehavior.
                        AnimationBehavior.SetSourceStream(_usrComponent, Paths.GetStream(this.Source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, false));
                        AnimationBehavior.SetAutoStart(_usrComponent, this.GIFAutoPlay.Value);
                        AnimationBehavior.SetRepeatBehavior(_usrComponent, GIFRepeatBehavior.IsInfinityLoop ? System.Windows.Media.Animation.RepeatBehavior.Forever : (GIFRepeatBehavior.IsDuration ? new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.TimeSpanDuration) : new System.Windows.Media.Animation.RepeatBehavior(GIFRepeatBehavior.Count)));
                    }
                    else {
                        imageSource.BeginInit();

                        // A named file that no longer exists empties the control, logs a warning
                        // and returns.
                        if (!Paths.Exists(this.Source.SrcFile.Path)) {
                            _usrComponent.Source = null;

                            string message = string.Format(StringTable.Image_SourceNotFound, Name.Text, this.Source.SrcFile.SourceFile);
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Graphics, message);
                            return;
                        }

                        imageSource.CacheOption = BitmapCacheOption.OnLoad;
                        // IgnoreImageCache bypasses WPF's image cache, so a file replaced on disk
                        // under the same path is read again rather than served stale.
                        imageSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                        // A remote viewer builds the URI from RemoteImagesPath plus the bare file
                        // name. Otherwise both the URI and a stream come from the local Path.
                        if (Program.IsRemoteViewer) {
                            imageSource.UriSource = new Uri(Path.Combine(Paths.RemoteImagesPath, this.Source.SrcFile.SourceFile));
                        }
                        else {
                            imageSource.UriSource = new Uri(this.Source.SrcFile.Path);
                            imageSource.StreamSource = Paths.GetStream(this.Source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                        }

                        // With OnLoad, the pixel data is read here, before the stream is disposed
                        // below.
                        imageSource.EndInit();

                        // Outside a remote session the stream is disposed right after loading,
                        // since OnLoad already holds the data. Freezing then makes the bitmap
                        // read-only.
                        if (this.Source.SrcFile.SourceFile != "") {
                            if (!Program.IsRemote)
                                imageSource.StreamSource.Dispose();

                            imageSource.Freeze();
                        }

                        _usrComponent.Source = imageSource;
                    }
                }
            }
            catch
            {
                _usrComponent.Source = null;

                string message = string.Format(StringTable.Image_SourceNotFound, Name.Text, this.Source.SrcFile.SourceFile);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Graphics, message);
            }
        }

        /// <summary>
        /// Maps the stretch index to WPF: 0 gives Fill, 1 Uniform, 2 None, and any other value,
        /// including 3 and negatives, gives UniformToFill. The order must match InitBMStretch and
        /// GetStyle.
        /// </summary>
        private static System.Windows.Media.Stretch Transform(int a)
        {
            switch (a)
            {
                case 0:
                {
                    return System.Windows.Media.Stretch.Fill;
                }
                case 1:
                {
                    return System.Windows.Media.Stretch.Uniform;
                }
                case 2:
                {
                    return System.Windows.Media.Stretch.None;
                }
                default:
                {
                    return System.Windows.Media.Stretch.UniformToFill;
                }
            }
        }

        /// <summary>
        /// Stops ImagesView from asking this object about image removal, then disposes the stream
        /// behind the current bitmap, if it has one.
        /// </summary>
        public void DisposeImage()
        {
            ImagesView.UnregisterPreviewRemoveImage(new ImagesView.PreviewRemoveImageHandler(PreviewRemoveImage));

            if (_usrComponent.Source is BitmapImage)
            {
                if (((BitmapImage)_usrComponent.Source).StreamSource != null)
                {
                    ((BitmapImage)_usrComponent.Source).StreamSource.Dispose();
                }
            }
        }

        /// <summary>
        /// Repeat calls return at once because of the disposed flag. When disposing, every nested
        /// property object has this object's handlers removed before it is disposed and nulled, so
        /// it no longer calls back here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (_source != null)
                {
                    // The same removal-check handler that LoadComponentData registers in design
                    // mode is removed here.
                    ImagesView.UnregisterPreviewRemoveImage(new ImagesView.PreviewRemoveImageHandler(PreviewRemoveImage));

                    _source.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _source.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                    // IsDynamic, DynamicSource with its expression, and SrcFile are each unhooked
                    // and disposed in turn. Null checks allow parts that are already gone.
                    if (_source.IsDynamic != null)
                    {
                        _source.IsDynamic.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _source.IsDynamic.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _source.IsDynamic.Dispose();
                        _source.IsDynamic = null;
                    }

                    if (_source.DynamicSource != null)
                    {
                        if (_source.DynamicSource.DynamicExpression != null)
                        {
                            _source.DynamicSource.DynamicExpression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                            _source.DynamicSource.DynamicExpression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            _source.DynamicSource.DynamicExpression.Dispose();
                            _source.DynamicSource.DynamicExpression = null;
                        }

                        _source.DynamicSource.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _source.DynamicSource.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _source.DynamicSource.Dispose();
                        _source.DynamicSource = null;
                    }

                    if (_source.SrcFile != null)
                    {
                        _source.SrcFile.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _source.SrcFile.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _source.SrcFile.Dispose();
                        _source.SrcFile = null;
                    }

                    // The configuration object itself is disposed only after its children have
                    // been released.
                    _source.Dispose();
                    _source = null;

                    if (_customComponent != null)
                        _customComponent = null;

                    // The WPF image may only be touched on its owning dispatcher thread. The
                    // release runs there synchronously with Invoke, and only while that thread is
                    // alive and running; otherwise ReleaseImage is not called.
                    if (_usrComponent != null && _usrComponent.Dispatcher.Thread.IsAlive)
                    {
                        if (_usrComponent.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                            _usrComponent.Dispatcher.Invoke(new Action(ReleaseImage));
                    }
                }

                // The stretch and GIF property objects are released even when _source was already
                // null.
                if (_bmStretch != null)
                {
                    _bmStretch.Dispose();
                    _bmStretch = null;
                }

                if (_gifAutoPlay != null)
                {
                    _gifAutoPlay.Dispose();
                    _gifAutoPlay = null;
                }

                if (_gifRepeatBehavior != null)
                {
                    _gifRepeatBehavior.Dispose();
                    _gifRepeatBehavior = null;
                }
            }

            // The base class runs its own disposal first; the flag is set afterwards, so the early
            // return above only affects later calls.
            base.Dispose(disposing);
            disposed = true;
        }

        /// <summary>
        /// Runs on the image's dispatcher. It closes and disposes the bitmap's stream unless that
        /// stream is an RStream, then detaches the picture and drops the control reference.
        /// </summary>
        private void ReleaseImage()
        {
            if (_usrComponent != null)
            {
                BitmapImage bi = _usrComponent.Source as BitmapImage;
                if (bi != null && bi.StreamSource != null && !(bi.StreamSource is RStream))
                {
                    bi.StreamSource.Close();
                    bi.StreamSource.Dispose();
                }

                _usrComponent.Source = null;
            }

            _usrComponent = null;
        }

        #region Methods AnimationBehavior

        /// <summary>
        /// Acts only at runtime, and only when the static Path ends in ".gif". A finished animation
        /// is rewound before playing, and Play is called only while paused, so an animation that is
        /// already running is left alone.
        /// </summary>
        public void Play()
        {
            if (_usrComponent != null)
            {
                if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif") && Program.IsRuntime)
                {
                    Animator animator = AnimationBehavior.GetAnimator(_usrComponent);
                    if (animator != null)
                    {
                        if (animator.IsComplete)
                            animator.Rewind();

                        if (animator.IsPaused)
                            animator.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Same runtime and ".gif" guard as Play; Pause is issued only when the animator is not
        /// already paused.
        /// </summary>
        public void Pause()
        {
            if (_usrComponent != null)
            {
                if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif") && Program.IsRuntime)
                {
                    Animator animator = AnimationBehavior.GetAnimator(_usrComponent);
                    if (animator != null)
                    {
                        if (!animator.IsPaused)
                            animator.Pause();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the GIF over from its first frame. A new stream replaces the current source, and
        /// the animator is then rewound and played. If no animator exists yet right after the
        /// stream is set, the null check skips that step.
        /// </summary>
        public void Restart()
        {
            if (_usrComponent != null)
            {
                if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif") && Program.IsRuntime)
                {
                    AnimationBehavior.SetSourceStream(_usrComponent, Paths.GetStream(this.Source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, false));
                    Animator animator = AnimationBehavior.GetAnimator(_usrComponent);
                    if (animator != null)
                    {
                        animator.Rewind();
                        animator.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Always uses the runtime loader, whatever the current mode, but only once the control has
        /// been created.
        /// </summary>
        public void Reload() {
            if (_usrComponent != null)
                this.UpdateImageSourceAtRuntime();
        }
        #endregion

        #endregion

        /// <summary>
        /// SelectedIndex is tested first for any sender, so a stretch change refreshes the preview
        /// and is reported as "BMStretch". Source changes are prefixed, so "SourceFile" becomes
        /// "BMSourceFile". The GIF settings use fixed names, and everything else goes to the base
        /// class.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                UpdatePreview();
                this.SetChanging("BMStretch");
            }
            else if (obj == Source)
            {
                this.SetChanging(String.Concat("BM", e.PropertyName));
            }
            else if (obj == GIFAutoPlay)
            {
                this.SetChanging("GIFAutoPlay");
            }
            else if (obj == GIFRepeatBehavior)
            {
                this.SetChanging("GIFRepeatBehavior");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }

        /// <summary>
        /// At runtime the change is queued asynchronously on DispatcherObject so the UI work runs
        /// on its thread; it is dropped when no dispatcher is available. In the designer it is
        /// handled at once on the caller's thread.
        /// </summary>
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (Program.IsRuntime)
            {
                System.Windows.Threading.Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() => HandlePropertyChanged(obj, e)));
                }
            }
            else
            {
                HandlePropertyChanged(obj, e);
            }
        }

        /// <summary>
        /// Ignores events that arrive before the component exists and events named
        /// IsCommonPropertyEqual. The SelectedIndex check does not end the method: a stretch change
        /// then also reaches the final else, because the stretch combo is none of the three objects
        /// tested.
        /// </summary>
        private void HandlePropertyChanged(object a, PropertyChangedEventArgs b)
        {
            if (_component == null)
            {
                return;
            }
            else if (b.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (b.PropertyName == "SelectedIndex")
            {
                UpdatePreview();
                this.SetChanged("Stretch");
            }

            if (a == this.Source)
            {
                UpdatePreview();
                this.SetChanged("Source");
                // After a source change, the GIF options are enabled or disabled to match the new
                // path.
                CheckIsEnableGif();
            }
            else if (a == this.GIFAutoPlay)
            {
                // Changes named IsEnable, which CheckIsEnableGif sets on the two GIF objects,
                // neither reload the preview nor mark the object changed.
                if (b.PropertyName != "IsEnable")
                {
                    UpdatePreview();
                    this.SetChanged("GIFAutoPlay");
                }
            }
            else if (a == this.GIFRepeatBehavior)
            {
                if (b.PropertyName != "IsEnable")
                {
                    UpdatePreview();
                    this.SetChanged("GIFRepeatBehavior");
                }
            }
            else
            {
                base.ProcessPropertyChanged(a, b);
            }
        }

        /// <summary>
        /// Only a static source is reset, to its configured InitialValue; a dynamic source keeps
        /// its state.
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (!this.Source.IsDynamic.Value)
            {
                this.Source.SrcFile.SourceFile = this.Source.InitialValue;
            }
        }

        public override void Subscribe(IEngine e, bool activate)
        {
            base.Subscribe(e, activate);
        }

        /// <summary>
        /// Applies the autoplay setting once the base class has initialized: Restart reloads and
        /// plays the GIF from the start, while Pause stops it. Both calls do nothing unless at
        /// runtime with a ".gif" path.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            if (this.GIFAutoPlay.Value)
            {
                this.Restart();
            }
            else
            {
                this.Pause();
            }
        }

        /// <summary>
        /// Wires up change handlers and always returns true. Changed handlers go on Stretch and on
        /// both GIF settings, and on Source unless the logical compiler is validating the
        /// application. Changing handlers go on Stretch and the GIF settings in every mode.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            this.Source.SetNotificationChange();

            this.Stretch.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.GIFAutoPlay.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            this.GIFRepeatBehavior.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                this.Source.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

            // When subscribed or at runtime, the AcceptExpression handler is removed from the
            // dynamic expression. In the designer it is registered instead, together with Source's
            // changing handler.
            if (IsSubscribed || Program.IsRuntime)
            {
                this.Source.DynamicSource.DynamicExpression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
            }
            else
            {
                if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
                    this.Source.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                this.Source.DynamicSource.DynamicExpression.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
            }

            this.Stretch.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            this.GIFAutoPlay.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            this.GIFRepeatBehavior.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

            return true;
        }

        /// <summary>
        /// Skipped entirely on the thread named "SaveHTMLThread". Otherwise the dynamic expression
        /// gets this object as its container once the base class has loaded.
        /// </summary>
        public override void LoadContainer()
        {
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            base.LoadContainer();

            this.Source.DynamicSource.DynamicExpression.Container = this;
        }

        /// <summary>
        /// Reverses LoadContainer by detaching the dynamic expression from this object.
        /// </summary>
        public override void CleanContainer()
        {
            base.CleanContainer();

            this.Source.DynamicSource.DynamicExpression.Container = null;
        }

        /// <summary>
        /// Stops early when CheckViability fails. A static source whose Path no longer exists has
        /// its file name cleared, which changes the stored configuration. A preview is drawn only
        /// in the runtime-and-subscribed or design-and-unsubscribed cases, which matches the
        /// UpdatePreview routing.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!CheckViability())
                return;

            base.LoadComponentData();

            if (!this.Source.IsDynamic.Value)
            {
                if (!Paths.Exists(this.Source.SrcFile.Path))
                {
                    this.Source.SrcFile.SourceFile = "";
                }
            }

            if (Program.IsRuntime)
            {
                if (IsSubscribed)
                {
                    UpdatePreview();
                }
            }
            else
            {
                if (!IsSubscribed)
                {
                    UpdatePreview();
                }

                // Only in the designer does ImagesView get the removal check; DisposeImage and
                // Dispose remove it again.
                ImagesView.RegisterPreviewRemoveImage(new ImagesView.PreviewRemoveImageHandler(PreviewRemoveImage));
            }
        }

        /// <summary>
        /// Reports whether the path ImagesView hands in is exactly this object's static Path. The
        /// comparison is an ordinal, case-sensitive string match, and dynamic images are not
        /// checked.
        /// </summary>
        private bool PreviewRemoveImage(string a)
        {
            bool isEqual = false;

            if (this.Source.SrcFile.Path == a)
            {
                isEqual = true;
            }

            return isEqual;
        }

        /// <summary>
        /// The list positions are the stretch indexes used by Transform and GetStyle: Fill,
        /// Uniform, None, then UniformToFill. Each call replaces the options with the current
        /// StringTable texts.
        /// </summary>
        private void InitBMStretch()
        {
            List<string> options = new List<string>
            {
                StringTable.Bitmap_StretchType_Fill,//0
                StringTable.Bitmap_StretchType_Uniform,//1
                StringTable.Bitmap_StretchType_None,//2
                StringTable.Bitmap_StretchType_UniformToFill

            };
            _bmStretch.Options = options;
        }

        /// <summary>
        /// Returns an empty string for a static source. For a dynamic one it emits a script holding
        /// the object Images&lt;Name&gt;, which maps each expression value to an image URL, and the
        /// function changeImage&lt;Name&gt;, which applies that map to the img element.
        /// </summary>
        public override string HTMLHeadDyn
        {
            get
            {
                string res = "";

                if (!this.Source.IsDynamic.Value)
                    return res;

                res = "\n\t\t<script>\n";
                res += "\t\t\tvar Images" + this.Name.Text + " = new Object();\n";

                var ParentFolder = base.ParentDocument.WebRelativePath;

                using (var ie = this.Source.DynamicSource.DynamicImage.GetEnumerator())
                {
                    while (ie.MoveNext())
                    {
                        var dynimage = ie.Current;

                        string transparentImage = "htmlImages/TransparentImage.png";
                        string dynamicValue = dynimage.Value;
                        double exprValue = 0;

                        // Whole numbers written with a decimal part lose it, using the current
                        // culture's separator. With "," as separator, "3,0" becomes "3", while
                        // "2,5" stays as it is because its fraction is not zero.
                        if (dynamicValue.Contains(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) && double.TryParse(dynimage.Value, out exprValue))
                        {
                            string[] Index = dynamicValue.Split(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
                            int IndexCounter = -1;

                            if (int.TryParse(Index[1], out IndexCounter) && IndexCounter == 0)
                            {
                                dynamicValue = Index[0];
                            }
                        }

                        // Boolean texts are stored as "1" and "0", so the keys line up with the
                        // numeric values the script produces at run time.
                        if (dynamicValue.ToUpper() == "TRUE")
                        {
                            dynamicValue = "1";
                        }
                        else if (dynamicValue.ToUpper() == "FALSE")
                        {
                            dynamicValue = "0";
                        }

                        // An entry without an image points to the transparent placeholder under
                        // the document's web folder. Otherwise the image path is converted and its
                        // separators are turned into forward slashes.
                        if (dynimage.Image != "")
                        {
                            string imagePath = Paths.ConverterImageWebPath(Paths.ImagesPath + dynimage.Image);

                            res += String.Format("\t\t\tImages" + this.Name.Text + "['{0}'] = \"{1}\";\n", dynamicValue, ParentFolder + imagePath.Replace(Path.DirectorySeparatorChar, '/'));
                        }
                        else
                        {
                            res += String.Format("\t\t\tImages" + this.Name.Text + "['{0}'] = \"{1}\";\n", dynamicValue, ParentFolder + transparentImage);
                        }
                    }
                }

                // The emitted function normalizes the incoming value. Undefined or null becomes
                // "_default_", numeric text is parsed as a number, and "true" or "false" become 1
                // or 0.
                res += "\n\t\t\tfunction changeImage" + this.Name.Text + "(value)\n\t\t\t{\n";
                res += "\t\t\t\tif(value == undefined || value == null)\n";
                res += "\t\t\t\t\tvalue = \"_default_\";\n";
                res += "\t\t\t\telse if(!isNaN(value) && value != true && value != false)\n";
                res += "\t\t\t\t\tvalue = parseFloat(value);\n";
                res += "\t\t\t\telse if(value.toString().toLowerCase() === 'true')\n";
                res += "\t\t\t\t\tvalue = 1;\n";
                res += "\t\t\t\telse if(value.toString().toLowerCase() === 'false')\n";
                res += "\t\t\t\t\tvalue = 0;\n\n";
                res += "\t\t\t\tvar found = false;\n";

                // Lookup order: the exact key first. Then truthy values fall back to the key 1 or
                // 'true', and false, 0 or QualityNotGoodValue fall back to the key 0 or 'false'.
                // Anything still unmatched uses the '_default_' entry.
                res += "\t\t\t\tif (value in Images" + this.Name.Text + ") {\n";
                res += "\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "[value]);\n";
                res += "\t\t\t\t\tfound = true;\n";
                res += "\t\t\t\t}\n";

                res += "\t\t\t\telse if (value.toString().toLowerCase() == \"true\" || value == 1) {\n";
                res += "\t\t\t\t\tif(Images" + this.Name.Text + "[1] != undefined) {\n";
                res += "\t\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "[1]);\n";
                res += "\t\t\t\t\t\tfound = true;\n";
                res += "\t\t\t\t\t}\n";
                res += "\t\t\t\t\telse if(Images" + this.Name.Text + "['true'] != undefined) {\n";
                res += "\t\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "['true']);\n";
                res += "\t\t\t\t\t\tfound = true;\n";
                res += "\t\t\t\t\t}\n\t\t\t\t}\n";

                res += "\t\t\t\telse if (value.toString().toLowerCase() == \"false\" || value == 0 || value == QualityNotGoodValue) {\n";
                res += "\t\t\t\t\tif(Images" + this.Name.Text + "[0] != undefined) {\n";
                res += "\t\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "[0]);\n";
                res += "\t\t\t\t\t\t\tfound = true;\n";
                res += "\t\t\t\t\t}\n";
                res += "\t\t\t\t\telse if(Images" + this.Name.Text + "['false'] != undefined) {\n";
                res += "\t\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "['false']);\n";
                res += "\t\t\t\t\t\t\tfound = true;\n";
                res += "\t\t\t\t\t}\n\t\t\t\t}\n";

                res += "\t\t\t\tif(!found)";
                res += "\n\t\t\t\t\t$('#" + this.Name.Text + "').attr('src' , Images" + this.Name.Text + "['_default_']);\n";
                res += "\t\t\t};\n";

                // Uses jQuery to bind a change handler on the element whose id is the object name,
                // passing the element's value to changeImage.
                res += "\n\t\t\t\t\t$(function () { \n\t$('#" + this.Name.Text + "').change(function(){\n\t\t changeImage" + this.Name.Text + "(document.getElementById('" + this.Name.Text + "').value );\n\t\t});\n\t});";
                res += "\t\t</script>\n";

                return res;
            }
        }

        /// <summary>
        /// Emits the inline CSS for the img tag. Stretch index 0 gives object-fit fill, 1 contain,
        /// 2 none and 3 cover, matching Transform; any other index leaves object-fit empty. Top and
        /// left are truncated by the int cast, while width and height are rounded, so a width of
        /// 120.6 becomes 121 and a top of 10.9 becomes 10.
        /// </summary>
        public override string GetStyle
        {
            get
            {
                string style="";

                if (Stretch.SelectedIndex == 0)
                {
                    style = "fill";
                }

                else if (Stretch.SelectedIndex == 3)
                {
                    style = "cover";
                }else
                if (Stretch.SelectedIndex == 2)
                {
                    style = "none";
                }
                else if (Stretch.SelectedIndex == 1)
                {
                    style = "contain";
                }

                return string.Format("style=\"object-fit:"+ style + "; object-position: 0px 0; position:absolute; top:{0}px; left:{1}px; width:{2}px; height:{3}px; z-index:{4};\"",
                ((int)this.Location.Top.Value.Value).ToString().Replace(",", "."),
                ((int)this.Location.Left.Value.Value).ToString().Replace(",", "."),
                ((int)Math.Round((decimal)this.Size.Width.Value.Value, 0)).ToString().Replace(",", "."),
                ((int)Math.Round((decimal)this.Size.Height.Value.Value, 0)).ToString().Replace(",", "."), this.ZIndex);
            }
        }

        /// <summary>
        /// Builds the img tag. Its src is the first dynamic image or the static file, and the
        /// transparent placeholder stands in when either is empty. The tag also carries the action
        /// class, the tooltip as title, the inline style, and a disabled flag when IsEnabled
        /// evaluates to false.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                string imagesource, ignorestyle, tooltip, disabled;
                string path = ParentDocument.WebRelativePath;
                string res = "";

                if (!IsEnabled.ExpressionBool)
                    disabled = " disabled ";
                else
                    disabled = "";

                imagesource = string.Empty;

                if(string.IsNullOrEmpty(HTMLActionClass()))
                    ignorestyle = "";
                else
                    ignorestyle = " class=\"" + HTMLActionClass() + "\" ";

                // This branch tests DynamicSource.IsDynamic, while HTMLHeadDyn and HTMLLogics test
                // Source.IsDynamic.Value.
                if (this.Source.DynamicSource.IsDynamic)
                {
                    if (this.Source.DynamicSource.DynamicImage == null)
                    {
                        imagesource = "htmlImages\\TransparentImage.png";
                    }
                    else if (Source.DynamicSource.DynamicImage.Count == 0)
                    {
                        imagesource = "htmlImages\\TransparentImage.png";
                    }
                    else
                    {
                        if (this.Source.DynamicSource.DynamicImage.First().Image.ToString() == string.Empty)
                            imagesource = "htmlImages\\TransparentImage.png";
                        else
                        {
                            imagesource = Paths.ConverterImageWebPath(Paths.ConverterImageWebPath(Paths.ImagesPath + this.Source.DynamicSource.DynamicImage.First().Image));
                        }
                    }
                }
                else
                {
                    if (this.Source.SrcFile.SourceFile == null)
                        imagesource = "htmlImages\\TransparentImage.png";
                    else if (this.Source.SrcFile.SourceFile.ToString() == string.Empty)
                        imagesource = "htmlImages\\TransparentImage.png";
                    else
                    {
                        imagesource = Paths.ConverterImageWebPath(this.Source.SrcFile.Path);
                    }
                }

                // GIFs are replaced by a still sibling file: "anim.gif" becomes "anim_paused.png".
                if (imagesource.ToLower().EndsWith(".gif"))
                {
                    imagesource = imagesource.Remove(imagesource.Length - 4) + "_paused.png";
                }

                tooltip = GetTooltipValue();
                if (tooltip == null)
                    tooltip = "";
                // Single quotes are escaped because the title attribute is written in single
                // quotes; an unescaped quote would end the attribute early.
                tooltip = tooltip.Replace("'", "&#39;");

                res += "\n\t\t\t<img " + ignorestyle + "src=\"" + path + imagesource + "\" id='" + Name.Text + "' title='" + tooltip + "'" + GetStyle + disabled + " decoding='async'>\n";

                return res;
            }

        }

        /// <summary>
        /// Adds a document-ready block to the base logic. That block may start an autoplay GIF,
        /// apply the visibility setting, and call changeImage with the source expression so the
        /// first image matches the current value.
        /// </summary>
        public override string HTMLLogics
        {
            get
            {
                string res, param, expr, checkVisibility, visibleExpr;

                res = base.HTMLLogics;
                param = "";

                expr = this.Source.DynamicSource.DynamicExpression.Expression;

                // A trailing ";" is cut so the expression can be used as a call argument.
                if (!string.IsNullOrEmpty(expr) && expr.Trim().EndsWith(";"))
                {
                    expr = expr.Substring(0, expr.LastIndexOf(";"));
                }

                // Expressions starting with "@" or "#" are translated to JavaScript by the parent
                // document. Other text that parses as neither int, double nor float is quoted as a
                // string, so "Alarm" becomes "\"Alarm\"" while "12" stays a number.
                if (expr.Trim().StartsWith("@") || expr.Trim().StartsWith("#"))
                {
                    expr = ParentDocument.Parse(expr, out expr, false, false).TrimEnd('\n');
                }
                else
                {
                    int intValue;
                    double doubleValue;
                    float floatValue;

                    if (!int.TryParse(expr, out intValue) && !double.TryParse(expr, out doubleValue) && !float.TryParse(expr, out floatValue))
                    {
                        expr = "\"" + expr + "\"";
                    }
                }

                if (this.Source.IsDynamic.Value && this.Source.DynamicSource != null && this.Source.DynamicSource.DynamicExpression != null)
                    checkVisibility = " changeImage" + Name.Text + "(" + expr + "); ";
                else
                    checkVisibility = "";

                // A visibility index of 1 hides the element outright. Index 2 parses the
                // visibility expression, minus one trailing ";", together with its tag calls.
                // Index 0 adds nothing.
                if (this.IsVisible.IndexComboBox == 1)
                {
                    param = Name.Text + ".set_IsVisible(false);";
                }
                else if (this.IsVisible.IndexComboBox == 2)
                {
                    string errors;
                    List<string> tags;

                    visibleExpr = this.IsVisible.Expression.TrimEnd();
                    if (visibleExpr.TrimEnd().EndsWith(";"))
                    {
                        visibleExpr = visibleExpr.Remove(visibleExpr.Length - 1, 1);
                    }

                    visibleExpr = ParentDocument.ParseWithScreenTagCalls(visibleExpr, out errors, out tags, false, false, true).TrimEnd('\n');
                    param = Name.Text + ".set_IsVisible(" + visibleExpr + ");";
                }

                // Only one ready block is written. It is the first that applies: an autoplay GIF
                // that exists on disk, then a non-default visibility, then a plain dynamic image.
                // When none applies, nothing is added.
                if (this.Source.SrcFile.Path.ToLower().EndsWith(".gif") && File.Exists(this.Source.SrcFile.Path) && this.GIFAutoPlay.Value)
                {
                    res = res + "\t$(document).ready(function()\n\t{\n\t\t" + Name.Text + ".Play(); " + param + checkVisibility + "\n\t});\n";
                }
                else if (this.IsVisible.IndexComboBox != 0)
                {
                    res = res + "\t$(document).ready(function()\n\t{\n\t\t" + param + checkVisibility + "\n\t});\n";
                }
                else if (this.Source.IsDynamic.Value && this.Source.DynamicSource != null && this.Source.DynamicSource.DynamicExpression != null)
                {
                    res = res + "\t$(document).ready(function() {" + checkVisibility + " });";
                }

                return res;
            }
        }

        /// <summary>
        /// Adds live-update code for a dynamic source. It runs only when parsing "var a =
        /// &lt;expr&gt;;" reports tags in sExpr. The tooltip code that follows is added either way.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                string exprString, fieldName, binder, sExpr, jsCode, functionName, res;

                exprString = "";

                binder = "var a = " + this.Source.DynamicSource.DynamicExpression.Expression + ";";
                res = base.HTMLExpressions;
                binder = ParentDocument.Parse(binder, out sExpr, false, false).TrimEnd('\n');

                if (sExpr != string.Empty)
                {
                    // With no LogicalExpr yet, the container is set to this before LogicalExpr's
                    // FunctionName is read below.
                    if (this.Source.DynamicSource.DynamicExpression.LogicalExpr == null)
                    {
                        this.Source.DynamicSource.DynamicExpression.Container = this;
                    }

                    jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(((Kernel.Logic.ILogicalUnit)this.Source.DynamicSource.DynamicExpression.LogicalExpr).FunctionName), false, null);
                    // Keeps only what follows the first "=". For example, "var a = Tag1 + 1;"
                    // becomes "Tag1 + 1" once the trailing ";", tabs, line breaks and spaces are
                    // stripped.
                    jsCode = jsCode.Substring(jsCode.IndexOf('=') + 1).Trim().TrimEnd(';', '\t', '\r', '\n', ' ');

                    fieldName = "Expr_" + Name.Text + "_Text";

                    exprString += "\t\t\tfunction " + fieldName + "()\n\t\t\t{\n";
                    exprString += "\t\t\t\tvar exprValue = " + jsCode + ";\n";
                    exprString += "\t\t\t\tif(exprValue !== undefined)\n";
                    exprString += "\t\t\t\t\tchangeImage" + Name.Text + "(";

                    // The name registered with AddExpressionToList joins the function name and the
                    // parsed tags with "$", for example Expr_<Name>_Text$<tags>.
                    functionName = fieldName + "$" + sExpr;

                    exprString += "exprValue.toString());\n";
                    exprString += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(functionName) + "');\n";

                    res += exprString;
                }

                // A tooltip driven by tags uses the shared tooltip code. A plain tooltip with
                // languages enabled sets the title once the page is ready.
                if (Tooltip.LogicalExpr != null)
                {
                    if (((Kernel.Logic.ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                    {
                        res += HTMLToolTipCode;
                    }
                    else if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                    {
                        res += "\n\t\t\t$(document).ready(function() {\n";
                        res += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        res += "\t\t\t});\n";
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// With languages enabled, writes a statement that sets the element's title from a
        /// non-empty tooltip that has no tag expression. The tooltip's logical expression is built
        /// first when it is still missing, since the tag test reads it.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                string res, fieldname;

                fieldname = Name.Text;
                res = "";

                if (LanguageHelper.IsLanguageEnabled)
                {
                    if (!String.IsNullOrEmpty(Tooltip.Expression))
                    {
                        if (Tooltip.LogicalExpr == null)
                        {
                            Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                        }

                        if (!((Kernel.Logic.ILogicalUnit)Tooltip.LogicalExpr).HasTagExpression)
                        {
                            res += "\t\t\t\tdocument.getElementById('" + fieldname + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                        }
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Key identifying this object type in generated output.
        /// </summary>
        public override string getIndex()
        {
            return "bitmap";
        }

        /// <summary>
        /// Repairs instances read from older or partial data. Missing members are recreated with
        /// the constructor defaults: Uniform stretch, autoplay on and a new repeat setting. The
        /// stretch options are refilled even when Stretch was read, and the GIF options are then
        /// enabled according to the path.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_source == null)
                _source = new GBitmapConfig();

            if (_bmStretch == null)
            {
                _bmStretch = new GPropCombo();
                InitBMStretch();
                _bmStretch.SelectedIndex = 1;
            }
            else
            {
                InitBMStretch();
            }

            if (_gifAutoPlay == null)
                _gifAutoPlay = new GPropBool() { Value = true };

            if (_gifRepeatBehavior == null)
                _gifRepeatBehavior = new GRepeatBehavior();

            CheckIsEnableGif();
        }

        /// <summary>
        /// The GIF settings are editable only for a non-empty static Path ending in ".gif", in any
        /// case, so "logo.GIF" enables them. A null SrcFile or an empty path disables them.
        /// </summary>
        public void CheckIsEnableGif()
        {
            bool isGif = this.Source.SrcFile != null && !string.IsNullOrEmpty(this.Source.SrcFile.Path) && this.Source.SrcFile.Path.ToLower().EndsWith(".gif");

            this.GIFAutoPlay.IsEnable = isGif;
            this.GIFRepeatBehavior.IsEnable = isGif;
        }

        public System.Windows.Controls.Image GetPreviewObject()
        {
            // Component is read and its value discarded before the Image field, which
            // CreateComponent fills, is returned.
            _ = this.Component;

            return _usrComponent;
        }

        /// <summary>
        /// An error in either the base object or the source configuration counts.
        /// </summary>
        public override bool HasError
        {
            get
            {
                if (base.HasError)
                    return true;

                return Source.HasError;
            }
        }

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            bool success = base.Validate(ref errors, fileName, filePath);

            // Combining with "&=" runs both validations, so all messages are collected, and the
            // result is false if either fails.
            success &= Source.Validate("", ref errors, "Source", Name.Text, fileName, "");

            return success;
        }

        /// <summary>
        /// Adds the compiled form of the dynamic source expression to the base list of
        /// C#-to-JavaScript objects, using the same "var a = &lt;expr&gt;;" wrapper as
        /// HTMLExpressions, so that HTMLExpressions can later look it up by function name.
        /// </summary>
        public override IList<WPFHelpers.Compilers.CsToJsObject> CsToJsObjectsList
        {
            get
            {
                var toRet = base.CsToJsObjectsList;

                var sExpr = "";

                string binder = "var a = " + Source.DynamicSource.DynamicExpression.Expression + ";";
                binder = ParentDocument.Parse(binder, out sExpr, false, false).TrimEnd('\n');

                if (!string.IsNullOrEmpty(sExpr))
                {
                    // An expression that reports tags but failed to compile logs a save message
                    // and marks the parent document as failed instead of adding an entry.
                    if (this.Source.DynamicSource.DynamicExpression.LogicalExpr == null && this.Source.DynamicSource.DynamicExpression.HasError)
                    {
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(
                            new Kernel.Exceptions.ExprNotExecutedExpection(
                                String.Format(StringTable.HTMLSave_ExprException, Name.Text, Source.DynamicSource.DynamicExpression.PropertyName, Source.DynamicSource.DynamicExpression.Error)), this.ParentDocument);
                        this.ParentDocument.HasError = true;
                    }
                    else
                        toRet.Add(new WPFHelpers.Compilers.CsToJsObject(GenerateCsToJsFunctionName(((Kernel.Logic.ILogicalUnit)this.Source.DynamicSource.DynamicExpression.LogicalExpr).FunctionName), binder, Source.DynamicSource.DynamicExpression.AssignValueToFirstTag, "void"));
                }

                return toRet;
            }
        }
    }
}
