/*
 * Sizes and positions a runtime window around its presentation canvas. InitializeCacheFunctions
 * does nothing unless Document is a GDocument; it fits the window to the canvas plus the
 * WidthDifference and HeightDifference margins, then places it according to WindowStartupLocation.
 * The placement is the centre of the parent's screen, the centre of Owner, or saved or tag-driven
 * coordinates. ApplyScaling, UpdateSize and SetWidth resize the presentation canvas, and each
 * copies the new size onto backgroundCanvas.
 */
using ConfigSuite;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel;
using Kernel.Logic;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Graphics
{
    public partial class GRuntimeView : Window, IGWindow, IRuntimeView, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Centers the <see cref="Window"/> on the screen that holds the parent view.
        /// </summary>
        /// <param name="parent">Parent render view.</param>
        void CenterWindowOnScreen(GRuntimeView parent)
        {
            // Get the bounds of the screen that holds the owner
            Window owner = parent ?? this;
            // Without a parent view, the window's own position decides which screen it is centred
            // on.
            double left, top, ownerWidth, ownerHeight;

            // The screen is chosen from the owner's top-left corner, and its Bounds are in device
            // pixels.
            var currentScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)owner.Left, (int)owner.Top));
            double dpiScaleX = VisualTreeHelper.GetDpi(owner).DpiScaleX;
            double dpiScaleY = VisualTreeHelper.GetDpi(owner).DpiScaleY;

            // Dividing by the DPI scale turns device pixels into WPF units, e.g. a 1920-pixel-wide
            // screen at DpiScaleX 1.5 is 1280 units wide.
            left = (currentScreen.Bounds.X / dpiScaleX);
            top = (currentScreen.Bounds.Y / dpiScaleY);
            ownerWidth = currentScreen.Bounds.Width / dpiScaleX;
            ownerHeight = (currentScreen.Bounds.Height) / dpiScaleY;

            // Get width and height of the window
            var windowWidth = Width;
            var windowHeight = Height; 

            // Set position
            Left = (left + (ownerWidth / 2)) - (windowWidth / 2);
            // Example: screen left 0, width 1280, window Width 800 gives Left = 0 + 640 - 400 =
            // 240.
            Top = (top + (ownerHeight / 2)) - (windowHeight / 2);
        }

        /// <summary>
        /// Used to center window on parent's window.
        /// </summary>
        private void CenterOnOwnerWindow()
        {
            // Get the owner's width and height
            if (Owner == null)
                return;

            // The owner's bounds are read here and handed to the public overload, which callers
            // can also use with bounds of their own.
            var ownerTop = Owner.Top;
            var ownerLeft = Owner.Left;
            var ownerWidth = Owner.Width;
            var ownerHeight = Owner.Height;
            CenterWindowOnOwner(ownerTop, ownerLeft, ownerWidth, ownerHeight);
        }

        public void CenterWindowOnOwner(double ownerTop, double ownerLeft, double ownerWidth, double ownerHeight)
        {
            // Get width and height of the window
            var windowWidth = Width;
            var windowHeight = Height;

            // Set position
            Left = (ownerLeft + (ownerWidth / 2)) - (windowWidth / 2);
            // Example: owner Top 100 and Height 600 with window Height 400 gives Top = 100 + 300 -
            // 200 = 200.
            Top = (ownerTop + (ownerHeight / 2)) - (windowHeight / 2);
        }

        void ApplySavedLocation()
        {
            var gDoc = Document as GDocument;
            if (gDoc == null)
                return;

            // savedTop is the default; when the top tag holds a tag expression, its text replaces
            // it, and a failed double.TryParse yields 0.
            double top = savedTop;

            if (gDoc.WindowLocation._TopTag.LogicalExpr != null
                && gDoc.WindowLocation._TopTag.LogicalExpr.HasTagExpression)
            {
                double.TryParse(gDoc.WindowLocation._TopTag.Expression, out top);
            }

            // A NaN value leaves the window's current Top unchanged.
            if (!double.IsNaN(top))
            {
                Top = top;
            }

            double left = savedLeft;

            if (gDoc.WindowLocation._LeftTag.LogicalExpr != null
                && gDoc.WindowLocation._LeftTag.LogicalExpr.HasTagExpression)
            {
                double.TryParse(gDoc.WindowLocation._LeftTag.Expression, out left);
            }

            if (!double.IsNaN(left))
            {
                Left = left;
            }
        }

        /// <summary>
        /// Fits the window to the canvas size and lets it size to content afterwards.
        /// </summary>
        void ConfigureResizeBehavior()
        {
            var prevResizeMode = ResizeMode;
            ResizeMode = ResizeMode.CanResize;
            ScaleToWindowSize();
            // The handler is detached so the sizing below does not reach OnWindowSizeChanged, and
            // it is reattached at the end.
            SizeChanged -= OnWindowSizeChanged;
            // The window's outer size is the canvas size plus the stored width and height
            // differences.
            var width = presentationCanvas.Width + WidthDifference;
            var height = presentationCanvas.Height + HeightDifference;
            // Manual lets the explicit Width and Height take effect; switching back to
            // WidthAndHeight makes the window follow its content afterwards.
            SizeToContent = SizeToContent.Manual;
            Width = width;
            Height = height;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = prevResizeMode;
            SizeChanged += OnWindowSizeChanged;
        }

        private void ApplyScaling(double xOriginalWindowSize, double yOriginalWindowSize)
        {
            // A 1 by 1 factor leaves the canvas unscaled when neither scaling setting is active.
            Size s = new Size(1, 1);

            if (ProjectSettings.ProjectSettingsHandler.UsingScalingModifier
                || (ProjectSettings.ProjectSettingsHandler.AuxScalingModifierWidth > 0
                    && ProjectSettings.ProjectSettingsHandler.AuxScalingModifierHeight > 0))
            {
                // Auxiliary sizes win over the primary screen size, but only when both are
                // positive.
                if (ProjectSettings.ProjectSettingsHandler.AuxScalingModifierWidth > 0
                    && ProjectSettings.ProjectSettingsHandler.AuxScalingModifierHeight > 0)
                {
                    s.Height = ProjectSettings.ProjectSettingsHandler.AuxScalingModifierHeight;
                    s.Width = ProjectSettings.ProjectSettingsHandler.AuxScalingModifierWidth;
                }
                else
                {
                    s.Height = GetPrimaryScreenHeight();
                    s.Width = GetPrimaryScreenWidth();
                }

                if (!s.IsEmpty)
                {
                    // Target size divided by the project resolution gives the factor, e.g. width
                    // 1920 over ResolutionWidth 1280 gives 1.5. A dimension of 0 keeps a factor of
                    // 0.
                    if (s.Width > 0)
                        s.Width /= ProjectSettings.ProjectSettingsHandler.ResolutionWidth;

                    if (s.Height > 0)
                        s.Height /= ProjectSettings.ProjectSettingsHandler.ResolutionHeight;
                }
            }

            // Both the render transform and the layout size are scaled, so the drawn content and
            // the space it takes stay in step.
            presentationCanvas.RenderTransform = new ScaleTransform(s.Width, s.Height);
            presentationCanvas.Width = xOriginalWindowSize * s.Width;
            presentationCanvas.Height = yOriginalWindowSize * s.Height;
            backgroundCanvas.Width = presentationCanvas.Width;
            backgroundCanvas.Height = presentationCanvas.Height;
        }

        public void InitializeCacheFunctions(GRuntimeView parentView)
        {
            if (!(Document is GDocument))
                return;

            // Sizing to content is switched on before ConfigureResizeBehavior, which turns it off
            // and back on around its explicit size.
            SizeToContent = SizeToContent.WidthAndHeight;
            ConfigureResizeBehavior();

            var startUpLoc = WindowStartupLocation;
            switch (startUpLoc)
            {
                case WindowStartupLocation.CenterScreen:
                    CenterWindowOnScreen(parentView);                       
                    break;
                case WindowStartupLocation.CenterOwner:
                    CenterOnOwnerWindow();
                    break;
                case WindowStartupLocation.Manual:
                    ApplySavedLocation();
                    break;
                default:
                    break;
            }

            // The scroll position is reset to the top-left after the window is resized and placed.
            if(oScrollViewer != null)
                oScrollViewer.ScrollToHome();
        }

        /// <summary>
        /// Sets the init values from a <see cref="GDocument"/>
        /// document's runtime view settings.
        /// </summary>
        public void SetWindowInitValues()
        {
            if (!(Document is GDocument model))
                return;

            // StartMaximized decides between Maximize and Restore, so a later call can also undo
            // an earlier maximize.
            if (model.StartMaximized)
                Maximize();
            else
                Restore();
        }

        /// <summary>
        /// Updates the size of the canvas from the given size.
        /// </summary>
        /// <param name="size">Reference size.</param>
        public void UpdateSize(Graphics.Objects.Properties.GSize size)
        {
            ApplyCanvasSize(size._Width, size._Height);
        }

        void ApplyCanvasSize(double? width, double? height)
        {
            // Sizing to content is enabled only for a window that the user can resize and that is
            // not maximized, so fixed or maximized windows keep their size.
            if (!(ResizeMode == ResizeMode.NoResize || ResizeMode == ResizeMode.CanMinimize || WindowState == WindowState.Maximized))
                SizeToContent = SizeToContent.WidthAndHeight;

            // A null dimension is left as it is; SetWidth relies on this to change the width
            // alone.
            if (width != null)
            {
                presentationCanvas.Width = (double)width;
                backgroundCanvas.Width = presentationCanvas.Width;
            }

            if (height != null)
            {
                presentationCanvas.Height = (double)height;
                backgroundCanvas.Height = presentationCanvas.Height;
            }
        }

        /// <summary>
        /// Sets the width for the canvas, this also applies to the width 
        /// of the original <see cref="Window"/>.
        /// </summary>
        /// <param name="value"></param>
        public void SetWidth(double value)
        {
            // NaN and infinite values are ignored, and negatives are clamped, e.g. -5 becomes 0,
            // so the window width equals WidthDifference.
            if (double.IsNaN(value) || double.IsInfinity(value))
                return;

            //Negative values aren't allowed.
            if (value < 0)
                value = 0;

            double width = value + WidthDifference;

            // The canvas is resized first, and then the window width is set to the canvas width
            // plus the margin.
            ApplyCanvasSize(value, null);
            Width = width;
        }
    }
}
