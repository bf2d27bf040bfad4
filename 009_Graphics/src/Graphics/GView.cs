/*
 * Registers graphic objects with the view and connects their change-validation callbacks according
 * to their kind. Each accepted object is added to m_oGraphicsArray. The group lookups and
 * GetOffsetByChildName search through that array, starting from the groups it holds. Groupings get
 * a separate set of callbacks from objects with points and from plain objects, all handled by view
 * methods such as SizeLocation_CanChanging and GView_PropertyChanging. UpdateGGroupBoxesBorders
 * walks the document's items, not this array.
 */
using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Both early returns come before the Add, so nothing is registered after disposal, and
        /// GViewElement objects never enter m_oGraphicsArray.
        /// </summary>
        void initializeGraphicObject(IGraphicObject obj)
        {
            //Object can be Ggrouping or control
            if (disposed)
                return;
            if (obj is GViewElement)
                return;

            m_oGraphicsArray.Add(obj);

            // The owner name is built from the document path and the editor's path and extension.
            // A tab takes it directly, and a grouping passes it on to its child tabs.
            if (obj is GTab)
                ((GTab)obj).TabConfig.Owner = Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention);
            else if (obj is GGrouping)
                ((GGrouping)obj).UpdateChildrenTabsOwner(Paths.GetDocumentFullNameFromPath(Document.Path, Document.Editor.Path, Document.Editor.Extention));

            if (obj is AbstractGObject)
            {
                if (obj is AbstractGObjectWithPoints)
                {
                    // Objects with points keep size editing on and send all four location and size
                    // values, plus a line's endpoints, to SizeLocation_CanChanging.
                    obj.EnableSize(true);
                    obj.Location.Top.RegisterCanChanging(SizeLocation_CanChanging);
                    obj.Location.Left.RegisterCanChanging(SizeLocation_CanChanging);
                    obj.Size.Width.RegisterCanChanging(SizeLocation_CanChanging);
                    obj.Size.Height.RegisterCanChanging(SizeLocation_CanChanging);

                    if (obj is GLine)
                    {
                        (obj as GLine).LinePosition.LineX1.RegisterCanChanging(SizeLocation_CanChanging);
                        (obj as GLine).LinePosition.LineY1.RegisterCanChanging(SizeLocation_CanChanging);
                        (obj as GLine).LinePosition.LineX2.RegisterCanChanging(SizeLocation_CanChanging);
                        (obj as GLine).LinePosition.LineY2.RegisterCanChanging(SizeLocation_CanChanging);
                    }
                }
                else if (obj is GGrouping)
                {
                    (obj as GGrouping).LoadGroupChildren();
                    (obj as GGrouping).Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    (obj as GGrouping).Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    // A grouping's children are loaded before its callbacks are set. Its own size
                    // is not editable, and IsLocked changes and child point changes are routed
                    // back to this view.
                    obj.EnableSize(false);
                    obj.Location.Top.RegisterCanChanging(Location_CanChanging);
                    obj.Location.Left.RegisterCanChanging(Location_CanChanging);
                    obj.Size.Width.RegisterCanChanging(Size_CanChanging);
                    obj.Size.Height.RegisterCanChanging(Size_CanChanging);
                    (obj as GGrouping).RegisterIsLockedChanged(GGrouping_IsLockedChanged);
                    (obj as GGrouping).RegisterChildWithPointsCanChanging(SizeLocation_CanChanging);
                    (obj as GGrouping).Size.Width.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                    (obj as GGrouping).Size.Height.RegisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                }
                else
                {
                    // Every other AbstractGObject can be resized, with location and size checked
                    // by separate callbacks.
                    obj.EnableSize(true);
                    obj.Location.Top.RegisterCanChanging(Location_CanChanging);
                    obj.Location.Left.RegisterCanChanging(Location_CanChanging);
                    obj.Size.Width.RegisterCanChanging(Size_CanChanging);
                    obj.Size.Height.RegisterCanChanging(Size_CanChanging);
                }

                // Both branches end in GView_PropertyChanging. A GUserObject exposes a plain
                // event, while the other objects use the registration method.
                if (obj is GUserObject)
                {
                    (obj as GUserObject).PropertyChanging += GView_PropertyChanging;
                }
                else
                {
                    (obj as AbstractGObject).RegisterOnPropertyChanging(GView_PropertyChanging);
                }

                // This only runs for components with no decorator and no Tag. IsSelected passes
                // through true and ends up false.
                if ((obj as AbstractGObject).decorator == null && obj.Component != null)
                {
                    if (obj.Component.Tag == null)
                    {
                        System.Windows.Controls.Primitives.Selector.SetIsSelected(obj.Component, true);
                        System.Windows.Controls.Primitives.Selector.SetIsSelected(obj.Component, false);
                    }
                }

                if (obj is Graphics.Objects.GNetControl)
                {
                    // The context menu is created on first need and then shared by every net
                    // control.
                    if (ContextMenu == null)
                        createContextMenu();

                    // With no content control, the method stops here, so the tooltip, the ComboBox
                    // hook and NetControlWrapperHelper are all skipped.
                    if (obj.ContentControlComponent == null)
                        return;

                    //initialize the context menu
                    obj.ContentControlComponent.ContextMenu = ContextMenu;
                    obj.ContentControlComponent.ToolTip = null;

                    // ComboBoxes get a handler that closes their list as soon as it opens.
                    if (obj.ContentControlComponent is ComboBox)
                        (obj.ContentControlComponent as ComboBox).DropDownOpened += GView_DropDownOpened;

                    NetControlWrapperHelper(obj as GNetControl);
                }
            }
        }

        private void GView_DropDownOpened(object sender, EventArgs e)
        {
            (sender as ComboBox).IsDropDownOpen = false;
            
        }

        private void GGrouping_IsLockedChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsLocked changes that come from a grouping are acted on, and only once
            // ScriptView is initialized.
            if (sender is GGrouping && e.PropertyName == "IsLocked")
            {
                if (!ScriptView.IsInitialized)
                    return;

                DisableGroupChildren(sender as GGrouping);
            }
        }
        /// <summary>
        /// A group size value is accepted only while undo/redo is being applied. The other
        /// arguments are ignored.
        /// </summary>
        private bool GroupSize_AcceptValueDoubleEvent(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError)
        {
            return m_oUndoRedoHistory.InUndoRedo;
        }

        // Search for the Group that contains the object child
        GGrouping FindTopMostParentByChildName(string childName)
        {
            GGrouping foundParent = null;

            // The first group in the array that reports a match wins. If no group matches, the
            // result is null.
            foreach (var obj in m_oGraphicsArray)
            {
                if (obj is GGrouping)
                    foundParent = ((GGrouping)obj).FindTopMostParentByChildName(childName);
                if (foundParent != null)
                    return foundParent;
            }
            return foundParent;
        }


        // Search for the Group that contains the object child
        GGrouping FindParentByChildName(string childName)
        {
            GGrouping foundParent = null;

            // Same search as above, but it asks each group for the child's direct parent rather
            // than the topmost one.
            foreach (var obj in m_oGraphicsArray)
            {
                if (obj is GGrouping)
                    foundParent = ((GGrouping)obj).FindParentByChildName(childName);
                if (foundParent != null)
                    return foundParent;
            }
            return foundParent;
        }


        // calculate the offset of a child based on its groups
        Point GetOffsetByChildName(string childName)
        {
            // The code expects childName to sit inside a group. It adds the parent group's
            // position, then the position of each enclosing group in turn.
            Point offset = new Point(0,0);
            GGrouping foundGroup;

            foundGroup = FindParentByChildName(childName);

            offset.X += foundGroup.Location._Left;
            offset.Y += foundGroup.Location._Top;

            // Climbing stops at a group held in m_oGraphicsArray. Example: a child in group B at
            // (10,20), with B inside group A at (100,50) and A in the array, gives an offset of
            // (110,70).
            while (!m_oGraphicsArray.Contains(foundGroup))
            {
                foundGroup = FindParentByChildName(foundGroup.Name.Text);
                offset.X += foundGroup.Location._Left;
                offset.Y += foundGroup.Location._Top;
            }

            return offset;
        }
        /// <summary>
        /// Iterate all GGroupbox Componets and calls the UpdateBorders function
        /// </summary>
        public void UpdateGGroupBoxesBorders()
        {
            // Document is cast to GDocument, and every GGroupbox among its items redraws its
            // borders.
            foreach (var Item in ((GDocument)this.Document).Items)
            {
                if (Item is GGroupbox)
                    ((GGroupbox)Item).UpdateBorders();
            }
        }

    }
}
