/*
 * Brings the drawing canvas into line with the object list m_oGraphicsArray. Objects in the array
 * but missing from topCanvas are inserted into the canvas and the document list, hooked to the
 * view's validation and change handlers, and queued for selection. Canvas elements that map to a
 * graphic object no longer in the array are removed, unhooked and dropped from the document.
 * Afterwards the object combo box is refreshed if membership changed, and the newly inserted
 * objects become the selection.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Graphics.Operations;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Browser;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GView
    {
        /// <summary>
        /// Runs in two passes: the first walks the array in order and adds what the canvas lacks,
        /// and the second removes canvas elements whose component the first pass did not record.
        /// </summary>
        private void SyncronizeUndoRedoListAndUI()
        {
            // Set when any non-GViewElement object goes through GraphicObjectsAdd; together with
            // the removal count it decides whether the combo box is refreshed.
            bool added = false;
            // Holds the component of every IGraphicObject in the array, including ones already on
            // the canvas; the removal pass treats any mapped canvas element not in here as stale.
            ArrayList compositions = new ArrayList();
            // Newly inserted non-Label, non-GViewElement objects, selected together after both
            // passes.
            List<IGraphicObject> objectsToBeSelect = new List<IGraphicObject>();
            List<object> listWich = m_oGraphicsArray;

            // The lock covers only the first pass; the removal pass below reads the canvas and the
            // document without it.
            lock (listWich)
            {
                for (int index = 0; index < m_oGraphicsArray.Count; index++)
                {
                    object graphicObject = m_oGraphicsArray[index];
                    if (!(graphicObject is IGraphicObject))
                        continue;

                    int ZIndex = 0;
                    // Recorded before the canvas check so that objects already shown are kept by
                    // the removal pass.
                    compositions.Add(((IGraphicObject)graphicObject).Component);

                    // An object whose component is already a canvas child needs no insertion and
                    // no handler registration.
                    if (topCanvas.Children.IndexOf(((IGraphicObject)graphicObject).Component) >= 0)
                        continue;

                    // Label components are never inserted into the canvas or the document list
                    // here, yet they still reach GraphicObjectsAdd and the handler registration
                    // below.
                    if (!(((IGraphicObject)graphicObject).Component is System.Windows.Controls.Label))
                    {
                        if (graphicObject is AbstractGObject)
                        {
                            ZIndex = ((AbstractGObject)graphicObject).ZIndex + 1;
                        }
                        else if (index > 0 && m_oGraphicsArray[index - 1] is IGraphicObject)
                        {
                            // Places the object right after its predecessor; if that predecessor
                            // is not on the canvas, IndexOf gives -1 and ZIndex becomes 0.
                            ZIndex = topCanvas.Children.IndexOf(((IGraphicObject)m_oGraphicsArray[index - 1]).Component) + 1;
                        }
                        else
                        {
                            // The component is known not to be on the canvas at this point, so
                            // this yields -1 + 1 = 0, which the next check turns into the end of
                            // the canvas.
                            ZIndex = topCanvas.Children.IndexOf(((IGraphicObject)graphicObject).Component) + 1;
                        }

                        if (ZIndex <= 0)
                        {
                            // Zero or below means there is no usable anchor, so the position falls
                            // back to the end.
                            ZIndex = topCanvas.Children.Count;
                        }

                        // Clamps so that ZIndex + 1 never exceeds Count. With Count 5, a ZIndex of
                        // 0 becomes 5, then 4, and the insert goes to position 5, the end. An
                        // AbstractGObject with ZIndex 2 gives 3 and is inserted at 4. With an
                        // empty canvas the clamp yields -1 and the insert goes to position 0.
                        if (ZIndex >= topCanvas.Children.Count)
                        {
                            ZIndex = topCanvas.Children.Count - 1;
                        }

                        // The canvas position is one past ZIndex, while the document list below
                        // receives ZIndex itself.
                        topCanvas.Children.Insert(ZIndex + 1, ((IGraphicObject)graphicObject).Component);

                        if (!string.IsNullOrEmpty(((IGraphicObject)graphicObject).Name.NewValue))
                        {
                            ((IGraphicObject)graphicObject).Name.NewValue = "";
                        }

                        _document.InsertObjectToList(ZIndex, (IGraphicObject)graphicObject);

                        // Called once per inserted object, so each insert drops the current
                        // selection; the final selection is rebuilt at the end.
                        ClearSelection();

                        if (!(graphicObject is GViewElement))
                        {
                            objectsToBeSelect.Add((IGraphicObject)graphicObject);
                        }
                    }

                    // Runs for Label components as well, since it sits outside the Label check.
                    if (!(graphicObject is GViewElement))
                    {
                        GraphicObjectsAdd((IGraphicObject)graphicObject);
                        added = true;
                    }

                    CleanHelperOffsets();

                    if (graphicObject is AbstractGObject)
                    {
                        // A tab's config owner is the document's full name, built from the
                        // document path and the editor's path and extension.
                        if (graphicObject is GTab)
                        {
                            ((GTab)graphicObject).TabConfig.Owner =
                                Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);
                        }

                        // The set of can-changing validators hooked depends on the type.
                        // Point-based objects get SizeLocation_CanChanging on location and size,
                        // and a line also gets it on its four end coordinates. Groupings get the
                        // location and size validators plus lock, child and accepted-size hooks.
                        // Other objects get Location_CanChanging and Size_CanChanging. The removal
                        // pass unhooks the same sets.
                        if (graphicObject is AbstractGObjectWithPoints)
                        {
                            ((AbstractGObjectWithPoints)graphicObject).Location.Top.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((AbstractGObjectWithPoints)graphicObject).Location.Left.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((AbstractGObjectWithPoints)graphicObject).Size.Width.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((AbstractGObjectWithPoints)graphicObject).Size.Height.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));

                            if (graphicObject is GLine)
                            {
                                ((GLine)graphicObject).LinePosition.LineX1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                ((GLine)graphicObject).LinePosition.LineY1.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                ((GLine)graphicObject).LinePosition.LineX2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                                ((GLine)graphicObject).LinePosition.LineY2.RegisterCanChanging(new canChanging(SizeLocation_CanChanging));
                            }
                        }
                        else if (graphicObject is GGrouping)
                        {
                            // The grouping's document state is refreshed and its children's tab
                            // owners are set before the grouping's own handlers are attached.
                            _document.UpdateGrouping((IGraphicObject)graphicObject);
                            ((GGrouping)graphicObject).UpdateChildrenTabsOwner(
                                Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));
                            ((GGrouping)graphicObject).RegisterOnPropertyChanging(
                                new PropertyChangingEventHandler(GView_PropertyChanging));
                            ((GGrouping)graphicObject).Location.Top.RegisterCanChanging(new canChanging(Location_CanChanging));
                            ((GGrouping)graphicObject).Location.Left.RegisterCanChanging(new canChanging(Location_CanChanging));
                            ((GGrouping)graphicObject).Size.Width.RegisterCanChanging(new canChanging(Size_CanChanging));
                            ((GGrouping)graphicObject).Size.Height.RegisterCanChanging(new canChanging(Size_CanChanging));
                            ((GGrouping)graphicObject).RegisterIsLockedChanged(
                                new PropertyChangedEventHandler(GGrouping_IsLockedChanged));
                            ((GGrouping)graphicObject).RegisterChildWithPointsCanChanging(new canChanging(SizeLocation_CanChanging));
                            ((GGrouping)graphicObject).Size.Width.RegisterOnAcceptValueDouble(
                                new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                            ((GGrouping)graphicObject).Size.Height.RegisterOnAcceptValueDouble(
                                new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                        }
                        else
                        {
                            ((AbstractGObject)graphicObject).Location.Top.RegisterCanChanging(new canChanging(Location_CanChanging));
                            ((AbstractGObject)graphicObject).Location.Left.RegisterCanChanging(new canChanging(Location_CanChanging));
                            ((AbstractGObject)graphicObject).Size.Width.RegisterCanChanging(new canChanging(Size_CanChanging));
                            ((AbstractGObject)graphicObject).Size.Height.RegisterCanChanging(new canChanging(Size_CanChanging));
                        }

                        ((AbstractGObject)graphicObject).RegisterOnPropertyChanging(
                            new PropertyChangingEventHandler(GView_PropertyChanging));
                    }
                }
            }

            // Stale elements are collected first and removed afterwards, because removing from
            // Children while a foreach walks it would throw.
            ArrayList toBeRemoved = new ArrayList();
            foreach (UIElement el in topCanvas.Children)
            {
                // Only children that resolve to a graphic object are candidates; every child is
                // cast to FrameworkElement for that lookup.
                if (GraphicObjectFromFrameworkElement((FrameworkElement)el) != null && compositions.IndexOf(el) < 0)
                {
                    toBeRemoved.Add(el);
                }
            }

            for (int i = 0; i < toBeRemoved.Count; i++)
            {
                topCanvas.Children.Remove((UIElement)toBeRemoved[i]);

                // The graphic object is matched by component reference; if the document holds
                // none, only the canvas removal happens and the rest of this iteration is skipped.
                IGraphicObject graphicObject = _document.Items.FirstOrDefault(o => o.Component == toBeRemoved[i]);
                if (graphicObject == null)
                    continue;

                if (graphicObject is AbstractGObjectWithPoints)
                {
                    ((AbstractGObjectWithPoints)graphicObject).Location.Top.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)graphicObject).Location.Left.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)graphicObject).Size.Width.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((AbstractGObjectWithPoints)graphicObject).Size.Height.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));

                    if (graphicObject is GLine)
                    {
                        ((GLine)graphicObject).LinePosition.LineX1.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)graphicObject).LinePosition.LineY1.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)graphicObject).LinePosition.LineX2.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                        ((GLine)graphicObject).LinePosition.LineY2.UnregisterCanChanging(new canChanging(SizeLocation_CanChanging));
                    }
                }
                else if (graphicObject is GGrouping)
                {
                    // On removal too, a grouping's document state and child tab owners are
                    // refreshed before its handlers are detached.
                    _document.UpdateGrouping(graphicObject);
                    ((GGrouping)graphicObject).UpdateChildrenTabsOwner(
                        Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));
                    ((GGrouping)graphicObject)
                        .UnregisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));
                    ((GGrouping)graphicObject).Location.Top.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((GGrouping)graphicObject).Location.Left.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((GGrouping)graphicObject).Size.Width.UnregisterCanChanging(new canChanging(Size_CanChanging));
                    ((GGrouping)graphicObject).Size.Height.UnregisterCanChanging(new canChanging(Size_CanChanging));
                    ((GGrouping)graphicObject).UnregisterIsLockedChanged(new PropertyChangedEventHandler(GGrouping_IsLockedChanged));
                    ((GGrouping)graphicObject).UnregisterChildWithPointsCanChanging(new canChanging(SizeLocation_CanChanging));
                    ((GGrouping)graphicObject).Size.Width.UnregisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                    ((GGrouping)graphicObject).Size.Height.UnregisterOnAcceptValueDouble(new AcceptValueDoubleHandler(GroupSize_AcceptValueDoubleEvent));
                }
                else if (graphicObject is AbstractGObject)
                {
                    ((AbstractGObject)graphicObject).Location.Top.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((AbstractGObject)graphicObject).Location.Left.UnregisterCanChanging(new canChanging(Location_CanChanging));
                    ((AbstractGObject)graphicObject).Size.Width.UnregisterCanChanging(new canChanging(Size_CanChanging));
                    ((AbstractGObject)graphicObject).Size.Height.UnregisterCanChanging(new canChanging(Size_CanChanging));
                }

                if (graphicObject is AbstractGObject)
                    ((AbstractGObject)graphicObject).UnregisterOnPropertyChanging(new PropertyChangingEventHandler(GView_PropertyChanging));

                // Handlers are detached first, then the object leaves the document list and the
                // view's object collection, and the selection is reset to nothing.
                _document.removeObjectFromList(graphicObject, true);
                GraphicObjectsRemove(graphicObject);
                ClearSelection();

                // Optional callback, invoked once per removed object.
                if (selectDocHandler != null)
                {
                    selectDocHandler.Invoke();
                }

                SetSelectedObject(null);
                CleanHelperOffsets();
            }

            // Refreshes the object combo box only when membership changed; toBeRemoved counts
            // elements even when no document object matched them.
            if (added || toBeRemoved.Count > 0)
            {
                oComboBox_UpdateSource();
            }

            if (objectsToBeSelect.Count > 0)
            {
                ClearSelection();

                // Every queued object but the last is added with true and the last with false. For
                // example, a queue of A, B, C gives A(true), B(true), C(false), so only the final
                // call passes false.
                while (objectsToBeSelect.Count > 1)
                {
                    AddObjectToSelection(objectsToBeSelect[0], true);
                    objectsToBeSelect.RemoveAt(0);
                }

                AddObjectToSelection(objectsToBeSelect[0], false);
            }
        }
    }
}
