/*
 * Handles the view's mode buttons and keeps the tree of GraphicItem wrappers shown in the combo
 * view, built from the document's logical objects. GraphicObjectsFill adds a root item for the
 * document. It then either rebuilds the whole tree or, when saving with one selected object, fills
 * only the branch down to that object. Items for groupings register expand and collapse handlers
 * that reset the tree's margin resources on a background dispatch. The add, remove and sort
 * methods all treat m_oGraphicObjects[0] as the document root.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using Editors;

using Graphics.Objects;

using WPFHelpers;
using WPFHelpers.Controls;


namespace Graphics
{
  public partial class GView : Grid, IView
  {
    void OnButtonClicked(object sender, RoutedEventArgs e)
    {
      // Clicking the button of the current mode does nothing, so that mode is not shown again.
      if (sender == m_SelectedButton)
        return;

      if (sender == designButton)
        ShowDesign();
      else if (sender == scriptButton)
        ShowScript();
      else if (sender == splitButton)
        ShowSplit();
    }

    void OnButtonMouseEntered(object sender, RoutedEventArgs e)
    {
      Button_SetHoverColor((Button)sender);
    }

    void OnButtonMouseExited(object sender, RoutedEventArgs e)
    {
      // On leaving, the button goes back to the selected or the unselected color, depending on
      // whether it is the current mode button.
      if (sender == m_SelectedButton)
        Button_SetSelectedColor((Button)sender);
      else
        Button_SetUnselectedColor((Button)sender);
    }

    void GraphicsObjectsClear()
    {
      m_oGraphicObjects.Clear();
    }


    #region GraphicsObjects
    public ObservableCollection<GraphicItem> GraphicObjects
    {
      get { return m_oGraphicObjects; }
    }

    /// <summary>
    /// The collection is not cleared here, and index 0 is used as the root below, so the new
    /// document item becomes the root only if the collection was empty before the call.
    /// </summary>
    void GraphicObjectsFill(bool isSaving)
    {
      GraphicItem oDocument = new GraphicItem(null, Document.Name, Document.Editor.DocumentIconUri);
      oDocument.RegisterOnItemExpanded(OnItemExpandedCollapsed);
      oDocument.RegisterOnItemCollapsed(OnItemExpandedCollapsed);
      m_oGraphicObjects.Add(oDocument);

      // On the first fill the combo view is not yet bound to this collection, so the full tree is
      // built and then bound. Later fills rebuild fully when not saving or when nothing is
      // selected, and then sort.
      if (((ComboView)oComboView).DataContext != m_oGraphicObjects)
      {
        AddChildrenItems(((GDocument)Document).getLogicalObjects(), m_oGraphicObjects[0]);
        ((ComboView)oComboView).DataContext = m_oGraphicObjects;
      }
      else if (isSaving == false || SelectedObjects.Count < 1)
      {
        AddChildrenItems(((GDocument)Document).getLogicalObjects(), m_oGraphicObjects[0]);
        sortObj();
      }
      else
      {
        // When saving with two or more selections, nothing below the root is filled. Either saving
        // branch returns early, which skips setting the selection display and reloading scripts.
        if (SelectedObjects.Count == 1)
          FillChildrenItems(((GDocument)Document).getLogicalObjects(), oDocument, isSaving, SelectedObjects[0]);

        return;
      }

      oComboView.SelectionDisplay = m_oGraphicObjects[0].DisplayName;

      ScriptView.ReloadScripts(null, this);
    }

    public void GraphicObjectsAdd(IGraphicObject obj)
    {
      if (m_oGraphicObjects.Count > 0)
        m_oGraphicObjects[0].Children.Add(new GraphicItem(obj));
      sortObj();
    }

    /// <summary>
    /// Items are sorted by Name and the method recurses into each item that has children, refilling
    /// that item's collection in order. For example, names b, a give a returned list of a, b.
    /// Because the parameter is replaced by a new list, sortObj must copy the result back into the
    /// root.
    /// </summary>
    public List<GraphicItem> sortObjects(List<GraphicItem> Children)
    {
      List<GraphicItem> sortedItems;
      Func<GraphicItem, string> selector = (GraphicItem x) => x.Name;
      Children = new List<GraphicItem>(Children.OrderBy(selector));
      sortedItems = Children.OrderBy(selector).ToList();
      selector = null;
      // Children is cleared and refilled from sortedItems, so the sorted tree holds the same item
      // objects.
      Children.Clear();
      foreach (GraphicItem Item in sortedItems)
      {
        if (Item.Children.Count > 0)
        {
          List<GraphicItem> sortedChildren = sortObjects(Item.Children);
          Item.Children.Clear();
          foreach (GraphicItem Childs in sortedChildren)
            Item.Children.Add(Childs);
          Children.Add(Item);
        }
        else
          Children.Add(Item);
      }
      return Children;
    }

    public void sortObj()
    {
      // Any exception raised while sorting or refilling is ignored.
      try
      {
        if (m_oGraphicObjects.Count <= 0)
          return;
        List<GraphicItem> Children = sortObjects(m_oGraphicObjects[0].Children);
        m_oGraphicObjects[0].Children.Clear();
        foreach (GraphicItem obj in Children)
          m_oGraphicObjects[0].Children.Add(obj);
      }
      catch { }
    }

    public void GraphicObjectsRemove(IGraphicObject obj)
    {
      // The break makes this loop run at most once, so it acts as a check that a root exists
      // before removal is delegated to it.
      while (m_oGraphicObjects.Count > 0)
      {
        m_oGraphicObjects[0].RemoveItem(obj);
        break;
      }
    }

    /// <summary>
    /// Grouping items get an empty placeholder child, so they show as expandable without their
    /// contents being built. If the selected object is not directly in list, the method descends
    /// only into groupings whose Children contain it.
    /// </summary>
    void FillChildrenItems(IList<object> list, GraphicItem parent, bool isSaving, IGraphicObject selectedItemOnView)
    {
      parent.Children.Clear();

      foreach (object oGraphicObject in list)
      {
        GraphicItem oItem = new GraphicItem(oGraphicObject as IGraphicObject);
        parent.Children.Add(oItem);

        if (oGraphicObject is GGrouping)
        {
          oItem.Children.Add(new GraphicItem());

          oItem.RegisterOnItemExpanded(OnItemExpandedCollapsed);
          oItem.RegisterOnItemCollapsed(OnItemExpandedCollapsed);
        }
      }

      if (list.Contains(selectedItemOnView))
      {
        // The items just added under parent are searched, so a selected item inside a nested group
        // is matched at its own level.
        var selectedItem = parent.Children.FirstOrDefault(child => ((GraphicItem)child).Component == selectedItemOnView);
        if (selectedItem != null)
        {
          oComboView.SelectedViewItem = selectedItemOnView;
          ScriptView.ReloadScripts(selectedItemOnView, null);
        }
      }
      else
      {
        var groupings = list.Cast<object>().Where(oGraphicObject => (oGraphicObject is GGrouping)).ToList();
        foreach (GGrouping grouping in groupings)
        {
          if (grouping.Children.Contains(selectedItemOnView))
          {
            var groupingItem = parent.FindItem(grouping);
            FillChildrenItems(grouping.getLogicalObjects(), groupingItem, isSaving, selectedItemOnView);
          }
        }
      }
    }

    void AddChildrenItems(IList<object> list, GraphicItem parent)
    {
      parent.Children.Clear();

      foreach (object oGraphicObject in list)
      {
        // The short-circuit means IsLocked is read only when the parent is a grouping, and the
        // children of a locked grouping are created with true.
        GraphicItem oItem = new GraphicItem(oGraphicObject as IGraphicObject, (parent.Component is GGrouping) && ((GGrouping)parent.Component).IsLocked.Value);
        try
        {
          // If the add fails, the error is ignored, and a grouping item still registers its
          // handlers.
          parent.Children.Add(oItem);
        }
        catch { }

        if (oGraphicObject is GGrouping)
        {
          oItem.RegisterOnItemExpanded(OnItemExpandedCollapsed);
          oItem.RegisterOnItemCollapsed(OnItemExpandedCollapsed);
        }
      }
    }

    void OnItemExpandedCollapsed(object sender, RoutedEventArgs e)
    {
      // The reset is queued at Background priority, so it runs after dispatcher work of higher
      // priority. It sets both margin resources to zero.
      Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
      {
        if (RootElement == null) return;

        GView oEditor = this;

        oEditor.RootElement.treviwItems.Resources["GraphicTreeViewItemMarginWidth"] = 0.0D;
        oEditor.RootElement.treviwItems.Resources["GraphicTreeViewItemMarginHeight"] = 0.0D;
      }));
    }

    /// <summary>
    /// The recursion follows groupings down, so handlers registered at every level of the tree are
    /// removed.
    /// </summary>
    void UnhookChildrenEvents(GraphicItem oParent)
    {
      foreach (GraphicItem oChild in oParent.Children)
      {
        UnhookChildEvents(oChild);

        if (oChild.Component is GGrouping)
        {
          UnhookChildrenEvents(oChild);
        }
      }
    }

    void UnhookChildEvents(GraphicItem oChild)
    {
      oChild.UnregisterOnItemExpanded(OnItemExpandedCollapsed);
      oChild.UnregisterOnItemCollapsed(OnItemExpandedCollapsed);
    }

    void ItemExpandedCollapsed(object sender, RoutedEventArgs e)
    {
      ExtendedTreeViewItem oExtendedTreeViewItem = e.OriginalSource as ExtendedTreeViewItem;

      if (oExtendedTreeViewItem != null)
      {
        GraphicItem oItem = oExtendedTreeViewItem.DataContext as GraphicItem;

        if (oItem != null)
        {
          // An item already updated is treated as collapsing, together with its direct children.
          // Any other item is treated as expanding.
          if (oItem.AlreadyUpdated == true)
          {
            oItem.OnItemCollapsed(e);

            foreach (GraphicItem oChild in oItem.Children)
              oChild.OnItemCollapsed(e);

            return;
          }

          oItem.OnItemExpanded(e);
        }
      }
    }

    #endregion GraphicsObjects

    public void UpdateScriptTabs(object oGraphicObject)
    {
      // Selection-change firing is turned off and Reloading is set while the refresh runs, then
      // both are restored afterwards.
      ScriptView.Reloading = true;
      {
        ScriptView.CanFireSelectionChanged = false;
        ScriptView.RefreshScriptView(oGraphicObject, false);
      }
      ScriptView.CanFireSelectionChanged = true;
      ScriptView.Reloading = false;
    }
  }

}
