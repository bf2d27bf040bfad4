/*
 * Resizes the selected objects to match a reference object, and steps the view's undo/redo history
 * backwards or forwards. Resize records one memento per changed object inside a single compound
 * step. Undo and Redo follow the same sequence. They block re-entry with InUndoRedo and let the
 * common-properties panel handle multi-selection. They remember a single selected object and step
 * the history, then refresh the property view, selection lists and ordering. Finally they rebuild
 * the object map and visuals, and reselect the remembered object if it still exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects;
using Graphics.Objects.Interfaces;
using Graphics.Objects.Properties;
using Graphics.Objects.Properties.Collections;
using Graphics.Objects.SLD;
using Editors;
using Graphics.Editor;
using HtmlColor = Graphics.Objects.Properties.HtmlColor;
using Graphics.Mementos;
using Colors;
using Memento.UndoRedo;
using Graphics.Editor.EllipseEditor;
using static System.Net.Mime.MediaTypeNames;
using Graphics.Objects.Widgets;
using System.Windows.Media.Media3D;
using Editors.Commands;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable
    {
        /// <summary>
        /// Resize delle entità selezionate
        /// </summary>
        private void Resize(bool isWidth, bool isHeight, IGraphicObject oReferencedObject)
        {
            // Objects that carry points are skipped in the loop, so their size is never changed
            // here.
            var objectsToResize = GetObjectsToAlignResizeOrSpacing();

            // legnth holds the reference height and width holds the reference width; both are read
            // once before any object changes.
            var legnth = oReferencedObject.Size._Height;
            var width = oReferencedObject.Size._Width;

            // Opening a compound step makes every ResizeMemento below undo as a single action;
            // EndCompoundDo closes it even when nothing changed.
            m_oUndoRedoHistory.BeginCompoundDo();

            foreach (var obj in objectsToResize)
            {
                // Do not touch the reference object!
                if (obj != oReferencedObject && !(obj is AbstractGObjectWithPoints))
                {
                    // The memento identifies the object by its position in m_oGraphicsArray, not
                    // by reference.
                    var i = m_oGraphicsArray.IndexOf(obj);

                    // An object gets a memento only when a requested dimension differs. For
                    // example, with a width-only resize to 100, an 80x50 object becomes 100x50,
                    // while a 100x30 object is skipped.
                    if ((isWidth && obj.Size._Width != width) || (isHeight && obj.Size._Height != legnth))
                    {
                        // The old height and width are captured before the assignments below
                        // overwrite them.
                        m_oUndoRedoHistory.Do(new ResizeMemento(i, obj.Size._Height, obj.Size._Width));

                        if (isWidth)
                        {
                            obj.Size._Width = width;
                        }
                        if (isHeight)
                        {
                            obj.Size._Height = legnth;
                        }
                    }
                }
            }

            m_oUndoRedoHistory.EndCompoundDo();

            UpdateScrollViewerOffset();
        }

        /// <summary>
        /// Undo action
        /// </summary>
        public void Undo()
        {
            if (m_oUndoRedoHistory.CanUndo)
            {
                // The flag set below stays true for the whole operation, so a nested call returns
                // here.
                if (m_oUndoRedoHistory.InUndoRedo)
                {
                    return;
                }

                IGraphicObject oEditedObject = null;
                m_oUndoRedoHistory.InUndoRedo = true;

                // With several items selected, the common-properties panel steps first; if it
                // returns false, the view's selection is refreshed from it.
                if (m_oCommonProperties.SelectedItems.Count > 1)
                {
                    if (!m_oCommonProperties.Undo())
                    {
                        UpdateGViewSelectedItems();
                    }
                }

                // The single selected object is remembered now because the clear-and-fill below
                // rebuilds the displayed objects.
                if (SelectedObjects.Count == 1)
                {
                    oEditedObject = SelectedObjects[0];
                }

                m_oUndoRedoHistory.Undo();

                // With nothing selected, the property view falls back to the document's (or user
                // object's) properties.
                if (SelectedObjects.Count == 0)
                {
                    // update property view
                    var oPropView = _document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc();

                    propertiesChangedHandler(oPropView, null);
                }

                SyncronizeUndoRedoListAndUI();

                ReorderGraphicsArray();

                _document.IsDirty = true;

                // The cached original sizes and locations are dropped so no value captured before
                // this step is reused.
                m_oOriginalSize.Clear();
                m_oOriginalLocation.Clear();

                m_oUndoRedoHistory.ClearIsDirty(_document);

                // refresh GraphicObjectMap
                _document.UpdateObjectsMap();

                // The visuals are cleared and refilled from the document after the object map is
                // refreshed.
                GraphicsObjectsClear();

                GraphicObjectsFill(false);

                // The flag is reset before reselection, so the selection handler runs as a normal
                // selection.
                m_oUndoRedoHistory.InUndoRedo = false;

                if (oEditedObject != null)
                {
                    var oGObj = oEditedObject as AbstractGObject;
                    // Reselection happens only if the object's name is still in the refreshed map;
                    // undoing its creation, for example, removes it.
                    if (_document.GraphicObjectMap.ContainsKey(oGObj.ItemName))
                    {
                        GView_OnSelectedGraphicObject(oEditedObject, true);
                    }
                }

                UpdateComboBoxItems();
            }
        }

        /// <summary>
        /// Redo action
        /// </summary>
        public void Redo()
        {
            if (m_oUndoRedoHistory.CanRedo)
            {
                if (m_oUndoRedoHistory.InUndoRedo)
                {
                    return;
                }

                IGraphicObject oEditedObject = null;
                m_oUndoRedoHistory.InUndoRedo = true;

                if (m_oCommonProperties.SelectedItems.Count > 1)
                {
                    if (!m_oCommonProperties.Redo())
                    {
                        UpdateGViewSelectedItems();
                    }
                }

                if (SelectedObjects.Count == 1)
                {
                    oEditedObject = SelectedObjects[0];
                }

                // The history steps forward only after the multi-selection panel has had its turn.
                m_oUndoRedoHistory.Redo();

                if (SelectedObjects.Count == 0)
                {
                    // update property view
                    var oPropView = _document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc();

                    propertiesChangedHandler(oPropView, null);
                }

                // The document's own InUndoRedo flag is raised only around the list
                // synchronisation.
                _document.InUndoRedo = true;
                SyncronizeUndoRedoListAndUI();
                _document.InUndoRedo = false;

                ReorderGraphicsArray();

                _document.IsDirty = true;

                m_oOriginalSize.Clear();
                m_oOriginalLocation.Clear();

                // refresh GraphicObjectMap
                _document.UpdateObjectsMap();

                GraphicsObjectsClear();

                GraphicObjectsFill(false);

                m_oUndoRedoHistory.InUndoRedo = false;

                if (oEditedObject != null)
                {
                    var oGObj = oEditedObject as AbstractGObject;
                    // As in Undo, the remembered object is reselected only if its name survived
                    // the redo.
                    if (_document.GraphicObjectMap.ContainsKey(oGObj.ItemName))
                    {
                        GView_OnSelectedGraphicObject(oEditedObject, true);
                    }
                }

                UpdateComboBoxItems();
            }
        }
    }
}
