/*
 * Implements GView's paste and move of graphic objects held in a GraphicContainer. Each copied
 * object is first checked against the document window size, with a dialog offering to resize
 * either the object or the window. It is then rebuilt through the creation tool, or cloned if it
 * is a grouping, given a unique name, wired to the view's change-validation handlers and inserted.
 * After that loop, the objects in m_oSelectedObjects are laid out around one reference object,
 * anchored at lastReference for a paste or at startmovepoint for a move. lastReference is left 20
 * units right of and below the reference object's new spot, so the next paste is offset from this
 * one.
 */
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Linq;

using Kernel.Messaging;
using Graphics.Objects;
using ConfigSuite.Internationalization;
using Graphics.Dialogs;
using Graphics.Objects.Tags;
using WPFHelpers.Collections;
using Containers;


namespace Graphics
{
    public partial class GView
    {
        /// <summary>
        /// Pastes or moves the objects held by oGContainer. With paste false, objects are placed
        /// relative to startmovepoint instead of the previous paste reference. IsPasting stays true
        /// only while this runs; declining a size dialog stops the paste at that object.
        /// </summary>
        private void paste(GraphicContainer oGContainer, bool paste)
        {
            // Holds the GraphicFullName of the last object rebuilt by the creation tool. If no
            // object took that path it stays null, the same-document comparison below fails, and
            // the cross-document placement is used.
            string sGraphicDocFullName = null;
            AbstractGObject oNewObject;

            IsPasting = true;
            // Clearing first means the placement pass after the loop works only on objects that
            // enter the selection during this call.
            m_oSelectedObjects.Clear();
            m_oCommonProperties.Clear();

            // Snapshot of the document's items taken before anything is inserted. It is used after
            // the loop to test whether the paste anchor is already occupied by an existing object.
            IGraphicObject[] items = new IGraphicObject[_document.Items.Count];
            for (int j = 0; j < _document.Items.Count; j++)
            {
                items[j] = _document.Items[j];
            }
            List<IGraphicObject> m_oCopiedObjects = oGContainer.GetGraphicObjects();

            foreach (IGraphicObject oObject in m_oCopiedObjects)
            {
                // User objects are skipped without any dialog when the target document is itself a
                // user object.
                if (oObject is GUserObject && _document.IsUserObject)
                    continue;

                // The limit is twice the window size. An object ending at 900 in a window 400 high
                // (limit 800) triggers the dialog; one ending at 700 does not.
                if (oObject.Location._Top + oObject.Size._Height > Document.WindowSize._Height * 2 || oObject.Location._Left + oObject.Size._Width > Document.WindowSize._Width * 2)
                {
                    if (oObject is AbstractGObjectWithPoints)
                    {
                        // Point-based objects only get a yes/no question. No breaks out of the
                        // whole loop, so this object and all later ones are not pasted, while
                        // objects already inserted still go through placement.
                        if (WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), StringTable.DialogMsg_ResizeWindow, StringTable.Information, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                            break;

                        // Yes only grows the window to at least the object's size; the object's
                        // location is not taken into account.
                        if (oObject.Size._Height > Document.WindowSize._Height)
                            Document.WindowSize._Height = oObject.Size._Height;

                        if (oObject.Size._Width > Document.WindowSize._Width)
                            Document.WindowSize._Width = oObject.Size._Width;
                    }
                    else
                    {
                        // Tells the dialog whether even the object's minimum size exceeds twice
                        // the window in either dimension.
                        bool ocultarResize = oObject.getMinimumSize().Height > Document.WindowSize._Height * 2 || oObject.getMinimumSize().Width > Document.WindowSize._Width * 2;

                        ObjectBiggerThanWindow dialog = new ObjectBiggerThanWindow(ocultarResize)
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        dialog.ShowDialog();

                        ObjectBiggerThanWindow.Buttons res = dialog.SelectedButton;

                        if (res == ObjectBiggerThanWindow.Buttons.ObjectResize)
                        {
                            // ObjectResize moves the object to the window's origin and clamps each
                            // dimension to the window, keeping the tag expression as a
                            // whole-number string. For example, height 512.7 in a 480.4 window
                            // becomes 480.4 with expression "480".
                            oObject.Location._Top = Document.WindowLocation._Top;
                            oObject.Location._Left = Document.WindowLocation._Left;

                            if (oObject.Size._Height > Document.WindowSize._Height)
                            {
                                oObject.Size._Height = Document.WindowSize._Height;
                                oObject.Size._HeightTag.Expression = Document.WindowSize._Height.ToString("F0");
                            }

                            if (oObject.Size._Width > Document.WindowSize._Width)
                            {
                                oObject.Size._Width = Document.WindowSize._Width;
                                oObject.Size._WidthTag.Expression = Document.WindowSize._Width.ToString("F0");
                            }
                        }
                        else if (res == ObjectBiggerThanWindow.Buttons.WindowResize)
                        {
                            //Redimensiona a Janela para o tamanho do objeto
                            if (oObject.Size._Height > Document.WindowSize._Height)
                                Document.WindowSize._Height = oObject.Size._Height;

                            if (oObject.Size._Width > Document.WindowSize._Width)
                                Document.WindowSize._Width = oObject.Size._Width;
                        }
                        else
                        {
                            // Any other result, including closing the dialog, ends the loop just
                            // like declining the yes/no question.
                            break;
                        }
                    }
                }

                GetObjType(oObject);

                if (oObject is GUserObject)
                {
                    // The creation tool receives the user object's children and parent name before
                    // Finalize. The parent name comes from TemplateParentInfo when one is present.
                    m_oGOCreateTool.UserObjectChildren = ((GUserObject)oObject).Children.ToList();
                    m_oGOCreateTool.UserObjectParentName = ((GUserObject)oObject).TemplateParentInfo != null ? ((GUserObject)oObject).TemplateParentInfo.ParentName : ((GUserObject)oObject).ParentName;
                }

                // Reset for each object, so an object that neither branch below handles stays null
                // and is skipped.
                oNewObject = null;
                Point lastpoint = default(Point);

                if (m_oGOCreateTool.IsCreatingAnObject())
                {
                    AbstractGObjectWithPoints oWithPoints = oObject as AbstractGObjectWithPoints;
                    // Point-based objects report their position through getLeft/getTop; others
                    // report it through Location.
                    Point creationPoint = oWithPoints != null
                        ? new Point(oWithPoints.getLeft(), oWithPoints.getTop())
                        : new Point(oObject.Location._Left, oObject.Location._Top);
                    m_oGOCreateTool.AddCreationPoint(creationPoint);

                    // Overwritten on every rebuilt object, so after the loop it names the source
                    // of the last one.
                    sGraphicDocFullName = ((AbstractGObject)oObject).GraphicFullName;
                    oNewObject = m_oGOCreateTool.Finalize(true, (AbstractGObject)oObject);

                    oNewObject.UpdatePermissionSource();

                    if (oNewObject is GTab)
                    {
                        ((GTab)oNewObject).TabConfig.Owner = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);
                    }

                    // Point-based objects send all location and size changes to
                    // SizeLocation_CanChanging, and lines also send their endpoint coordinates
                    // there. Other objects use separate location and size handlers.
                    if (oNewObject is AbstractGObjectWithPoints)
                    {
                        oNewObject.Location.Top.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                        oNewObject.Location.Left.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                        oNewObject.Size.Width.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                        oNewObject.Size.Height.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));

                        switch (oNewObject)
                        {
                            case GLine _:
                                ((GLine)oNewObject).LinePosition.LineX1.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                                ((GLine)oNewObject).LinePosition.LineY1.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                                ((GLine)oNewObject).LinePosition.LineX2.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                                ((GLine)oNewObject).LinePosition.LineY2.RegisterCanChanging(new Properties.canChanging(SizeLocation_CanChanging));
                                break;
                        }
                    }
                    else
                    {
                        oNewObject.Location.Top.RegisterCanChanging(new Properties.canChanging(Location_CanChanging));
                        oNewObject.Location.Left.RegisterCanChanging(new Properties.canChanging(Location_CanChanging));
                        oNewObject.Size.Width.RegisterCanChanging(new Properties.canChanging(Size_CanChanging));
                        oNewObject.Size.Height.RegisterCanChanging(new Properties.canChanging(Size_CanChanging));
                    }

                    // Position passed to InsertObject for this object.
                    lastpoint = new Point(oNewObject.Location._Left, oNewObject.Location._Top);

                    switch (oNewObject)
                    {
                        case GTab _:
                            // Finds the first column tab field whose Owner equals this document's
                            // name under the graphics path. Only that one entry is removed,
                            // through a copied collection that is then assigned back to
                            // ColumnsFields.
                            string newColTabFullName = Kernel.Helpers.Paths.GetDocumentFullNameFromPath(Document.Path, Kernel.Helpers.Paths.GraphicsPath, Document.Editor.Extention);
                            int i = ((GTab)oNewObject).TabConfig.ColumnsFields.IndexOf(((GTab)oNewObject).TabConfig.ColumnsFields.FirstOrDefault(x => x.Owner == newColTabFullName));
                            if (i > -1)
                            {
                                var tmpColumnsTabsGfx = new RENRIVANObservableCollectionWpf<GTabItem>(((GTab)oNewObject).TabConfig.ColumnsFields);
                                tmpColumnsTabsGfx.RemoveAt(i);
                                ((GTab)oNewObject).TabConfig.ColumnsFields = tmpColumnsTabsGfx;
                            }
                            break;
                    }
                }
                else if (oObject is GGrouping)
                {
                    // Groupings are cloned instead. The Background brush is reapplied to the inner
                    // Canvas when the component is a ContentControl holding one, or to the
                    // component itself when it is a Canvas.
                    oNewObject = ((System.ICloneable)oObject).Clone() as AbstractGObject;

                    ContentControl groupContentControl = oNewObject.Component as ContentControl;
                    if (groupContentControl != null)
                    {
                        Canvas groupContentCanvas = groupContentControl.Content as Canvas;
                        if (groupContentCanvas != null)
                            groupContentCanvas.Background = ((GGrouping)oNewObject).Background.SelectedBrush;
                    }

                    Canvas oChild = oNewObject.Component as Canvas;
                    if (oChild != null)
                        oChild.Background = ((GGrouping)oNewObject).Background.SelectedBrush;

                    lastpoint = new Point(oNewObject.Location._Left, oNewObject.Location._Top);

                    oNewObject.Location.Top.RegisterCanChanging(new Properties.canChanging(Location_CanChanging));
                    oNewObject.Location.Left.RegisterCanChanging(new Properties.canChanging(Location_CanChanging));
                    oNewObject.Size.Width.RegisterCanChanging(new Properties.canChanging(Size_CanChanging));
                    oNewObject.Size.Height.RegisterCanChanging(new Properties.canChanging(Size_CanChanging));
                }

                if (oNewObject == null)
                    continue;

                // A name already used by another item gets a fresh document name built from the
                // object's prefix. IsNew is true only while the rename happens.
                if (Document.Items.Any(x => x != oNewObject && x.Name.Text == oNewObject.Name.Text))
                {
                    oNewObject.Name.IsNew = true;
                    oNewObject.Name.Text = Document.getNewNameForGraphicObject(oNewObject.NamePrefix, null);
                    oNewObject.Name.IsNew = false;
                }

                // Also renames when the name matches a child of an existing grouping, since the
                // check above compares only against the document's items.
                if (Document.Items.Any(x => x != oNewObject && x is GGrouping && ((GGrouping)x).GetAllChildren().Any(child => child.Name.Text == oNewObject.Name.Text)))
                {
                    oNewObject.Name.IsNew = true;
                    oNewObject.Name.Text = Document.getNewNameForGraphicObject(oNewObject.NamePrefix, null);
                    oNewObject.Name.IsNew = false;
                }

                // InsertObject's third argument is true for every object except the last one in
                // the container's list, with the match found by Equals.
                bool lastObject = oObject.Equals(oGContainer.GetGraphicObjects()[oGContainer.GetGraphicObjects().Count - 1]);
                InsertObject(oNewObject, lastpoint, !lastObject);

                //Quando copio um objecto que está dentro de um grouping, o nome dos filhos tem de ser actualizado para o novo nome do grouping
                if (oNewObject is GGrouping)
                {
                    ((GGrouping)oNewObject).UpdateChildrenNames(_document);

                    foreach (var childObject in ((GGrouping)oNewObject).GetAllChildren())
                    {
                        // After the grouping updates its children's names, each child's item name
                        // is refreshed in the view as well.
                        UpdateGraphicItemName(childObject);
                    }

                    // Removing before adding prevents adding the same element twice, which WPF
                    // rejects. It also places the component last in Children, so it draws above
                    // the earlier elements.
                    if (topCanvas.Children.Contains(oNewObject.Component))
                        topCanvas.Children.Remove(oNewObject.Component);
                    topCanvas.Children.Add(oNewObject.Component);

                    RegisterObjectPreviewMouseWheelEvent(oNewObject);

                    ((GGrouping)oNewObject).RegisterIsLockedChanged(GGrouping_IsLockedChanged);
                    ((GGrouping)oNewObject).RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
                    ((GGrouping)oNewObject).Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    ((GGrouping)oNewObject).Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                }

                oNewObject.InitializeFunctionCode();

                // Runs after each inserted object, not once at the end.
                UpdateData();

                topCanvas.Cursor = Cursors.Arrow;
                offsetPanel.Cursor = Cursors.Arrow;
                scroll.Cursor = Cursors.Arrow;
            }

            // Picks the reference object by a running comparison: index j replaces the current
            // reference only if it is strictly left of it and above it. For objects at (10,50),
            // (5,40) and (8,60), index 1 replaces 0, and index 2 is not above index 1, so
            // iReference is 1.
            int iReference = 0;
            for (int j = 0; j < m_oSelectedObjects.Count; j++)
            {
                if (m_oSelectedObjects[j].Location._Left < m_oSelectedObjects[iReference].Location._Left && m_oSelectedObjects[j].Location._Top < m_oSelectedObjects[iReference].Location._Top)
                {
                    iReference = j;
                }
            }

            // Used only when no anchor is left from an earlier paste or move. The anchor is the
            // reference object's position, moved 20 right and 20 down if any pre-paste item other
            // than a GViewElement sits exactly there, so (100,100) taken becomes (120,120).
            if (lastReference == null && m_oSelectedObjects.Count > 0)
            {
                lastReference = new Point(m_oSelectedObjects[iReference].Location._Left, m_oSelectedObjects[iReference].Location._Top);

                foreach (IGraphicObject item in items)
                {
                    if (item.Location._Left == m_oSelectedObjects[iReference].Location._Left && item.Location._Top == m_oSelectedObjects[iReference].Location._Top && !(item is GViewElement))
                    {
                        lastReference = new Point(m_oSelectedObjects[iReference].Location._Left + 20, m_oSelectedObjects[iReference].Location._Top + 20);
                        break;
                    }
                }
            }

            // Offsets are relative to the reference object. With the reference at (100,100) and
            // another object at (130,90), the offset is (30,-10); the reference's own offset is
            // (0,0).
            Point[] offsets = new Point[m_oSelectedObjects.Count];
            for (int j = 0; j < m_oSelectedObjects.Count; j++)
            {
                if (j != iReference)
                {
                    offsets[j].X = m_oSelectedObjects[j].Location._Left - m_oSelectedObjects[iReference].Location._Left;
                    offsets[j].Y = m_oSelectedObjects[j].Location._Top - m_oSelectedObjects[iReference].Location._Top;
                }
                else
                {
                    offsets[iReference].X = 0;
                    offsets[iReference].Y = 0;
                }
            }

            bool referenceSet = false;
            Point? newReference = null;

            IEnumerator iEnum = m_oSelectedObjects.GetEnumerator();
            // k follows the same order as offsets because it enumerates the same list.
            int k = 0;
            while (iEnum.MoveNext())
            {
                IGraphicObject iGptrCurr = (IGraphicObject)(iEnum.Current);

                // Counts as the same document when the last rebuilt object's source name equals
                // this document's full name.
                if (paste && sGraphicDocFullName == _document.FullName.ToString())
                {
                    // The reference object lands on lastReference and the others keep their
                    // offsets. With lastReference (120,120) and offset (30,-10), an object goes to
                    // (150,110).
                    if (lastReference != null && lastAction != "Cut")
                    {
                        iGptrCurr.Location._Left = lastReference.Value.X + offsets[k].X;
                        iGptrCurr.Location._Top = lastReference.Value.Y + offsets[k].Y;
                    }
                    else if (lastAction == "Copy")
                    {
                        iGptrCurr.Location._Left = iGptrCurr.Location._Left + offsets[k].X + 20;
                        iGptrCurr.Location._Top = iGptrCurr.Location._Top + offsets[k].Y + 20;
                    }
                    else if (lastAction == "Cut")
                    {
                        // With Cut here, positions are the offsets alone, which puts the reference
                        // object at 0,0.
                        iGptrCurr.Location._Left = offsets[k].X;
                        iGptrCurr.Location._Top = offsets[k].Y;
                    }
                }
                else if (paste)
                {
                    // Placement for objects that came from another document.
                    if (lastReference != null)
                    {
                        iGptrCurr.Location._Left = lastReference.Value.X + offsets[k].X;
                        iGptrCurr.Location._Top = lastReference.Value.Y + offsets[k].Y;
                    }
                    else
                    {
                        iGptrCurr.Location._Left = offsets[k].X;
                        iGptrCurr.Location._Top = offsets[k].Y;
                    }
                }
                else
                {
                    // Move: the layout is rebuilt around startmovepoint, and the reference
                    // object's new spot plus 20 becomes the next anchor.
                    iGptrCurr.Location._Left = startmovepoint.X + offsets[k].X;
                    iGptrCurr.Location._Top = startmovepoint.Y + offsets[k].Y;

                    if (k == iReference)
                    {
                        newReference = new Point(iGptrCurr.Location._Left + 20, iGptrCurr.Location._Top + 20);
                        referenceSet = true;
                    }
                }

                // Only objects without points are positioned on the canvas here through
                // Canvas.SetLeft and SetTop.
                if (!(iGptrCurr is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(iGptrCurr.Component, iGptrCurr.Location._Left);
                    Canvas.SetTop(iGptrCurr.Component, iGptrCurr.Location._Top);
                }

                if (paste)
                {
                    // The reference object's new spot plus 20 becomes the next anchor. After a
                    // paste placed at (120,120), the next paste anchors at (140,140).
                    if (k == iReference)
                    {
                        //guarda a ultima localizaçao do objeto
                        newReference = new Point(iGptrCurr.Location._Left + 20, iGptrCurr.Location._Top + 20);
                        referenceSet = true;
                    }
                }
                else if (sGraphicDocFullName != _document.FullName.ToString() && k == iReference)
                {
                    // For a move whose source differs from this document, this equals the
                    // newReference set above, because the reference object's offset is zero.
                    lastReference = new Point(startmovepoint.X + 20, startmovepoint.Y + 20);
                    referenceSet = true;
                }
                k++;
            }

            // Applied only after the loop, so the anchor does not shift while objects are still
            // being placed.
            if (newReference != null)
                lastReference = newReference;

            // With an empty selection no reference is set, and the anchor is cleared.
            if (!referenceSet)
                lastReference = null;

            // The combo box items are refreshed only after a paste, not after a move.
            if (paste)
                UpdateComboBoxItems();

            // Also reached after a declined dialog, because break leaves only the loop.
            IsPasting = false;
        }
    }
}
