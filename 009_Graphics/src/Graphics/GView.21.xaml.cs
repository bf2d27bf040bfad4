/*
 * Brings the drawing canvas and the document's object list in line with the shared graphics array,
 * which holds the current state after an undo or redo step. Under a lock on that array, each
 * graphic object whose component is not yet on the canvas is inserted at a computed position,
 * added to the document and given its change-validation handlers. After the lock is released, any
 * canvas child that maps to a graphic object but is no longer in the array is removed, and its
 * handlers are unregistered. Finally the object combo box is refreshed if anything changed, and
 * the newly inserted objects become the selection.
 */
#region Imports

using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Label = System.Windows.Controls.Label;

#endregion

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Selection and Undo/Redo

        private void SyncronizeUndoRedoListAndUI()
        {
            ArrayList arrayList = new ArrayList();
            List<IGraphicObject> response = new List<IGraphicObject>();
            bool objectsAdded = false;
            int insertIndex = 0;

            // The lock is taken on this same list reference, and the first pass below only reads
            // it while the lock is held.
            List<object> syncList = this.m_oGraphicsArray;
            bool syncLockTakenEnter = false;

            try
            {
                // The ref flag is set only when the lock is actually acquired, so the finally
                // block never exits a monitor this thread does not hold.
                Monitor.Enter(syncList, ref syncLockTakenEnter);
                for (int index = 0; index < m_oGraphicsArray.Count; ++index)
                {
                    object graphicItem = m_oGraphicsArray[index];
                    if (!(graphicItem is IGraphicObject)) continue;

                    // The index is reset for every object, so a value left over from an earlier
                    // item cannot leak into this one.
                    insertIndex = 0;
                    // Every component in the array is recorded, including ones already shown, so
                    // the removal pass can tell which canvas children are still wanted.
                    arrayList.Add(((IGraphicObject)graphicItem).Component);
                    // A component already on the canvas skips insertion, the add step and handler
                    // registration.
                    if (topCanvas.Children.IndexOf(((IGraphicObject)graphicItem).Component) >= 0) continue;

                    // A Label component is not inserted on the canvas, but it still goes through
                    // the add and registration steps below.
                    if (!(((IGraphicObject)graphicItem).Component is Label))
                    {
                        // By default the object goes just after its predecessor in the array;
                        // otherwise it uses its own canvas index plus one, which is 0 because it
                        // is not on the canvas yet.
                        if (index > 0 && m_oGraphicsArray[index - 1] is IGraphicObject)
                            insertIndex = topCanvas.Children.IndexOf(((IGraphicObject)m_oGraphicsArray[index - 1]).Component) + 1;
                        else
                            insertIndex = topCanvas.Children.IndexOf(((IGraphicObject)graphicItem).Component) + 1;

                        // For AbstractGObject items, ZIndex + 1 replaces the neighbour-based
                        // position.
                        if (graphicItem is AbstractGObject) insertIndex = ((AbstractGObject)graphicItem).ZIndex + 1;
                        // Clamping example: with 5 children, a value of 0 becomes 5 and is then
                        // lowered to 4, so the insert below goes at 5 and appends. With 0 children
                        // the value ends at -1 and the insert goes at 0.
                        if (insertIndex <= 0) insertIndex = topCanvas.Children.Count;
                        if (insertIndex >= topCanvas.Children.Count) insertIndex = topCanvas.Children.Count - 1;

                        // The canvas insert uses insertIndex + 1, while the document list below
                        // receives insertIndex itself.
                        topCanvas.Children.Insert(insertIndex + 1, ((IGraphicObject)graphicItem).Component);
                        // A pending name value is cleared only when it is non-empty.
                        if (!string.IsNullOrEmpty(((IGraphicObject)graphicItem).Name.NewValue)) ((IGraphicObject)graphicItem).Name.NewValue = "";
                        _document.InsertObjectToList(insertIndex, (IGraphicObject)graphicItem);
                        ClearSelection();
                        // Only non-GViewElement objects are collected here, to be reselected at
                        // the end.
                        if (!(graphicItem is GViewElement)) response.Add((IGraphicObject)graphicItem);
                    }

                    // GViewElement items are not passed to GraphicObjectsAdd and do not count as
                    // added for the combo box refresh.
                    if (!(graphicItem is GViewElement))
                    {
                        GraphicObjectsAdd((IGraphicObject)graphicItem);
                        objectsAdded = true;
                    }
                    CleanHelperOffsets();

                    // Objects that are not AbstractGObject get no handler registration.
                    if (!(graphicItem is AbstractGObject)) continue;

                    // A tab's owner is set to the full document name built from the document path
                    // and the editor's path and extension.
                    if (graphicItem is GTab) ((GTab)graphicItem).TabConfig.Owner = Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);

                    // Objects with points validate all four location and size values through
                    // SizeLocation_CanChanging, and a line also validates its two endpoints the
                    // same way.
                    if (graphicItem is AbstractGObjectWithPoints)
                    {
                        ((AbstractGObjectWithPoints)graphicItem).Location.Left.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((AbstractGObjectWithPoints)graphicItem).Location.Top.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((AbstractGObjectWithPoints)graphicItem).Size.Width.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((AbstractGObjectWithPoints)graphicItem).Size.Height.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));

                        if (graphicItem is GLine)
                        {
                            ((GLine)graphicItem).LinePosition.LineX1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((GLine)graphicItem).LinePosition.LineY1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((GLine)graphicItem).LinePosition.LineX2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((GLine)graphicItem).LinePosition.LineY2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        }
                    }
                    else if (graphicItem is GGrouping)
                    {
                        // A grouping is refreshed in the document, its child tabs get the current
                        // owner name, and it is hooked for lock changes, child point changes and
                        // accepted size values, in addition to location and size checks.
                        _document.UpdateGrouping((IGraphicObject)graphicItem);
                        ((GGrouping)graphicItem).UpdateChildrenTabsOwner(Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));
                        ((GGrouping)graphicItem).RegisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));

                        ((GGrouping)graphicItem).Location.Top.RegisterCanChanging(new canChanging(Location_CanChanging));
                        ((GGrouping)graphicItem).Location.Left.RegisterCanChanging(new canChanging(Location_CanChanging));
                        ((GGrouping)graphicItem).Size.Width.RegisterCanChanging(new canChanging(Size_CanChanging));
                        ((GGrouping)graphicItem).Size.Height.RegisterCanChanging(new canChanging(Size_CanChanging));

                        ((GGrouping)graphicItem).RegisterIsLockedChanged(new PropertyChangedEventHandler(GGrouping_IsLockedChanged));
                        ((GGrouping)graphicItem).RegisterChildWithPointsCanChanging(new canChanging(SizeLocation_CanChanging));

                        ((GGrouping)graphicItem).Size.Width.RegisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                        ((GGrouping)graphicItem).Size.Height.RegisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                    }
                    else
                    {
                        ((AbstractGObject)graphicItem).Location.Left.RegisterCanChanging(new canChanging(Location_CanChanging));
                        ((AbstractGObject)graphicItem).Location.Top.RegisterCanChanging(new canChanging(Location_CanChanging));
                        ((AbstractGObject)graphicItem).Size.Width.RegisterCanChanging(new canChanging(Size_CanChanging));
                        ((AbstractGObject)graphicItem).Size.Height.RegisterCanChanging(new canChanging(Size_CanChanging));
                    }

                    ((AbstractGObject)graphicItem).RegisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));
                }
            }
            finally
            {
                // The lock is released before the canvas pass below, so that pass runs without it.
                if (syncLockTakenEnter) Monitor.Exit(syncList);
            }

            // Removals are collected first because removing from Children while it is being
            // enumerated would invalidate the enumeration.
            ArrayList toBeRemoved = new ArrayList();
            foreach (UIElement item in topCanvas.Children)
            {
                // Only children that map back to a graphic object are candidates, so other canvas
                // elements stay in place.
                if (GraphicObjectFromFrameworkElement((FrameworkElement)item) != null)
                {
                    if (arrayList.IndexOf(item) < 0)
                        toBeRemoved.Add(item);
                }
            }

            for (int removeIndex = 0; removeIndex < toBeRemoved.Count; removeIndex++)
            {
                topCanvas.Children.Remove((UIElement)toBeRemoved[removeIndex]);

                // The document item is found by its component. If none matches, tempObj is null
                // and every type branch below is skipped.
                IGraphicObject tempObj = _document.Items.FirstOrDefault(o => o.Component == toBeRemoved[removeIndex]);

                // Unregistration mirrors the registration above, using new delegates built on the
                // same handler methods.
                if (tempObj is AbstractGObjectWithPoints)
                {
                    ((AbstractGObjectWithPoints)tempObj).Location.Top.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)tempObj).Location.Left.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)tempObj).Size.Width.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)tempObj).Size.Height.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));

                    if (tempObj is GLine)
                    {
                        ((GLine)tempObj).LinePosition.LineX1.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)tempObj).LinePosition.LineY1.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)tempObj).LinePosition.LineX2.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)tempObj).LinePosition.LineY2.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    }
                }
                else if (tempObj is GGrouping)
                {
                    // A removed grouping is also refreshed in the document, and its child tab
                    // owners are reset before its handlers are detached.
                    _document.UpdateGrouping(tempObj);
                    ((GGrouping)tempObj).UpdateChildrenTabsOwner(Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));
                    ((GGrouping)tempObj).UnregisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));

                    ((GGrouping)tempObj).Location.Top.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((GGrouping)tempObj).Location.Left.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((GGrouping)tempObj).Size.Width.UnregisterCanChanging(new canChanging(Size_CanChanging));
                    ((GGrouping)tempObj).Size.Height.UnregisterCanChanging(new canChanging(Size_CanChanging));

                    ((GGrouping)tempObj).UnregisterIsLockedChanged(new PropertyChangedEventHandler(GGrouping_IsLockedChanged));
                    ((GGrouping)tempObj).UnregisterChildWithPointsCanChanging(new canChanging(SizeLocation_CanChanging));

                    ((GGrouping)tempObj).Size.Width.UnregisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                    ((GGrouping)tempObj).Size.Height.UnregisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                }
                else if (tempObj is AbstractGObject)
                {
                    ((AbstractGObject)tempObj).Location.Top.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((AbstractGObject)tempObj).Location.Left.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((AbstractGObject)tempObj).Size.Width.UnregisterCanChanging(new canChanging(Size_CanChanging));
                    ((AbstractGObject)tempObj).Size.Height.UnregisterCanChanging(new canChanging(Size_CanChanging));
                }

                // The property-changing handler is detached for every AbstractGObject, whichever
                // branch above ran.
                if (tempObj is AbstractGObject) ((AbstractGObject)tempObj).UnregisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));

                // For each removed object the order is: drop it from the document and the view's
                // list, clear the selection, refresh the property panel if one is attached, set
                // the selected object to null, then reset the helper offsets.
                _document.removeObjectFromList(tempObj, true);
                GraphicObjectsRemove(tempObj);
                ClearSelection();
                if (propertiesRefreshHandler != null) propertiesRefreshHandler.Invoke();
                SetSelectedObject(null);
                CleanHelperOffsets();
            }

            // The combo box is rebuilt only when something was added or removed, so an undo or
            // redo step that changes nothing leaves it untouched.
            if (objectsAdded || toBeRemoved.Count > 0)
                oComboBox_UpdateSource();

            // Reselection example: with three inserted objects A, B and C, A and B are added to
            // the selection with true and C with false, so the final call is the one that differs.
            if (response.Count > 0)
            {
                ClearSelection();
                // The loop leaves exactly one element in the list, which the call after it uses.
                while (response.Count > 1)
                {
                    AddObjectToSelection(response[0], true);
                    response.RemoveAt(0);
                }
                AddObjectToSelection(response[0], false);
            }
        }


        #endregion
    }
}
