/*
 * Handles the graphic editor's checks and its ungroup operation. It reloads objects when the
 * document name changes and warns when the shared language file is open with unsaved changes. It
 * decides whether the current selection may be resized, grouped or ungrouped, and it ungroups the
 * selected group. Ungrouping is recorded as one compound undo step: the group's handlers are
 * removed and the group leaves the canvas. Each child is then cloned and added either to the
 * enclosing group or to the top canvas, shifted by the group's Top and Left. Finally the clones
 * move to the group's old z-index and the object map and combo box items are refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;
using ConfigSuite.Internationalization;
using Graphics.Objects;
using GroupMementos;
using Editors;

namespace Graphics
{
    /// <summary>
    /// Classe che rappresenta l'editor grafico.
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Reloads the graphic objects and updates combo box elements.
        /// </summary>
        public void UpdateDocName()
        {
            // The list is cleared before it is refilled, and the combo box items are rebuilt last
            // so they list the reloaded objects.
            GraphicsObjectsClear();
            GraphicObjectsFill(true);
            UpdateComboBoxItems();
        }
        #region Attach Property, Resize, Group

        #region Check Group Path Language
        /// <summary>
        /// Check if File Language.lang is opened or is dirty
        /// </summary>
        /// <returns>True or False</returns>
        private bool CheckLanguageOpenedDirty()
        {
            IView _sLang = null;

            // IsViewOpened gives null when the language file has no open view, and the method then
            // returns false.
            _sLang = Document.Editor.Container.IsViewOpened(Path.Combine(Paths.LanaguagePath, "Languages.lang"));
            if (_sLang != null)
            {
                if (_sLang.Document != null)
                {
                    if (_sLang.Document.IsDirty)
                    {
                        // Returning true tells the caller that unsaved language edits are pending
                        // and the user has been warned. A missing view, a view without a document,
                        // or a clean document all give false.
                        System.Windows.MessageBox.Show(StringTable.Graphics_Save_Language_IsDirty, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Resize

        /// <summary>
        /// Check what objects are selected and can be resized.
        /// </summary>
        /// <returns>True, if Objects can be resized.
        /// False, otherwise.</returns>
        public bool CanResize()
        {
            List<IGraphicObject> oList = new List<IGraphicObject>();

            // A selection can be resized when it holds no group and has two or more objects. It
            // can also be resized when its only group is the last item and other objects come
            // before it. For example, [rect, group] gives true, while [group, rect], [group] and
            // any selection with two groups give false.
            List<IGraphicObject> selectedObjects = GetObjectsToAlignResizeOrSpacing();

            oList = selectedObjects.Where<IGraphicObject>(delegate(IGraphicObject oObject)
                {
                    if (oObject is GGrouping)
                        return true;
                    return false;
                }).ToList<IGraphicObject>();

            if (oList.Count > 0)
            {
                if (oList.Count > 1)
                    return false;
                if (selectedObjects[selectedObjects.Count - 1] is GGrouping)
                {
                    if (selectedObjects.Count > 1)
                        return true;
                }
                return false;
            }
            else
            {
                if (selectedObjects.Count > 1)
                    return true;
            }


            return false;
        }

        #endregion Resize

        #region Group group


        /// <summary>
        /// Check what objects are selected and can be grouped.
        /// </summary>
        /// <returns>True, if Objects can be grouped.
        /// False, otherwise.</returns>
        public bool CanGroup()
        {
            // Grouping needs at least two selected objects, and a null selection counts as none.
            if ((SelectedObjects == null) || (SelectedObjects.Count <= 1))
                return false;
            return true;
        }


        /// <summary>
        /// Check whether the selected object is a group that can be ungrouped.
        /// </summary>
        /// <returns>True, if the only selected object is a group.
        /// False, otherwise.</returns>
        public bool CanUngroup()
        {
            // This reads the field directly, and exactly one selected object is required.
            if (m_oSelectedObjects.Count != 1)
                return false;
            return m_oSelectedObjects[0] is GGrouping;
        }

        /// <summary>
        /// Ungrouping selected objecets.
        /// </summary>
        private void Ungrouping()
        {
            int iZIndex;
            int iIndex;
            List<IGraphicObject> oNewObjects;
            GGrouping oGroup = null;

            // Paired with EndCompoundDo below, so a single undo restores the whole ungroup. The
            // caller must ensure CanUngroup holds, because index 0 is cast to GGrouping without a
            // check.
            m_oUndoRedoHistory.BeginCompoundDo();
            oGroup = m_oSelectedObjects[0] as GGrouping;
            oGroup.CanChangeSizeLocation = false;

            // The group's change handlers are detached before removal so the discarded group no
            // longer calls back into the view.
            oGroup.Location.Top.UnregisterCanChanging(Location_CanChanging);
            oGroup.Location.Left.UnregisterCanChanging(Location_CanChanging);
            oGroup.Size.Width.UnregisterCanChanging(Size_CanChanging);
            oGroup.Size.Height.UnregisterCanChanging(Size_CanChanging);
            oGroup.UnregisterIsLockedChanged(GGrouping_IsLockedChanged);
            oGroup.UnregisterChildWithPointsCanChanging(SizeLocation_CanChanging);
            oGroup.Size.Width.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
            oGroup.Size.Height.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
            // The z-index is read before RemoveObject, because the clones are later moved to this
            // position.
            iZIndex = oGroup.ZIndex;

            RemoveObject(oGroup, -1);

            ClearSelection();

            iIndex = 0;
            oNewObjects = new List<IGraphicObject>();

            if (oGroup.ParentGroup != null)
            {
                // A copy of Children is iterated, because RemoveChild changes the collection
                // inside the loop.
                foreach (IGraphicObject oObject in new List<IGraphicObject>(oGroup.Children))
                {
                    IGraphicObject oNewObject;

                    oGroup.RemoveChild(oObject);

                    oNewObject = oObject.Clone() as IGraphicObject;

                    // The memento for adding the clone to the parent group is recorded before
                    // AddChild performs it.
                    m_oUndoRedoHistory.Do(new GroupChildMemento(-1, oGroup.ParentGroup, oNewObject));

                    oGroup.ParentGroup.AddChild(oNewObject);

                    // The child's offset is applied with the history's InUndoRedo flag raised, and
                    // the flag is lowered right after.
                    m_oUndoRedoHistory.InUndoRedo = true;
                    oNewObject.Location._Top += oGroup.Location._Top;
                    oNewObject.Location._Left += oGroup.Location._Left;
                    m_oUndoRedoHistory.InUndoRedo = false;
                }
            }
            else
            {
                foreach (IGraphicObject oObject in oGroup.Children)
                {
                    IGraphicObject oNewObject;

                    oNewObject = oObject.Clone() as IGraphicObject;

                    RegisterGetObjectStyle(oNewObject);

                    _document!.RemoveNameUngrouping(oObject);

                    // Only the last child passes false as the third argument to InsertObject.
                    if (iIndex == oGroup.Children.Count - 1)
                        InsertObject(oNewObject, new Point(oNewObject.Location._Left, oNewObject.Location._Top), false);
                    else
                        InsertObject(oNewObject, new Point(oNewObject.Location._Left, oNewObject.Location._Top), true);
                    iIndex++;

                    // Clones on the top level must be added to topCanvas themselves to become
                    // visible.
                    topCanvas.Children.Add(oNewObject.Component!);

                    RegisterObjectPreviewMouseWheelEvent(oNewObject);

                    // Nested groups among the clones get the same group handlers that were
                    // detached from the removed group.
                    if (oNewObject is GGrouping)
                    {
                        (oNewObject as GGrouping).RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
                        (oNewObject as GGrouping).Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                        (oNewObject as GGrouping).Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    }

                    m_oUndoRedoHistory.InUndoRedo = true;
                    oNewObject.Location._Top += oGroup.Location._Top;
                    oNewObject.Location._Left += oGroup.Location._Left;
                    m_oUndoRedoHistory.InUndoRedo = false;

                    ((AbstractGObject)oNewObject).RegisterOnPropertyChanging(GView_PropertyChanging);

                    // Inserting at index 0 reverses the children's order, so the last child is
                    // moved first below.
                    oNewObjects.Insert(0, oNewObject);
                }
            }

            foreach (IGraphicObject oObject in oNewObjects)
                MoveTo(oObject, iZIndex);

            ReorderGraphicsArray();

            // The group is disposed only after all of its children have been cloned.
            oGroup.Dispose();
            oGroup = null;

            m_oUndoRedoHistory.EndCompoundDo();

            // The object map is refreshed after the compound step ends, once names removed by
            // RemoveNameUngrouping and the new objects are in place.
            _document.UpdateObjectsMap();

            UpdateComboBoxItems();
        }
        #endregion Group
        #endregion Attach Property, Resize, Group
    }
}
