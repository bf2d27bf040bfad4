/*
 * Handles right-button and double-click mouse input on the graphics view, chiefly to finish
 * drawing multi-point polylines and polygons. While the create tool holds one of those shapes, a
 * right-click (from the offset panel or the top canvas) or a double-click on the scroll area
 * finalizes the tool. It then attaches the view's size/location change guard to the new object,
 * inserts it where it was drawn and selects it. If finalizing yields no object, the creation is
 * discarded and a warning is logged. Otherwise a right-click prepares the context menu and updates
 * the selection from a hit test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Helpers;
using Graphics.IO;
using Graphics.Objects;
using Graphics.Objects.PathTools;
using Graphics.Objects.Properties;
using Graphics.Server.Protocol;
using Graphics.Types;
using Graphics.UndoRedo;
using Graphics.ViewModels;
using Graphics.Views;
using Kernel;
using Kernel.Enum;
using Kernel.FileType;
using Kernel.Helpers;
using Kernel.Math;
using Kernel.Messages;
using Kernel.Threading.Tasks;
using WPFHelpers;
using WPFHelpers.Dialogs;
using Point = System.Windows.Point;

namespace Graphics
{
    /// <summary>
    ///     Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, System.IDisposable, INotifyPropertyChanged
    {
        #region Private Methods

        /// <summary>
        /// Forwards the right-click to the top canvas handler only while a polyline or polygon is
        /// being drawn. It then marks the preview event handled, so later routing does not treat
        /// the click a second time.
        /// </summary>
        private void offsetPanel_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine || m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon)
            {
                topCanvas_PreviewMouseRightButtonDown(sender, e);
                e.Handled = true;
            }
        }


        /// <summary>
        /// Builds the context menu lazily, then either completes a multi-point shape or updates the
        /// selection under the cursor. Any exception is swallowed and ends in
        /// SelectControl_Finalize.
        /// </summary>
        private void topCanvas_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.ContextMenu == null) 
                    createContextMenu();

                m_oOutsideSelectedObject = null;

                var position = Mouse.GetPosition((IInputElement)sender);
                // The hit test uses the position relative to the sender, but the move start point
                // is always measured against topCanvas.
                startmovepoint = Mouse.GetPosition(topCanvas);
                _lastReferencedObject = HitTest(position);

                // Completion needs more than one creation point. With zero or one point, the click
                // falls through to the selection logic below instead.
                if ((m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine || m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon)
                    && m_oGOCreateTool.CreationPoints.Count > 1)
                {
                    if (activeRibbon != null)
                        activeRibbon();

                    HideMarkers();
                    CleanHelperOffsets();

                    // Finalize(true) returns the built object, or null when none could be made.
                    // The null branch calls Finalize(false) to drop the attempt and logs the
                    // single-point warning.
                    AbstractGObject go = m_oGOCreateTool.Finalize(true);

                    if (go != null)
                    {
                        var component = go.Component;
                        // Reads the Canvas.Left/Top already set on the component, so InsertObject
                        // places the object where it was drawn.
                        Point pos = new Point(Canvas.GetLeft(component), Canvas.GetTop(component));

                        // Routes later changes to location and size, and for a GLine to both
                        // endpoints, through SizeLocation_CanChanging.
                        if (go is AbstractGObjectWithPoints)
                        {
                            go.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                            go.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);

                            go.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                            go.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);

                            if (go is GLine y)
                            {
                                y.LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                                y.LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);

                                y.LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                                y.LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);

                            }
                        }

                        InsertObject(go, pos, false);

                        SetSelectedObject(go);
                    }
                    else
                    {
                        m_oGOCreateTool.Finalize(false);

                        Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.GView_SinglePointObjectError, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
                    }

                    // Stops automatic resizing if its timer is running, clearing the flag before
                    // the timer is disposed and released.
                    if (whileTimer != null)
                    {
                        m_bAutomaticResizing = false;
                        whileTimer.Dispose();
                        whileTimer = null;
                    }

                    // Marking the event handled and returning keeps this click from also changing
                    // the selection.
                    UpdateComboBoxItems();
                    e.Handled = true;
                    return;
                }

                // Maps the hit element to its graphic object. A hit on a GViewElement is not
                // selected here.
                var fe = GraphicObjectFromFrameworkElement(_lastReferencedObject);

                if (fe != null && !(fe is GViewElement))
                {
                    MakeSelection(fe);
                    return;
                }

                // Only an empty hit clears the selection. A non-null hit that maps to null or to a
                // GViewElement leaves the selection unchanged.
                if (_lastReferencedObject == null)
                {
                    SetSelectedObject(null);
                    ClearSelection();
                }
            }
            catch (Exception)
            {
                // Any failure during the right-click ends the selection control's current
                // operation.
                SelectControl_Finalize();
            }
        }

        /// <summary>
        /// Double-click counterpart of the right-click completion. It has no creation-point count
        /// check, so Finalize(true) alone decides. The timer is stopped only when an object was
        /// produced, and activeRibbon runs after finalizing rather than before.
        /// </summary>
        private void scroll_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine || m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon)
            {
                HideMarkers();
                CleanHelperOffsets();

                AbstractGObject go = m_oGOCreateTool.Finalize(true);

                if (go != null)
                {
                    var component = go.Component;
                    Point pos = new Point(Canvas.GetLeft(component), Canvas.GetTop(component));

                    #region Set CanChangingTraker

                    if (go is AbstractGObjectWithPoints)
                    {
                        go.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                        go.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);

                        go.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                        go.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);

                        if (go is GLine y)
                        {
                            y.LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                            y.LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);

                            y.LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                            y.LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);

                        }
                    }
                    #endregion

                    InsertObject(go, pos, false);

                    SetSelectedObject(go);

                    if (whileTimer != null)
                    {
                        m_bAutomaticResizing = false;
                        whileTimer.Dispose();
                        whileTimer = null;
                    }
                }
                else
                {
                    m_oGOCreateTool.Finalize(false);

                    Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.GView_SinglePointObjectError, _document.FullNameDocument, null, _document.Path, _document.GetEditorReference()));
                }

                if (activeRibbon != null)
                    activeRibbon();

                // Handled only in the polyline/polygon case, so double-clicks with other tools
                // keep routing normally.
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Throws OperationCanceledException once cancellation has been requested on the shared
        /// token, and otherwise returns without effect. Long-running work can call it between steps
        /// to stop early.
        /// </summary>
        public void CheckTaskCancelled()
        {
           if (token.IsCancellationRequested)
                token.ThrowIfCancellationRequested();
        }
    }
}
