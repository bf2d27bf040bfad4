// Stands in for ScottPlot.WPF: the WPF plot control of ScottPlot 5. The plot itself is ScottPlot 5's
// (served): the control renders its Multiplot to a PNG image at the control's size in device pixels and
// shows it in a WPF Image, and hands the mouse and keyboard on to ScottPlot's UserInputProcessor (pan,
// zoom, context menu).
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ScottPlot.Interactivity;
using ScottPlot.Interactivity.UserActions;
using SkiaSharp;

namespace ScottPlot.WPF
{
    public abstract class WpfPlotBase : ContentControl, IPlotControl
    {
        private readonly System.Windows.Controls.Image image = new System.Windows.Controls.Image { Stretch = Stretch.Fill };

        protected WpfPlotBase()
        {
            Multiplot = new Multiplot(new Plot() { PlotControl = this });
            UserInputProcessor = new UserInputProcessor(this);
            Menu = new WpfPlotMenu(this);
            Content = image;
            Focusable = true;
            Background = Brushes.Transparent;
            SizeChanged += (s, e) => Refresh();
            Loaded += (s, e) =>
            {
                DisplayScale = DetectDisplayScale();
                Refresh();
            };
        }

        public Plot Plot
        {
            get { return Multiplot.Subplots.GetPlot(0); }
        }

        public IMultiplot Multiplot { get; set; }

        public UserInputProcessor UserInputProcessor { get; }

        public WpfPlotMenu Menu { get; set; }

        IPlotMenu IPlotControl.Menu
        {
            get { return Menu; }
            set { Menu = (WpfPlotMenu)value; }
        }

        /// <summary>
        /// No GPU context: the plot is rendered in memory.
        /// </summary>
        public GRContext GRContext
        {
            get { return null; }
        }

        /// <summary>
        /// Device pixels per device-independent pixel.
        /// </summary>
        public float DisplayScale { get; set; } = 1;

        /// <summary>
        /// Renders the plot again and shows it.
        /// </summary>
        public void Refresh()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(Refresh));
                return;
            }
            int width = (int)(ActualWidth * DisplayScale);
            int height = (int)(ActualHeight * DisplayScale);
            if (width < 1 || height < 1)
                return;
            Plot.ScaleFactor = DisplayScale;
            // This stub renders the plot to a PNG in memory and decodes it into a frozen WPF
            // bitmap on every refresh, unlike ScottPlot's WpfPlot, which draws directly on a
            // SkiaSharp surface hosted in the control.
            byte[] png = Multiplot.Render(width, height).GetImageBytes(ImageFormat.Png, 100);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(png);
            bitmap.EndInit();
            bitmap.Freeze();
            image.Source = bitmap;
        }

        public void ShowContextMenu(Pixel position)
        {
            Menu?.ShowContextMenu(position);
        }

        public float DetectDisplayScale()
        {
            return (float)VisualTreeHelper.GetDpi(this).DpiScaleX;
        }

        /// <summary>
        /// A new, empty plot.
        /// </summary>
        public void Reset()
        {
            Reset(new Plot());
        }

        public void Reset(Plot plot)
        {
            plot.PlotControl = this;
            Multiplot = new Multiplot(plot);
            Refresh();
        }

        public void SetCursor(ScottPlot.Cursor cursor)
        {
            switch (cursor)
            {
                case ScottPlot.Cursor.Hand:
                    Cursor = Cursors.Hand;
                    break;
                case ScottPlot.Cursor.Cross:
                    Cursor = Cursors.Cross;
                    break;
                case ScottPlot.Cursor.SizeAll:
                    Cursor = Cursors.SizeAll;
                    break;
                case ScottPlot.Cursor.SizeNorthSouth:
                    Cursor = Cursors.SizeNS;
                    break;
                case ScottPlot.Cursor.SizeWestEast:
                    Cursor = Cursors.SizeWE;
                    break;
                default:
                    Cursor = Cursors.Arrow;
                    break;
            }
        }

        private Pixel PixelOf(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            return new Pixel(position.X * DisplayScale, position.Y * DisplayScale);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Pixel pixel = PixelOf(e);
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                UserInputProcessor.Process(new LeftMouseDown(pixel));
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
                UserInputProcessor.Process(new RightMouseDown(pixel));
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
                UserInputProcessor.Process(new MiddleMouseDown(pixel));
            CaptureMouse();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            Pixel pixel = PixelOf(e);
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                UserInputProcessor.Process(new LeftMouseUp(pixel));
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
                UserInputProcessor.Process(new RightMouseUp(pixel));
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
                UserInputProcessor.Process(new MiddleMouseUp(pixel));
            ReleaseMouseCapture();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UserInputProcessor.Process(new MouseMove(PixelOf(e)));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Pixel pixel = PixelOf(e);
            if (e.Delta > 0)
                UserInputProcessor.Process(new MouseWheelUp(pixel));
            else
                UserInputProcessor.Process(new MouseWheelDown(pixel));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            UserInputProcessor.Process(new KeyDown(KeyOf(e.Key)));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            UserInputProcessor.Process(new KeyUp(KeyOf(e.Key)));
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            UserInputProcessor.ProcessLostFocus();
        }

        private static ScottPlot.Interactivity.Key KeyOf(System.Windows.Input.Key key)
        {
            switch (key)
            {
                case System.Windows.Input.Key.LeftAlt:
                case System.Windows.Input.Key.RightAlt:
                    return StandardKeys.Alt;
                case System.Windows.Input.Key.LeftShift:
                case System.Windows.Input.Key.RightShift:
                    return StandardKeys.Shift;
                case System.Windows.Input.Key.LeftCtrl:
                case System.Windows.Input.Key.RightCtrl:
                    return StandardKeys.Control;
                case System.Windows.Input.Key.Up:
                    return StandardKeys.Up;
                case System.Windows.Input.Key.Down:
                    return StandardKeys.Down;
                case System.Windows.Input.Key.Left:
                    return StandardKeys.Left;
                case System.Windows.Input.Key.Right:
                    return StandardKeys.Right;
                default:
                    return new ScottPlot.Interactivity.Key(key.ToString());
            }
        }
    }

    /// <summary>
    /// The WPF plot control.
    /// </summary>
    public class WpfPlot : WpfPlotBase
    {
    }
}
