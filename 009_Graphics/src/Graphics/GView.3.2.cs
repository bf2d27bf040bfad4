using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Messages;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Printing;
using System.Windows.Input;
using WPFHelpers.Controls;
using System.IO.IsolatedStorage;

namespace Graphics
{
    /// <summary>
    /// Interaktionslogik für GView.xaml
    /// </summary>
    public partial class GView : IView
    {

        #region Events


#if false // repeat of GView.4.cs
        /// <summary>
        /// Paste is offered for a file-drop list, an image, or XAML data on the clipboard; any
        /// other clipboard content disables it.
        /// </summary>
        private Boolean CanPaste()
        {

            if (Clipboard.ContainsFileDropList())
                return true;

            if (Clipboard.ContainsImage())
                return true;

            return Clipboard.GetDataObject().GetData(DataFormats.Xaml) != null;

        }


        /// <summary>
        /// Delete is ignored while the view combo box drop-down is open.
        /// </summary>
        private void DeleteExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

            if (oComboView.IsDropDownOpen == true)
            {
                return;
            }

            DeleteSelectedObjects();

        }

        private void CanDelete(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanDelete();
        }

        /// <summary>
        /// Delete is available only while at least one object is selected.
        /// </summary>
        private Boolean CanDelete()
        {

            if (m_oSelectedObjects.Count > 0)
                return true;

            return false;

        }
#endif

        #endregion

        /// <summary>
        /// Right-clicks on the offset panel are forwarded only while a polygon or polyline is being
        /// drawn and are then marked handled, so finishing works outside the top canvas as well.
        /// </summary>
        private void offsetPanel_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon ||
                m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine)
            {
                topCanvas_PreviewMouseRightButtonDown(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finishes a polyline or polygon when one is being drawn with at least two points;
        /// otherwise the right-click selects the hit object or clears the selection.
        /// </summary>
        private void topCanvas_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            try
            {

                // Kontextmenü erstellen
                if (this.ContextMenu == null)
                    createContextMenu();

                m_oOutsideSelectedObject = null;

                Point position = Mouse.GetPosition(sender as IInputElement);

                startmovepoint = Mouse.GetPosition(this.topCanvas);

                _lastReferencedObject = HitTest(position);

                // Fewer than two creation points do not end drawing; the click then falls through
                // to selection handling.
                if ((m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine ||
                    m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon) &&
                    m_oGOCreateTool.CreationPoints.Count > 1)
                {
                    if (ribbonRefresher != null)
                        ribbonRefresher.Invoke();

                    this.HideMarkers();

                    CleanHelperOffsets();

                    // Finalize(true) builds the object from the collected points; a null result
                    // means it could not be built and the tool is finalized again with false to
                    // discard it.
                    AbstractGObject l_oGO = this.m_oGOCreateTool.Finalize(true, null);

                    if (l_oGO != null)
                    {
                        FrameworkElement l_oComponent = l_oGO.Component;
                        // The insert location is read from the component's Canvas.Left and
                        // Canvas.Top as Finalize left them.
                        Point location = new Point(Canvas.GetLeft(l_oComponent), Canvas.GetTop(l_oComponent));

                        // Point-based objects get CanChanging handlers on location and size, and
                        // lines also on their endpoints, so edits to these values pass through
                        // SizeLocation_CanChanging.
                        if (l_oGO is AbstractGObjectWithPoints)
                        {
                            l_oGO.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                            l_oGO.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);
                            l_oGO.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                            l_oGO.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);

                            if (l_oGO is GLine)
                            {
                                (l_oGO as GLine).LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                                (l_oGO as GLine).LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);
                                (l_oGO as GLine).LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                                (l_oGO as GLine).LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);
                            }
                        }

                        // The object is inserted before it is selected, so the selection refers to
                        // an object already on the canvas.
                        this.InsertObject(l_oGO, location, false);
                        this.SetSelectedObject(l_oGO);
                    }
                    else
                    {
                        this.m_oGOCreateTool.Finalize(false, null);
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning,
                            new MessageData(StringTable.GView_SinglePointObjectError, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
                    }

                    // Any running auto-resize timer is stopped and released once drawing ends, so
                    // it does not keep acting on the finished object.
                    if (whileTimer != null)
                    {
                        m_bAutomaticResizing = false;
                        whileTimer.Dispose();
                        whileTimer = null;
                    }

                    UpdateComboBoxItems(); // Refresh the ComboBoxes
                    e.Handled = true;
                }
                else
                {
                    IGraphicObject l_oIGO = GraphicObjectFromFrameworkElement(this._lastReferencedObject);

                    // A GViewElement is not selected; a right-click on it leaves the selection
                    // unchanged, and only a click on empty space clears it.
                    if (l_oIGO != null && !(l_oIGO is GViewElement))
                    {
                        MakeSelection(l_oIGO);
                    }
                    else if (_lastReferencedObject == null)
                    {
                        this.SetSelectedObject(null);
                        this.ClearSelection();
                    }
                }
            }
            catch (Exception)
            {

                // Any exception while handling the click ends the select control instead of
                // propagating out of the event handler.
                this.SelectControl_Finalize();
            }
        }

        /// <summary>
        /// A double-click finishes a polygon or polyline without the two-point check used by the
        /// right-click, so Finalize may return null here and the warning is logged.
        /// </summary>
        private void scroll_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            if (m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon ||
                m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine)
            {
                this.HideMarkers();

                CleanHelperOffsets();

                AbstractGObject l_oGO = this.m_oGOCreateTool.Finalize(true, null);

                if (l_oGO != null)
                {
                    FrameworkElement l_oComponent = l_oGO.Component;
                    Point point = new Point(Canvas.GetLeft(l_oComponent), Canvas.GetTop(l_oComponent));

                    if (l_oGO is AbstractGObjectWithPoints)
                    {
                        l_oGO.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                        l_oGO.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);
                        l_oGO.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                        l_oGO.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);

                        if (l_oGO is GLine)
                        {
                            (l_oGO as GLine).LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                            (l_oGO as GLine).LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);
                            (l_oGO as GLine).LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                            (l_oGO as GLine).LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);
                        }
                    }

                    this.InsertObject(l_oGO, point, false);
                    this.SetSelectedObject(l_oGO);

                    // The timer is stopped only when an object was built; on failure it keeps
                    // running.
                    if (whileTimer != null)
                    {
                        m_bAutomaticResizing = false;
                        whileTimer.Dispose();
                        whileTimer = null;
                    }
                }
                else
                {
                    this.m_oGOCreateTool.Finalize(false, null);
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning,
                        new MessageData(StringTable.GView_SinglePointObjectError, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
                }

                // The ribbon is refreshed after finishing whether or not the object was built.
                if (ribbonRefresher != null)
                    ribbonRefresher.Invoke();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Throws OperationCanceledException when cancellation has been requested on the token, and
        /// returns otherwise.
        /// </summary>
        public void CheckTaskCancelled()
        {
            if (token.IsCancellationRequested)
            {
                token.ThrowIfCancellationRequested();
            }
        }
    }

}
