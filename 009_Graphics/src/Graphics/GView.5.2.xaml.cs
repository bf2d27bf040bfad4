/*
 * Pastes images into the graphic view from the clipboard, either as raw bitmap data or as a list
 * of dropped image files, and maps a graphic object to its creation tool. Both paste paths first
 * put an image file in the images folder and then call CreateImage, which wraps a new GBitmap in a
 * GraphicContainer and pastes it inside one compound undo step. Errors are logged as warnings
 * against the current document and are not rethrown. GetObjType sets the create tool's current
 * tool and cursor from an object's runtime type, CleanTool resets that tool, and CanPaste answers
 * a command's CanExecute query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Graphics.Mementos;
using Graphics.Mementos.Actions;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.WindowSpecific;
using System.IO;
using Graphics.WinShapes;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Graphics.Controls;
using Graphics.Editors;
using Containers;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
	public partial class GView
    {
        /// <summary>
        /// The clipboard bitmap is saved as a new PNG under a GUID-based name, so pasting
        /// repeatedly never reuses a file name. Any exception while reading, encoding or saving is
        /// logged as a warning, and no object is created.
        /// </summary>
        private void PasteImage(Point? pos)
        {
            try
            {
                BitmapSource img = Clipboard.GetImage();

                string imageName = $"{Guid.NewGuid()}.png";

                // FileMode.Create would overwrite an existing file, but the GUID name keeps each
                // paste in its own file inside Kernel.Helpers.Paths.ImagesPath.
                using (var fileStream = new FileStream(Path.Combine(Kernel.Helpers.Paths.ImagesPath, imageName), FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(img));
                    encoder.Save(fileStream);
                }

                // Width and Height of a BitmapSource are in device-independent units, not pixels.
                // At 96 dpi they match the pixel size; a 200-pixel-wide image at 192 dpi gives a
                // width of 100 here.
                CreateImage(imageName, pos, new Size(img.Width, img.Height));
            }
            catch (Exception e)
            {
                string msg = string.Format(ConfigSuite.Internationalization.StringTable.PasteImage_Exception, e.Message);
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, new Kernel.Messages.MessageData(
                msg,
                _document.FullNameDocument,
                null,
                _document.Path,
                _document.GetEditorReference()));
            }
        }

        /// <summary>
        /// Each dropped path is handled on its own, so a failure or an unsupported file is logged
        /// and the loop moves on to the next path.
        /// </summary>
        private void PasteImageFile(Point? pos)
        {
            var fileDrop = Clipboard.GetFileDropList().Cast<string>().ToList();
            if (fileDrop != null)
            {
                // The list is upper case because the file's extension is upper-cased before the
                // lookup. A path with no extension yields an empty string, which is not in the
                // list and is logged as invalid.
                List<string> extensions = new List<string> { ".BMP", ".GIF", ".ICO", ".JPG", ".JPEG", ".JPE", ".JFIF", ".PNG", ".TIF", ".TIFF", ".GIF" };

                foreach (string fileDropPath in fileDrop)
                {
                    try
                    {
                        string extension = Path.GetExtension(fileDropPath);
                        if (extensions.Contains(extension.ToUpper()))
                        {
                            string imageName = Path.GetFileNameWithoutExtension(fileDropPath);
                            string destPath = Path.Combine(Kernel.Helpers.Paths.ImagesPath, imageName + extension);
                            // An existing destination is never overwritten. "-Copy" is appended
                            // until the name is free, for example logo.png, then logo-Copy.png,
                            // then logo-Copy-Copy.png. The extension keeps its original casing.
                            while (File.Exists(destPath))
                            {
                                imageName += "-Copy";
                                destPath = Path.Combine(Kernel.Helpers.Paths.ImagesPath, imageName + extension);
                            }
                            // File.Copy is called without the overwrite flag, so it throws if the
                            // target exists by now; the catch below logs that case.
                            File.Copy(fileDropPath, destPath);

                            Size size = new Size();
                            // The copied file is opened read-only with shared read. DelayCreation
                            // avoids decoding the whole image; only the pixel dimensions are read
                            // before the stream is disposed.
                            using (var fileStream = new FileStream(destPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                var bitmapFrame = BitmapFrame.Create(fileStream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                                size.Width = bitmapFrame.PixelWidth;
                                size.Height = bitmapFrame.PixelHeight;
                            }

                            // The name passed on includes the extension and is relative to the
                            // images folder, matching how PasteImage passes its PNG name.
                            CreateImage(imageName + extension, pos, size);
                        }
                        else
                        {
                            // For an unsupported extension, the file is neither copied nor added;
                            // only a warning is logged.
                            var msg = new Kernel.Messages.MessageData(
                            ConfigSuite.Internationalization.StringTable.PasteImage_Extension_Invalid,
                            _document.FullNameDocument,
                            null,
                            _document.Path,
                            _document.GetEditorReference());
                            Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, msg);
                        }
                    }
                    catch (Exception e)
                    {
                        string msg = string.Format(ConfigSuite.Internationalization.StringTable.PasteImage_Exception, e.Message);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, new Kernel.Messages.MessageData(
                        msg,
                        _document.FullNameDocument,
                        null,
                        _document.Path,
                        _document.GetEditorReference()));
                    }
                }
            }
        }

        /// <summary>
        /// BeginCompoundDo and EndCompoundDo bracket all the changes, so the pasted image and its
        /// side effects undo and redo as one step.
        /// </summary>
        private void CreateImage(string name, Point? pos, Size size)
        {
            m_oUndoRedoHistory.BeginCompoundDo();
            ClearLastReference();
            // The bitmap is wrapped in a GraphicContainer because paste takes a container of
            // objects rather than a single object.
            var oGroup = new GraphicContainer();
                
            var newObj = new GBitmap();
            newObj.Size._Height = size.Height;
            newObj.Size._Width = size.Width;
            // Without a position, the bitmap keeps the default location that GBitmap gives it.
            if (pos.HasValue)
            {
                newObj.Location._Top = pos.Value.Y;
                newObj.Location._Left = pos.Value.X;
            }
            // Only the file name is stored; the file itself was already written to the images
            // folder by the caller.
            newObj.Source.SrcFile.SourceFile = name;

            oGroup.AddGraphicObject(newObj);

            // Selection and markers are cleared before the paste, so only the pasted content is
            // involved in what follows.
            ClearSelection();
            HideMarkers();
            paste(oGroup, true);

            // The GIF check runs after paste and compares the upper-cased name, so ".gif" and
            // ".GIF" are both recognized.
            if (name.ToUpper().EndsWith(".GIF"))
                newObj.CheckIsEnableGif();

            // Both collections are emptied after the paste, before the compound undo step is
            // closed.
            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();
            m_oUndoRedoHistory.EndCompoundDo();
        }

        /// <summary>
        /// Tests run in order and the first matching type wins. If one of these types derives from
        /// another, the derived type must be tested first or it gets the base type's tool. An
        /// object matching none of them leaves CurrentTool unchanged.
        /// </summary>
        private void GetObjType(Graphics.Objects.IGraphicObject obj)
        {
            if (obj is Graphics.Objects.GBitmap)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Bitmap;
            else if (obj is Graphics.Objects.GRadioButton)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.RadioButton;
            else if (obj is Graphics.Objects.GMenu)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Menu;
            else if (obj is Graphics.Objects.GButton)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Button;
            else if (obj is Graphics.Objects.GListBox)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ListBox;
            else if (obj is Graphics.Objects.GPolyLine)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.PolyLine;
            else if (obj is Graphics.Objects.GEllipse)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Ellipse;
            else if (obj is Graphics.Objects.GGrouping)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Grouping;
            else if (obj is Graphics.Objects.GLine)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Line;
            else if (obj is Graphics.Objects.GUserObject)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.UserObject;
            else if (obj is Graphics.Objects.GRectangle)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Rectangle;
            else if (obj is Graphics.Objects.GDateTimePicker)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.DateTimePicker;
            else if (obj is Graphics.Objects.GTab)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Tab;
            else if (obj is Graphics.Objects.GLabel)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Label;
            else if (obj is Graphics.Objects.GNetControl)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.NetControl;
            else if (obj is Graphics.Objects.ChartObjects.GPieGraph)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.PieGraph;
            else if (obj is Graphics.Objects.ChartObjects.GBarGraph)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.BarGraph;
            else if (obj is Graphics.Objects.ChartObjects.GScatterGraph)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ScatterGraph;
            else if (obj is Graphics.Objects.GAlarm)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Alarm;
            else if (obj is Graphics.Objects.GSmartMessage)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.SmartMessage;
            else if (obj is Graphics.Objects.GPolygon)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Polygon;
            else if (obj is Graphics.Objects.GBrowserCtrl)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Browser;
            else if (obj is Graphics.Objects.GGroupbox)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupBox;
            else if (obj is Graphics.Objects.GDashboard)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Dashboard;
            else if (obj is Graphics.Objects.GComboBox)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ComboBox;
            else if (obj is Graphics.Objects.GCheckBox)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.CheckBox;
            else if (obj is Graphics.Objects.GDataGrid)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.DataGrid;
            else if (obj is Graphics.Objects.GMatrixGrid)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.MatrixGrid;
            else if (obj is Graphics.Objects.GSlider)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Slider;
            else if (obj is Graphics.Objects.GSymbol)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Symbol;
            else if (obj is Graphics.Objects.GTextBox)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.TextBox;
            else if (obj is Graphics.Objects.MultiTagViewer)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.MultitagViewer;
            else if (obj is Graphics.Objects.GTrend)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Trend;
            else if (obj is Graphics.Objects.GTrendScottPlot)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.TrendScottPlot;
            else if (obj is Graphics.Objects.GVideoPlayer)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.VideoPlayer;
            else  if (obj is Graphics.Objects.GGroupScreen)
                m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupScreen;
            #region Net Control

            // A NetControl also needs its ControlType copied, so the create tool knows which kind
            // of control to build.
            if (obj is Graphics.Objects.GNetControl)
                m_oGOCreateTool.NetControl = (obj as Graphics.Objects.GNetControl).ControlType;

            #endregion

            // Both the top canvas and the offset panel get the cursor for the chosen tool, so the
            // cursor looks the same over either surface.
            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
            offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
        }

        #region Tool

        /// <summary>
        /// CleanTool sets the tool to None. Unlike GetObjType, it does not assign the returned
        /// cursor to topCanvas or offsetPanel.
        /// </summary>
        public void CleanTool()
        {
            m_oGOCreateTool.CurrentTool = GraphicsObjects.None;
            m_oGOCreateTool.CurrentCursor();

        }

        #endregion

        /// <summary>
        /// This command handler delegates to the parameterless CanPaste overload to enable or
        /// disable the paste command.
        /// </summary>
        private void CanPaste(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanPaste();
        }
    }
}
