/*
 * Finishes the left-button gesture on the editor's top canvas when the mouse is released, whether
 * that gesture was creating an object with the creation tool, dragging the selection, resizing it
 * or drawing a rubber-band selection rectangle. The gesture is identified by state fields set
 * before the release: isMovingUndraggable, m_bDuplicating, m_bMoving, m_bSizing and m_bSelecting,
 * plus the tool's creation state. Pre-gesture sizes and locations are read from m_oOriginalSize
 * and m_oOriginalLocation, which are indexed in step with m_oSelectedObjects. A compound undo step
 * opens first, and each exit path, including the catch, closes it if it is still open.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Controls;
using Graphics.Dialogs;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Memento;
using SV._Graphics.Objects.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, Editors.IView
    {
        #region Event Handlers
        /// <summary>
        /// Mouse-up handler for the top canvas, preview phase. Its branches run in a fixed order:
        /// creation returns early, then moving, then sizing, then selecting, so later checks only
        /// run when no earlier branch returned.
        /// </summary>
        private void topCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opened before any work so that the mementos recorded below are grouped into one undo
            // entry. Each return closes it again.
            m_oUndoRedoHistory.BeginCompoundDo();

            try
            {
                m_oOutsideSelectedObject = null;
                topCanvas.ReleaseMouseCapture();

                // A drag of an object that cannot be moved leaves nothing to record, so the
                // handler closes the undo step, resets the flag and stops here.
                if (isMovingUndraggable)
                {
                    if (m_oUndoRedoHistory.IsCompoundindDo)
                        m_oUndoRedoHistory.EndCompoundDo();

                    isMovingUndraggable = false;
                    return;
                }

                // The position is taken relative to the sender, so hit testing and the comparison
                // with startmovepoint use canvas coordinates.
                Point pFrameworkDownUp = Mouse.GetPosition((IInputElement)sender);
                FrameworkElement oFrameworkElement = HitTest(pFrameworkDownUp);
                endmovepoint = pFrameworkDownUp;

                // While the creation tool is active, the release either completes the object or
                // returns at once so the tool can take more points.
                if (m_oGOCreateTool.IsCreatingAnObject())
                {
                    // A line can also finish when the release point differs from the press point
                    // and at least two creation points exist, even if CanFinalize says no.
                    if (m_oGOCreateTool.CanFinalize()
                        || (m_oGOCreateTool.CurrentTool == GraphicsObjects.Line
                            && endmovepoint != startmovepoint
                            && m_oGOCreateTool.CreationPoints.Count > 1))
                    {
                        // Stops the automatic-resize timer and clears its flag before finalizing,
                        // so that no tick acts on the object after it is placed.
                        if (whileTimer != null)
                        {
                            m_bAutomaticResizing = false;
                            whileTimer.Dispose();
                            whileTimer = null;
                        }

                        HideMarkers();
                        CleanHelperOffsets();

                        AbstractGObject oNew = m_oGOCreateTool.Finalize(true, null);

                        if (ribbonRefresher != null)
                            ribbonRefresher();

                        // A null result means nothing was created. Only the undo step is closed,
                        // and no insert or selection follows.
                        if (oNew == null)
                        {
                            if (m_oUndoRedoHistory.IsCompoundindDo)
                                m_oUndoRedoHistory.EndCompoundDo();
                            return;
                        }

                        FrameworkElement oComponent = oNew.Component;
                        // The new object is inserted at the canvas position its component already
                        // has, as set by Finalize.
                        Point pLocation = new Point(Canvas.GetLeft(oComponent), Canvas.GetTop(oComponent));

                        InsertObject(oNew, pLocation, false);
                        SetSelectedObject(oNew);

                        // Point-based shapes get SizeLocation_CanChanging on their position and
                        // size properties, and lines also get it on both endpoints. Every other
                        // object gets separate location and size handlers.
                        if (oNew is AbstractGObjectWithPoints)
                        {
                            oNew.Location.Top.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            oNew.Location.Left.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            oNew.Size.Width.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            oNew.Size.Height.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));

                            if (oNew is GLine oNewLine)
                            {
                                oNewLine.LinePosition.LineX1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                oNewLine.LinePosition.LineY1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                oNewLine.LinePosition.LineX2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                oNewLine.LinePosition.LineY2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            }
                        }
                        else
                        {
                            oNew.Location.Top.RegisterCanChanging(new canChanging(Location_CanChanging));
                            oNew.Location.Left.RegisterCanChanging(new canChanging(Location_CanChanging));
                            oNew.Size.Width.RegisterCanChanging(new canChanging(Size_CanChanging));
                            oNew.Size.Height.RegisterCanChanging(new canChanging(Size_CanChanging));
                        }

                        if (oNew is GNetControl)
                            NetControlWrapperHelper(oNew as GNetControl);

                        // User objects take their parent name and tags from the creation tool. A
                        // null in the tool's values is replaced by an empty string or an empty tag
                        // list.
                        if (oNew is GUserObject oUserObject)
                        {
                            oUserObject.TemplateParentInfo.ParentName = m_oGOCreateTool.UserObjectParentName ?? "";
                            oUserObject.ObjectTags.ResetDic(m_oGOCreateTool.UserObjectTags ?? new List<ObjectTagItem>(), oNew, false);

                            GSize oUserSize = oUserObject.GetSize(true);
                            GDocument oDocument = (GDocument)Document;

                            // The object's right edge may not pass twice the window width. For
                            // example, with a window width of 800, X = 1500 and width 200, the
                            // edge is 1700, which is over 1600, so a warning is logged, stretch
                            // goes to index 0 and the width becomes 1600 - 1500 = 100.
                            if (pLocation.X + oUserSize._Width > 2d * oDocument.WindowSize._Width)
                            {
                                Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.InvalidGraphicObjectWidthException_Number, Document.Name, oNew.Name.Text, oDocument.WindowSize._Width * 3d));
                                oUserObject.Stretch.SelectedIndex = 0;
                                oUserObject.Size._Width = oDocument.WindowSize._Width * 2d - pLocation.X;
                            }

                            // The same clamp on the vertical axis: the bottom edge is limited to
                            // twice the window height.
                            if (pLocation.Y + oUserSize._Height > 2d * oDocument.WindowSize._Height)
                            {
                                Logger.Log(LogLevel.MessageSeverity.Warning, string.Format(StringTable.InvalidGraphicObjectHeightException_Number, Document.Name, oNew.Name.Text, oDocument.WindowSize._Height * 3d));
                                oUserObject.Stretch.SelectedIndex = 0;
                                oUserObject.Size._Height = oDocument.WindowSize._Height * 2d - pLocation.Y;
                            }

                            if (m_oGOCreateTool.UserObjectIncludeBackground)
                                oUserObject.GetSize(true);
                        }

                        topCanvas.ReleaseMouseCapture();
                        Focus();
                        // The panel is adjusted through the dispatcher at Input priority, so it
                        // runs after the current layout work instead of inside this handler.
                        Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => AdjustPanel()));
                        UpdateComboBoxItems();

                        if (m_oUndoRedoHistory.IsCompoundindDo)
                            m_oUndoRedoHistory.EndCompoundDo();
                        return;
                    }

                    // The release did not complete the object, so creation goes on and only the
                    // undo step is closed.
                    if (m_oUndoRedoHistory.IsCompoundindDo)
                        m_oUndoRedoHistory.EndCompoundDo();
                    return;
                }

                // With Ctrl held, releasing over an object that was already selected, and was not
                // the object selected by this same press, removes it from the selection. This
                // makes Ctrl-click toggle.
                if (m_bDuplicating)
                {
                    UpdateComboBoxItems();
                }
                else
                {
                    IGraphicObject oHoverObject = GraphicObjectFromFrameworkElement(oFrameworkElement);

                    if (oHoverObject != null
                        && Keyboard.Modifiers == ModifierKeys.Control
                        && m_oSelectedObjects.IndexOf(oHoverObject) >= 0
                        && m_oSelectedOnMouseDown != oHoverObject)
                    {
                        RemoveObjectFromSelection(oHoverObject);
                    }
                }

                // Reset on each release that gets past the creation branch, so that the next press
                // starts without a stale object.
                m_oSelectedOnMouseDown = null;

                // Ends a drag-move. The offsets, canvas flags, expected-scroll sentinels and
                // cursors go back to their idle values before the move is evaluated.
                if (m_bMoving)
                {
                    m_dLastOffsetX = 0;
                    m_dLastOffsetY = 0;

                    bool bMoved = false;

                    DynamicCanvas.CanShrink = true;
                    DynamicCanvas.IsMoving = false;
                    DynamicCanvas.AdjustScroll = true;
                    offsetPanel.ExpectedScrollVertical = double.MinValue;
                    offsetPanel.ExpectedScrollHorizontal = double.MinValue;
                    offsetPanel.Cursor = Cursors.Arrow;
                    ((FrameworkElement)topCanvas).Cursor = Cursors.Arrow;
                    scroll.Cursor = Cursors.Arrow;

                    if (m_oSelectedObjects.Count > 0)
                    {
                        List<IGraphicObject> oSelObjs = new List<IGraphicObject>();
                        oSelObjs.AddRange(m_oSelectedObjects);

                        // The move test needs one original location per selected object. If the
                        // counts differ, bMoved stays false.
                        if (m_oOriginalLocation.Count == m_oSelectedObjects.Count)
                        {
                            int indx;
                            for (indx = 0; indx < m_oSelectedObjects.Count; indx++)
                            {
                                if (m_oSelectedObjects[indx].Location._Left - m_oOriginalLocation[indx]._Left != 0
                                    || m_oSelectedObjects[indx].Location._Top - m_oOriginalLocation[indx]._Top != 0)
                                {
                                    bMoved = true;
                                }
                            }
                        }

                        // A move with no change in position is handled as a plain click, and no
                        // undo memento is recorded for it.
                        if (!bMoved)
                        {
                            CleanHelperOffsets();

                            // The selection is cleared unless exactly Ctrl or exactly Shift is
                            // held, so those keys add to the existing selection.
                            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
                                ClearSelection();

                            IGraphicObject oClickedObject = GraphicObjectFromFrameworkElement(oFrameworkElement);

                            if (oClickedObject != null)
                            {
                                MakeSelection(oClickedObject);
                            }
                            else if (DownHitPoint == pFrameworkDownUp && inArea(FrameworkDownUp, pFrameworkDownUp))
                            {
                                // On a release over empty space at the exact press point, the
                                // object under the press is reselected, but only if it belonged to
                                // the selection before it was cleared.
                                IGraphicObject oDownObject = GraphicObjectFromFrameworkElement(FrameworkDownUp);

                                if (oSelObjs.Contains(oDownObject))
                                    MakeSelection(oDownObject);
                            }

                            if (m_oUndoRedoHistory.IsCompoundindDo)
                                m_oUndoRedoHistory.EndCompoundDo();
                            return;
                        }
                    }

                    // operacion undoable
                    if (!m_bDuplicating)
                        m_oUndoRedoHistory.BeginCompoundDo();

                    foreach (IGraphicObject obj in m_oSelectedObjects)
                    {
                        int iIndex = m_oGraphicsArray.IndexOf(obj);
                        int iSelObIndx = m_oSelectedObjects.IndexOf(obj);

                        // One memento per selected object, keyed by its index in m_oGraphicsArray
                        // and holding its pre-move size and location. When the original lists are
                        // too short, empty GSize and GLocation values are stored instead.
                        if (m_oOriginalSize.Count > iSelObIndx && m_oOriginalLocation.Count > iSelObIndx)
                            m_oUndoRedoHistory.Do(new Graphics.Memento.SizeLocationMemento(iIndex, m_oOriginalSize[iSelObIndx], m_oOriginalLocation[iSelObIndx]));
                        else
                            m_oUndoRedoHistory.Do(new Graphics.Memento.SizeLocationMemento(iIndex, new GSize(), new GLocation()));
                    }

                    // Closed without the IsCompoundindDo check used on the other paths.
                    m_oUndoRedoHistory.EndCompoundDo();

                    Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => AdjustPanel()));
                }

                // For a resize, only the first selected object is compared with its original size.
                // If it is unchanged, the handler treats the gesture as a no-op and returns.
                if (m_bSizing)
                {
                    if (m_oSelectedObjects.Count == 0)
                    {
                        if (m_oUndoRedoHistory.IsCompoundindDo)
                            m_oUndoRedoHistory.EndCompoundDo();
                        return;
                    }

                    if (m_oOriginalSize[0]._Width == m_oSelectedObjects[0].Size._Width
                        && m_oOriginalSize[0]._Height == m_oSelectedObjects[0].Size._Height)
                    {
                        if (m_oUndoRedoHistory.IsCompoundindDo)
                            m_oUndoRedoHistory.EndCompoundDo();

                        CleanHelperOffsets();
                        return;
                    }
                }

                // The rubber band selects only objects whose bounds lie strictly inside the
                // rectangle. An object touching an edge is not selected.
                if (m_bSelecting)
                {
                    // make a selection
                    double dSelLeft = Canvas.GetLeft(m_oRectangleSelection);
                    double dSelTop = Canvas.GetTop(m_oRectangleSelection);
                    double dSelRight = dSelLeft + m_oRectangleSelection.Width;
                    double dSelBottom = dSelTop + m_oRectangleSelection.Height;

                    List<IGraphicObject> oNewSelection = new List<IGraphicObject>();

                    for (int iChild = 0; iChild < topCanvas.Children.Count; iChild++)
                    {
                        IGraphicObject oChildObject = GraphicObjectFromFrameworkElement((FrameworkElement)topCanvas.Children[iChild]);

                        // GViewElement items and children that map to no graphic object are never
                        // picked up by the rubber band.
                        if (oChildObject == null || oChildObject is GViewElement)
                            continue;

                        double dLeft = 0;
                        double dTop = 0;
                        double dRight = 0;
                        double dBottom = 0;

                        if (oChildObject is GLine)
                        {
                            Line oChildLine = (Line)oChildObject.ContentControlComponent;

                            // Line bounds come from the smaller and larger of each endpoint pair,
                            // padded by 2 on every side. For example, X1 = 50 and X2 = 20 give a
                            // left of 18 and a right of 52.
                            dLeft = (oChildLine.X1 > oChildLine.X2 ? oChildLine.X2 : oChildLine.X1) - 2d;
                            dTop = (oChildLine.Y1 > oChildLine.Y2 ? oChildLine.Y2 : oChildLine.Y1) - 2d;
                            dRight = (oChildLine.X1 > oChildLine.X2 ? oChildLine.X1 : oChildLine.X2) + 2d;
                            dBottom = (oChildLine.Y1 > oChildLine.Y2 ? oChildLine.Y1 : oChildLine.Y2) + 2d;
                        }
                        else if (oChildObject is GPolyLine)
                        {
                            // Polylines and polygons are bounded by their point collections
                            // instead of their component's size.
                            GOCreateTool.CalculateBoundingRect(((Polyline)oChildObject.ContentControlComponent).Points, ref dLeft, ref dTop, ref dRight, ref dBottom);
                        }
                        else if (oChildObject is GPolygon)
                        {
                            GOCreateTool.CalculateBoundingRect(((Polygon)oChildObject.ContentControlComponent).Points, ref dLeft, ref dTop, ref dRight, ref dBottom);
                        }
                        else
                        {
                            // All other objects use their component's canvas position plus its
                            // Width and Height.
                            dLeft = Canvas.GetLeft((UIElement)oChildObject.Component);
                            dTop = Canvas.GetTop((UIElement)oChildObject.Component);
                            dRight = dLeft + oChildObject.Component.Width;
                            dBottom = dTop + oChildObject.Component.Height;
                        }

                        // Objects that are already selected are skipped, so each object is added
                        // only once.
                        if (dSelLeft < dLeft && dSelRight > dRight && dSelTop < dTop && dSelBottom > dBottom
                            && !m_oSelectedObjects.Contains(oChildObject))
                        {
                            oNewSelection.Add(oChildObject);
                        }
                    }

                    int iAdded = 0;
                    foreach (IGraphicObject oSelected in oNewSelection)
                    {
                        // Every added object except the last passes true, and the last passes
                        // false. With a single new object, the only call passes false.
                        if (iAdded != oNewSelection.Count - 1)
                            AddObjectToSelection(oSelected, true);
                        else
                            AddObjectToSelection(oSelected, false);

                        iAdded++;
                    }
                }

                // The marker index and helper offsets are reset, and the offset panel is
                // remeasured, on every release that reaches the end of the try block.
                _clickedMarker = -1;
                offsetPanel.InvalidateMeasure();
                CleanHelperOffsets();

                if (m_oUndoRedoHistory.IsCompoundindDo)
                    m_oUndoRedoHistory.EndCompoundDo();
            }
            catch (Exception oEx)
            {
                // Any exception is caught and not rethrown: the select control is finalized and
                // the undo step is closed, so that a failure does not leave a compound step open.
                SelectControl_Finalize();
                if (m_oUndoRedoHistory.IsCompoundindDo)
                    m_oUndoRedoHistory.EndCompoundDo();
            }
        }

        #endregion
    }
}
