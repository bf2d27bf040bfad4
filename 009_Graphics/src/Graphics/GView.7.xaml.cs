/*
 * Finishes the gesture that a left-button press on the top canvas started: creating a new object,
 * moving or resizing the selection, a click that changes the selection, or dragging a selection
 * rectangle. The handler opens a compound undo step at the start. Each exit path closes it if it
 * is still open, so the changes of one gesture undo as one entry. Flags and lists filled during
 * the press and drag decide which branch runs: isMovingUndraggable, m_bMoving, m_bSizing,
 * m_bSelecting, m_bDuplicating, and the original sizes and locations. Afterwards helper offsets
 * are cleared, the clicked marker is reset and the offset panel is re-measured. If an exception
 * occurs, it is caught, the selection control is finalized and the undo step is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Editors;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles the preview (tunnelling) mouse-up on topCanvas, so it runs before child elements
        /// see the release; it never sets e.Handled.
        /// </summary>
        private void topCanvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Mementos recorded below join this compound step; every return path checks
                // IsCompoundindDo before calling EndCompoundDo.
                this.m_oUndoRedoHistory.BeginCompoundDo();
                this.m_oOutsideSelectedObject = null;
                topCanvas.ReleaseMouseCapture();
                // Dragging something that cannot be dragged ends here, with no hit test, selection
                // change or undo record.
                if (isMovingUndraggable)
                {
                    if (this.m_oUndoRedoHistory.IsCompoundindDo)
                    {
                        this.m_oUndoRedoHistory.EndCompoundDo();
                    }
                    isMovingUndraggable = false;
                    return;
                }

                // The position is taken relative to the sender. endmovepoint keeps it so it can be
                // compared with startmovepoint.
                Point mp = Mouse.GetPosition((IInputElement)sender);
                FrameworkElement hitted = HitTest(mp);
                endmovepoint = mp;

                if (this.m_oGOCreateTool.IsCreatingAnObject())
                {
                    // A line under creation may finish on release even when CanFinalize is false,
                    // as long as the pointer moved and there is more than one creation point. For
                    // example, a press at (10,10), a release at (60,40) and two points finish the
                    // line, while a release at (10,10) keeps the tool waiting.
                    bool canFinishLine = this.m_oGOCreateTool.CurrentTool == GView.GraphicsObjects.Line
                        && endmovepoint != startmovepoint
                        && this.m_oGOCreateTool.CreationPoints.Count > 1;
                    if (!this.m_oGOCreateTool.CanFinalize() && !canFinishLine)
                    {
                        if (this.m_oUndoRedoHistory.IsCompoundindDo)
                        {
                            this.m_oUndoRedoHistory.EndCompoundDo();
                        }
                        return;
                    }

                    // If the automatic-resizing timer is running, it is disposed and its flag
                    // cleared before the object is finalized.
                    if (whileTimer != null)
                    {
                        m_bAutomaticResizing = false;
                        whileTimer.Dispose();
                        whileTimer = null;
                    }
                    HideMarkers();
                    CleanHelperOffsets();
                    // Finalize returns the created object or null. activeRibbon is invoked either
                    // way, and a null result ends the gesture without inserting anything.
                    AbstractGObject c = this.m_oGOCreateTool.Finalize(true, null);
                    if (activeRibbon != null)
                    {
                        activeRibbon.Invoke();
                    }
                    if (c == null)
                    {
                        if (this.m_oUndoRedoHistory.IsCompoundindDo)
                        {
                            this.m_oUndoRedoHistory.EndCompoundDo();
                        }
                        return;
                    }

                    FrameworkElement component = c.Component;
                    // The insert location comes from the Canvas Left/Top that the create tool gave
                    // the component.
                    Point location = new Point(Canvas.GetLeft(component), Canvas.GetTop(component));
                    InsertObject(c, location, false);
                    SetSelectedObject(c);
                    // Point-based objects use one SizeLocation_CanChanging handler for location,
                    // size and, for a GLine, all four endpoint coordinates. Other objects get
                    // separate location and size handlers.
                    if (c is AbstractGObjectWithPoints)
                    {
                        c.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                        c.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);
                        c.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                        c.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);
                        if (c is GLine line)
                        {
                            line.LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);
                        }
                    }
                    else
                    {
                        c.Location.Top.RegisterCanChanging(Location_CanChanging);
                        c.Location.Left.RegisterCanChanging(Location_CanChanging);
                        c.Size.Width.RegisterCanChanging(Size_CanChanging);
                        c.Size.Height.RegisterCanChanging(Size_CanChanging);
                    }
                    if (c is GNetControl)
                    {
                        NetControlWrapperHelper(c as GNetControl);
                    }
                    // User objects take their parent name and tags from the create tool, with an
                    // empty name and an empty tag list when those are null.
                    if (c is GUserObject userObject)
                    {
                        userObject.TemplateParentInfo.ParentName = this.m_oGOCreateTool.UserObjectParentName ?? "";
                        List<ObjectTagItem> tags = this.m_oGOCreateTool.UserObjectTags ?? new List<ObjectTagItem>();
                        userObject.ObjectTags.ResetDic(tags, c, false);
                        GSize size = userObject.GetSize(true);
                        GDocument document = (GDocument)Document;
                        // The right edge may reach at most twice the window width. Beyond that, a
                        // warning is logged, Stretch is set to index 0 and the width is cut so the
                        // edge lands on that limit. Example: window width 800, X 1500, width 300
                        // gives 1800 > 1600, so the width becomes 100.
                        if (location.X + size._Width > 2d * document.WindowSize._Width)
                        {
                            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectWidthException_Number, Document.Name, c.Name.Text, document.WindowSize._Width * 3d));
                            userObject.Stretch.SelectedIndex = 0;
                            userObject.Size._Width = document.WindowSize._Width * 2d - location.X;
                        }
                        // Same limit for the bottom edge against twice the window height.
                        if (location.Y + size._Height > 2d * document.WindowSize._Height)
                        {
                            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(ConfigSuite.Internationalization.StringTable.InvalidGraphicObjectHeightException_Number, Document.Name, c.Name.Text, document.WindowSize._Height * 3d));
                            userObject.Stretch.SelectedIndex = 0;
                            userObject.Size._Height = document.WindowSize._Height * 2d - location.Y;
                        }
                        // When the background is included, the size is computed again after the
                        // limits above have been applied.
                        if (this.m_oGOCreateTool.UserObjectIncludeBackground)
                        {
                            userObject.GetSize(true);
                        }
                    }
                    topCanvas.ReleaseMouseCapture();
                    base.Focus();
                    // AdjustPanel is queued at Input priority, so it runs after this handler has
                    // returned.
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => AdjustPanel()));
                    UpdateComboBoxItems();
                    if (this.m_oUndoRedoHistory.IsCompoundindDo)
                    {
                        this.m_oUndoRedoHistory.EndCompoundDo();
                    }
                    return;
                }

                // While duplicating, only the combo box items are refreshed. Otherwise, a
                // Ctrl-only or Shift-only release over an object that is already selected removes
                // it, unless that object is m_oSelectedOnMouseDown, i.e. it was selected by this
                // same press. Ctrl+Shift together matches neither comparison.
                if (m_bDuplicating)
                {
                    UpdateComboBoxItems();
                }
                else
                {
                    IGraphicObject hittedObject = GraphicObjectFromFrameworkElement(hitted);
                    if (hittedObject != null
                        && (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
                        && this.m_oSelectedObjects.IndexOf(hittedObject) >= 0
                        && this.m_oSelectedOnMouseDown != hittedObject)
                    {
                        RemoveObjectFromSelection(hittedObject);
                    }
                }
                // Cleared so the next press starts without a remembered object.
                this.m_oSelectedOnMouseDown = null;

                // Ending a move restores the drag state: offsets are zeroed, DynamicCanvas may
                // shrink and adjust scrolling again, expected scroll positions are reset to
                // double.MinValue and all three cursors return to the arrow.
                if (this.m_bMoving)
                {
                    m_dLastOffsetX = 0.0;
                    m_dLastOffsetY = 0.0;
                    bool bMoved = false;
                    DynamicCanvas.CanShrink = true;
                    DynamicCanvas.IsMoving = false;
                    DynamicCanvas.AdjustScroll = true;
                    offsetPanel.ExpectedScrollVertical = double.MinValue;
                    offsetPanel.ExpectedScrollHorizontal = double.MinValue;
                    offsetPanel.Cursor = Cursors.Arrow;
                    topCanvas.Cursor = Cursors.Arrow;
                    scroll.Cursor = Cursors.Arrow;

                    if (this.m_oSelectedObjects.Count > 0)
                    {
                        // ls snapshots the selection before any ClearSelection below, so the
                        // object under the press can be checked against what was selected.
                        List<IGraphicObject> ls = new List<IGraphicObject>();
                        ls.AddRange(this.m_oSelectedObjects);
                        // Movement is checked only when there is one original location per
                        // selected object; an object counts as moved when its Left or Top differs.
                        // If the counts differ, bMoved stays false and the release is treated as a
                        // click.
                        if (this.m_oOriginalLocation.Count == this.m_oSelectedObjects.Count)
                        {
                            for (int nSelectedIndex = 0; nSelectedIndex < this.m_oSelectedObjects.Count; nSelectedIndex++)
                            {
                                if (this.m_oSelectedObjects[nSelectedIndex].Location._Left - this.m_oOriginalLocation[nSelectedIndex]._Left != 0.0
                                    || this.m_oSelectedObjects[nSelectedIndex].Location._Top - this.m_oOriginalLocation[nSelectedIndex]._Top != 0.0)
                                {
                                    bMoved = true;
                                }
                            }
                        }
                        // An unmoved release acts as a click, and no undo record is made. Without
                        // Ctrl or Shift the selection is cleared, then the object under the
                        // pointer is selected. If nothing was hit, the pointer was released
                        // exactly where it went down, and the point lies in FrameworkDownUp, that
                        // element's object is reselected if it was in the snapshot.
                        if (!bMoved)
                        {
                            CleanHelperOffsets();
                            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
                            {
                                ClearSelection();
                            }
                            IGraphicObject clicked = GraphicObjectFromFrameworkElement(hitted);
                            if (clicked != null)
                            {
                                this.MakeSelection(clicked);
                            }
                            else if (this.DownHitPoint == mp && this.inArea(this.FrameworkDownUp, mp))
                            {
                                IGraphicObject p = GraphicObjectFromFrameworkElement(this.FrameworkDownUp);
                                if (ls.Contains(p))
                                {
                                    this.MakeSelection(p);
                                }
                            }
                            if (this.m_oUndoRedoHistory.IsCompoundindDo)
                            {
                                this.m_oUndoRedoHistory.EndCompoundDo();
                            }
                            return;
                        }
                    }

                    // Unless duplicating, a compound step is begun again. Then one
                    // SizeLocationMemento is recorded per selected object, pairing its index in
                    // m_oGraphicsArray with its saved original size and location.
                    if (!m_bDuplicating)
                    {
                        this.m_oUndoRedoHistory.BeginCompoundDo();
                    }
                    foreach (IGraphicObject val in this.m_oSelectedObjects)
                    {
                        int iGraphObjectidx = this.m_oGraphicsArray.IndexOf(val);
                        // The position in the selection indexes the original size and location
                        // lists; when either list is too short, an empty GSize and GLocation are
                        // recorded instead.
                        int iOriginalSizeIndex = this.m_oSelectedObjects.IndexOf(val);
                        if (this.m_oOriginalSize.Count > iOriginalSizeIndex && this.m_oOriginalLocation.Count > iOriginalSizeIndex)
                        {
                            this.m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(iGraphObjectidx, this.m_oOriginalSize[iOriginalSizeIndex], this.m_oOriginalLocation[iOriginalSizeIndex]));
                        }
                        else
                        {
                            this.m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(iGraphObjectidx, new GSize(), new GLocation()));
                        }
                    }
                    // This EndCompoundDo is called without checking IsCompoundindDo, unlike the
                    // other exits.
                    this.m_oUndoRedoHistory.EndCompoundDo();
                    base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => AdjustPanel()));
                }

                // For sizing, only the first selected object is compared with m_oOriginalSize[0],
                // so that list needs at least one entry. Equal width and height mean nothing was
                // resized: helpers are cleared and the gesture ends without reaching the common
                // cleanup.
                if (this.m_bSizing)
                {
                    if (this.m_oSelectedObjects.Count <= 0)
                    {
                        if (this.m_oUndoRedoHistory.IsCompoundindDo)
                        {
                            this.m_oUndoRedoHistory.EndCompoundDo();
                        }
                        return;
                    }
                    if (this.m_oOriginalSize[0]._Width == this.m_oSelectedObjects[0].Size._Width
                        && this.m_oOriginalSize[0]._Height == this.m_oSelectedObjects[0].Size._Height)
                    {
                        if (this.m_oUndoRedoHistory.IsCompoundindDo)
                        {
                            this.m_oUndoRedoHistory.EndCompoundDo();
                        }
                        CleanHelperOffsets();
                        return;
                    }
                }

                // The rubber band collects objects that lie strictly inside the rectangle and are
                // not already selected. Children that map to no graphic object, and GViewElement
                // objects, are skipped.
                if (m_bSelecting)
                {
                    double selectionLeft = Canvas.GetLeft(m_oRectangleSelection);
                    double selectionTop = Canvas.GetTop(m_oRectangleSelection);
                    double selectionRight = selectionLeft + m_oRectangleSelection.Width;
                    double selectionBottom = selectionTop + m_oRectangleSelection.Height;
                    List<IGraphicObject> list = new List<IGraphicObject>();
                    for (int i = 0; i < topCanvas.Children.Count; i++)
                    {
                        UIElement child = topCanvas.Children[i];
                        IGraphicObject o = GraphicObjectFromFrameworkElement((FrameworkElement)child);
                        if (o == null || o is GViewElement)
                        {
                            continue;
                        }
                        double objectLeft = 0.0;
                        double objectTop = 0.0;
                        double objectRight = 0.0;
                        double objectBottom = 0.0;
                        // Line bounds come from its endpoints, padded by 2 on each side. For
                        // example, X1 50 and X2 10 give a left of 8 and a right of 52.
                        if (o is GLine)
                        {
                            System.Windows.Shapes.Line line = (System.Windows.Shapes.Line)o.ContentControlComponent;
                            objectLeft = (line.X1 > line.X2 ? line.X2 : line.X1) - 2.0;
                            objectTop = (line.Y1 > line.Y2 ? line.Y2 : line.Y1) - 2.0;
                            objectRight = (line.X1 > line.X2 ? line.X1 : line.X2) + 2.0;
                            objectBottom = (line.Y1 > line.Y2 ? line.Y1 : line.Y2) + 2.0;
                        }
                        else if (o is GPolyLine)
                        {
                            GOCreateTool.CalculateBoundingRect(((System.Windows.Shapes.Polyline)o.ContentControlComponent).Points, ref objectLeft, ref objectTop, ref objectRight, ref objectBottom);
                        }
                        else if (o is GPolygon)
                        {
                            GOCreateTool.CalculateBoundingRect(((System.Windows.Shapes.Polygon)o.ContentControlComponent).Points, ref objectLeft, ref objectTop, ref objectRight, ref objectBottom);
                        }
                        else
                        {
                            // Other objects use their Canvas Left/Top plus the component
                            // Width/Height.
                            objectLeft = Canvas.GetLeft(o.Component);
                            objectTop = Canvas.GetTop(o.Component);
                            objectRight = objectLeft + o.Component.Width;
                            objectBottom = objectTop + o.Component.Height;
                        }
                        // The comparisons are strict, so an object whose edge touches the
                        // rectangle edge is not selected.
                        if (selectionLeft < objectLeft && selectionRight > objectRight
                            && selectionTop < objectTop && selectionBottom > objectBottom
                            && !this.m_oSelectedObjects.Contains(o))
                        {
                            list.Add(o);
                        }
                    }
                    // Every collected object but the last is added with true, and the last with
                    // false; three objects give true, true, false. An empty list adds nothing.
                    int j = 0;
                    foreach (IGraphicObject fe in list)
                    {
                        if (j == list.Count - 1)
                        {
                            AddObjectToSelection(fe, false);
                        }
                        else
                        {
                            AddObjectToSelection(fe, true);
                        }
                        j++;
                    }
                }

                // Common cleanup for move, resize and rubber-band endings: the clicked marker
                // index is reset to -1, the offset panel is re-measured and helper offsets are
                // cleared.
                _clickedMarker = -1;
                offsetPanel.InvalidateMeasure();
                CleanHelperOffsets();
                if (this.m_oUndoRedoHistory.IsCompoundindDo)
                {
                    this.m_oUndoRedoHistory.EndCompoundDo();
                }
            }
            catch (Exception)
            {
                // The exception is not rethrown; the selection control is finalized and any open
                // compound step is closed.
                SelectControl_Finalize();
                if (this.m_oUndoRedoHistory.IsCompoundindDo)
                {
                    this.m_oUndoRedoHistory.EndCompoundDo();
                }
            }
        }
    }
}
