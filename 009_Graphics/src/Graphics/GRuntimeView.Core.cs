using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Kernel.Tag;

namespace Graphics
{
    /// <summary>
    /// GRuntimeView members the core slice calls through the script window wrapper (ScriptGWindow) and
    /// the cache helper, and no piece declares, written from those callers.
    /// </summary>
    public partial class GRuntimeView
    {
        /// <summary>
        /// The canvas the screen is drawn on (scaled by ApplyScaling) and the one behind it.
        /// </summary>
        internal Canvas presentationCanvas;
        internal Canvas backgroundCanvas;

        /// <summary>
        /// The screen shown in this window.
        /// </summary>
        public IDocument Document { get; set; }

        /// <summary>
        /// The window's content (its dispatcher runs the screen's scripts).
        /// </summary>
        public FrameworkElement Container
        {
            get { return Content as FrameworkElement; }
        }

        /// <summary>
        /// What a print of the window prints: the screen's canvas.
        /// </summary>
        public FrameworkElement PanelContainer
        {
            get { return presentationCanvas; }
        }

        /// <summary>
        /// Set by a script (or a button that closes its own screen) before it opens another screen: the
        /// screen opened next gets no owner, so it stays when this one closes.
        /// </summary>
        public bool KeepOwnerNull { get; set; }

        /// <summary>
        /// True while the window is kept hidden in the screen cache rather than shown.
        /// </summary>
        public bool IsCached { get; set; }

        // The window's frame around the canvas (borders and title bar), added to a canvas size to give
        // the window's size.
        private double WidthDifference
        {
            get { return presentationCanvas == null || ActualWidth <= 0 ? 0 : Math.Max(0, ActualWidth - presentationCanvas.ActualWidth); }
        }

        private double HeightDifference
        {
            get { return presentationCanvas == null || ActualHeight <= 0 ? 0 : Math.Max(0, ActualHeight - presentationCanvas.ActualHeight); }
        }

        /// <summary>
        /// The value, as text, of a screen tag (or screen tag expression) of the screen shown.
        /// </summary>
        public string this[string sVar]
        {
            get { return Convert.ToString((Document as GDocument)?.DocLogic?.getScreenTagValue(sVar)); }
        }

        public void Maximize()
        {
            WindowState = WindowState.Maximized;
        }

        public void Minimize()
        {
            WindowState = WindowState.Minimized;
        }

        public void Restore()
        {
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Sets the height of the canvas, and of the window around it (SetWidth's twin).
        /// </summary>
        public void SetHeight(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return;
            if (value < 0)
                value = 0;

            double height = value + HeightDifference;
            ApplyCanvasSize(null, value);
            Height = height;
        }

        public void OpenGraphic(string graphic)
        {
            OpenGraphic(graphic, (Dictionary<string, string>)null);
        }

        /// <summary>
        /// Opens a screen with one tag, given to its first screen tag.
        /// </summary>
        public void OpenGraphic(string graphic, string tag)
        {
            OpenGraphic(graphic, new Dictionary<string, string> { { "_default_", tag } });
        }

        public void OpenGraphic(string graphic, ScriptTagWrapper tag)
        {
            OpenGraphic(graphic, tag?._Name);
        }

        public void OpenGraphic(string graphic, Dictionary<string, ScriptTagWrapper> tags)
        {
            Dictionary<string, string> names = null;
            if (tags != null)
            {
                names = new Dictionary<string, string>();
                foreach (KeyValuePair<string, ScriptTagWrapper> tag in tags)
                    names[tag.Key] = tag.Value?._Name;
            }
            OpenGraphic(graphic, names);
        }

        /// <summary>
        /// Opens a screen through the graphics engine (screen tag name to tag name), owned by this window,
        /// or by none when KeepOwnerNull is set (the engine may have given it this window as owner).
        /// </summary>
        public void OpenGraphic(string graphic, Dictionary<string, string> tags)
        {
            Window window = WPFHelpers.Controls.GraphicsHelper.GetScreen(graphic, tags);
            if (window == null)
                return;

            if (window != this)
                window.Owner = KeepOwnerNull ? null : this;
            if (!window.IsVisible)
                window.Show();
            window.Activate();
        }
    }
}
