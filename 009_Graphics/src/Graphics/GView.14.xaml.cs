/*
 * Implements grouping, ungrouping and z-order moves for the graphics view, plus the checks that
 * decide when group and resize actions are available. Ungrouping records everything in one
 * compound undo step. It removes the group, clones its children, moves them back into
 * group-independent coordinates and reattaches the handlers the group carried. For a top-level
 * group, each clone is then restacked at the group's old z-index through MoveTo. MoveTo keeps the
 * graphics array, the canvas children and the document item list in step and records a
 * ZOrderMemento.
 */
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'GView' is unsupported on: 'ios', 'maccatalyst', 'tvos'
using App.Mementos.ZOrder;
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        #region Lifecycle

        /// <summary>
        /// Rebuilds the object collection from the document and then refreshes the combo box, so
        /// the combo sees the refilled list.
        /// </summary>
        public void UpdateDocName()
        {
            GraphicsObjectsClear();
            GraphicObjectsFill(true);
            UpdateComboBoxItems();
        }

        #endregion Lifecycle

        /// <summary>
        /// Returns true after warning the user when the Languages.lang view is open with unsaved
        /// changes; a closed view or one without a document counts as clean.
        /// </summary>
        private bool CheckLanguageOpenedDirty()
        {
            IView langView = Document.Editor.Container.IsViewOpened(Path.Combine(Kernel.Helpers.Paths.LanaguagePath, "Languages.lang"));
            if (langView != null && langView.Document != null && langView.Document.IsDirty)
            {
                MessageBox.Show(ConfigSuite.Internationalization.StringTable.Graphics_Save_Language_IsDirty, ConfigSuite.Internationalization.StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        #region TBB Group / ungroup / canUndo / ToolTips

        /// <summary>
        /// With no grouping among the candidates, two or more objects are needed. With groupings,
        /// exactly one is allowed, it must be the last candidate, and at least one other object
        /// must accompany it.
        /// </summary>
        public bool CanResize()
        {
            List<IGraphicObject> mSelectedObjects = GetObjectsToAlignResizeOrSpacing();
            List<IGraphicObject> groupings = mSelectedObjects.Where(oObject => oObject is GGrouping).ToList();
            if (groupings.Count == 0)
            {
                if (mSelectedObjects.Count > 1)
                {
                    return true;
                }
                return false;
            }

            if (groupings.Count > 1)
                return false;

            if (!(mSelectedObjects[mSelectedObjects.Count - 1] is GGrouping))
                return false;

            if (mSelectedObjects.Count > 1)
                return true;

            return false;
        }

        /// <summary>
        /// Grouping needs at least two selected objects.
        /// </summary>
        public bool CanGroup()
        {
            if (SelectedObjects != null && SelectedObjects.Count > 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ungrouping is offered only when the selection holds exactly one object and it is a
        /// GGrouping.
        /// </summary>
        public bool CanUngroup()
        {
            return m_oSelectedObjects != null ? m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] is GGrouping : false : false;
        }

        #region Ungroup

        /// <summary>
        /// Assumes CanUngroup held. The group's position/size hooks are detached first so the
        /// removal and later child moves do not fire them; its z-index is saved before RemoveObject
        /// for restacking the children.
        /// </summary>
        private void Ungrouping()
        {
            m_oUndoRedoHistory.BeginCompoundDo();

            GGrouping gGrouping = m_oSelectedObjects[0] as GGrouping;
            gGrouping.CanChangeSizeLocation = false;
            gGrouping.Location.Top.UnregisterCanChanging(Location_CanChanging);
            gGrouping.Location.Left.UnregisterCanChanging(Location_CanChanging);
            gGrouping.Size.Width.UnregisterCanChanging(Size_CanChanging);
            gGrouping.Size.Height.UnregisterCanChanging(Size_CanChanging);
            gGrouping.UnregisterIsLockedChanged(GGrouping_IsLockedChanged);
            gGrouping.UnregisterChildWithPointsCanChanging(SizeLocation_CanChanging);
            gGrouping.Size.Width.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
            gGrouping.Size.Height.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
            int zindex = gGrouping.ZIndex;
            RemoveObject(gGrouping, -1);
            ClearSelection();

            int i = 0;
            List<IGraphicObject> newGraphics = new List<IGraphicObject>();

            if (gGrouping.ParentGroup != null)
            {
                // Nested group: iterates over a copy because RemoveChild changes Children, and
                // each clone goes into the parent group with a GroupChildRemovalMemento.
                // newGraphics stays empty here, so no restacking happens for this branch.
                foreach (IGraphicObject oNewGraphic in new List<IGraphicObject>(gGrouping.Children))
                {
                    gGrouping.RemoveChild(oNewGraphic);
                    IGraphicObject newGraphic = oNewGraphic.Clone() as IGraphicObject;
                    m_oUndoRedoHistory.Do(new global::Graphics.Undo.GroupingMementos.GroupChildRemovalMemento(-1, gGrouping.ParentGroup, newGraphic));
                    gGrouping.ParentGroup.AddChild(newGraphic);
                    m_oUndoRedoHistory.InUndoRedo = true;
                    // Child positions are offsets within the group; adding the group's Top/Left
                    // converts them, e.g. Top 10 inside a group at Top 100 becomes 110. The
                    // history is flagged as in undo/redo while the offset is applied.
                    newGraphic.Location._Top += gGrouping.Location._Top;
                    newGraphic.Location._Left += gGrouping.Location._Left;
                    m_oUndoRedoHistory.InUndoRedo = false;
                }
            }
            else
            {
                // Top-level group: each clone is registered with the view and the canvas like a
                // newly inserted object.
                foreach (IGraphicObject child in gGrouping.Children)
                {
                    IGraphicObject newGraphic = child.Clone() as IGraphicObject;
                    RegisterGetObjectStyle(newGraphic);
                    (Document as GDocument).RemoveNameUngrouping(child);
                    // Only the last child is inserted with the final flag false; every earlier
                    // child passes true.
                    if (i == gGrouping.Children.Count - 1)
                    {
                        InsertObject(newGraphic, new Point(newGraphic.Location._Left, newGraphic.Location._Top), false);
                    }
                    else
                    {
                        InsertObject(newGraphic, new Point(newGraphic.Location._Left, newGraphic.Location._Top), true);
                    }

                    i++;
                    topCanvas.Children.Add(newGraphic.Component);
                    RegisterObjectPreviewMouseWheelEvent(newGraphic);
                    // A nested grouping clone gets the same child, width and height handlers that
                    // were detached from the ungrouped group.
                    if (newGraphic is GGrouping)
                    {
                        (newGraphic as GGrouping).RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
                        (newGraphic as GGrouping).Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                        (newGraphic as GGrouping).Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    }
                    m_oUndoRedoHistory.InUndoRedo = true;
                    newGraphic.Location._Top += gGrouping.Location._Top;
                    newGraphic.Location._Left += gGrouping.Location._Left;
                    m_oUndoRedoHistory.InUndoRedo = false;
                    (newGraphic as AbstractGObject).RegisterOnPropertyChanging(GView_PropertyChanging);

                    // Inserting at index 0 leaves newGraphics in reverse child order.
                    newGraphics.Insert(0, newGraphic);
                }
            }

            // Each clone is moved toward the group's saved z-index; MoveTo returns early if that
            // index is negative or too close to the end of the item list.
            foreach (IGraphicObject newGr in newGraphics)
            {
                MoveTo(newGr, zindex);
            }

            ReorderGraphicsArray();

            gGrouping.Dispose();

            // Closing the compound step before refreshing the objects map and combo box makes the
            // whole ungroup a single undo unit.
            m_oUndoRedoHistory.EndCompoundDo();
            _document.UpdateObjectsMap();
            UpdateComboBoxItems();
        }

        #endregion Ungroup

        /// <summary>
        /// Shifts an object by the difference between the target z-index and its current ZIndex in
        /// all three collections. It does nothing if that difference is zero or if the object is
        /// missing from any collection.
        /// </summary>
        private void MoveTo(IGraphicObject oGraphicObject, int zindex)
        {
            int offset;
            int objectARelativeZIndex;
            int zOfGraphicsControlInCanvas;
            int zOfGraphicsControlInCanvasToMove;

            int max;
            int min;

            if (zindex < 0)
                return;

            // Targets above Items.Count - 2 are ignored, e.g. with 6 items only indices 0 to 4 are
            // accepted.
            if (zindex <= _document.Items.Count - 2)
            {
                offset = zindex - oGraphicObject.ZIndex;
            }
            else
            {
                return;
            }

            if (offset == 0)
                return;

            objectARelativeZIndex = m_oGraphicsArray.IndexOf(oGraphicObject);
            if (objectARelativeZIndex < 0)
                return;

            zOfGraphicsControlInCanvas = topCanvas.Children.IndexOf(oGraphicObject.Component);
            if (zOfGraphicsControlInCanvas < 0)
                return;

            zOfGraphicsControlInCanvasToMove = _document.Items.IndexOf(oGraphicObject);
            if (zOfGraphicsControlInCanvasToMove < 0)
                return;

            m_oGraphicsArray.RemoveAt(objectARelativeZIndex);
            // The clamp uses the count after removal, and the lower bound 2 keeps the object out
            // of the first two array slots. Example: index 4, offset 2, 8 entries become 7, so the
            // object is inserted at clamp(6, 2, 6) = 6.
            max = Math.Clamp(objectARelativeZIndex + offset, 2, m_oGraphicsArray.Count - 1);
            m_oGraphicsArray.Insert(max, oGraphicObject);

            // The memento stores the old and new array positions together with the document index.
            m_oUndoRedoHistory.Do(new ZOrderMemento(objectARelativeZIndex, max, zOfGraphicsControlInCanvasToMove));

            topCanvas.Children.RemoveAt(zOfGraphicsControlInCanvas);

            // The upper bound equals the count after removal, so the component may be appended at
            // the very end.
            min = Math.Clamp(zOfGraphicsControlInCanvas + offset, 0, topCanvas.Children.Count);
            topCanvas.Children.Insert(min, oGraphicObject.Component);

            // The document list moves by the same offset, and RefreshZIndex then reads the
            // object's new position back.
            _document.MoveItemBy(oGraphicObject, offset);
            (oGraphicObject as AbstractGObject).RefreshZIndex();
        }

        #endregion TBB Group / ungroup / canUndo / ToolTips
    }
}
#pragma warning restore CA1416 // Convalida la compatibilità della piattaforma
