/*
 * Handles pasting images into the view, picking a creation tool from an existing graphic object,
 * and deciding whether the paste and delete commands can run. A pasted image comes from clipboard
 * bitmap data (PasteImage) or from a clipboard file list (PasteImageFile). Either way the image is
 * saved or copied into Paths.ImagesPath, then handed to CreateImage. CreateImage wraps it in a
 * GBitmap inside a GraphicContainer and sends it through the view's paste routine as one compound
 * undo step. GetObjType and CleanTool set the shared m_oGOCreateTool and refresh the cursors from
 * it; the CanPaste and CanDelete handlers only inspect the clipboard and the selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Containers;
using Editors;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using WPFHelpers.Controls;
using Logger = Kernel.Helpers.Logger;
using Point = System.Windows.Point;
using RadioButton = System.Windows.Controls.RadioButton;
using Size = System.Windows.Size;
using Windows = System.Windows;
using Binding = System.Windows.Data.Binding;

namespace Graphics
{
    /// <summary>
    /// Control grafico base sul quale vengono elaborati da codice gli oggetti grafici
    /// </summary>
    public partial class GView : Grid, IView, ISelectable
    {
        #region Private

        /// <summary>
        /// Esegue il PasteImage (dell'immagine contenuta nella Clipboard)
        /// </summary>
        /// <param name="pos">Punto in cui posizionare l'immagine</param>
        private void PasteImage(Point? pos)
        {
            // Any exception while reading the clipboard, writing the PNG or creating the object is
            // caught here and logged against the current document, so a failed paste never
            // propagates to the caller.
            try
            {
                // WPF's Clipboard.GetImage returns null when no bitmap is present; that case then
                // fails inside this try block and ends up in the error log.
                BitmapSource source = Clipboard.GetImage();

                // Creazione bitmap dalla ClipBoard
                // Salvataggio in cartella locale

                string name = $"{Guid.NewGuid()}.png";
                // The GUID-based name keeps each pasted bitmap in its own file, so repeated pastes
                // never collide in the images folder even though FileMode.Create would overwrite a
                // file with the same name.
                using (var fileStream = new FileStream(Path.Combine(Paths.ImagesPath, name), FileMode.Create))
                {
                    // PNG encoding keeps the clipboard pixels lossless; the using block closes the
                    // file before CreateImage references it by name.
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(source));
                    encoder.Save(fileStream);
                }

                // Creazione
                this.CreateImage(name, pos, new Size(source.Width, source.Height));
            }
            catch (Exception exp)
            {
                // The localized message embeds the exception text and is logged with the
                // document's name, path and editor reference so the error is tied to this
                // document.
                string message = string.Format(StringTable.PasteImage_Exception, exp.Message);
                Logger.Log(LogLevel.MessageSeverity.ERR, new MessageData(message, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
            }
        }

        /// <summary>
        /// Esegue il PasteImage (del nome del file contenuto nella Clipboard)
        /// </summary>
        /// <param name="pos">Punto in cui posizionare l'immagine</param>
        private void PasteImageFile(Point? pos)
        {
            List<string> fileNames = Clipboard.GetFileDropList().Cast<string>().ToList();

            if (fileNames != null)
            {
                // Extensions are stored upper-case, and each file's extension is upper-cased
                // before the lookup, so "photo.Jpg" matches ".JPG"; a file with no extension
                // yields an empty string and is rejected.
                List<string> extensions = new List<string>()
                {
                    ".BMP",".GIF",".ICO",".JPG",".JPEG",".JPE",".JFIF",".PNG",".TIF",".TIFF",".GIF"
                };

                // Every file in the drop list is handled on its own, so several images can be
                // pasted in one operation, each becoming its own object.
                foreach (string fileName in fileNames)
                {
                    // The try sits inside the loop so one unreadable or uncopyable file is logged
                    // and the remaining files are still pasted.
                    try
                    {
                        string extension = Path.GetExtension(fileName);
                        if (extensions.Contains(extension.ToUpper()))
                        {
                            // Determina nome del file
                            string name = Path.GetFileNameWithoutExtension(fileName);

                            // Completa il percorso con il nome delle immagine
                            string fullName = Path.Combine(Paths.ImagesPath, name + extension);

                            // Controlla se il file esiste
                            while (File.Exists(fullName))
                            {
                                // On a name clash the suffix is appended before the extension
                                // until a free name is found, e.g. logo.png existing gives
                                // logo-Copy.png, then logo-Copy-Copy.png; the original extension
                                // casing is kept.
                                name += "-Copy";
                                fullName = Path.Combine(Paths.ImagesPath, name + extension);
                            }

                            // Copia il file nella cartella del progetto quindi aggiunge l'immagine alla pagina
                            File.Copy(fileName, fullName);



                            // Here the size is taken in pixels from the copied file, while
                            // PasteImage uses the BitmapSource's Width and Height in
                            // device-independent units; the two agree only for 96 DPI images.
                            Size size = new Size();

                            using (var fileStream = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // DelayCreation avoids decoding the full image just to read its
                                // dimensions; the stream is opened read-only with FileShare.Read
                                // and closed right after the pixel size is read.
                                BitmapFrame frame = BitmapFrame.Create(fileStream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                                size.Width = frame.PixelWidth;
                                size.Height = frame.PixelHeight;
                            }

                            // Creazione
                            this.CreateImage(name + extension, pos, size);
                        }
                        else
                        {
                            // An unsupported extension is reported as an error and the loop
                            // continues with the next file.
                            MessageData message = new MessageData(StringTable.PasteImage_Extension_Invalid, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference());
                            Logger.Log(LogLevel.MessageSeverity.ERR, message);
                        }
                    }
                    catch (Exception exp)
                    {
                        string message = string.Format(StringTable.PasteImage_Exception, exp.Message);
                        Logger.Log(LogLevel.MessageSeverity.ERR, new MessageData(message, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
                    }
                }
            }
        }

        /// <summary>
        /// Crea una immagine 
        /// </summary>
        /// <param name="name">Nome del file</param>
        /// <param name="pos">Posizione</param>
        /// <param name="size">Dimensione</param>
        private void CreateImage(string name, Point? pos, Size size)
        {
            // BeginCompoundDo and the matching EndCompoundDo below group clearing, pasting and the
            // GIF check into a single undo step, so one undo removes the whole pasted image.
            this.m_oUndoRedoHistory.BeginCompoundDo();

            // Prima di aggiungere oggetti
            this.ClearLastReference();

            // Creazione contenitore
            GraphicContainer paste = new GraphicContainer();
            // The GBitmap gets the measured size up front; without a position it keeps its default
            // location, otherwise its top-left corner is placed at the given point.
            GBitmap obj = new GBitmap();
            obj.Size._Height = size.Height;
            obj.Size._Width = size.Width;

            if (pos.HasValue)
            {
                obj.Location._Top = pos.Value.Y;
                obj.Location._Left = pos.Value.X;
            }

            // Only the bare file name is stored, relative to the images folder, which is why both
            // callers first place the file in Paths.ImagesPath.
            obj.Source.SrcFile.SourceFile = name;
            // The bitmap travels inside a container so it goes through the same paste path used
            // for copied graphic objects.
            paste.AddGraphicObject(obj);

            // Disabilita la selezione
            this.ClearSelection();

            // Nasconde i marker
            this.HideMarkers();

            // Incolla il contenitore nella pagina
            this.paste(paste, true);

            // The GIF check runs after the object has been pasted into the page; the upper-cased
            // comparison makes it match ".gif" in any casing.
            if (name.ToUpper().EndsWith(".GIF"))
            {
                obj.CheckIsEnableGif();
            }

            // Pulisce le dimensioni e le posizioni originali
            this.m_oOriginalSize.Clear();
            // Both original-size and original-location collections are emptied once the image is
            // placed, so they hold no entries at the end of the paste.
            this.m_oOriginalLocation.Clear();

            this.m_oUndoRedoHistory.EndCompoundDo();
        }

        /// <summary>
        /// Reperisce il tipo di oggetto dall'oggetto specifico
        /// </summary>
        /// <param name="obj"></param>
        private void GetObjType(IGraphicObject obj)
        {
            // Checks run top to bottom and stop at the first match, so if a type derives from one
            // listed later the earlier check decides; an object matching none leaves CurrentTool
            // unchanged, though the cursors are still refreshed.
            if (obj is GLine)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Line;
            }
            else if (obj is GNetControl)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.NetControl;
                // For a GNetControl the control type is copied as well, so the tool recreates the
                // same kind of control and not just a generic one.
                m_oGOCreateTool.NetControl = (obj as GNetControl).ControlType;
            }
            else if (obj is GSlider)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Slider;
            }
            else if (obj is GDashboard)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Dashboard;
            }
            else if (obj is GLabel)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Label;
            }
            else if (obj is GTextBox)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.TextBox;
            }
            else if (obj is GDateTimePicker)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.DateTimePicker;
            }
            else if (obj is GAlarm)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Alarm;
            }
            else if (obj is GButton)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Button;
            }
            else if (obj is GRectangle)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Rectangle;
            }
            else if (obj is GComboBox)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ComboBox;
            }
            else if (obj is GCheckBox)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.CheckBox;
            }
            else if (obj is GGroupbox)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupBox;
            }
            else if (obj is GListBox)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ListBox;
            }
            else if (obj is GTab)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Tab;
            }
            else if (obj is GGroupScreen)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.GroupScreen;
            }
            else if (obj is GMenu)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Menu;
            }
            else if (obj is MultiTagViewer)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.MultitagViewer;
            }
            else if (obj is GDataGrid)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.DataGrid;
            }
            else if (obj is GMatrixGrid)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.MatrixGrid;
            }
            else if (obj is GRadioButton)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.RadioButton;
            }
            else if (obj is GBitmap)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Bitmap;
            }
            else if (obj is GSymbol)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Symbol;
            }
            else if (obj is GGrouping)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Grouping;
            }
            else if (obj is GEllipse)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Ellipse;
            }
            else if (obj is GPolyLine)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.PolyLine;
            }
            else if (obj is GPolygon)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Polygon;
            }
            else if (obj is GTrendScottPlot)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.TrendScottPlot;
            }
            else if (obj is GTrend)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Trend;
            }
            else if (obj is GBrowserCtrl)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.Browser;
            }
            else if (obj is GVideoPlayer)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.VideoPlayer;
            }
            else if (obj is GUserObject)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.UserObject;
            }
            else if (obj is GBarGraph)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.BarGraph;
            }
            else if (obj is GPieGraph)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.PieGraph;
            }
            else if (obj is GScatterGraph)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.ScatterGraph;
            }
            else if (obj is GSmartMessage)
            {
                m_oGOCreateTool.CurrentTool = GraphicsObjects.SmartMessage;
            }

            // Both offsetPanel and topCanvas take the cursor that matches the tool just chosen.
            offsetPanel.Cursor = m_oGOCreateTool.CurrentCursor();
            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
        }

        #endregion Private

        /// <summary>
        /// Pulisce lo strumento
        /// </summary>
        public void CleanTool()
        {
            // Resetting to None stops further object creation; only topCanvas gets its cursor
            // refreshed here, while GetObjType also sets offsetPanel's.
            m_oGOCreateTool.CurrentTool = GraphicsObjects.None;

            topCanvas.Cursor = m_oGOCreateTool.CurrentCursor();
        }

        #region Commands - Paste

        /// <summary>
        /// Restituisce valore che indica se in presenza di un paste è possibile le incolla gli oggetti
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command's enabled state is recomputed on each query from the current clipboard
            // contents.
            e.CanExecute = this.CanPaste();
        }

        /// <summary>
        /// Restituisce valore che indica se in presenza di un paste è possibile le incolla gli oggetti
        /// </summary>
        private bool CanPaste()
        {
            // Controlla la presenza di:
            // - immagini

            if (Clipboard.ContainsFileDropList())
            {
                // Any file drop list enables Paste regardless of file types; extension filtering
                // happens later in PasteImageFile, which logs unsupported files.
                return true;
            }
            else if (Clipboard.ContainsImage())
            {
                return true;
            }

            // Controlla la presenza di:
            // - oggetti grafici

            object data = Clipboard.GetDataObject().GetData(DataFormats.Xaml);
            // XAML data on the clipboard is taken as copied graphic objects, the third source that
            // enables Paste after file lists and bitmaps.
            if (data != null)
            {
                return true;
            }

            return false;
        }

        #endregion Commands - Paste

        #region Commands - Delete

        /// <summary>
        /// Esegue il comando per la cancellazione degli oggetti selezionati
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // While oComboView's drop-down is open the Delete command does nothing, so selected
            // objects stay untouched.
            if (!oComboView.IsDropDownOpen)
            {
                DeleteSelectedObjects();
            }
        }

        /// <summary>
        /// Restituisce valore che indica se è possibile eseguire il comando per la cancellazione degli oggetti
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanDelete();
        }

        /// <summary>
        /// Restituisce valore che indica se è possibile eseguire il comando per la cancellazione degli oggetti
        /// </summary>
        private bool CanDelete()
        {
            // Delete is enabled only with at least one selected object; an empty selection
            // disables it.
            return m_oSelectedObjects.Count > 0;
        }

        #endregion Commands - Delete
    }
}
