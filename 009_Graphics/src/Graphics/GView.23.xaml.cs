/*
 * Drives the graphics view's mode buttons and the tree of graphic objects shown in its combo tree
 * view. The design, script and split buttons switch the view and keep their colours in step with
 * the selected one. GraphicObjectsFill builds a root item for the document and fills its children
 * from GDocument.getLogicalObjects(), and sortObjects keeps every level ordered by Name. Group
 * items get expand and collapse handlers that populate their children when first opened.
 * m_oGraphicObjects is shared by all of these, and index 0 is the root that the add, remove, sort
 * and fill methods work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Graphics.Objects;
using WPFHelpers.Controls;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using Kernel;

namespace Graphics
{
	public partial class GView : Grid, IView
	{
		#region Event Handling

		/// <summary>
		/// Clicking the button that is already selected does nothing, and a sender that is none of
		/// the three buttons is ignored.
		/// </summary>
		private void OnButtonClicked(Object sender, RoutedEventArgs e)
		{
			if (sender == m_SelectedButton)
				return;

			if (sender == designButton)
				ShowDesign();
			else if (sender == scriptButton)
				ShowScript();
			else if (sender == splitButton)
				ShowSplit();
		}

		private void OnButtonMouseEntered(Object sender, RoutedEventArgs e)
		{
			// Any button gets the hover colour on entry, including the selected one, so the exit
			// handler has to restore the right colour.
			Button_SetHoverColor((Button) sender);
		}

        private void OnButtonMouseExited(Object sender, RoutedEventArgs e)
		{
            // On exit the colour is restored from m_SelectedButton, so the selected button keeps
            // its selected look after a hover.
            if(sender != m_SelectedButton)
			    Button_SetUnselectedColor((Button) sender);
            else
                Button_SetSelectedColor((Button)sender);


		}

		#endregion //Event Handling


		private void GraphicsObjectsClear()
		{
			// This removes the root as well, so the next GraphicObjectsFill starts from an empty
			// collection.
			m_oGraphicObjects.Clear();
		}

        public ObservableCollection<GraphicItem> GraphicObjects { get { return m_oGraphicObjects; } }

        private void GraphicObjectsFill(Boolean isSaving)
        {
            // A new root item is built on every call, with the document's name and editor icon,
            // and appended to the collection.
            GraphicItem oMainItem = new GraphicItem(null, this.Document.Name, Document.Editor.DocumentIconUri);

            #region Hook Expand/Collapse events

            oMainItem.RegisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedCollapsed));
            oMainItem.RegisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedCollapsed));

            #endregion //Hook Expand/Collapse events

            m_oGraphicObjects.Add(oMainItem);
            // The first fill, before the combo is bound to this collection, adds one level of
            // children under index 0, sorts, binds, shows the root name and reloads the scripts
            // with no object selected.
            if (oComboView.DataContext != m_oGraphicObjects)
            {
                AddChildrenItems(((GDocument)this.Document).getLogicalObjects(), m_oGraphicObjects[0]);
                sortObj();
                oComboView.DataContext = m_oGraphicObjects;
                oComboView.SelectionDisplay = m_oGraphicObjects[0].DisplayName;
                this.ScriptView.ReloadScripts(null, this);
            }
            else
            {
                if (!isSaving)
                {
                    // When not saving, an empty selection stops here. After that early return the
                    // root has been appended, but its children are not refilled.
                    if (SelectedObjects.Count < 1)
                        return;
                    else if (SelectedObjects.Count == 1)
                    {
                        // With exactly one selected object, the children are rebuilt under the new
                        // root along the path to that object, which ends up selected in the combo.
                        FillChildrenItems(((GDocument)this.Document).getLogicalObjects(), oMainItem, isSaving, SelectedObjects[0]);
                        oComboView.SelectionDisplay = m_oGraphicObjects[0].DisplayName;
                        this.ScriptView.ReloadScripts(null, this);
                        return;
                    }
                }
                else
                {
                    // On a save, the top level under index 0 is re-added from the document's
                    // objects and sorted.
                    AddChildrenItems(((GDocument)this.Document).getLogicalObjects(), m_oGraphicObjects[0]);
                    sortObj();
                }
                // This point is reached on a save, or when more than one object is selected and
                // the document is not being saved.
                sortObj();
                oComboView.SelectionDisplay = m_oGraphicObjects[0].DisplayName;
                this.ScriptView.ReloadScripts(null, this);
            }
        }
      
        public void GraphicObjectsAdd(IGraphicObject obj)
        {
            // With no root yet, the object is dropped. Otherwise it goes in at the top level, not
            // inside a group, and the whole tree is re-sorted.
            if (m_oGraphicObjects.Count > 0)
            {
                m_oGraphicObjects[0].Children.Add(new GraphicItem(obj));
                sortObj();
            } 
        }

        /// <summary>
        /// Recursive method to sort the group children
        /// </summary>
        /// <param name="Children">Group children</param>
        /// <returns>Sorted children</returns>
        public List<GraphicItem> sortObjects(List<GraphicItem> Children)
        {
            // The parameter is reassigned to a new list, so the caller's list is never cleared
            // here. The sorted result comes back as a new list.
            Children = new List<GraphicItem>(Children.OrderBy(x => x.Name));
            List<GraphicItem> Children1 = new List<GraphicItem>(Children.OrderBy(x => x.Name));
            Children.Clear();
            // Children named "b", "a", "c" come back as "a", "b", "c". Each item with children has
            // them sorted recursively and written back into its own Children in place.
            foreach (GraphicItem obj in Children1)
            {
                if (obj.Children.Count > 0)
                {
                    List<GraphicItem> children = sortObjects(obj.Children);
                    obj.Children.Clear();

                    foreach (GraphicItem varobj in children)
                    {
                        obj.Children.Add(varobj);
                    }
                    Children.Add(obj);
                }
                else
                {
                    Children.Add(obj);
                }
            }
            return Children;
        }

        /// <summary>
        /// Sorts the children of the main graphic item
        /// </summary>
        public void sortObj()
        {
            try
            {
                if (m_oGraphicObjects.Count > 0)
                {
                    // The root's children are cleared and re-added from the sorted copy, since
                    // sortObjects does not reorder the list it is given.
                    List<GraphicItem> sorted_Children = sortObjects(this.m_oGraphicObjects[0].Children);

                    this.m_oGraphicObjects[0].Children.Clear();
                    foreach (GraphicItem varobj in sorted_Children)
                    {
                        this.m_oGraphicObjects[0].Children.Add(varobj);
                    }
                }
            }
            catch
            {

            }
        }

        public void GraphicObjectsRemove(IGraphicObject obj)
        {
            // This is a no-op before the root exists. Otherwise the search and removal are left to
            // the root's RemoveItem.
            if (m_oGraphicObjects.Count > 0)
                m_oGraphicObjects[0].RemoveItem(obj);
        }

        //Method to fill graphic items when document saved OR item is selected in graphic editor
        private void FillChildrenItems(IList<Object> list, GraphicItem parent, Boolean isSaving, IGraphicObject selectedItemOnView)
        {
            // The children are rebuilt from the logical objects, which discards any tree items
            // that were under this parent before.
            parent.Children.Clear();

            //Fill set of children
            foreach (Object oGraphicObject in list)
            {

                GraphicItem child = new GraphicItem(oGraphicObject as IGraphicObject);

                parent.Children.Add(child);

                //if the list item is a group, hook collapse/expand items
                if (oGraphicObject is GGrouping)
                {
                    #region Hook Expand/Collapse events

                    // The empty placeholder child gives a group an expander in the tree before its
                    // real children are loaded.
                    child.Children.Add(new GraphicItem());
                    child.RegisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedCollapsed));
                    child.RegisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedCollapsed));

                    #endregion //Hook Expand/Collapse events
                }
            }

            //To find item nested + grand nested 
            if (list.Contains(selectedItemOnView)) //e.g. item on 1st level or any deeper level.
            {
                // The items just added under parent are searched, and the match is by Name, not by
                // reference.
                GraphicItem parent_item = parent.Children.FirstOrDefault(m_oGraphicObject => m_oGraphicObject.Name == selectedItemOnView.Name.Text);

                if (parent_item != null)
                {
                    // The selection is set only at the level whose list directly holds the
                    // selected object, and only if a matching name is found there.
                    this.oComboView.SelectedViewItem = selectedItemOnView;
                    this.ScriptView.ReloadScripts(selectedItemOnView, null);
                }
            }
            else
            {
                // Each group that contains the selected object is expanded by one level per
                // recursive call. Its tree item is found with FindItem under the parent just
                // rebuilt.
                foreach (GGrouping oObject in list.Cast<object>().Where(oGraphicObject => oGraphicObject is GGrouping).ToList())
                {
                    if (oObject.Children.Contains(selectedItemOnView)) //selectedItemOnView will be a grand nested child of a group object at any deeper level
                    {
                        // Recursively call the method again to get the child object to find parent object and set as a selected item when an item is selected in the middle pane of Graphic editor
                        this.FillChildrenItems(oObject.getLogicalObjects(), parent.FindItem(oObject), isSaving, selectedItemOnView);
                    }
                }
            }
        }

        private void AddChildrenItems(IList<Object> list, GraphicItem parent)
        {
            parent.Children.Clear();

            //Fill set of children
            foreach (Object oGraphicObject in list)
            {
                var parentGroup = parent.Component as GGrouping;
                // A child is marked locked only when its parent's component is a GGrouping whose
                // IsLocked value is true. The root and non-group parents pass false.
                GraphicItem child = new GraphicItem(oGraphicObject as IGraphicObject, parentGroup is not null && parentGroup.IsLocked.Value);

                try
                {
                    // A failed add is swallowed, and the loop still hooks the child's events and
                    // moves on to the next object.
                    parent.Children.Add(child);
                }
                catch
                {
                }
                //if the list item is a group, hook collapse/expand items
                if (oGraphicObject is GGrouping)
                {
                    #region Hook Expand/Collapse events

                    // Unlike FillChildrenItems, no placeholder child is added here, and the
                    // group's own children are not loaded.
                    child.RegisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedCollapsed));
                    child.RegisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedCollapsed));

                    #endregion //Hook Expand/Collapse events
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// The same handler is hooked to both expand and collapse, so both events do the same work.
        /// </summary>
        private void OnItemExpandedCollapsed(Object sender, RoutedEventArgs e)
        {
            var oParent = e.OriginalSource as ExtendedTreeViewItem;
            if (oParent != null)
            {
                GraphicItem oChild = oParent.DataContext as GraphicItem;
                if (oChild != null)
                {
                    // Items already marked AlreadyUpdated are skipped. Otherwise the item is told
                    // it expanded, and each of its direct children is told it collapsed.
                    if (oChild.AlreadyUpdated == false)
                    {
                        oChild.OnItemExpanded(e);

                        foreach (GraphicItem oGrandChild in oChild.Children)
                            oGrandChild.OnItemCollapsed(e);
                    }
                    return;
                }
            }

            // This is reached only when the source is not an ExtendedTreeViewItem with a
            // GraphicItem data context.
            this.ItemExpandedCollapsed(sender, e);
        }

        private void UnhookChildrenEvents(GraphicItem oParent)
        {
            // Groups are walked recursively, so handlers are removed from every item below the
            // given parent, but not from the parent itself.
            foreach (GraphicItem oChild in oParent.Children)
            {
                UnhookChildEvents(oChild);

                //if its a group, unhook the grand children
                if (oChild.Component is GGrouping)
                    UnhookChildrenEvents(oChild);
            }
        }

        private void UnhookChildEvents(GraphicItem oChild)
        {
            #region Unhook Expand/Collapse events

            // A fresh delegate is passed here. .NET delegates for the same instance method and
            // target compare equal, so it matches the one given at registration.
            oChild.UnregisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedCollapsed));
            oChild.UnregisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedCollapsed));

            #endregion //Unhook Expand/Collapse events
        }

        /// <summary>
        /// generalized method for item event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemExpandedCollapsed(Object sender, RoutedEventArgs e)
        {
            // This repeats the lazy-load step of OnItemExpandedCollapsed for the tree item that
            // raised the event.
            var treeviewitem = e.OriginalSource as ExtendedTreeViewItem;
            if (treeviewitem != null)
            {
                GraphicItem oChild = treeviewitem.DataContext as GraphicItem;

                if (oChild != null)
                {
                    if (oChild.AlreadyUpdated == false)
                    {
                        oChild.OnItemExpanded(e);

                        foreach (GraphicItem oGrandChild in oChild.Children)
                            oGrandChild.OnItemCollapsed(e);
                    }
                }
            }
        }
        #endregion //Event Handlers
    }
}
