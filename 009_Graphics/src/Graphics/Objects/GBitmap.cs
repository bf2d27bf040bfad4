/*
 * Represents a picture element on a page, shown in WPF as an Image inside a Grid and exported as
 * an HTML img tag with its own script. The picture comes either from a static file (SrcFile) or
 * from a dynamic value-to-image mapping (DynamicSource); IsDynamic chooses between them. In the
 * editor, Update builds the preview. At runtime, UpdateImageSourceAtRuntime loads the picture.
 * GIFs are handed to XamlAnimatedGif's AnimationBehavior, and RefreshAnimation with ShouldAnimate
 * decides whether they play or pause. Change events from the child properties are registered in
 * SetNotificationChange and handled in PrivateHandleEvent; at runtime they are first marshalled to
 * the dispatcher. CreateComponent must run before any image update, because those updates
 * dereference the Grid and the Image it creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using BitmapScripting;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using ImagesEditor;
using Kernel;
using Kernel.AppClient;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.Compilers;
using WPFHelpers.Controls;
using XamlAnimatedGif;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GBitmap")]
    [DataContract(Name = "GBitmap", Namespace = "Graphics.Objects")]
    public class GBitmap : AbstractGObjectWithActionRotatable, ICloneable, IDisposable
    {
        private readonly string _defaultValue;

        /// <summary>
        /// Serialized as "Source". It holds both the static file settings (SrcFile) and the dynamic
        /// mapping (DynamicSource), and its IsDynamic flag chooses which one every update path
        /// reads. Dispose sets it to null.
        /// </summary>
        [DataMember(Name = "Source")]
        private GBitmapConfig _source;

        /// <summary>
        /// The SelectedIndex here runs from 0 to 3. Fromint2Stretch maps it to a WPF Stretch and
        /// GetStyle maps it to a CSS object-fit, both using the same order as the labels in
        /// InitializeStretch.
        /// </summary>
        [DataMember(Name = "Stretch")]
        private GPropCombo _stretch;

        /// <summary>
        /// Supplies the AutoStart value for every GIF attachment and is also checked by
        /// ShouldAnimate. CheckIsEnableGif turns its IsEnable on only for .gif sources.
        /// </summary>
        [DataMember(Name = "GifAutoPlay")]
        private GPropBool _GifAutoPlay;
        /// <summary>
        /// Read the same way in every GIF path: IsInfinityLoop gives RepeatBehavior.Forever;
        /// otherwise IsDuration gives a time-based repeat from TimeSpanDuration; otherwise Count
        /// sets the number of iterations.
        /// </summary>
        [DataMember(Name="GifRepeatBehavior")]
        private GRepeatBehavior _GifRepeatBehavior;

        //temporary objects
        private Image _subItemComp;
        /// <summary>
        /// Wraps the Image and is the element CreateComponent returns. Its background is white
        /// while the blank placeholder shows and transparent once a real picture is loaded.
        /// </summary>
        private Grid _previewComponent;

        /// <summary>
        /// Initializes a new instance of the <see cref="GBitmap"/> class.
        /// </summary>
        [Browsable(false)]
        public GBitmap()
        {
            _defaultValue = Paths.AppendInstallPath("../Graphics/Icons/blankPicture.png");

            // DataContract deserialization does not run this constructor, so these defaults are
            // restored separately in OnDeserialized.
            _source = new GBitmapConfig();
            _stretch = new GPropCombo();
            _GifAutoPlay = new GPropBool { Value = true };
            _GifRepeatBehavior = new GRepeatBehavior();

            // Sets a new instance's size to 200 by 200 through the backing fields of Size.
            Size._Height = 200d;
            Size._Width = 200d;

            // An empty SourceFile means no picture is chosen. The editor preview then shows the
            // blank placeholder, while the runtime path clears the Image.Source.
            _source.SrcFile.SourceFile = "";
            // The option list must exist before SelectedIndex is set. Index 1 is the Uniform
            // label, so new bitmaps default to Uniform.
            InitializeStretch();
            _stretch.SelectedIndex = 1;
        }

        /// <summary>
        /// Assigns four localized labels. Their positions 0 to 3 must match the cases in
        /// Fromint2Stretch and GetStyle. It is called again after deserialization, so the labels
        /// always come from the current string table.
        /// </summary>
        private void InitializeStretch()
        {
            Stretch.Options = new List<string>
            {
                StringTable.Bitmap_StretchType_Fill,
                StringTable.Bitmap_StretchType_Uniform,
                StringTable.Bitmap_StretchType_None,
                StringTable.Bitmap_StretchType_UniformToFill
            };
        }

        #region Common propoties

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(2)]
        [AttributeDisplayName("DisplayName_Stretch")]
        [AttributeDescription("Description_Stretch")]
        [AttributeTooltip("PropertyGrid_Config_Stretch")]
        public GPropCombo Stretch
        {
            get => _stretch;
            set
            {
                // Reassigning the same instance is a no-op. A different instance is stored without
                // re-registering any change handlers.
                if (_stretch == value)
                {
                    return;
                }
                _stretch = value;
            }
        }

        #endregion

        //Cria o componente conforme o desenho do mesmo
        protected override FrameworkElement CreateComponent()
        {
            // After disposal no visual is built, and callers receive null.
            if (disposed)
            {
                return null;
            }

            // Both elements are built only once. Later calls return the same Grid, so the
            // IsVisibleChanged handler is attached a single time.
            if (_subItemComp == null)
            {
                //Image
                _subItemComp = new Image
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };

                // Preview Component
                _previewComponent = new Grid
                {
                    Background = Brushes.White
                };
                _previewComponent.Children.Add(_subItemComp);
                // A change in visibility (for example, a parent panel collapsing) re-runs the
                // play/pause decision for an attached GIF.
                _previewComponent.IsVisibleChanged += OnIsVisibleChanged;
            }

            return _previewComponent; //Grid
        }

        public override void LoadContainer()
        {
            // On the thread named "SaveHTMLThread", both the base container loading and the
            // expression link below are skipped.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
            {
                return;
            }

            base.LoadContainer();

            // Links the dynamic expression back to this element. CleanContainer undoes the link
            // after the base cleanup.
            _source.DynamicSource.DynamicExpression.Container = this;
        }
        public override void CleanContainer()
        {
            base.CleanContainer();
            _source.DynamicSource.DynamicExpression.Container = null;
        }

        /// <summary>
        /// Loads the component data.
        /// Updates the component with the properties
        /// </summary>
        protected override void LoadComponentData()
        {
            // The base viability check gates everything, including the image refresh and the
            // callback registration.
            if (!CheckViability())
            {
                return;
            }

            base.LoadComponentData();

            // A static source whose file no longer exists is cleared. Later previews then show the
            // blank placeholder, and the HTML export falls back to the transparent image.
            if (!_source.IsDynamic.Value && !Paths.Exists(_source.SrcFile.Path))
            {
                _source.SrcFile.SourceFile = "";
            }

            // At runtime the picture loads only once the element is subscribed. In the editor it
            // loads only while not subscribed, and the image-removal callback is registered as
            // well.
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

                // ImagesView calls the callback with an absolute path when an image is about to be
                // removed. The callback answers true only when that path is this element's static
                // file. DisposeImage and Dispose unregister it.
                ImagesView.RegisterPreviewRemoveImage(PreviewRemoveImageHandlerCallback);
            }
        }

        /// <summary>
        /// Método que é disparado sempre que uma imagem é removida .
        /// </summary>
        /// <param name="path">Image absolute path</param>
        /// <returns></returns>
        private bool PreviewRemoveImageHandlerCallback(string path) => _source.SrcFile.Path == path;
        #region Specific Properties

        [AttributeDisplayName("DisplayName_SrcFile")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(1)]
        [AttributeTooltip("PropertyGrid_Config_SourceFile")]
        [AttributeDescription("Description_SrcFile")]
        public GBitmapConfig Source
        {
            get => _source;
            set
            {
                _source = value;
            }
        }

        [AttributeDisplayName("DisplayName_GifAutoPlay")]
        [AttributeTooltip("PropertyGrid_Config_GIFAutoPlay")]
        [AttributeDescription("Description_GifAutoPlay")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(3)]
        public GPropBool GIFAutoPlay
        {
            get => _GifAutoPlay;
            set
            {
                _GifAutoPlay = value;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(4)]
        [AttributeDisplayName("DisplayName_GifRepeatBehavior")]
        [AttributeDescription("Description_GifRepeatBehavior")]
        [AttributeTooltip("PropertyGrid_Config_GIFRepeat Behavior")]
        public GRepeatBehavior GIFRepeatBehavior
        {
            get => _GifRepeatBehavior;
            set
            {
                _GifRepeatBehavior = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns 80 by 80, which differs from the 200 by 200 set on a new instance in the
        /// constructor.
        /// </summary>
        public override Size getDefaultSize() => new(80, 80);

        /// <summary>
        /// Link the javascript ImageComp object to the javascript object GBitmap 
        /// </summary>
        /// <returns></returns>
        public override Type getScriptWrapper() => typeof(IBitmap);

        /// <summary>
        /// Returns the javascript object of the bitmap
        /// </summary>
        /// <returns></returns>
        public override IAbstractGObject getScriptWrapperObject() => new BitmapScriptObject(this);

        [Browsable(false)]
        public override string NamePrefix => StringTable.GBitmap_NamePrefix;

        /// <summary>
        /// After the base clone, the four configuration objects are replaced with their own clones.
        /// Editing the copy's Source, Stretch or GIF settings then changes different objects from
        /// the original's.
        /// </summary>
        public override object Clone()
        {
            var clone = (GBitmap)base.Clone();
            clone.GIFAutoPlay = GIFAutoPlay.Clone() as GPropBool;
            clone.GIFRepeatBehavior = GIFRepeatBehavior.Clone() as GRepeatBehavior;

            clone.Source = Source.Clone() as GBitmapConfig;
            clone.Stretch = Stretch.Clone() as GPropCombo;

            return clone;
        }
        /// <summary>
        /// Routes to the runtime loader or, in the editor, to Update. A subscribed element in the
        /// editor is left unchanged.
        /// </summary>
        public void UpdatePreview()
        {
            if (Program.IsRuntime)
            {
                UpdateImageSourceAtRuntime();
            }
            else if (!IsSubscribed)
            {
                Update();
            }
        }

        /// <summary>
        /// Builds the editor preview. In dynamic mode, GetImage returns a bitmap and sets
        /// isDefault. A null bitmap or one without a UriSource shows the placeholder. A non-default
        /// bitmap is assigned directly. A default one is given to AnimationBehavior by its URI. In
        /// static mode, non-GIF files load as frozen bitmaps and GIFs are attached by URI.
        /// </summary>
        private void Update()
        {
            try
            {
                if (_source.IsDynamic.Value)
                {
                    var isDefault = false;
                    var imgBitmapImage = _source.DynamicSource.GetImage(ref isDefault);
                    if (imgBitmapImage == null || imgBitmapImage.UriSource == null)
                    {
                        InitializeBlankImage();
                    }
                    else
                    {
                        _previewComponent.Background = Brushes.Transparent; //O preview não colocar o Background da página resumida, assim será visível conforme na página em execução
                        _subItemComp.Stretch = Fromint2Stretch(Stretch.SelectedIndex);

                        if (!isDefault)
                        {
                            // Detaches any GIF URI that AnimationBehavior attached earlier, so it
                            // no longer drives this Image once the plain bitmap is assigned.
                            AnimationBehavior.SetSourceUri(_subItemComp, null);
                            _subItemComp.Source = imgBitmapImage;
                        }
                        else
                        {
                            // A stream left by the runtime path is detached before the URI is set,
                            // so only one GIF source stays attached.
                            if (AnimationBehavior.GetSourceStream(_subItemComp) != null)
                            {
                                AnimationBehavior.SetSourceStream(_subItemComp, null);
                            }
                            AnimationBehavior.SetSourceUri(_subItemComp, imgBitmapImage.UriSource);

                            AnimationBehavior.SetAutoStart(_subItemComp, _GifAutoPlay.Value);

                            // Example: with IsInfinityLoop false, IsDuration false and Count 3,
                            // the GIF plays three times and stops.
                            AnimationBehavior.SetRepeatBehavior(_subItemComp, _GifRepeatBehavior.IsInfinityLoop ? RepeatBehavior.Forever : _GifRepeatBehavior.IsDuration ? new RepeatBehavior(_GifRepeatBehavior.TimeSpanDuration) : new RepeatBehavior(_GifRepeatBehavior.Count));
                        }
                    }
                }
                else // Source File
                {
                    //if user selected a blank picture, we need to show the png file path for the preview
                    if (string.IsNullOrEmpty(_source.SrcFile.SourceFile))
                    {
                        InitializeBlankImage();
                    }
                    else if (File.Exists(_source.SrcFile.Path))
                    {
                        // new Uri requires an absolute path here. A relative or malformed Path
                        // throws, and the catch below then clears the image and logs it.
                        var sourceUri = new Uri(_source.SrcFile.Path);

                        _previewComponent.Background = Brushes.Transparent; //O preview não colocar o Background da página resumida, assim será visível conforme na página em execução
                        _subItemComp.Stretch = Fromint2Stretch(Stretch.SelectedIndex);

                        // The extension test is case-insensitive, so "Logo.GIF" also takes the
                        // animated branch.
                        if (!_source.SrcFile.Path.ToLower().EndsWith(".gif"))
                        {
                            var bmpImage = new BitmapImage();
                            bmpImage.BeginInit();
                            // OnLoad decodes the whole file during EndInit, so no file handle
                            // stays open afterwards. Freeze makes the bitmap immutable and usable
                            // from other threads.
                            bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                            bmpImage.UriSource = sourceUri;
                            bmpImage.EndInit();
                            bmpImage.Freeze();
                            _subItemComp.Source = bmpImage;
                        }
                        else
                        {
                            if (AnimationBehavior.GetSourceStream(_subItemComp) != null)
                            {
                                AnimationBehavior.SetSourceStream(_subItemComp, null);
                            }
                            AnimationBehavior.SetSourceUri(_subItemComp, sourceUri);
                            AnimationBehavior.SetAutoStart(_subItemComp, _GifAutoPlay.Value);

                            AnimationBehavior.SetRepeatBehavior(_subItemComp, _GifRepeatBehavior.IsInfinityLoop ? RepeatBehavior.Forever : _GifRepeatBehavior.IsDuration ? new RepeatBehavior(_GifRepeatBehavior.TimeSpanDuration) : new RepeatBehavior(_GifRepeatBehavior.Count));
                        }
                    }
                    else
                    {
                        // A non-empty SourceFile whose Path does not exist on disk also gets the
                        // placeholder.
                        InitializeBlankImage();
                    }
                }
            }
            catch
            {
                // Any failure while loading blanks the Image and logs a warning with the element
                // name and configured file name. Nothing is rethrown.
                _subItemComp.Source = null;

                var errorMessage = string.Format(StringTable.Image_SourceNotFound, Name.Text, _source.SrcFile.SourceFile);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, errorMessage);
            }
        }

        /// <summary>
        /// The white background marks the placeholder state. The picture comes from a packed
        /// resource of the Graphics assembly rather than from the install folder.
        /// </summary>
        private void InitializeBlankImage()
        {
            _previewComponent.Background = Brushes.White;

            _subItemComp.Stretch = Fromint2Stretch(Stretch.SelectedIndex);

            var blankBitmap = new BitmapImage();
            blankBitmap.BeginInit();
            blankBitmap.CacheOption = BitmapCacheOption.OnLoad;
            blankBitmap.UriSource = WPFHelpers.Res.GetBmpPackedImageUri("/Icons/blankPicture.png", "Graphics");
            blankBitmap.EndInit();
            blankBitmap.Freeze();
            _subItemComp.Source = blankBitmap;
        }

        /// <summary>
        /// Updates component for runtime
        /// </summary>
        protected void UpdateImageSourceAtRuntime()
        {
            try
            {
                // In dynamic mode the background is always transparent. A null bitmap clears
                // Source, but the default-image test below still runs.
                if (_source.IsDynamic.Value)
                {
                    var isDefaultImage = false;
                    var imgBitmapImage = _source.DynamicSource.GetImage(ref isDefaultImage);

                    _previewComponent.Background = Brushes.Transparent;

                    if (imgBitmapImage != null)
                    {
                        _subItemComp.Stretch = Fromint2Stretch(Stretch.SelectedIndex);
                    }
                    else
                    {
                        _subItemComp.Source = null;
                    }

                    // A default image is attached through its StreamSource, because
                    // AnimationBehavior animates GIFs from a stream. RefreshAnimation then decides
                    // whether it plays.
                    if (isDefaultImage)
                    {
                        AnimationBehavior.SetSourceStream(_subItemComp, imgBitmapImage.StreamSource);
                        AnimationBehavior.SetAutoStart(_subItemComp, _GifAutoPlay.Value);

                        AnimationBehavior.SetRepeatBehavior(_subItemComp, _GifRepeatBehavior.IsInfinityLoop ? RepeatBehavior.Forever : _GifRepeatBehavior.IsDuration ? new RepeatBehavior(_GifRepeatBehavior.TimeSpanDuration) : new RepeatBehavior(_GifRepeatBehavior.Count));

                        RefreshAnimation();
                    }
                    else
                    {
                        // A mapped, non-default image is shown as a plain bitmap once any attached
                        // GIF stream is detached.
                        AnimationBehavior.SetSourceStream(_subItemComp, null);
                        _subItemComp.Source = imgBitmapImage;
                    }

                    // Returning here keeps the static-file code below from overwriting the dynamic
                    // result.
                    return;
                }

                var bmpImage = new BitmapImage();
                _previewComponent.Background = Brushes.Transparent; //O preview não colocar o Background da página resumida, assim será visível conforme na página em execução

                // Unlike the editor preview, runtime shows nothing at all, not the placeholder,
                // when no file is configured.
                if (string.IsNullOrEmpty(_source.SrcFile.SourceFile))
                {
                    _subItemComp.Source = null;
                    return;
                }

                _subItemComp.Stretch = Fromint2Stretch(Stretch.SelectedIndex);

                //To receive a gif as a ImageSource, it is not possible to use the image as Stream Source, the only way is using the animation behavior
                if (_source.SrcFile.Path.ToLower().EndsWith(".gif"))
                {
                    // The GIF file stream is handed to AnimationBehavior and is not disposed here,
                    // because the animation reads from it.
                    AnimationBehavior.SetSourceStream(_subItemComp, Paths.GetStream(_source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, false));
                    AnimationBehavior.SetAutoStart(_subItemComp, _GifAutoPlay.Value);

                    AnimationBehavior.SetRepeatBehavior(_subItemComp, _GifRepeatBehavior.IsInfinityLoop ? RepeatBehavior.Forever : _GifRepeatBehavior.IsDuration ? new RepeatBehavior(_GifRepeatBehavior.TimeSpanDuration) : new RepeatBehavior(_GifRepeatBehavior.Count));

                    RefreshAnimation();
                    // Returning here skips the BitmapImage code, which is only for still images.
                    return;
                }

                // If the existence check below fails, this bitmap is discarded without EndInit and
                // never reaches the Image.
                bmpImage.BeginInit();

                // A missing file at runtime clears the Image and logs through RuntimeLogger, not
                // through the editor Logger.
                if (!Paths.Exists(_source.SrcFile.Path))
                {
                    _subItemComp.Source = null;

                    var notFoundMessage = string.Format(StringTable.Image_SourceNotFound, Name.Text, _source.SrcFile.SourceFile);
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Graphics, notFoundMessage);
                    return;
                }

                // OnLoad decodes during EndInit. IgnoreImageCache bypasses WPF's cache for the
                // URI, so Reload picks up a file that was replaced at the same path.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                // In the remote viewer the URI is built from RemoteImagesPath and the bare
                // SourceFile name, and no stream is opened. Otherwise both the local URI and a
                // stream on the file are set.
                if (Program.IsRemoteViewer)
                {
                    bmpImage.UriSource = new Uri(System.IO.Path.Combine(Paths.RemoteImagesPath, _source.SrcFile.SourceFile));
                }
                else
                {
                    bmpImage.UriSource = new Uri(_source.SrcFile.Path);
                    bmpImage.StreamSource = Paths.GetStream(_source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                }

                bmpImage.EndInit();

                // With OnLoad the pixels were already read during EndInit, so the stream can be
                // disposed now. Under Program.IsRemote it is left open.
                if (!Program.IsRemote)
                {
                    bmpImage.StreamSource.Dispose();
                }

                bmpImage.Freeze();
                _subItemComp.Source = bmpImage;
            }
            catch
            {
                // Any load failure leaves the Image empty and logs a runtime warning instead of
                // propagating.
                _subItemComp.Source = null;

                var errorMessage = string.Format(StringTable.Image_SourceNotFound, Name.Text, _source.SrcFile.SourceFile);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Graphics, errorMessage);
            }
        }

        /// <summary>
        /// Works only at runtime and only when AnimationBehavior has created an animator, which
        /// happens only for an attached GIF. A finished animation is rewound first. Unlike
        /// RefreshAnimation, Play does not consult ShouldAnimate, so it plays even when auto-play
        /// is off.
        /// </summary>
        public void Play()
        {
            if (_subItemComp != null && Program.IsRuntime)
            {
                var animator = AnimationBehavior.GetAnimator(_subItemComp);

                if (animator != null)
                {
                    if (animator.IsComplete)
                    {
                        animator.Rewind();
                    }

                    if (animator.IsPaused)
                    {
                        animator.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Pauses a running GIF animation at runtime. Calling it when nothing is animating, or
        /// outside runtime, does nothing.
        /// </summary>
        public void Pause()
        {
            if (_subItemComp != null && Program.IsRuntime)
            {
                var animator = AnimationBehavior.GetAnimator(_subItemComp);

                if (animator != null && !animator.IsPaused)
                {
                    animator.Pause();
                }
            }
        }

        /// <summary>
        /// Reopens the static GIF file as a new stream, reapplies auto-start and repeat settings,
        /// and rewinds. It then plays or pauses according to ShouldAnimate. The queued
        /// RefreshAnimation checks the decision again once the dispatcher reaches Loaded priority.
        /// Non-GIF paths and editor mode return immediately.
        /// </summary>
        public void Restart()
        {
            if (_subItemComp == null)
            {
                return;
            }

            if (!_source.SrcFile.Path.ToLower().EndsWith(".gif") || !Program.IsRuntime)
            {
                return;
            }

            AnimationBehavior.SetSourceStream(_subItemComp, Paths.GetStream(_source.SrcFile.Path, FileMode.Open, FileAccess.Read, true, false));
            AnimationBehavior.SetAutoStart(_subItemComp, _GifAutoPlay.Value);

            AnimationBehavior.SetRepeatBehavior(_subItemComp, _GifRepeatBehavior.IsInfinityLoop ? RepeatBehavior.Forever : _GifRepeatBehavior.IsDuration ? new RepeatBehavior(_GifRepeatBehavior.TimeSpanDuration) : new RepeatBehavior(_GifRepeatBehavior.Count));

            // If no animator is available at this point, only the queued RefreshAnimation below
            // can start or pause the animation.
            var animator = AnimationBehavior.GetAnimator(_subItemComp);

            if (animator != null)
            {
                animator.Rewind();

                if (ShouldAnimate())
                {
                    animator.Play();
                }
                else if (!animator.IsPaused)
                {
                    animator.Pause();
                }
            }

            RefreshAnimation();
        }

        /// <summary>
        /// Calls the runtime loader directly rather than UpdatePreview, so it reloads even for an
        /// unsubscribed element. It only needs CreateComponent to have run.
        /// </summary>
        public void Reload()
        {
            if (_subItemComp != null)
            {
                UpdateImageSourceAtRuntime();
            }
        }

        // Update the current state of the GBitmap.
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Outside the runtime the event is handled directly
            if (!Program.IsRuntime)
            {
                // In the editor the change is handled synchronously on the calling thread.
                PrivateHandleEvent(obj, e);
                return;
            }

            // At runtime, a change that arrives before any dispatcher is known is dropped.
            var dp = DispatcherObject;
            if (dp == null)
            {
                return;
            }

            // Changing an ui element on other thread, we need to call the dispatcher to do it for us on the main thread. 
            // BeginInvoke is asynchronous, which means, even if we are another thread, the invocation will execute later
            dp.BeginInvoke(new Action(() => PrivateHandleEvent(obj, e)));
        }

        /// <summary>
        /// Nothing is done until the base component exists. A SelectedIndex change from any sender
        /// refreshes the stretch and raises "Stretch". Processing then continues into the sender
        /// checks below, so a Stretch combo also reaches the base handler in the final branch.
        /// </summary>
        private void PrivateHandleEvent(object obj, PropertyChangedEventArgs e)
        {
            if (_component == null)
            {
                return;
            }

            // Changes named "IsCommonPropertyEqual" are ignored entirely.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (e.PropertyName == "SelectedIndex")
            {
                UpdatePreview();
                SetChanged("Stretch");
            }

            // A change anywhere in the source refreshes the picture, raises "Source", and
            // recomputes whether the GIF options are enabled, since the file type may have
            // changed.
            if (ReferenceEquals(obj, _source))
            {
                UpdatePreview();
                SetChanged("Source");
                CheckIsEnableGif();
            }
            else if (ReferenceEquals(obj, _GifAutoPlay))
            {
                // IsEnable is toggled by CheckIsEnableGif. Returning here keeps those toggles from
                // causing another preview update.
                if (e.PropertyName == "IsEnable")
                {
                    return;
                }

                UpdatePreview();
                SetChanged("GIFAutoPlay");
                RefreshAnimation();
            }
            else if (ReferenceEquals(obj, _GifRepeatBehavior))
            {
                if (e.PropertyName == "IsEnable")
                {
                    return;
                }

                UpdatePreview();
                SetChanged("GIFRepeatBehavior");
            }
            else
            {
                // Checks whether the sender is the visibility property before the base handler
                // runs. A visibility change then re-evaluates playback, so a hidden GIF pauses and
                // a shown one resumes.
                var isVisibleChanged = ReferenceEquals(obj, IsVisible);
                base.ProcessPropertyChanged(obj, e);

                if (isVisibleChanged)
                {
                    RefreshAnimation();
                }
            }
        }

        /// <summary>
        /// Raises "changing" notifications under their own names: "BMStretch" for stretch, "BM"
        /// plus the inner property name for source parts, and the GIF property names for the two
        /// GIF settings.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                // The preview is also refreshed on the changing notification, before the new index
                // is committed.
                UpdatePreview();
                SetChanging("BMStretch");
            }
            else if (ReferenceEquals(obj, _source))
            {
                SetChanging("BM" + e.PropertyName);
            }
            else if (ReferenceEquals(obj, _GifAutoPlay))
            {
                SetChanging("GIFAutoPlay");
            }
            else if (ReferenceEquals(obj, _GifRepeatBehavior))
            {
                SetChanging("GIFRepeatBehavior");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }

        /// <summary>
        /// For a static source, the file is reset to the configured InitialValue. Dynamic sources
        /// keep their current state.
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (!_source.IsDynamic.Value)
            {
                _source.SrcFile.SourceFile = _source.InitialValue;
            }
        }

        public override void Subscribe(Kernel.Engine.IEngine e, bool activate)
        {
            base.Subscribe(e, activate);
        }
        /// <summary>
        /// Once the base cache functions start, a GIF resumes or stays paused according to
        /// ShouldAnimate.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            RefreshAnimation();
        }

        public override void PauseCacheFunctions()
        {
            base.PauseCacheFunctions();
            // Pausing the cache functions also pauses any running GIF.
            Pause();
        }

        private void OnIsVisibleChanged(object s, DependencyPropertyChangedEventArgs e) => RefreshAnimation();

        /// <summary>
        /// At runtime with a dispatcher, the check is queued at Loaded priority, so it runs after
        /// pending layout and visibility updates have been processed. Without a dispatcher it runs
        /// immediately.
        /// </summary>
        private void RefreshAnimation()
        {
            if (!Program.IsRuntime || _subItemComp == null || disposed)
            {
                return;
            }

            if (DispatcherObject != null)
            {
                DispatcherObject.BeginInvoke(new Action(RefreshAnimationCore), System.Windows.Threading.DispatcherPriority.Loaded);
                return;
            }

            RefreshAnimationCore();
        }

        //Complete Async Update
        private void RefreshAnimationCore()
        {
            // The guards are repeated because a queued call can run after the element was disposed
            // or the Image was released.
            if (!Program.IsRuntime || _subItemComp == null || disposed)
            {
                return;
            }

            var animator = AnimationBehavior.GetAnimator(_subItemComp);
            if (animator == null)
            {
                return;
            }

            // When the GIF should animate, a finished animation is rewound and a paused one
            // resumed. Otherwise a running one is paused.
            if (ShouldAnimate())
            {
                if (animator.IsComplete)
                {
                    animator.Rewind();
                }

                if (animator.IsPaused)
                {
                    animator.Play();
                }
            }
            else if (!animator.IsPaused)
            {
                animator.Pause();
            }
        }

        /// <summary>
        /// All of these must hold: runtime mode, auto-play on, the component both set to Visible
        /// and actually visible (IsVisible also reflects its parents), and the IsVisible expression
        /// true. Example: auto-play on, Visibility Visible, but a collapsed parent gives IsVisible
        /// false, so the result is false. With no IsVisible property, true is assumed.
        /// </summary>
        private bool ShouldAnimate()
        {
            if (!Program.IsRuntime || _GifAutoPlay == null || !_GifAutoPlay.Value)
            {
                return false;
            }

            if (_component != null && (_component.Visibility != Visibility.Visible || !_component.IsVisible))
            {
                return false;
            }

            return IsVisible != null ? IsVisible.ExpressionBool : true;
        }

        /// <summary>
        /// Wires the child properties to this element's handlers. Source change handlers are
        /// skipped while the application is being validated. Source changing handlers and the
        /// expression accept event are used only in the editor for unsubscribed elements; otherwise
        /// the accept event is unregistered. Always returns true.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            _source.SetNotificationChange();

            Stretch.RegisterOnPropertyChanged(ProcessPropertyChanged);
            GIFAutoPlay.RegisterOnPropertyChanged(ProcessPropertyChanged);
            GIFRepeatBehavior.RegisterOnPropertyChanged(ProcessPropertyChanged);

            if (!LogicalCompiler.ValidatingApplication)
            {
                Source.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            if (!IsSubscribed && !Program.IsRuntime)
            {
                if (!LogicalCompiler.ValidatingApplication)
                {
                    Source.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                Source.DynamicSource.DynamicExpression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                Source.DynamicSource.DynamicExpression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            Stretch.RegisterOnPropertyChanging(ProcessPropertyChanging);
            GIFAutoPlay.RegisterOnPropertyChanging(ProcessPropertyChanging);
            GIFRepeatBehavior.RegisterOnPropertyChanging(ProcessPropertyChanging);

            return true;
        }

        /// <summary>
        /// Only dynamic sources produce head script. It emits a JavaScript object named Images plus
        /// the element name, mapping each mapped value to an image web path, and a matching
        /// changeImage function.
        /// </summary>
        public override string HTMLHeadDyn
        {
            get
            {
                var snippet = "";

                if (!Source.IsDynamic.Value)
                {
                    return snippet;
                }

                snippet = "\n\t\t<script>\n";
                snippet += "\t\t\tvar Images" + Name.Text + " = new Object();\n";

                var relativePath = ParentDocument.WebRelativePath;
                var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                foreach (var image in Source.DynamicSource.DynamicImage)
                {
                    var transparentImage = "htmlImages/TransparentImage.png";
                    var value = image.Value;

                    // Normalizes numbers so that the keys match the values parseFloat produces in
                    // the browser. For example, with the separator ".", "5.0" splits into "5" and
                    // "0"; the decimals are zero, so the key becomes "5". "5.25" stays as it is.
                    if (value.Contains(decimalSeparator) && double.TryParse(image.Value, out _))
                    {
                        var parts = value.Split(decimalSeparator[0], StringSplitOptions.None);
                        if (int.TryParse(parts[1], out var decimals) && decimals == 0)
                        {
                            value = parts[0];
                        }
                    }

                    // Boolean values become "1" and "0", which matches how the generated
                    // changeImage function converts true and false.
                    if (value.ToUpper() == "TRUE")
                    {
                        value = "1";
                    }
                    else if (value.ToUpper() == "FALSE")
                    {
                        value = "0";
                    }

                    var row = "\t\t\tImages" + Name.Text + "['{0}'] = \"{1}\";\n";
                    // An entry with no image points to the transparent placeholder. Other entries
                    // get web paths with '/' as the directory separator.
                    if (image.Image == "")
                    {
                        snippet += string.Format(row, value, relativePath + transparentImage);
                    }
                    else
                    {
                        var wrapImage = Paths.ConverterImageWebPath(Paths.ImagesPath + image.Image);
                        snippet += string.Format(row, value, relativePath + wrapImage.Replace(System.IO.Path.DirectorySeparatorChar, '/'));
                    }
                }

                // The generated function maps undefined or null to the "_default_" key, turns
                // numeric input into a float, and turns true/false into 1/0. It then looks the
                // value up. For 1 or true it falls back to key 1 or 'true'; for 0, false or
                // QualityNotGoodValue it falls back to key 0 or 'false'. Otherwise it uses
                // '_default_'.
                snippet += "\n\t\t\tfunction changeImage" + Name.Text + "(value)\n\t\t\t{\n";
                snippet += "\t\t\t\tif(value == undefined || value == null)\n";
                snippet += "\t\t\t\t\tvalue = \"_default_\";\n";
                snippet += "\t\t\t\telse if(!isNaN(value) && value != true && value != false)\n";
                snippet += "\t\t\t\t\tvalue = parseFloat(value);\n";
                snippet += "\t\t\t\telse if(value.toString().toLowerCase() === 'true')\n";
                snippet += "\t\t\t\t\tvalue = 1;\n";
                snippet += "\t\t\t\telse if(value.toString().toLowerCase() === 'false')\n";
                snippet += "\t\t\t\t\tvalue = 0;\n\n";
                snippet += "\t\t\t\tvar found = false;\n";
                snippet += "\t\t\t\tif (value in Images" + Name.Text + ") {\n";
                snippet += "\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "[value]);\n";
                snippet += "\t\t\t\t\tfound = true;\n";
                snippet += "\t\t\t\t}\n";
                snippet += "\t\t\t\telse if (value.toString().toLowerCase() == \"true\" || value == 1) {\n";
                snippet += "\t\t\t\t\tif(Images" + Name.Text + "[1] != undefined) {\n";
                snippet += "\t\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "[1]);\n";
                snippet += "\t\t\t\t\t\tfound = true;\n";
                snippet += "\t\t\t\t\t}\n";
                snippet += "\t\t\t\t\telse if(Images" + Name.Text + "['true'] != undefined) {\n";
                snippet += "\t\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "['true']);\n";
                snippet += "\t\t\t\t\t\tfound = true;\n";
                snippet += "\t\t\t\t\t}\n\t\t\t\t}\n";
                snippet += "\t\t\t\telse if (value.toString().toLowerCase() == \"false\" || value == 0 || value == QualityNotGoodValue) {\n";
                snippet += "\t\t\t\t\tif(Images" + Name.Text + "[0] != undefined) {\n";
                snippet += "\t\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "[0]);\n";
                snippet += "\t\t\t\t\t\t\tfound = true;\n";
                snippet += "\t\t\t\t\t}\n";
                snippet += "\t\t\t\t\telse if(Images" + Name.Text + "['false'] != undefined) {\n";
                snippet += "\t\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "['false']);\n";
                snippet += "\t\t\t\t\t\t\tfound = true;\n";
                snippet += "\t\t\t\t\t}\n\t\t\t\t}\n";
                snippet += "\t\t\t\tif(!found)";
                snippet += "\n\t\t\t\t\t$('#" + Name.Text + "').attr('src' , Images" + Name.Text + "['_default_']);\n";
                snippet += "\t\t\t};\n";
                // Once the page is ready, a change event on the element with this id calls
                // changeImage with that element's value.
                snippet += "\n\t\t\t\t\t$(function () { \n\t$('#" + Name.Text + "').change(function(){\n\t\t changeImage" + Name.Text + "(document.getElementById('" + Name.Text + "').value );\n\t\t});\n\t});";
                snippet += "\t\t</script>\n";

                return snippet;
            }
        }

        /// <summary>
        /// Uses the same index order as Fromint2Stretch, mapped to CSS object-fit. Any index
        /// outside 0 to 3 leaves object-fit empty.
        /// </summary>
        public override string GetStyle
        {
            get
            {
                var stretchValue = "";
                if (Stretch.SelectedIndex == 0)
                {
                    stretchValue = "fill";
                }
                else if (Stretch.SelectedIndex == 1)
                {
                    stretchValue = "contain";
                }
                else if (Stretch.SelectedIndex == 2)
                {
                    stretchValue = "none";
                }
                else if (Stretch.SelectedIndex == 3)
                {
                    stretchValue = "cover";
                }

                var compStyle = "style=\"object-fit:{0}; object-position: 0px 0; position:absolute; top:{1}px; left:{2}px; width:{3}px; height:{4}px; z-index:{5};\"";
                // Top and Left are truncated by the int cast, while Width and Height are rounded
                // with the decimal default (to even). For example, 120.5 becomes 120 and 121.5
                // becomes 122.
                object[] args =
                {
                    stretchValue,
                    ((int) Location.Top.Value.Value).ToString().Replace(',', '.'),
                    ((int) Location.Left.Value.Value).ToString().Replace(',', '.'),
                    ((int) Math.Round((decimal) Size.Width.Value.Value, 0)).ToString().Replace(',', '.'),
                    ((int) Math.Round((decimal) Size.Height.Value.Value, 0)).ToString().Replace(',', '.'),
                    ZIndex
                };
                return string.Format(compStyle, args);
            }
        }

        /// <summary>
        /// Builds the img tag. The action class is added when one exists. The tag becomes disabled
        /// when IsEnabled evaluates false. For src, a dynamic source uses its first mapped image
        /// and a static one uses its file; either falls back to the transparent image.
        /// </summary>
        public override string HTMLBodyCode
        {
            get
            {
                var relativePath = ParentDocument.WebRelativePath;

                var isReadOnly = IsEnabled.ExpressionBool ? "" : " disabled ";

                string imageClick;
                if (string.IsNullOrEmpty(HTMLActionClass()))
                {
                    imageClick = "";
                }
                else
                {
                    imageClick = " class=\"" + HTMLActionClass() + "\" ";
                }

                string imageSource;
                if (Source.DynamicSource.IsDynamic)
                {
                    if (Source.DynamicSource.DynamicImage == null || Source.DynamicSource.DynamicImage.Count == 0 || Enumerable.First(Source.DynamicSource.DynamicImage).Image.ToString() == string.Empty)
                    {
                        imageSource = "htmlImages\\TransparentImage.png";
                    }
                    else
                    {
                        imageSource = Paths.ConverterImageWebPath(Paths.ConverterImageWebPath(Paths.ImagesPath + Enumerable.First(Source.DynamicSource.DynamicImage).Image));
                    }
                }
                else
                {
                    imageSource = string.IsNullOrEmpty(Source.SrcFile.SourceFile) ? "htmlImages\\TransparentImage.png" : Paths.ConverterImageWebPath(Source.SrcFile.Path);
                }

                string auxiliarTooltip;
                if (GetTooltipValue() == null)
                {
                    auxiliarTooltip = "";
                }
                else
                {
                    // Single quotes are escaped because the title attribute is written inside
                    // single quotes.
                    auxiliarTooltip = GetTooltipValue().Replace("'", "&#39;");
                }

                return "\n\t\t\t<img " + imageClick + "src=\"" + relativePath + imageSource + "\" id='" + Name.Text + "' title='" + auxiliarTooltip + "'" + GetStyle + isReadOnly + " decoding='async'>\n";
            }
        }

        public override string HTMLLogics
        {
            get
            {
                var snippet = base.HTMLLogics;
                var visibilityCall = "";

                var expression = Source.DynamicSource.DynamicExpression.Expression;
                // A trailing semicolon is removed so the expression can be passed as a function
                // argument.
                if (!string.IsNullOrEmpty(expression) && expression.Trim().EndsWith(";"))
                {
                    expression = expression.Substring(0, expression.LastIndexOf(";"));
                }

                // Expressions starting with "@" or "#" are translated by ParentDocument.Parse.
                // Anything that is not a number is quoted as a string literal. For example, "3.5"
                // passes through unchanged, while open becomes "open".
                if (expression.Trim().StartsWith("@") || expression.Trim().StartsWith("#"))
                {
                    expression = ParentDocument.Parse(expression, out _, false, false).TrimEnd('\n');
                }
                else if (!int.TryParse(expression, out _) && !double.TryParse(expression, out _) && !float.TryParse(expression, out _))
                {
                    expression = "\"" + expression + "\"";
                }

                string changeImageCall;
                if (Source.IsDynamic.Value && Source.DynamicSource != null && Source.DynamicSource.DynamicExpression != null)
                {
                    changeImageCall = " changeImage" + Name.Text + "(" + expression + "); ";
                }
                else
                {
                    changeImageCall = "";
                }

                // IsVisible index 1 hides the element at load. Index 2 evaluates the visibility
                // expression, with screen tag calls translated.
                if (IsVisible.IndexComboBox == 1)
                {
                    visibilityCall = Name.Text + ".set_IsVisible(false);";
                }
                else if (IsVisible.IndexComboBox == 2)
                {
                    var visibleExpression = IsVisible.Expression.TrimEnd();
                    if (visibleExpression.TrimEnd().EndsWith(";"))
                    {
                        visibleExpression = visibleExpression.Remove(visibleExpression.Length - 1, 1);
                    }

                    visibleExpression = ParentDocument.ParseWithScreenTagCalls(visibleExpression, out _, out _, false, false, true).TrimEnd('\n');
                    visibilityCall = Name.Text + ".set_IsVisible(" + visibleExpression + ");";
                }

                // An existing static GIF with auto-play gets a Play call on page ready, along with
                // the visibility and image calls. It returns early, so the branches below do not
                // add a second ready handler.
                if (Source.SrcFile.Path.ToLower().EndsWith(".gif") && File.Exists(Source.SrcFile.Path) && GIFAutoPlay.Value)
                {
                    snippet += "\t$(document).ready(function()\n\t{\n\t\t" + Name.Text + ".Play(); " + visibilityCall + changeImageCall + "\n\t});\n";
                    return snippet;
                }

                if (IsVisible.IndexComboBox != 0)
                {
                    snippet += "\t$(document).ready(function()\n\t{\n\t\t" + visibilityCall + changeImageCall + "\n\t});\n";
                    return snippet;
                }

                // With default visibility, only a dynamic source needs a ready handler, and it
                // sets the initial image.
                if (Source.IsDynamic.Value && Source.DynamicSource != null && Source.DynamicSource.DynamicExpression != null)
                {
                    snippet += "\t$(document).ready(function() {" + changeImageCall + " });";
                }

                return snippet;
            }
        }

        /// <summary>
        /// Parses "var a = expression;" only to learn whether it yields head code. If it does, it
        /// emits an Expr function for the element that passes the evaluated value, as a string, to
        /// changeImage. That function is registered with AddExpressionToList under a key made of
        /// the function name, "$" and the head code.
        /// </summary>
        public override string HTMLExpressions
        {
            get
            {
                var expressionCode = "";
                var exprStatement = "var a = " + Source.DynamicSource.DynamicExpression.Expression + ";";
                var snippet = base.HTMLExpressions;

                ParentDocument.Parse(exprStatement, out var auxHeadCode, false, false);

                if (auxHeadCode != string.Empty)
                {
                    // LogicalExpr is read right after this point, so the container is assigned
                    // first whenever LogicalExpr is still null.
                    if (Source.DynamicSource.DynamicExpression.LogicalExpr == null)
                    {
                        Source.DynamicSource.DynamicExpression.Container = this;
                    }

                    var jsCode = ParentDocument.GetJsCodeByFunctionName(GenerateCsToJsFunctionName(Source.DynamicSource.DynamicExpression.LogicalExpr.FunctionName), false, null);
                    // Keeps only the text after the first '=' and strips trailing semicolons and
                    // whitespace. For example, "var x = f();" becomes "f()".
                    jsCode = jsCode.Substring(jsCode.IndexOf('=') + 1).Trim().TrimEnd(';', '\t', '\r', '\n', ' ');

                    var functionName = "Expr_" + Name.Text + "_Text";
                    expressionCode += "\t\t\tfunction " + functionName + "()\n\t\t\t{\n";
                    expressionCode += "\t\t\t\tvar exprValue = " + jsCode + ";\n";
                    expressionCode += "\t\t\t\tif(exprValue !== undefined)\n";
                    expressionCode += "\t\t\t\t\tchangeImage" + Name.Text + "(";
                    var expressionKey = functionName + "$" + auxHeadCode;
                    expressionCode += "exprValue.toString());\n";
                    expressionCode += "\t\t\t}\n\t\t\tAddExpressionToList('" + ParentDocument.ParseAddExpressionTags(expressionKey) + "');\n";

                    snippet += expressionCode;
                }

                // Tag-based tooltips use the shared tooltip code. A plain tooltip is set from the
                // language table on page ready, but only when languages are enabled.
                if (Tooltip.LogicalExpr == null)
                {
                    return snippet;
                }

                if (Tooltip.LogicalExpr.HasTagExpression)
                {
                    snippet += HTMLToolTipCode;
                    return snippet;
                }

                if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(Tooltip.Expression))
                {
                    snippet += "\n\t\t\t$(document).ready(function() {\n";
                    snippet += "\t\t\t\tdocument.getElementById('" + Name.Text + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                    snippet += "\t\t\t});\n";
                }

                return snippet;
            }
        }

        /// <summary>
        /// Emits a statement that sets the title from the language table, but only for a non-tag
        /// tooltip when languages are enabled. The language expression is updated first if it has
        /// not been parsed yet.
        /// </summary>
        public override string HTMLLanguageCode
        {
            get
            {
                var name = Name.Text;
                var snippet = "";

                if (!LanguageHelper.IsLanguageEnabled || string.IsNullOrEmpty(Tooltip.Expression))
                {
                    return snippet;
                }

                if (Tooltip.LogicalExpr == null)
                {
                    Tooltip.UpdateLanguageExpression(Tooltip.Expression);
                }

                if (!Tooltip.LogicalExpr.HasTagExpression)
                {
                    snippet += "\t\t\t\tdocument.getElementById('" + name + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
                }

                return snippet;
            }
        }

        public override string getIndex() => "bitmap";

        /// <summary>
        /// Parses the dynamic expression as an assignment. A non-empty errors output from Parse
        /// triggers one of two branches. If there is no LogicalExpr and the expression reports an
        /// error, the error is logged and the document is flagged. Otherwise a CsToJsObject is
        /// added for the expression's function. With no errors, nothing is added.
        /// </summary>
        public override IList<CsToJsObject> CsToJsObjectsList
        {
            get
            {
                var list = base.CsToJsObjectsList;
                var errors = "";
                var str2 = "var a = " + Source.DynamicSource.DynamicExpression.Expression + ";";
                str2 = ParentDocument.Parse(str2, out errors, false, false).TrimEnd('\n');
                if (!string.IsNullOrEmpty(errors))
                {
                    if (Source.DynamicSource.DynamicExpression.LogicalExpr == null &&
                        Source.DynamicSource.DynamicExpression.HasError)
                    {
                        var exc = new ExprNotExecutedExpection(string.Format(StringTable.HTMLSave_ExprException,
                            Name.Text, Source.DynamicSource.DynamicExpression.PropertyName,
                            Source.DynamicSource.DynamicExpression.Error));
                        AbstractPropertyContainer.GenerateLogMessageOnSaveHTML(exc, ParentDocument);
                        ParentDocument.HasError = true;
                    }
                    else
                    {
                        var gJsFunctionName =
                            GenerateCsToJsFunctionName(Source.DynamicSource.DynamicExpression.LogicalExpr.FunctionName);
                        list.Add(new CsToJsObject(gJsFunctionName, str2,
                            Source.DynamicSource.DynamicExpression.AssignValueToFirstTag, "void"));
                    }
                }

                return list;
            }
        }
        /// <summary>
        /// Unregisters the image-removal callback and disposes the stream behind the current
        /// BitmapImage, if there is one. It expects CreateComponent to have built the Image.
        /// </summary>
        public void DisposeImage()
        {
            ImagesView.UnregisterPreviewRemoveImage(PreviewRemoveImageHandlerCallback);
            if (_subItemComp.Source is BitmapImage && ((BitmapImage)_subItemComp.Source).StreamSource != null)
            {
                ((BitmapImage)_subItemComp.Source).StreamSource.Dispose();
            }
        }

        /// <summary>
        /// A second call returns at once. Each nested part of the source is unhooked from both
        /// handlers, disposed and set to null, innermost first. The Grid loses its visibility
        /// handler. The Image is released synchronously on its own dispatcher thread, but only
        /// while that thread is running. The disposed flag is set only after the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_source != null)
                {
                    ImagesView.UnregisterPreviewRemoveImage(PreviewRemoveImageHandlerCallback);

                    _source.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _source.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (_source.IsDynamic != null)
                    {
                        _source.IsDynamic.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _source.IsDynamic.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _source.IsDynamic.Dispose();
                        _source.IsDynamic = null;
                    }

                    if (_source.DynamicSource != null)
                    {
                        if (_source.DynamicSource.DynamicExpression != null)
                        {
                            _source.DynamicSource.DynamicExpression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                            _source.DynamicSource.DynamicExpression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                            _source.DynamicSource.DynamicExpression.Dispose();
                            _source.DynamicSource.DynamicExpression = null;
                        }

                        _source.DynamicSource.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _source.DynamicSource.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _source.DynamicSource.Dispose();
                        _source.DynamicSource = null;
                    }

                    if (_source.SrcFile != null)
                    {
                        _source.SrcFile.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _source.SrcFile.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _source.SrcFile.Dispose();
                        _source.SrcFile = null;
                    }

                    _source.Dispose();
                    _source = null;

                    if (_previewComponent != null)
                    {
                        _previewComponent.IsVisibleChanged -= OnIsVisibleChanged;
                        _previewComponent = null;
                    }

                    // If the dispatcher thread has stopped or is not running, ReleaseImage is not
                    // called and the Image keeps its current source.
                    if (_subItemComp != null &&
                        _subItemComp.Dispatcher.Thread.IsAlive &&
                        _subItemComp.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                    {
                        _subItemComp.Dispatcher.Invoke(new Action(ReleaseImage));
                    }
                }

                if (_stretch != null)
                {
                    _stretch.Dispose();
                    _stretch = null;
                }

                if (_GifAutoPlay != null)
                {
                    _GifAutoPlay.Dispose();
                    _GifAutoPlay = null;
                }

                if (_GifRepeatBehavior != null)
                {
                    _GifRepeatBehavior.Dispose();
                    _GifRepeatBehavior = null;
                }
            }

            base.Dispose(disposing);

            disposed = true;
        }

        /// <summary>
        /// Closes the bitmap's stream unless it is an RStream, then clears the source and drops the
        /// Image reference. Any later RefreshAnimation then returns early.
        /// </summary>
        private void ReleaseImage()
        {
            if (_subItemComp != null && _subItemComp.Source is BitmapImage bitmap && bitmap.StreamSource != null)
            {
                if (!(bitmap.StreamSource is RStream))
                {
                    bitmap.StreamSource.Close();
                    bitmap.StreamSource.Dispose();
                }
            }

            _subItemComp.Source = null;
            _subItemComp = null;
        }

        /// <summary>
        /// Indexes 0 to 3 follow the option order. Any other value, such as -1 or 7, falls back to
        /// UniformToFill.
        /// </summary>
        private System.Windows.Media.Stretch Fromint2Stretch(int index)
        {
            switch (index)
            {
                case 0:
                    return System.Windows.Media.Stretch.Fill;

                case 1:
                    return System.Windows.Media.Stretch.Uniform;

                case 2:
                    return System.Windows.Media.Stretch.None;

                case 3:
                    return System.Windows.Media.Stretch.UniformToFill;
                default:
                    return System.Windows.Media.Stretch.UniformToFill;
            }
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Because deserialization skips the constructor, members missing from stored data arrive
        /// null and are recreated here with the constructor's defaults. The stretch labels are
        /// always rebuilt, and the GIF options are re-enabled from the loaded path.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Source == null)
            {
                Source = new GBitmapConfig();
            }

            if (Stretch == null)
            {
                Stretch = new GPropCombo();
                InitializeStretch();
                Stretch.SelectedIndex = 1;
            }
            else
            {
                InitializeStretch();
            }

            if (GIFAutoPlay == null)
            {
                GIFAutoPlay = new GPropBool { Value = true };
            }

            if (GIFRepeatBehavior == null)
            {
                GIFRepeatBehavior = new GRepeatBehavior();
            }

            CheckIsEnableGif();
        }
        #endregion

        /// <summary>
        /// Only the static file path is examined. For example, "anim.GIF" enables both GIF
        /// settings, while a dynamic mapping or an empty path disables them.
        /// </summary>
        public void CheckIsEnableGif()
        {
            var flag = _source.SrcFile != null &&
                       !string.IsNullOrEmpty(_source.SrcFile.Path) &&
                       _source.SrcFile.Path.ToLower().EndsWith(".gif");

            _GifAutoPlay.IsEnable = flag;
            _GifRepeatBehavior.IsEnable = flag;
        }
        
        /// <summary>
        /// Returns the inner Image, which is null before CreateComponent has run or after
        /// ReleaseImage.
        /// </summary>
        public Image GetPreviewObject()
        {
            if (Component == null)
            {
                return _subItemComp;
            }

            return _subItemComp;
        }
        /// <summary>
        /// The element reports an error when either the base element or its source does.
        /// </summary>
        public override bool HasError => !base.HasError ? Source.HasError : true;

        public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
        {
            // The non-short-circuit & makes the source validation run, and add its messages, even
            // when the base validation has already failed.
            return base.Validate(ref errors, fileName, filePath) & Source.Validate("", ref errors, "Source", Name.Text, fileName, "");
        }
    }
}
