using System.Windows;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// The fields of the video player that its other pieces name differently (and by scrambled names),
    /// as refs over the fields GVideoPlayer.cs declares (the saved screen holds each under one data
    /// member name).
    /// </summary>
    public partial class GVideoPlayer
    {
        private ref PropEditInt portEditor => ref _port;
        private ref PropEditInt port => ref _port;
        private ref GPropBool enableAudioProp => ref _enableAudio;
        private ref FrameworkElement previewElement => ref videoView;
    }
}
