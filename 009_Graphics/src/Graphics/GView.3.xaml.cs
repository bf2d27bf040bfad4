/*
 * Implements cut, copy and paste of the view's selected graphic objects through the clipboard. Cut
 * and copy sort the selection by Z index, clone each object into a GraphicContainer, serialize it
 * with DataContractSerializer to an in-memory text stream, and store the decoded text under the
 * Xaml clipboard format. Cut then clears the selection rectangle, deletes the objects and empties
 * the selection. Copy also sets lastReference and notifies clearReferenceHandler. Paste prefers a
 * clipboard image, then a file drop list, and otherwise deserializes Xaml text back into a
 * container and pastes it as a single compound undo step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;
using Containers;
using ConfigSuite.Security;
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Newtonsoft.Json;
using Point = System.Windows.Point;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : System.Windows.Controls.Grid, IView
    {
        #region Private methods

        private void CutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // While the combo's drop-down is open the command returns at once, so nothing reaches
            // the clipboard.
            if (oComboView.IsDropDownOpen)
                return;

            GraphicContainer oData = new GraphicContainer();
            MemoryStream oMemStream = new MemoryStream();

            //Ordenar lista por indice Z
            m_oSelectedObjects = m_oSelectedObjects.OrderBy(obj => obj.ZIndex).ToList();

            // Clones, not the selected objects themselves, go into the container, and they are
            // added in ascending Z order.
            foreach (IGraphicObject oObject in m_oSelectedObjects)
            {
                var oClonedObject = (IGraphicObject)oObject.Clone();
                oData.AddGraphicObject(oClonedObject);
            }

            // The text writer created on a bare stream writes UTF-8, which is why the buffer is
            // decoded with UTF8Encoding below.
            XmlDictionaryWriter oFileWriter = XmlDictionaryWriter.CreateTextWriter(oMemStream);
            new DataContractSerializer(oData.GetType()).WriteObject(oFileWriter, oData);

            oFileWriter.Close();
            oFileWriter = null;

            byte[] oBuffer = oMemStream.GetBuffer();
            string szXamlEncoded = new System.Text.UTF8Encoding().GetString(oBuffer);

            oMemStream.Close();
            oMemStream.Dispose();
            oMemStream = null;
            Clipboard.SetData(DataFormats.Xaml, szXamlEncoded);

            // The selection rectangle is collapsed to a zero-size box at the canvas origin before
            // the objects are removed.
            m_oRectangleSelection.SetValue(Canvas.LeftProperty, (double)0);
            m_oRectangleSelection.SetValue(Canvas.TopProperty, (double)0);
            m_oRectangleSelection.SetValue(FrameworkElement.WidthProperty, (double)0);
            m_oRectangleSelection.SetValue(FrameworkElement.HeightProperty, (double)0);

            // The selected objects are deleted first, and only then is the selection cleared.
            DeleteSelectedObjects();
            ClearSelection();
            lastAction = "Cut";
        }

        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCut();
        }
        
        private bool CanCut()
        {
            if (m_oSelectedObjects == null)
                return false;

            return m_oSelectedObjects.Count > 0;
        }

        private void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (oComboView.IsDropDownOpen)
                return;

            // The document's CopyExecuted flag is raised for the duration of the copy and lowered
            // after the clipboard is set.
            _document.CopyExecuted = true;

            GraphicContainer oData = new GraphicContainer();
            MemoryStream oMemStream = new MemoryStream();
            string szDocPath = null;
            string szXamlEncoded;

            m_oSelectedObjects = m_oSelectedObjects.OrderBy(obj => obj.ZIndex).ToList();

            foreach (IGraphicObject oObject in m_oSelectedObjects)
            {
                var oClonedObject = (IGraphicObject)oObject.Clone();
                oData.AddGraphicObject(oClonedObject);
            }

            // Finds the top-left-most object, with the smallest _Left and ties broken by the
            // smallest _Top. For (10,50), (10,30) and (40,0), n2 moves to index 1 at i=1, stays
            // there, and lastReference becomes (30,50). With an empty selection the loop never
            // runs, so neither lastReference nor the handler is touched.
            int n2 = 0;
            for(int i = 0; i < m_oSelectedObjects.Count; i++)
            {
                if(m_oSelectedObjects[i].Location._Left < m_oSelectedObjects[n2].Location._Left)
                {
                    n2 = i;
                }

                if(m_oSelectedObjects[i].Location._Left == m_oSelectedObjects[n2].Location._Left)
                {
                    if(m_oSelectedObjects[i].Location._Top < m_oSelectedObjects[n2].Location._Top)
                    {
                        n2 = i;
                    }
                }

                if(i == m_oSelectedObjects.Count - 1)
                {
                    if(m_oSelectedObjects.Count > n2)
                    {
                        lastReference = new Point(m_oSelectedObjects[n2].Location._Left + 20, m_oSelectedObjects[n2].Location._Top + 20);
                        
                        // szDocPath stays null unless the chosen object's ParentSecurity is a
                        // GDocument, and the handler is invoked with that value either way.
                        if(m_oSelectedObjects[n2].ParentSecurity != null)
                        {
                            if(m_oSelectedObjects[n2].ParentSecurity is GDocument)
                            {
                                szDocPath = ((GDocument)m_oSelectedObjects[n2].ParentSecurity).FullName;
                            }
                        }
                        clearReferenceHandler.Invoke(szDocPath);
                    }
                }
            }

            XmlDictionaryWriter oFileWriter = XmlDictionaryWriter.CreateTextWriter(oMemStream);
            new DataContractSerializer(oData.GetType()).WriteObject(oFileWriter, oData);

            oFileWriter.Close();
            oFileWriter = null;

            byte[] oBuffer = oMemStream.GetBuffer();
            szXamlEncoded = new System.Text.UTF8Encoding().GetString(oBuffer);

            oMemStream.Close();
            oMemStream.Dispose();
            oMemStream = null;
            Clipboard.SetData(DataFormats.Xaml, szXamlEncoded);
            lastAction = "Copy";

            _document.CopyExecuted = false;
        }

        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCopy();
        }

        private bool CanCopy()
        {
            if (m_oSelectedObjects == null)
                return false;

            return m_oSelectedObjects.Count > 0;
        }

        private void PasteExecuted(object sender, RoutedEventArgs e)
        {
            // Records whether the paste came from a keyboard event, and paste receives that flag.
            bool bKeyboardButton = e is KeyboardEventArgs;
            if (oComboView.IsDropDownOpen)
                return;
            // Images take precedence over file drop lists, and both take precedence over
            // serialized graphic objects. Both are placed at the context menu position, which may
            // be null.
            if(Clipboard.ContainsImage())
            {
                PasteImage(GetContextMenuPosition());
            }
            else if(Clipboard.ContainsFileDropList())
            {
                PasteImageFile(GetContextMenuPosition());
            }
            else
            {
                IDataObject oDataObject = Clipboard.GetDataObject();
                object oXamlToPaste = null;
                // Any exception while reading the Xaml format is treated as having nothing to
                // paste.
                try
                {
                    oXamlToPaste = oDataObject.GetData(DataFormats.Xaml);
                }
                catch
                {
                    oXamlToPaste = null;
                }

                if (oXamlToPaste == null)
                    return;
                
                var encoding = new System.Text.UTF8Encoding();
                string path = System.IO.Path.GetTempPath();

                Guid guid = System.Guid.NewGuid();
                // A GUID-based name in the temp folder gives a fresh file. FileMode.CreateNew
                // throws if that file already exists.
                string tempFile = path + guid.ToString() + ".tmp";

                // The clipboard string is written to the file as UTF-8 bytes, then reopened for
                // reading.
                var fsOut = new FileStream(tempFile, FileMode.CreateNew);
                byte[] bytesInfo = encoding.GetBytes((string)oXamlToPaste);
                fsOut.Write(encoding.GetBytes((string)oXamlToPaste), 0, bytesInfo.Length);
                
                fsOut.Flush();
                fsOut.Close();

                var fsIn = new FileStream(tempFile, FileMode.Open);

                DataContractSerializer oSerializer = new DataContractSerializer(typeof(GraphicContainer));
                // Reader quotas allow strings of up to 1048576 characters, nesting 1024 levels
                // deep and arrays of 4194304 elements, so large copied drawings can be read back.
                XmlDictionaryReaderQuotas aQuotas = new XmlDictionaryReaderQuotas();
                aQuotas.MaxStringContentLength = 1048576;
                aQuotas.MaxDepth = 1024;
                aQuotas.MaxArrayLength = 4194304;

                XmlDictionaryReader oReader = XmlDictionaryReader.CreateTextReader(fsIn, aQuotas);

                GraphicContainer oData;
                try
                {
                    oData = (GraphicContainer)oSerializer.ReadObject(oReader);
                }
                catch (SerializationException)
                {
                    // Clipboard XAML that is not a serialized container is treated as nothing to paste.
                    oReader.Close();
                    fsIn.Close();
                    fsIn.Dispose();
                    File.Delete(tempFile);
                    return;
                }
                oReader.Close();
                oReader = null;

                fsIn.Close();
                fsIn.Dispose();
                oSerializer = null;
                File.Delete(tempFile);
                // The current selection and markers are cleared before pasting. The compound undo
                // bracket lets a single undo revert everything paste adds.
                ClearSelection();
                HideMarkers();
                m_oUndoRedoHistory.BeginCompoundDo();
                paste(oData, bKeyboardButton);
                m_oUndoRedoHistory.EndCompoundDo();
            }
        }
        
        /// <summary>
        /// Returns the context menu's origin in topCanvas coordinates, computed as the mouse
        /// position on the canvas minus the mouse position within the menu. For example, (200,150)
        /// on the canvas and (5,10) in the menu give (195,140). Any exception yields null.
        /// </summary>
        private Point? GetContextMenuPosition()
        {
            Point? oContextMenuPosition;
            try
            {
                Point oMousePosition = Mouse.GetPosition(topCanvas);
                Point oContextPosition = Mouse.GetPosition(ContextMenu);
                Vector aVector = oMousePosition - oContextPosition;
                
                oContextMenuPosition = new Point(aVector.X, aVector.Y);
            }
            catch
            {
                oContextMenuPosition = null;
            }

            return oContextMenuPosition;
        }
        #endregion
    }
}
