// Stands in for ScottPlot.WPF: the context menu of the WPF plot control. Its items (ScottPlot's
// ContextMenuItem) open as a WPF context menu where the plot was right-clicked; by default they save the
// plot as an image, copy it to the clipboard and fit the axes to the data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace ScottPlot.WPF
{
    public class WpfPlotMenu : IPlotMenu
    {
        private readonly WpfPlotBase plotControl;

        public WpfPlotMenu(WpfPlotBase plotControl)
        {
            this.plotControl = plotControl;
            Reset();
        }

        public List<ContextMenuItem> ContextMenuItems { get; set; } = new List<ContextMenuItem>();

        /// <summary>
        /// The file name the save dialog proposes.
        /// </summary>
        public string DefaultSaveImageFilename { get; set; } = "Plot.png";

        /// <summary>
        /// Back to the default items.
        /// </summary>
        public void Reset()
        {
            Clear();
            Add("Save Image", OpenSaveImageDialog);
            Add("Copy to Clipboard", CopyImageToClipboard);
            AddSeparator();
            Add("Autoscale", (IPlotControl control) =>
            {
                control.Plot.Axes.AutoScale();
                control.Refresh();
            });
        }

        public void Clear()
        {
            ContextMenuItems.Clear();
        }

        public void Add(string Label, Action<Plot> action)
        {
            ContextMenuItems.Add(new ContextMenuItem { Label = Label, OnInvoke = action });
        }

        /// <summary>
        /// An item whose action is given the plot control.
        /// </summary>
        public void Add(string Label, Action<IPlotControl> action)
        {
            Add(Label, (Plot plot) => action(plotControl));
        }

        public void AddSeparator()
        {
            ContextMenuItems.Add(new ContextMenuItem { IsSeparator = true });
        }

        /// <summary>
        /// Opens the menu at the pixel (device pixels from the control's top left).
        /// </summary>
        public void ShowContextMenu(Pixel pixel)
        {
            ContextMenu menu = new ContextMenu
            {
                PlacementTarget = plotControl,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Relative,
                HorizontalOffset = pixel.X / plotControl.DisplayScale,
                VerticalOffset = pixel.Y / plotControl.DisplayScale,
            };
            foreach (ContextMenuItem item in ContextMenuItems)
            {
                if (item.IsSeparator)
                {
                    menu.Items.Add(new Separator());
                    continue;
                }
                MenuItem menuItem = new MenuItem { Header = item.Label };
                Action<Plot> action = item.OnInvoke;
                menuItem.Click += (s, e) => action?.Invoke(plotControl.Plot);
                menu.Items.Add(menuItem);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Asks for a file and saves the plot there, at its shown size, in the format of the file's extension.
        /// </summary>
        public void OpenSaveImageDialog(IPlotControl plotControl)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                FileName = DefaultSaveImageFilename,
                Filter = "PNG Files (*.png)|*.png|JPEG Files (*.jpg, *.jpeg)|*.jpg;*.jpeg|BMP Files (*.bmp)|*.bmp|WebP Files (*.webp)|*.webp|SVG Files (*.svg)|*.svg|All files (*.*)|*.*",
            };
            if (dialog.ShowDialog() != true || string.IsNullOrEmpty(dialog.FileName))
                return;
            PixelSize size = SizeOf(plotControl);
            plotControl.Plot.Save(dialog.FileName, (int)size.Width, (int)size.Height);
        }

        /// <summary>
        /// Puts the plot, at its shown size, on the clipboard as a picture.
        /// </summary>
        public static void CopyImageToClipboard(IPlotControl plotControl)
        {
            PixelSize size = SizeOf(plotControl);
            byte[] png = plotControl.Plot.GetImageBytes((int)size.Width, (int)size.Height, ImageFormat.Png);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(png);
            bitmap.EndInit();
            Clipboard.SetImage(bitmap);
        }

        private static PixelSize SizeOf(IPlotControl plotControl)
        {
            PixelRect figure = plotControl.Plot.RenderManager.LastRender.FigureRect;
            if (figure.Width >= 1 && figure.Height >= 1)
                return figure.Size;
            return new PixelSize(800, 600);
        }
    }
}
