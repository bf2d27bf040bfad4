// Stands in for LibVLCSharp.WPF's VideoView: the element a LibVLCSharp MediaPlayer shows its video in. It
// hosts a native child window (a Windows Forms panel) and hands that window to the player, which draws the
// video there itself. Where no native libvlc exists no player is made, and the view stays empty.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl
    {
        public static readonly DependencyProperty MediaPlayerProperty = DependencyProperty.Register(
            "MediaPlayer", typeof(MediaPlayer), typeof(VideoView), new PropertyMetadata(null, OnMediaPlayerChanged));

        private readonly System.Windows.Forms.Panel panel;

        public VideoView()
        {
            panel = new System.Windows.Forms.Panel { BackColor = System.Drawing.Color.Black };
            Content = new WindowsFormsHost { Child = panel };
        }

        /// <summary>
        /// The player whose video this view shows; null shows nothing.
        /// </summary>
        public MediaPlayer MediaPlayer
        {
            get { return (MediaPlayer)GetValue(MediaPlayerProperty); }
            set { SetValue(MediaPlayerProperty, value); }
        }

        private static void OnMediaPlayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoView view = (VideoView)d;
            if (e.OldValue is MediaPlayer old && old.Hwnd == view.panel.Handle)
                old.Hwnd = IntPtr.Zero;
            if (e.NewValue is MediaPlayer player)
                player.Hwnd = view.panel.Handle;
        }
    }
}
