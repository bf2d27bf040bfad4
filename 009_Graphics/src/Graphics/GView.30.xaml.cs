/*
 * Keeps the view's combo box of graphic items in step with the selection on the canvas. Selecting
 * an object on the canvas moves the combo to the matching item and refreshes the script view.
 * Choosing an item in the combo selects its component, or points the combo at the component's
 * parent group when that group is locked. Renaming the selected item moves its autocomplete entry
 * to the new name and re-sorts the list.
 */
using ConfigSuite.Configuration;
using Editors;
using Graphics.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics {
  public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged  {

    /// <summary>
    /// Every path, including a missing item, refreshes the script view. The combo changes only when
    /// the object has an item in the tree under the first collection entry and that component is
    /// not already selected. Any exception is swallowed.
    /// </summary>
    private void GView_OnSelectedGraphicObject(object oSelectedObject, bool changeFocus) {
      try {
        if(m_oGraphicObjects.Count <= 0) {
          ScriptView.RefreshScriptView(oSelectedObject, changeFocus);
          return;
        }
        GraphicItem oGraphicItem = m_oGraphicObjects[0].FindItem(oSelectedObject as IGraphicObject);

        if(oGraphicItem == null) {
          ScriptView.RefreshScriptView(oSelectedObject, changeFocus);
          return;
        }

        // Leaves the combo alone when it already shows this component.
        if(oComboView.SelectedViewItem != null) {
          if(((GraphicItem)oComboView.SelectedViewItem).Component == oGraphicItem.Component) {
            ScriptView.RefreshScriptView(oSelectedObject, changeFocus);
            return;
          }
        }

        if(oComboView.ItemsView != null) {
          oComboView.SelectedViewItem = oGraphicItem;

          oComboView.SelectionDisplay = oGraphicItem.DisplayName;
        }

        ScriptView.RefreshScriptView(oSelectedObject, changeFocus);
      }
      catch {
        // DO NOTHING
      }
    }

    /// <summary>
    ///  Update the data source of the combobox
    /// </summary>
    private void oComboBox_UpdateSource() {
      // Setting the source to null before assigning it again makes the combo rebind, even though
      // the collection reference is the same.
      oComboView.ItemsSource = null;
      oComboView.ItemsSource = m_oGraphicObjects;

      oComboView.Items.Refresh();

      oComboView.UpdateLayout();
      WPFHelpers.WPFHelper.DoEvents();
    }
    private void oComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Stays set while the handler runs and is cleared just before it returns.
      isSelectionComboView = true;

      if(e.AddedItems.Count > 0) {
        IGraphicObject oSelectedComponent = ((GraphicItem)e.AddedItems[0]).Component;

        if(oSelectedComponent != null) {
          GGrouping oParentGroup = oSelectedComponent.ParentGroup;

          // A child of a locked group is not selected here. The combo is pointed at the group's
          // item instead.
          if(oParentGroup != null && oParentGroup.IsLocked.Value) {
            // Select the locked group instead of its child
            oComboView.SelectedViewItem = m_oGraphicObjects[0].FindItem(oParentGroup);
          }
          else {
            // Picking from the combo replaces a selection of several objects with this single
            // component.
            if(SelectedObjects.Count > 1) {
              ClearSelection(); // Remove Selection
              HideMarkers();
            }

            MakeSelection(oSelectedComponent);
          }
        }
        else if(SelectedObjects.Count <= 1) {
          // Deselect all Objects
          ClearSelection();
          HideMarkers();

          SetSelectedObject(null);
        }
      }

      isSelectionComboView = false;

      e.Handled = true;
    }

    /// <summary>
    /// Grey out the children of a group in the combo view when the group is locked.
    /// </summary>
    /// <param name="oGroup">The group whose children are updated.</param>
    private void DisableGroupChildren(GGrouping oGroup) {
      if(m_oGraphicObjects.Count <= 0) {
        return;
      }
      GraphicItem oGraphicItem = m_oGraphicObjects[0].FindItem(oGroup);
      if(oGraphicItem == null) {
        return;
      }
      foreach(GraphicItem it in oGraphicItem.Children) {
        // Only direct children are recoloured: gray when the group is locked and black when it is
        // not.
        it.ItemForeground = oGroup.IsLocked.Value ? Brushes.Gray : Brushes.Black;
      }
    }

    public void SelectedGraphicItemRename(string newName) {
      if(oComboView.SelectedViewItem == null) {
        return;
      }

      // An unchanged name returns early, so no autocomplete entry is moved.
      if(((GraphicItem)oComboView.SelectedViewItem).Name == newName) {
        return;
      }

      GraphicItem oSelectedGraphicItem = (oComboView.SelectedViewItem as GraphicItem);

      // The autocomplete functions are re-keyed from the old name to the new one, so that
      // completion follows the renamed object.
      if(ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(oSelectedGraphicItem.Name)) {
        List<string> oAutoCompleteObjectsFunctions = ConfigHelper.AutoCompleteObjectsFunctions[oSelectedGraphicItem.Name];
        ConfigHelper.AutoCompleteObjectsFunctions.Remove(oSelectedGraphicItem.Name);
        ConfigHelper.AutoCompleteObjectsFunctions.Add(newName, oAutoCompleteObjectsFunctions);
      }
      oSelectedGraphicItem.Name = newName;

      oComboView.Items.Refresh();
      sortObj();

      // Clearing and then reassigning the selected item makes the combo select the renamed item
      // again after the refresh and sort.
      oComboView.SelectedViewItem = null;
      oComboView.SelectedViewItem = oSelectedGraphicItem;
    }

    #region AUX FNCs
    /// <summary>
    /// Orders types by their simple name with string.CompareTo, for use as a sort comparison.
    /// </summary>
    private static int SortByNameAscending(Type type1, Type type2) {
      return type1.Name.CompareTo(type2.Name);
    }
    #endregion
  }
}
