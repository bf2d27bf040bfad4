/*
 * Lets scripts restyle one cell of the grid, picked by row index and column key, by changing its
 * image source or its background colour, and marks the row as changed by script. Both public
 * methods follow the same path: check the row index, get the realized row container, find its
 * cells presenter (running one layout pass if it is not there yet), then get the cell container at
 * the column's index in Config.ColumnsFields. A row with no realized container is skipped without
 * logging. FindItem and FindEditableControl help the background path resolve the column and the
 * control inside the cell.
 */
using MockHelper = WPFHelpers.MockHelper;
using ConfigSuite.AttributeHelper;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        #region MultiTagViewer object methods

        public void ChangeImageSource(int line, string key, string newSource)
        {
            // Accepts 0 through Items.Count - 1; any other index is logged at INFO level and
            // ignored.
            if (line < 0 || line > dataGrid.Items.Count - 1)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, Internationalization.StringTable.MTVItemInvalidIndex);
                return;
            }

            var fileRelativePath = newSource;
            var basePath = Paths.ImagesPath;
            string srcPath;
            // A relative path is joined to Paths.ImagesPath by plain concatenation, so
            // "icons/a.png" becomes ImagesPath + "icons/a.png". A rooted path is kept only if it
            // contains ImagesPath; any other rooted path is logged and rejected.
            if (!Path.IsPathRooted(fileRelativePath))
                srcPath = string.Concat(basePath, fileRelativePath);
            else if (fileRelativePath.Contains(basePath))
                srcPath = fileRelativePath;
            else
            {
                var error = string.Format(Internationalization.StringTable.GBitmap_Error_ImageLibraryNotFound, fileRelativePath);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, error);
                return;
            }

            // The extension is upper-cased before the check, so ".png" and ".PNG" both pass.
            var extsAllowed = new List<string>() { ".BMP", ".GIF", ".ICO", ".JPG", ".JPEG", ".JPE", ".JFIF", ".PNG", ".TIF", ".TIFF" };
            var extension = Path.GetExtension(srcPath).ToUpper();
            if (!extsAllowed.Contains(extension))
            {
                var error = string.Format(Internationalization.StringTable.GBitmap_Error_InvalidExtension, srcPath);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, error);
                return;
            }

            if (!File.Exists(srcPath))
            {
                var error = string.Format(Internationalization.StringTable.GBitmap_Error_ImageNotExist, srcPath);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, error);
                return;
            }

            var rowItem = dataGrid.Items[line] as MultiTagViewerRow;
            var rowElement = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowItem);
            if (rowElement == null)
                return;

            var presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowElement);
            if (presenter == null)
            {
                // One layout pass lets the row build its cell visuals, after which the presenter
                // lookup is tried again.
                dataGrid.UpdateLayout();
                presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowElement);
            }

            // Every column whose Path equals key is updated, not just the first one.
            var imageColumn = Config.ColumnsFields.Where(c => c.Path == key).ToList().GetEnumerator();

            try
            {
                while (imageColumn.MoveNext())
                {
                    // The cell is looked up by the column's position in Config.ColumnsFields, so
                    // that list's order must match the grid's column order.
                    var cell = MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, Config.ColumnsFields.IndexOf(imageColumn.Current), true) as DataGridCell;
                    if (cell == null)
                        continue;

                    var image = WPFHelper.FindVisualChild<Image>(cell);
                    if (image == null)
                        continue;

                    var shapeBitmap = new System.Windows.Media.Imaging.BitmapImage();
                    shapeBitmap.BeginInit();
                    shapeBitmap.UriSource = new Uri(srcPath);
                    shapeBitmap.EndInit();

                    image.Source = shapeBitmap;
                    // The flag is set only when at least one Image received the new source.
                    rowItem.HasItemChangedByScript = true;
                }
            }
            finally
            {
                // Disposed in finally so the enumerator is released even if loading the bitmap
                // throws.
                imageColumn.Dispose();
            }
        }

        /// <summary>
        /// Returns the first column whose Path equals key, or null when none does.
        /// </summary>
        private MultiTagViewerItem FindItem(string key)
        {
            var filtered = Config.ColumnsFields.Cast<MultiTagViewerItem>().Where(item => item.Path == key);
            if (filtered.Count() > 0)
            {
                return filtered.ElementAt(0);
            }
            return null;
        }

        public void ChangeBackground(int line, string key, string color)
        {
            if (line < 0 || line > dataGrid.Items.Count - 1)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, Internationalization.StringTable.MTVItemInvalidIndex);
                return;
            }

            var rowItem = dataGrid.Items[line] as MultiTagViewerRow;
            var rowElement = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(rowItem);
            if (rowElement == null)
                return;

            var presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowElement);
            if (presenter == null)
            {
                dataGrid.UpdateLayout();
                presenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(rowElement);
            }

            // Unlike ChangeImageSource, this updates only the first column that matches key.
            var index = Config.ColumnsFields.IndexOf(FindItem(key));
            DataGridCell cellColor = MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, index, true) as DataGridCell;

            if (cellColor == null)
                return;

            Color Bgcolor;
            try
            {
                // Named colours such as "Red" and "#RRGGBB" strings parse on the first attempt. A
                // bare hex value such as "FF0000" fails there and is retried as "#FF0000". If both
                // fail, the message is logged and nothing changes.
                Bgcolor = (Color)ColorConverter.ConvertFromString(color);
            }
            catch
            {
                try
                {
                    Bgcolor = (Color)ColorConverter.ConvertFromString("#" + color);
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, Kernel.Messages.RuntimeSource.VIEWCLIENT, e.Message, e);
                    return;
                }
            }
            var cellBrush = new SolidColorBrush(Bgcolor);

            cellColor.Background = cellBrush;

            // Setting the cell background alone may not show if the control inside the cell paints
            // its own background, so that control is coloured too.
            var control = FindEditableControl(cellColor);
            if (control == null)
                return;
            var checkbox = control as System.Windows.Controls.CheckBox;

            if (checkbox != null)
            {
                // For a CheckBox, the brush goes on its parent Grid rather than on the CheckBox
                // itself.
                var grid = checkbox.Parent as Grid;
                if (grid != null)
                {
                    // Brushes are compared by their string form (for example "#FFFF0000") to avoid
                    // assigning an equal colour again.
                    if (grid.Background?.ToString() != cellBrush.ToString())
                        grid.Background = cellBrush;
                }
            }
            else
            {
                if (control.Background.ToString() != cellBrush.ToString())
                    control.Background = cellBrush;
            }

            rowItem.HasItemChangedByScript = true;
        }

        /// <summary>
        /// Walks down the visual tree, following only the first child at each level, and returns
        /// the first Button, CheckBox or TextBox it finds. Returns null when it reaches an element
        /// with no children.
        /// </summary>
        private static System.Windows.Controls.Control FindEditableControl(object obj)
        {
            if (obj == null || System.Windows.Media.VisualTreeHelper.GetChildrenCount((DependencyObject)obj) <= 0)
                return null;

            DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild((DependencyObject)obj, 0);
            System.Windows.Controls.Control control;
            System.Windows.Controls.Button button = child as System.Windows.Controls.Button;

            if (button != null)
                control = button;
            else
            {
                System.Windows.Controls.CheckBox checkbox = child as System.Windows.Controls.CheckBox;
                if (checkbox != null)
                    control = checkbox;
                else
                    control = child as System.Windows.Controls.TextBox;
            }

            if (control == null)
                control = FindEditableControl(child);

            return control;
        }

        /// <summary>
        /// Returns a fixed identifier string for this object type.
        /// </summary>
        public override string getIndex()
        {
            return "multitagviewer";
        }

        public DataGrid GetPreviewObject()
        {
            // Reads Component and throws the value away, so any work done by its getter runs
            // before dataGrid is returned.
            _ = Component;
            return dataGrid;
        }

        public bool HasEsign()
        {
            // Returns false when no esign object is present.
            if (esign != null)
                return esign.HasEsign;

            return false;
        }

        #endregion MultiTagViewer object methods
    }
}
