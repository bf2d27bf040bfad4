/*
 * Moves and deletes the selected graphic objects and builds a selection rectangle, recording each
 * change in the undo history. Moving and deleting each wrap their per-object steps in one compound
 * undo entry, so a single undo reverts the whole batch. Each step first snapshots the object's
 * state into a memento, then changes the live object, its canvas element and the document's object
 * lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Editors;

using Graphics.Objects;
using Graphics.Objects.Properties;
using SizeActions;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region MOVING OPERATIONS

        /// <summary>
        /// Held true only while MoveSelectedObjects runs, so other code can tell arrow-key moves
        /// apart from other position changes.
        /// </summary>
        public bool MovingByArrows
        {
            get => byArrows;
            set => byArrows = value;
        }

        /// <summary>
        /// Offsets every draggable selected object by (x, y). Objects that are AbstractGObject with
        /// Draggable false are skipped without an undo entry.
        /// </summary>
        private void MoveSelectedObjects(double x, double y)
        {
            bool _moved = false;
            IGraphicObject gobj;

            MovingByArrows = true;
            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (var _o in m_oSelectedObjects)
            {
                gobj = _o;
                if (gobj is AbstractGObject && !(gobj as AbstractGObject).Draggable.Value)
                    continue;

                // Position in the top-level graphics array, or -1 for an object that sits only
                // inside a group; the memento identifies the object by this index.
                int _gobjIndex = m_oGraphicsArray.IndexOf(gobj);
                // The underscore fields and tags are copied into fresh instances before the move,
                // so the memento keeps the pre-move values.
                GLocation oldLocation = new();
                oldLocation._Left = gobj.Location._Left;
                oldLocation._Top = gobj.Location._Top;
                oldLocation._LeftTag = gobj.Location._LeftTag;
                oldLocation._TopTag = gobj.Location._TopTag;

                GSize oldSize = new();
                oldSize._Width = gobj.Size._Width;
                oldSize._Height = gobj.Size._Height;
                oldSize._WidthTag = gobj.Size._WidthTag;
                oldSize._HeightTag = gobj.Size._HeightTag;

                #region Undo
                m_oUndoRedoHistory.Do(new SizeLocationMemento(_gobjIndex, oldSize, oldLocation));
                #endregion Undo

                gobj.Location.Left.Value = gobj.Location.Left.Value + x;
                gobj.Location.Top.Value = gobj.Location.Top.Value + y;

                // Objects with points are not placed through Canvas.SetLeft/SetTop; only the rest
                // get their component repositioned here.
                if (!(gobj is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(gobj.Component, gobj.Location._Left);
                    Canvas.SetTop(gobj.Component, gobj.Location._Top);
                }

                _moved = true;
            }
            m_oUndoRedoHistory.EndCompoundDo();

            // The scroll offset gets truncated integers, so a move of 1.7 scrolls by 1, and a move
            // of 0.5 does not scroll.
            if (_moved)
                UpdateScrollViewerOffset((int)x, (int)y, ViewEdge.None);
            MovingByArrows = false;
        }

        #endregion

        #region TOOLS EVENT HANDLERS
        /// <summary>
        /// Removes one object from the canvas, the object lists and the document, first recording
        /// an undo memento. A zIndex of -1 means the clone keeps the object's own ZIndex.
        /// </summary>
        private void RemoveObject(IGraphicObject obj, int zIndex = -1)
        {
            int _gobjZIndex;
            object clone;

            topCanvas.Children.Remove(obj.Component);

            // This is the index of Document in the graphics array, stored in the memento alongside
            // the item's index.
            _gobjZIndex = m_oGraphicsArray.IndexOf(Document);
            var itemIndex = m_oGraphicsArray.IndexOf(obj);

            // The clone is taken before the object is removed and before any bitmap image is
            // disposed, so the memento captures its state at deletion time.
            clone = ((ICloneable)obj).Clone();
            if (clone is AbstractGObject)
                (clone as AbstractGObject).ZIndex = zIndex != -1 ? zIndex : (obj as AbstractGObject).ZIndex;

            if (itemIndex >= 0)
            {
                m_oUndoRedoHistory.Do(new ObjectArrayMemento(itemIndex, _gobjZIndex, clone));
            }
            else
            {
                GGrouping grouping = obj as GGrouping;
                // a group inside another group keeps its parent for undo
                if (grouping != null && grouping.ParentGroup != null)
                    m_oUndoRedoHistory.Do(new GroupItemRemoveMemento(itemIndex, grouping.ParentGroup, grouping.Clone() as IGraphicObject));
            }

            if (m_oGraphicsArray.Contains(obj))
                m_oGraphicsArray.Remove(obj);
            else
                RemoveGroupItems(m_oGraphicsArray, obj);

            if (obj is GBitmap)
            {
                (obj as GBitmap).DisposeImage();
            }

            _document.removeObjectFromList(obj, true);
            _document.IsDirty = true;

            GraphicObjectsRemove(obj);
        }

        /// <summary>
        /// Searches the list and nested groups depth-first for the group that is obj's parent and
        /// removes obj from it. A parent group that is found is not searched further.
        /// </summary>
        private void RemoveGroupItems(List<Object> graphicList, IGraphicObject obj)
        {
            foreach (var item in graphicList)
            {
                GGrouping grouping = item as GGrouping;
                if (grouping == null)
                    continue;
                else if (grouping == obj.ParentGroup)
                {
                    grouping.RemoveChild(obj);
                }
                else
                {
                    RemoveGroupItems(new List<object>(grouping.GetAllChildren()), obj);
                    continue;
                }
            }
        }

        /// <summary>
        /// Deletes the whole selection as one compound undo step, then clears the selection and
        /// refreshes the combo box, the properties and the panel.
        /// </summary>
        private void DeleteSelectedObjects()
        {
            m_oUndoRedoHistory.BeginCompoundDo();

            // Each object's z-index is recorded before any deletion starts, and that value is
            // passed to RemoveObject. The same object appearing twice in the selection would make
            // Add throw.
            Dictionary<IGraphicObject, int> _toRemoveObjects = new();

            //mark selected objects to delete
            foreach (var _o in m_oSelectedObjects)
            {
                _toRemoveObjects.Add(_o, _o.ZIndex);
            }

            foreach (var _kv in _toRemoveObjects)
            {
                RemoveObject(_kv.Key, _kv.Value); //now delete all
            }

            oComboBox_UpdateSource();
            m_oUndoRedoHistory.EndCompoundDo();   //assign to memento

            ClearSelection();
            _document.IsDirty = true;

            propertiesRefreshHandler?.Invoke();
            SetSelectedObject(null);
            AdjustPanel();
        }

        #endregion TOOLS EVENT HANDLERS

        #region AUX CLASSES

        #region DEPRECIADO

        /// <summary>
        /// Method created to represent a selection in objects when one makes a rectangle
        /// </summary>
        /// <param name="ret">Brush for the selection</param>
        /// <returns>The selection rectangle</returns>
        private Rectangle CreateSelectionRect(Brush ret)
        {
            // The rectangle starts at zero size for the caller to resize. Insert at index 0 puts
            // it first among topCanvas children, so it draws beneath children with the same
            // ZIndex.
            Rectangle r = new Rectangle();
            r.Name = "SelectionRectangle";
            r.Width = 0;
            r.Height = 0;
            // Fill the rectangle
            Brush b = ret == null ? new RadialGradientBrush(Colors.Transparent, Colors.Transparent) : ret;
            r.Fill = b;
            b = new RadialGradientBrush(Colors.White, Colors.DarkGray);
            r.Stroke = b;
            r.RadiusX = 1;
            r.RadiusY = 1;
            topCanvas.Children.Insert(0, r);
            return r;
        }
        #endregion DEPRECIADO
        #endregion AUX CLASSES
    }
}
