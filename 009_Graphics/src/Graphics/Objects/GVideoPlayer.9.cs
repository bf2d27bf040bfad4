using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using ConfigSuite;
using Editors;
using Editors.PropertyObjects;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.VideoPlayerObjects;
using VideoPlayerScripts;
using Kernel.Messages;
using Kernel.Tag;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Kernel;
using Kernel.Helpers;
using WPFHelpers.MockHelper;

namespace Graphics.Objects;

/// <summary>
///     Component that plays a video stream.
/// </summary>
/// <seealso cref = "AbstractGObject" />
#if false // repeat of GVideoPlayer.cs
[DataContract(Name = "GVideoPlayer", Namespace = "Graphics.Objects.ChartObjects")]
#endif
public partial class GVideoPlayer : AbstractGObjectWithoutAction, IEventHandler
{
#if false // repeat of GVideoPlayer.cs
    /// <summary>
    ///     Field property file.
    /// </summary>
    [DataMember(Name = "MRL")]
    private GVideoFileConfig? mrlConfig;
#endif

    /// <summary>
    ///     Field property Port.
    /// </summary>
#if false // repeat of GVideoPlayer.cs: a ref over _port, GVideoPlayer.Joins.cs
    [DataMember(Name = "Port")]
    private PropEditInt? portEditor;
#endif

    /// <summary>
    ///     Field property EnableAudio.
    /// </summary>
#if false // repeat of GVideoPlayer.cs: a ref over _enableAudio, GVideoPlayer.Joins.cs
    [DataMember(Name = "EnableAudio")] private GPropBool enableAudioProp;
#endif

    /// <summary>
    ///     The element.
    /// </summary>
#if false // repeat of GVideoPlayer.cs: a ref over videoView, GVideoPlayer.Joins.cs
    private FrameworkElement? previewElement;
#endif

#if false // repeat of GVideoPlayer.cs
    /// <summary>
    ///     Field LibVLC instance.
    /// </summary>
    private LibVLC? libVlc;

    /// <summary>
    ///     Field media player.
    /// </summary>
    private MediaPlayer? mediaPlayer;
#endif

    /// <summary>
    ///     Field indicating whether the player is ready.
    /// </summary>
    private bool isPlayerReady;

#if false // repeat of GVideoPlayer.cs
    /// <summary>
    ///     Field directory of the LibVLC binaries.
    /// </summary>
    private DirectoryInfo? libVlcDirectory;

    /// <summary>
    ///     Default Initializes a new instance of the <see cref = "GVideoPlayer" /> class.
    /// </summary>
    public GVideoPlayer()
    {
        mrlConfig = new GVideoFileConfig();
        portEditor = new PropEditInt();
        // Audio is on by default.
        enableAudioProp = new GPropBool { Value = true };
        SetDefaults();
    }

    /// <summary>
    ///     Set the default values for this instance.
    /// </summary>
    public virtual void SetDefaults()
    {
        // The process bitness selects the folder: 4-byte pointers give win-x86, and anything else
        // gives win-x64.
        libVlcDirectory =
            new System.IO.DirectoryInfo(Path.Combine(Paths.InstallPath, "libvlc",
                IntPtr.Size == 4 ? "win-x86" : "win-x64"));
        // The port defaults to 8080 and is set again on every call to SetDefaults.
        portEditor.Value = 8080;
    }

    /// <summary>
    ///     Remove the on load event handler.
    /// </summary>
    public void RemoveOnLoadEventHandler()
    {
        if (previewElement is VideoView videoView)
            videoView.Loaded -= OnLoaded;
    }

    /// <summary>
    ///     Create the component <see cref = "FrameworkElement" />.
    /// </summary>
    /// <returns>The component of this instance.</returns>
    protected override FrameworkElement? CreateComponent()
    {
        if (disposed)
            return null;

        // The component is built once, and every later call returns the same element.
        if (previewElement is not null)
            return previewElement;

        // Outside runtime a static preview is returned, and no LibVLC instance or event handlers
        // are created.
        if (!RuntimeConfiguration.Program.IsRuntime)
        {
            previewElement = new VideoPlayerPreview();
            return previewElement;
        }

        // A new LibVLC instance is created only the first time the runtime view is built.
        libVlc = new LibVLC();
        previewElement = new VideoView();
        previewElement.Loaded += OnLoaded;
        previewElement.Unloaded += OnUnloaded;
        // The binaries directory is set again if it is missing, for example when deserialization
        // skipped the constructor.
        if (libVlcDirectory is null)
            libVlcDirectory =
                new System.IO.DirectoryInfo(Path.Combine(Paths.InstallPath, "libvlc",
                    IntPtr.Size == 4 ? "win-x86" : "win-x64"));

        return previewElement;
    }
#endif

    /// <summary>
    ///     Stops the playback when the component is unloaded.
    /// </summary>
    /// <param name = "sender">The sender.</param>
    /// <param name = "e">The <see cref = "RoutedEventArgs" /> instance containing the event data.</param>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Returns without locking when there is no view, no player, or the player is not yet
        // ready, so unloading a view that never started playback does nothing.
        if (previewElement is null || ((VideoView)previewElement).MediaPlayer is null || !isPlayerReady)
            return;

        // The lock is taken on a local copy of the view, so Monitor.Exit below releases the same
        // object that was locked.
        var element = previewElement;
        var success = false;
        try
        {
            // Passing success by reference lets the finally block release the lock only when it
            // was actually acquired.
            Monitor.Enter(element, ref success);
            if (((VideoView)previewElement).MediaPlayer.IsPlaying)
            {
                var player =
                    (VideoView?)previewElement;

                // Playback is stopped only while the player reports it is playing, so unloading a
                // paused or finished view leaves it as it is.
                player?.MediaPlayer?.Stop();
            }
        }
        catch (Exception exception)
        {
            // Errors raised while stopping are logged instead of rethrown, so unloading the view
            // never fails because of the player.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.Error,
                RuntimeSource.PlayMediaRuntime,
                exception);
        }
        finally
        {
            if (success)
                Monitor.Exit(element);
        }
    }

    /// <summary>
    ///     Handles a request to update the wrapping of the component.
    /// </summary>
    /// <param name = "sender">The source of the event.</param>
    /// <param name = "e">The <see cref = "EventArgs" /> instance containing the event data.</param>
    private void HandleUpdateWrap(object sender, EventArgs e)
    {
        UpdateWrap();
    }

#if false // repeat of GVideoPlayer.cs
    /// <summary>
    ///     Updates the wrapping of the component.
    /// </summary>
    protected void UpdateWrap()
    {
    }
#endif

    /// <summary>
    ///     Handles the SizeChanged event of the component.
    /// </summary>
    /// <param name = "sender">The source of the event.</param>
    /// <param name = "e">The <see cref = "SizeChangedEventArgs" /> instance containing the event data.</param>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var element = previewElement;
        var size = Mock.GetSizeChangedValues(e, 0);
        var width = size.Width;
        var height = size.Height;
        // A NaN size falls back to the minimum size. For example, a NaN height with a minimum of
        // 50 sets Height to 50.
        element.Height = !double.IsNaN(height) ? height : getMinimumSize().Height;
        element.Width = !double.IsNaN(width) ? width : getMinimumSize().Width;
    }

#if false // repeat of GVideoPlayer.cs
    /// <summary>
    ///     Loads the component data.
    /// </summary>
    protected override void LoadComponentData()
    {
        // The base data is loaded only when the viability check passes.
        if (!base.CheckViability())
            return;

        base.LoadComponentData();
    }

    /// <summary>
    ///     Gets the name prefix.
    /// </summary>
    /// <value>The name prefix.</value>
    [Browsable(false)]
    public override string NamePrefix => Internationalization.StringTable.GVideoPlayer_NamePrefix;

    /// <summary>
    ///     Get the default size.
    /// </summary>
    /// <returns></returns>
    public override Size getDefaultSize()
    {
        return new Size(250, 250);
    }

    /// <summary>
    ///     Gets the scripting wrapper.
    /// </summary>
    /// <returns>The <see cref = "Type" />.</returns>
    public override Type getScriptWrapper()
    {
        return typeof(IVideoPlayer);
    }

    /// <summary>
    ///     Get the wrapper object of this instance.
    /// </summary>
    /// <returns><see cref = "IVideoPlayer" /> object.</returns>
    public override IVideoPlayer getScriptWrapperObject()
    {
        return new ScriptVideoPlayer(this);
    }

    /// <summary>
    ///     Load the container and insert the defined file.
    /// </summary>
    public override void LoadContainer()
    {
        // Nothing is loaded on the thread named SaveHTMLThread, so the source file's container
        // stays unset there.
        if (Thread.CurrentThread.Name == "SaveHTMLThread")
            return;

        base.LoadContainer();
        // The source file is linked to this element only after the base container has loaded, and
        // CleanContainer clears this link again.
        mrlConfig.SrcFile.SourceFile.Container = this;
    }

    /// <summary>
    ///     Clean the file of the container.
    /// </summary>
    public override void CleanContainer()
    {
        base.CleanContainer();
        mrlConfig.SrcFile.SourceFile.Container = null;
    }

    /// <summary>
    ///     Processes the PropertyChanged.
    /// </summary>
    /// <param name = "obj">The object.</param>
    /// <param name = "e">The <see cref = "PropertyChangedEventArgs" /> instance containing the event data.</param>
    protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
        if (RuntimeConfiguration.Program.IsRuntime)
        {
            // At runtime the change is queued on the dispatcher rather than handled on the calling
            // thread, so it runs asynchronously and in posting order.
            DispatcherObject?.BeginInvoke(new Action(() => RouteChildPropertyChanged(obj, e)));
            return;
        }

        RouteChildPropertyChanged(obj, e);
    }
#endif

    /// <summary>
    ///     Routes the property changes of the child properties.
    /// </summary>
    /// <param name = "obj">The object.</param>
    /// <param name = "e">The <see cref = "PropertyChangedEventArgs" /> instance containing the event data.</param>
    private void RouteChildPropertyChanged(object obj, PropertyChangedEventArgs e)
    {
        // This notification is dropped before any routing, and it never reaches the base class.
        if (e.PropertyName == "IsCommonPropertyEqual")
            return;

        // Changes raised by the source file nested in the file config count as changes of the MRL,
        // the same as changes of the config itself.
        var isSourceFile = mrlConfig != null && mrlConfig.SrcFile != null && obj == mrlConfig.SrcFile.SourceFile;
        var isOwnProperty = obj == mrlConfig || obj == enableAudioProp || obj == portEditor || isSourceFile;
        // Properties not owned by this element, and the AcceptReservedWords and Error
        // notifications from owned ones, go to the base class unchanged.
        if (!isOwnProperty || e.PropertyName == "AcceptReservedWords" || e.PropertyName == "Error")
        {
            base.ProcessPropertyChanged(obj, e);
            return;
        }
        else if (obj == mrlConfig || isSourceFile)
        {
            SetChanged(nameof(MRL));
            return;
        }
        else if (obj == enableAudioProp)
        {
            // The audio switch is reported under the literal name "Audio", not under a nameof
            // expression like the other settings.
            SetChanged("Audio");
            return;
        }
        else if (obj == portEditor)
        {
            SetChanged(nameof(Port));
            return;
        }
    }
}
