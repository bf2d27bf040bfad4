/*
 * Moves, deletes and selects drawing objects on the top canvas, and starts or stops middle-button
 * panning. Arrow-key moves and deletions go through m_oUndoRedoHistory as compound steps, so a
 * multi-object change undoes as one step. Deletion takes each selected object out of
 * m_oGraphicsArray, or out of its parent group, after recording a clone in a memento. The
 * selection rectangle is inserted as the canvas's first child.
 */
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics
{
  public partial class GView
  {
    /// <summary>
    /// Wraps byArrows; MoveSelectedObjects raises it for the duration of a move and lowers it when
    /// the move ends.
    /// </summary>
    public bool MovingByArrows
    {
      get
      {
        return byArrows;
      }
      set
      {
        byArrows = value;
      }
    }

    private void MoveSelectedObjects(double x, double y)
    {
      MovingByArrows = true;
      // Each object's memento joins one compound step, so a single undo reverts the whole arrow
      // move.
      m_oUndoRedoHistory.BeginCompoundDo();
      bool moved = false;
      foreach (IGraphicObject obj in m_oSelectedObjects)
      {
        // Only AbstractGObjects can opt out through Draggable; other IGraphicObject types are
        // always moved.
        if (obj is AbstractGObject && !((AbstractGObject)obj).Draggable.Value)
        {
          continue;
        }

        int index = m_oGraphicsArray.IndexOf(obj);
        // Fresh location and size objects are filled with the current values, so the memento holds
        // the position from before the offset is applied.
        GLocation loc = new GLocation();
        loc._Left = obj.Location._Left;
        loc._Top = obj.Location._Top;
        loc._LeftTag = obj.Location._LeftTag;
        loc._TopTag = obj.Location._TopTag;
        GSize siz = new GSize();
        siz._Width = obj.Size._Width;
        siz._Height = obj.Size._Height;
        siz._WidthTag = obj.Size._WidthTag;
        siz._HeightTag = obj.Size._HeightTag;
        m_oUndoRedoHistory.Do(new SizeActions.SizeLocationMemento(index, siz, loc));

        obj.Location.Left.Value += x;
        obj.Location.Top.Value += y;
        // Point-based objects are not placed through Canvas.Left/Top here; only the other objects
        // have their component repositioned.
        if (!(obj is AbstractGObjectWithPoints))
        {
          Canvas.SetLeft(obj.Component, obj.Location._Left);
          Canvas.SetTop(obj.Component, obj.Location._Top);
        }
        moved = true;
      }
      m_oUndoRedoHistory.EndCompoundDo();
      // The scroll view follows only if something moved; the offsets are truncated to int, so a
      // move of 0.5 gives 0.
      if (moved)
      {
        UpdateScrollViewerOffset((int)x, (int)y, ViewEdge.None);
      }
      MovingByArrows = false;
    }

    /// <summary>
    /// A zIndex of -1 means the object's own ZIndex is stored in the memento.
    /// </summary>
    private void RemoveObject(IGraphicObject obj, int zIndex = -1)
    {
      topCanvas.Children.Remove(obj.Component);
      int indexInDoc = m_oGraphicsArray.IndexOf(Document);
      int indexInGraphicObjects = m_oGraphicsArray.IndexOf(obj);
      // The clone, not the live object, goes into the undo history.
      object obj2 = obj.Clone();
      if (obj2 is AbstractGObject)
      {
        ((AbstractGObject)obj2).ZIndex = zIndex != -1 ? zIndex : ((AbstractGObject)obj).ZIndex;
      }

      // A negative index means the object is not top-level; a group child is recorded with a
      // GroupChildMemento instead.
      if (indexInGraphicObjects >= 0)
      {
        m_oUndoRedoHistory.Do(new RemoveMemento(indexInGraphicObjects, indexInDoc, obj2));
      }
      else
      {
        GGrouping g = obj as GGrouping;
        if (g != null)
        {
          if (g.ParentGroup != null)
          {
            m_oUndoRedoHistory.Do(new global::Graphics.Undo.GroupingMementos.GroupChildMemento(indexInGraphicObjects,
              g.ParentGroup, g.Clone() as IGraphicObject));
          }
        }
      }

      // A top-level object is removed from the list directly; otherwise it is detached from its
      // parent group found among the nested groups.
      if (m_oGraphicsArray.Contains(obj))
      {
        m_oGraphicsArray.Remove(obj);
      }
      else
      {
        RemoveGroupItems(m_oGraphicsArray, obj);
      }

      if (obj is GBitmap)
      {
        ((GBitmap)obj).DisposeImage();
      }

      _document.removeObjectFromList(obj, true);
      _document.IsDirty = true;
      GraphicObjectsRemove(obj);
    }

    /// <summary>
    /// Walks groups recursively and calls RemoveChild on whichever group equals obj.ParentGroup.
    /// </summary>
    private void RemoveGroupItems(List<object> graphicList, IGraphicObject obj)
    {
      foreach (object o in graphicList)
      {
        GGrouping g = o as GGrouping;
        if (g != null)
        {
          if (g == obj.ParentGroup)
          {
            g.RemoveChild(obj);
          }
          else
          {
            RemoveGroupItems(new List<object>(g.GetAllChildren()), obj);
          }
        }
      }
    }

    private void DeleteSelectedObjects()
    {
      m_oUndoRedoHistory.BeginCompoundDo();
      // Every selected object's ZIndex is captured before any removal starts; the same object
      // appearing twice would make Add throw ArgumentException.
      Dictionary<IGraphicObject, int> objs = new Dictionary<IGraphicObject, int>();
      foreach (IGraphicObject obj in m_oSelectedObjects)
      {
        objs.Add(obj, obj.ZIndex);
      }

      foreach (KeyValuePair<IGraphicObject, int> p in objs)
      {
        RemoveObject(p.Key, p.Value);
      }

      // Refreshing the combo box and closing the compound step both happen before the selection is
      // cleared.
      oComboBox_UpdateSource();

      m_oUndoRedoHistory.EndCompoundDo();
      ClearSelection();
      _document.IsDirty = true;

      if (selectDocHandler != null)
      {
        selectDocHandler();
      }

      SetSelectedObject(null);
      AdjustPanel();
    }

    private Rectangle CreateSelectionRect(Brush ret)
    {
      Rectangle selectionRectangle = new Rectangle();
      selectionRectangle.Name = "SelectionRectangle";
      selectionRectangle.Width = 0;
      selectionRectangle.Height = 0;
      Brush fillBrush = ret;

      // With no brush given, the fill is a fully transparent gradient.
      if (ret == null)
        fillBrush = new RadialGradientBrush(System.Windows.Media.Colors.Transparent, System.Windows.Media.Colors.Transparent);

      selectionRectangle.Fill = fillBrush;
      selectionRectangle.Stroke = new RadialGradientBrush(System.Windows.Media.Colors.White, System.Windows.Media.Colors.DarkGray);
      selectionRectangle.RadiusX = 1;
      selectionRectangle.RadiusY = 1;
      // Index 0 puts the rectangle first among the canvas children.
      topCanvas.Children.Insert(0, selectionRectangle);

      return selectionRectangle;
    }

    private void topCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
        {
          // A middle press toggles panning: it ends an active pan, or starts one only when a
          // scroll bar is showing.
          if (m_bPanning)
          {
            EndPan();
          }
          else if (scroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible ||
                   scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
          {
            panModeMouse = true;
            PanInitialSettings(e.GetPosition(topCanvas), e.GetPosition(scroll));
          }
          // The press is marked handled even when neither branch ran.
          e.Handled = true;
        }
      }
      catch (Exception)
      {
        // Any exception while handling the press falls back to SelectControl_Finalize.
        SelectControl_Finalize();
      }
    }
  }
}
