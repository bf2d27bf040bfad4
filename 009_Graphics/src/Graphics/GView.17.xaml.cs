/*
 * Matches object sizes to a reference object and steps the undo/redo history for the graphics
 * view. Resize records each changed object's old size inside one compound history step, so the
 * whole resize undoes at once. Undo and Redo are blocked from re-entering through the history's
 * InUndoRedo flag. They let the multi-selection common properties act first, step the history, and
 * then rebuild the view from the document. Finally they restore a single selection if that object
 * still exists.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using App.Mementos.Geometry;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Skips the reference object, point-based objects, and objects already equal on every
        /// requested dimension. Example: with width only and a reference width of 100, an item of
        /// width 80 gets a memento and becomes 100, while an item of width 100 is left untouched.
        /// </summary>
        private void Resize(bool isWidth, bool isHeight, IGraphicObject oReferencedObject)
        {
            double h1 = oReferencedObject.Size._Height;
            double w1 = oReferencedObject.Size._Width;
            // Opening a compound step groups every per-item SizeMemento into one undo entry;
            // EndCompoundDo must close it.
            m_oUndoRedoHistory.BeginCompoundDo();
            foreach (var item in GetObjectsToAlignResizeOrSpacing())
            {
                if (item == oReferencedObject)
                    continue;

                if (item is AbstractGObjectWithPoints)
                    continue;

                var indexOf = m_oGraphicsArray.IndexOf(item);

                if (!((isWidth && item.Size._Width != w1) || (isHeight && item.Size._Height != h1)))
                    continue;

                // The memento is recorded before assignment so it keeps the old height and width,
                // keyed by the item's array index.
                m_oUndoRedoHistory.Do(new SizeMemento(indexOf, item.Size._Height, item.Size._Width));

                if (isWidth)
                {
                    item.Size._Width = w1;
                }

                if (isHeight)
                {
                    item.Size._Height = h1;
                }
            }
            m_oUndoRedoHistory.EndCompoundDo();

            UpdateScrollViewerOffset();
        }

        public void Undo()
        {
            // The InUndoRedo flag stops a nested call while history is being applied.
            if (!m_oUndoRedoHistory.CanUndo || m_oUndoRedoHistory.InUndoRedo)
                return;

            IGraphicObject selectedItem = null;

            m_oUndoRedoHistory.InUndoRedo = true;

            // With several objects selected, common properties get the first chance to undo; if
            // that returns false, the view's selection is refreshed.
            if (m_oCommonProperties.SelectedItems.Count > 1)
            {
                if (!m_oCommonProperties.Undo())
                    UpdateGViewSelectedItems();
            }

            // The single selection is captured now because the view is cleared and refilled below.
            if (SelectedObjects.Count == 1)
                selectedItem = SelectedObjects[0];

            if (m_oUndoRedoHistory.CanUndo)
            {
                m_oUndoRedoHistory.Undo();
            }

            // With nothing selected, the property panel shows user-object or document properties
            // instead.
            if (SelectedObjects.Count == 0)
                selectionHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);

            SyncronizeUndoRedoListAndUI();
            ReorderGraphicsArray();

            _document.IsDirty = true;

            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();

            m_oUndoRedoHistory.ClearIsDirty(_document);

            _document.UpdateObjectsMap();

            // Graphic objects are rebuilt from the document after its object map is updated.
            GraphicsObjectsClear();
            GraphicObjectsFill(false);

            m_oUndoRedoHistory.InUndoRedo = false;

            if (selectedItem != null)
            {
                // Reselects only if the object's name is still in the map, since the history step
                // may have removed it.
                if (_document.GraphicObjectMap.ContainsKey((selectedItem as AbstractGObject).ItemName))
                {
                    GView_OnSelectedGraphicObject(selectedItem, true);
                }
            }

            UpdateComboBoxItems();
        }

        public void Redo()
        {
            if (!m_oUndoRedoHistory.CanRedo || m_oUndoRedoHistory.InUndoRedo)
                return;

            IGraphicObject selectedItem = null;

            m_oUndoRedoHistory.InUndoRedo = true;

            if (m_oCommonProperties.SelectedItems.Count > 1)
            {
                if (!m_oCommonProperties.Redo())
                    UpdateGViewSelectedItems();
            }

            if (SelectedObjects.Count == 1)
                selectedItem = SelectedObjects[0];

            if (m_oUndoRedoHistory.CanRedo)
            {
                m_oUndoRedoHistory.Redo();
            }

            if (SelectedObjects.Count == 0)
                selectionHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);

            // The document flag is raised only while the list and UI are synchronized.
            _document.InUndoRedo = true;

            SyncronizeUndoRedoListAndUI();

            _document.InUndoRedo = false;

            ReorderGraphicsArray();

            _document.IsDirty = true;

            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();

            _document.UpdateObjectsMap();

            GraphicsObjectsClear();
            GraphicObjectsFill(false);

            m_oUndoRedoHistory.InUndoRedo = false;

            if (selectedItem != null)
            {
                if (_document.GraphicObjectMap.ContainsKey((selectedItem as AbstractGObject).ItemName))
                {
                    GView_OnSelectedGraphicObject(selectedItem, true);
                }
            }

            UpdateComboBoxItems();
        }
    }
}
