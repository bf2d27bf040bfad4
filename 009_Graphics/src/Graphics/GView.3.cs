/*
 * Pastes or drops the objects of a GraphicContainer into the current graphic document, then lays
 * the new copies out around one lead object. A first pass copies each source object, checks it
 * against the window size, renames it on a name clash and inserts it. A second pass picks a lead
 * from m_oSelectedObjects, measures every object's offset from that lead and places the objects
 * from a reference point. The lastReference, lastAction and startmovepoint fields carry state
 * between calls, so repeated pastes land 20 units further down and right each time. IsPasting is
 * true while this runs.
 */
using ConfigSuite.Internationalization;
using Containers;
using Editors;
using Graphics.Dialogs;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Collections;
using WPFHelpers.Dialogs;

namespace Graphics
{
    public partial class GView : Grid
    {
        /// <summary>
        /// The paste flag chooses between placing copies from the stored reference point (true) and
        /// placing them from startmovepoint (false); only the true case refreshes the combo boxes
        /// at the end.
        /// </summary>
        void paste(GraphicContainer oGContainer, bool paste)
        {
            // Holds the GraphicFullName of the last object copied through the creation tool; it
            // stays null when only groupings are pasted, which makes the later same-document test
            // fail.
            string sourceFullName;
            IGraphicObject[] oLastCopy;
            int leadIndex;
            Point[] oGOMarginRef;
            bool referenceUpdated;
            Point? nextReference;

            // Reset to false at every return below, so cancelling in a dialog does not leave the
            // view in paste mode.
            IsPasting = true;

            // If we are pasting - remove selection so old objects are not selected
            m_oSelectedObjects.Clear();
            // The layout pass below works only on what the insertion loop leaves in
            // m_oSelectedObjects, so anything selected before the paste must not be in it.
            m_oCommonProperties.Clear();

            sourceFullName = null;

            // Keep the objects that are already in the document
            oLastCopy = new IGraphicObject[_document.Items.Count];
            for (int i = 0; i < _document.Items.Count; i++)
            {
                oLastCopy[i] = _document.Items[i];
            }

            // Create a copy of every object of the container
            foreach (IGraphicObject sourceObject in oGContainer.GetGraphicObjects())
            {
                // A fresh matcher per source object; its oObject stays null when the object is not
                // copied, and the loop then skips it.
                GraphicNameMatcher matcher = new GraphicNameMatcher();

                // User objects cannot be placed inside a user object
                if (sourceObject is GUserObject && _document.IsUserObject)
                {
                    // Skipped without a message; the remaining objects are still pasted.
                    continue;
                }

                GDocument gDocument = (GDocument)Document;

                // The object is much bigger than the window
                if (sourceObject.Location._Top + sourceObject.Size._Height > gDocument.WindowSize._Height * 2d
                    || sourceObject.Location._Left + sourceObject.Size._Width > gDocument.WindowSize._Width * 2d)
                {
                    // Objects with points are never shrunk; after a Yes the window only grows to
                    // the object's own size.
                    if (sourceObject is AbstractGObjectWithPoints)
                    {
                        if (CustomMessageBox.Show(Window.GetWindow(this), StringTable.DialogMsg_ResizeWindow, StringTable.Information, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                        {
                            IsPasting = false;
                            // Objects inserted in earlier iterations stay in the document, and the
                            // layout pass is not run for them.
                            return;
                        }
                        if (sourceObject.Size._Height > gDocument.WindowSize._Height)
                        {
                            gDocument.WindowSize._Height = sourceObject.Size._Height;
                        }
                        if (sourceObject.Size._Width > gDocument.WindowSize._Width)
                        {
                            gDocument.WindowSize._Width = sourceObject.Size._Width;
                        }
                    }
                    else
                    {
                        var minSize = sourceObject.getMinimumSize();
                        // True when even the object's minimum size is beyond twice the window,
                        // e.g. minimum height 900 against a window height of 400.
                        bool limitWindowSize = minSize.Height > gDocument.WindowSize._Height * 2d
                            || minSize.Width > gDocument.WindowSize._Width * 2d;

                        ObjectBiggerThanWindow biggerThanWindow = new ObjectBiggerThanWindow(limitWindowSize)
                        {
                            Owner = Application.Current.MainWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        biggerThanWindow.ShowDialog();
                        ObjectBiggerThanWindow.Buttons selectedButton = biggerThanWindow.SelectedButton;

                        if (selectedButton == ObjectBiggerThanWindow.Buttons.ObjectResize)
                        {
                            // Fit the object into the window
                            sourceObject.Location._Top = gDocument.WindowLocation._Top;
                            sourceObject.Location._Left = gDocument.WindowLocation._Left;
                            if (sourceObject.Size._Height > gDocument.WindowSize._Height)
                            {
                                sourceObject.Size._Height = gDocument.WindowSize._Height;
                                // The size tag's expression is kept in step with the clipped
                                // value, written without decimals, e.g. 612.4 becomes "612".
                                sourceObject.Size._HeightTag.Expression = gDocument.WindowSize._Height.ToString("F0");
                            }
                            if (sourceObject.Size._Width > gDocument.WindowSize._Width)
                            {
                                sourceObject.Size._Width = gDocument.WindowSize._Width;
                                sourceObject.Size._WidthTag.Expression = gDocument.WindowSize._Width.ToString("F0");
                            }
                        }
                        else if (selectedButton == ObjectBiggerThanWindow.Buttons.WindowResize)
                        {
                            // Fit the window to the object
                            if (sourceObject.Size._Height > gDocument.WindowSize._Height)
                            {
                                gDocument.WindowSize._Height = sourceObject.Size._Height;
                            }
                            if (sourceObject.Size._Width > gDocument.WindowSize._Width)
                            {
                                gDocument.WindowSize._Width = sourceObject.Size._Width;
                            }
                        }
                        else
                        {
                            IsPasting = false;
                            // Any other choice, including closing the dialog, cancels the rest of
                            // the paste.
                            return;
                        }
                    }
                }

                GetObjType(sourceObject);

                if (sourceObject is GUserObject userObject)
                {
                    // The children and parent name must be on the creation tool before Finalize,
                    // which builds the copy; a template parent's name takes priority over the
                    // object's own parent name.
                    m_oGOCreateTool.UserObjectChildren = userObject.Children.ToList<IGraphicObject>();
                    m_oGOCreateTool.UserObjectParentName = userObject.TemplateParentInfo != null
                        ? userObject.TemplateParentInfo.ParentName
                        : userObject.ParentName;
                }

                matcher.oObject = null;
                Point insertPoint = default(Point);

                // There are two copy paths: the creation tool rebuilds the object from the source,
                // and a grouping is cloned. Any other case leaves oObject null.
                if (m_oGOCreateTool.IsCreatingAnObject())
                {
                    Point creationPoint;
                    AbstractGObjectWithPoints pointsObject = sourceObject as AbstractGObjectWithPoints;
                    if (pointsObject != null)
                    {
                        // Objects with points report their position through getLeft and getTop
                        // rather than through Location.
                        creationPoint = new Point(pointsObject.getLeft(), pointsObject.getTop());
                    }
                    else
                    {
                        creationPoint = new Point(sourceObject.Location._Left, sourceObject.Location._Top);
                    }
                    m_oGOCreateTool.AddCreationPoint(creationPoint);

                    sourceFullName = ((AbstractGObject)sourceObject).GraphicFullName;
                    // Finalize builds the new object from the creation point and the source; the
                    // copy gets its permission source refreshed right after.
                    matcher.oObject = m_oGOCreateTool.Finalize(true, (AbstractGObject)sourceObject);
                    matcher.oObject.UpdatePermissionSource();

                    if (matcher.oObject is GTab)
                    {
                        ((GTab)matcher.oObject).TabConfig.Owner = Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);
                    }

                    // Point-based objects share one handler for position and size, and lines also
                    // guard their four end coordinates. Other objects get separate location and
                    // size handlers.
                    if (matcher.oObject is AbstractGObjectWithPoints)
                    {
                        matcher.oObject.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                        matcher.oObject.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);
                        matcher.oObject.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                        matcher.oObject.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);
                        if (matcher.oObject is GLine)
                        {
                            GLine line = (GLine)matcher.oObject;
                            line.LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                            line.LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);
                        }
                    }
                    else
                    {
                        matcher.oObject.Location.Top.RegisterCanChanging(Location_CanChanging);
                        matcher.oObject.Location.Left.RegisterCanChanging(Location_CanChanging);
                        matcher.oObject.Size.Width.RegisterCanChanging(Size_CanChanging);
                        matcher.oObject.Size.Height.RegisterCanChanging(Size_CanChanging);
                    }

                    insertPoint = new Point(matcher.oObject.Location._Left, matcher.oObject.Location._Top);

                    // A tab must not show the document it is pasted into
                    if (matcher.oObject is GTab)
                    {
                        GTab tab = (GTab)matcher.oObject;
                        DocumentSearch tabSearch = new DocumentSearch();
                        tabSearch.sDocFullName = Paths.GetDocumentFullNameFromPath(Document.Path, Paths.GraphicsPath, Document.Editor.Extention);
                        // Looks for the tab item whose path matches the document being pasted
                        // into; an index above -1 means one was found.
                        int tabItemIndex = tab.TabConfig.ColumnsFields.IndexOf(tab.TabConfig.ColumnsFields.FirstOrDefault(tabSearch.MatchesTabPath));
                        if (tabItemIndex > -1)
                        {
                            PHIObservableCollectionWpf<GTabItem> columnsFields = new PHIObservableCollectionWpf<GTabItem>(tab.TabConfig.ColumnsFields);
                            columnsFields.RemoveAt(tabItemIndex);
                            // The item is removed from a new collection built from the old one,
                            // and that collection is then assigned back through the setter.
                            tab.TabConfig.ColumnsFields = columnsFields;
                        }
                    }
                }
                else if (sourceObject is GGrouping)
                {
                    matcher.oObject = sourceObject.Clone() as AbstractGObject;

                    // The grouping's selected background brush is applied whether its component is
                    // a ContentControl wrapping a Canvas or the Canvas itself.
                    ContentControl contentControlContainer = matcher.oObject.Component as ContentControl;
                    if (contentControlContainer != null)
                    {
                        Canvas contentCanvas = contentControlContainer.Content as Canvas;
                        if (contentCanvas != null)
                        {
                            contentCanvas.Background = ((GGrouping)matcher.oObject).Background.SelectedBrush;
                        }
                    }

                    Canvas componentCanvas = matcher.oObject.Component as Canvas;
                    if (componentCanvas != null)
                    {
                        componentCanvas.Background = ((GGrouping)matcher.oObject).Background.SelectedBrush;
                    }

                    insertPoint = new Point(matcher.oObject.Location._Left, matcher.oObject.Location._Top);
                    matcher.oObject.Location.Top.RegisterCanChanging(Location_CanChanging);
                    matcher.oObject.Location.Left.RegisterCanChanging(Location_CanChanging);
                    matcher.oObject.Size.Width.RegisterCanChanging(Size_CanChanging);
                    matcher.oObject.Size.Height.RegisterCanChanging(Size_CanChanging);
                }

                if (matcher.oObject == null)
                {
                    continue;
                }

                // Give the copy a new name when the name is already used
                if (gDocument.Items.Any(matcher.MatchesReferenceName))
                {
                    // IsNew is raised only for the assignment and lowered right after it.
                    matcher.oObject.Name.IsNew = true;
                    matcher.oObject.Name.Text = gDocument.getNewNameForGraphicObject(matcher.oObject.NamePrefix, null);
                    matcher.oObject.Name.IsNew = false;
                }
                if (gDocument.Items.Any(matcher.MatchesGroupItemName))
                {
                    matcher.oObject.Name.IsNew = true;
                    matcher.oObject.Name.Text = gDocument.getNewNameForGraphicObject(matcher.oObject.NamePrefix, null);
                    matcher.oObject.Name.IsNew = false;
                }

                var containerObjects = oGContainer.GetGraphicObjects();
                // The last argument is true for every object except the container's last one, e.g.
                // true, true, false for three objects.
                bool isLastObject = sourceObject.Equals(containerObjects[containerObjects.Count - 1]);
                InsertObject(matcher.oObject, insertPoint, !isLastObject);

                if (matcher.oObject is GGrouping)
                {
                    GGrouping grouping = (GGrouping)matcher.oObject;
                    // Child names are updated against the document first, and then each child's
                    // graphic item name.
                    grouping.UpdateChildrenNames(_document);
                    foreach (IGraphicObject child in grouping.GetAllChildren())
                    {
                        UpdateGraphicItemName(child);
                    }

                    // Removing before adding keeps the component in the canvas only once and puts
                    // it last among the children, so it is drawn above its siblings.
                    if (topCanvas.Children.Contains(matcher.oObject.Component))
                    {
                        topCanvas.Children.Remove(matcher.oObject.Component);
                    }
                    topCanvas.Children.Add(matcher.oObject.Component);

                    RegisterObjectPreviewMouseWheelEvent(matcher.oObject);
                    // A cloned grouping does not pass through the creation tool, so its lock,
                    // child position and size handlers are attached here.
                    grouping.RegisterIsLockedChanged(GGrouping_IsLockedChanged);
                    grouping.RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
                    grouping.Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    grouping.Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                }

                matcher.oObject.InitializeFunctionCode();
                UpdateData();
                // The cursor is reset on all three layers after each object.
                topCanvas.Cursor = Cursors.Arrow;
                offsetPanel.Cursor = Cursors.Arrow;
                scroll.Cursor = Cursors.Arrow;
            }

            // Pick the most top and most left object -> will become the lead for this copy/paste
            leadIndex = 0;
            // A candidate becomes the lead only if it is strictly left of and strictly above the
            // current lead. With A(10,10), B(5,5) and C(3,20), B wins over A, and C does not
            // replace B because 20 is not above 5.
            for (int j = 0; j < m_oSelectedObjects.Count; j++)
            {
                if (m_oSelectedObjects[j].Location._Left < m_oSelectedObjects[leadIndex].Location._Left
                    && m_oSelectedObjects[j].Location._Top < m_oSelectedObjects[leadIndex].Location._Top)
                {
                    leadIndex = j;
                }
            }

            // A new reference is taken from the lead only when no earlier paste left one.
            if (!lastReference.HasValue && m_oSelectedObjects.Count > 0)
            {
                IGraphicObject lead = m_oSelectedObjects[leadIndex];
                lastReference = new Nullable<Point>(new Point(lead.Location._Left, lead.Location._Top));

                // Move the lead away when an existing object already stands there
                foreach (IGraphicObject existingObject in oLastCopy)
                {
                    // If an object that was already in the document (not a GViewElement) sits
                    // exactly at the lead's position, the reference moves 20 down and right so the
                    // copy does not cover it.
                    if (existingObject.Location._Left == lead.Location._Left
                        && existingObject.Location._Top == lead.Location._Top
                        && !(existingObject is GViewElement))
                    {
                        lastReference = new Nullable<Point>(new Point(lead.Location._Left + 20d, lead.Location._Top + 20d));
                        break;
                    }
                }
            }

            // Margin of every object to the lead
            oGOMarginRef = new Point[m_oSelectedObjects.Count];
            for (int k = 0; k < m_oSelectedObjects.Count; k++)
            {
                if (k != leadIndex)
                {
                    // Offsets are relative to the lead, e.g. lead (5,5) and object (10,10) give
                    // (5,5); the lead's own offset is zero.
                    oGOMarginRef[k].X = m_oSelectedObjects[k].Location._Left - m_oSelectedObjects[leadIndex].Location._Left;
                    oGOMarginRef[k].Y = m_oSelectedObjects[k].Location._Top - m_oSelectedObjects[leadIndex].Location._Top;
                }
                else
                {
                    oGOMarginRef[leadIndex].X = 0d;
                    oGOMarginRef[leadIndex].Y = 0d;
                }
            }

            referenceUpdated = false;
            nextReference = null;
            int objectIndex = 0;

            // Move the copies according to their margin to the lead
            foreach (IGraphicObject selectedObject in m_oSelectedObjects)
            {
                // When the source name is null, the copies count as coming from another document.
                bool sameDocument = sourceFullName == _document.FullName.ToString();

                if (paste && sameDocument)
                {
                    // With a stored reference and no cut, each copy goes to the reference plus its
                    // offset, e.g. reference (25,25) and offset (5,5) give (30,30).
                    if (lastReference.HasValue && lastAction != "Cut")
                    {
                        selectedObject.Location._Left = lastReference.Value.X + oGOMarginRef[objectIndex].X;
                        selectedObject.Location._Top = lastReference.Value.Y + oGOMarginRef[objectIndex].Y;
                    }
                    else if (lastAction == "Copy")
                    {
                        // Without a reference, a copy is moved from its own position by its offset
                        // plus 20 in each direction.
                        selectedObject.Location._Left = selectedObject.Location._Left + oGOMarginRef[objectIndex].X + 20d;
                        selectedObject.Location._Top = selectedObject.Location._Top + oGOMarginRef[objectIndex].Y + 20d;
                    }
                    else if (lastAction == "Cut")
                    {
                        // After a cut, the lead lands at the origin and the others keep their
                        // offsets from it.
                        selectedObject.Location._Left = oGOMarginRef[objectIndex].X;
                        selectedObject.Location._Top = oGOMarginRef[objectIndex].Y;
                    }
                    else
                    {
                        selectedObject.Location._Left = startmovepoint.X + oGOMarginRef[objectIndex].X;
                        selectedObject.Location._Top = startmovepoint.Y + oGOMarginRef[objectIndex].Y;
                    }
                }
                else if (paste)
                {
                    // From another document, the copies are placed at the stored reference or,
                    // without one, at the origin.
                    if (lastReference.HasValue)
                    {
                        selectedObject.Location._Left = lastReference.Value.X + oGOMarginRef[objectIndex].X;
                        selectedObject.Location._Top = lastReference.Value.Y + oGOMarginRef[objectIndex].Y;
                    }
                    else
                    {
                        selectedObject.Location._Left = oGOMarginRef[objectIndex].X;
                        selectedObject.Location._Top = oGOMarginRef[objectIndex].Y;
                    }
                }
                else
                {
                    // The drop case places every object at startmovepoint plus its offset.
                    selectedObject.Location._Left = startmovepoint.X + oGOMarginRef[objectIndex].X;
                    selectedObject.Location._Top = startmovepoint.Y + oGOMarginRef[objectIndex].Y;
                    if (objectIndex == leadIndex)
                    {
                        nextReference = new Nullable<Point>(new Point(selectedObject.Location._Left + 20d, selectedObject.Location._Top + 20d));
                        referenceUpdated = true;
                    }
                }

                // Objects with points are not positioned through these canvas properties; only the
                // other objects get their attached left and top updated here.
                if (!(selectedObject is AbstractGObjectWithPoints))
                {
                    Canvas.SetLeft(selectedObject.Component, selectedObject.Location._Left);
                    Canvas.SetTop(selectedObject.Component, selectedObject.Location._Top);
                }

                // The next paste is placed beside the lead
                if (objectIndex == leadIndex)
                {
                    if (paste)
                    {
                        // The next paste lands 20 down and right of this lead, which makes
                        // repeated pastes step across the canvas.
                        nextReference = new Nullable<Point>(new Point(selectedObject.Location._Left + 20d, selectedObject.Location._Top + 20d));
                        referenceUpdated = true;
                    }
                    else if (!sameDocument)
                    {
                        // A drop from another document sets the reference directly from the drop
                        // point plus 20.
                        lastReference = new Nullable<Point>(new Point(startmovepoint.X + 20d, startmovepoint.Y + 20d));
                        referenceUpdated = true;
                    }
                }

                objectIndex++;
            }

            // A reference set from the lead takes priority over the one set directly.
            if (nextReference.HasValue)
            {
                lastReference = nextReference;
            }
            // If no lead was placed, for example because nothing was inserted, the reference is
            // cleared, so the next paste starts again from its own lead.
            if (!referenceUpdated)
            {
                lastReference = null;
            }

            if (paste)
            {
                // Only the paste case refreshes the combo boxes.
                UpdateComboBoxItems();
            }

            IsPasting = false;
        }
    }
}
