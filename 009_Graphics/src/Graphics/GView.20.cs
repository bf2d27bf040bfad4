/*
 * Keeps the object combo, the script view and the canvas selection in step for the graphics view.
 * A canvas selection is looked up in the item tree under the first entry of m_oGraphicObjects,
 * shown in the combo and passed on to the script view. A combo choice clears the canvas selection
 * and selects the object, or points the combo at the group's item when the object's group is
 * locked. Renaming moves the object's autocomplete function list to the new name, and the full
 * rebuild refills that table from every document item before sorting ObjectsType by type name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

using ConfigSuite.Configuration;
using WPFHelpers;
using Editors;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        #region Private functions

        public void UpdateScriptTabs(object oGraphicObject)
        {
            // Reloading is raised and selection-change events are turned off only for the refresh,
            // then both are restored.
            ScriptView.Reloading = true;
            ScriptView.CanFireSelectionChanged = false;

            ScriptView.RefreshViewState(oGraphicObject, false);

            ScriptView.Reloading = false;
            ScriptView.CanFireSelectionChanged = true;
        }

        private void GView_OnSelectedGraphicObject(object oSelectedObject, bool changeFocus)
        {
            // Any exception is swallowed, so a failed lookup also skips the script view refresh
            // below.
            try
            {
                // The combo is only touched when there is a root entry; otherwise only the script
                // view is refreshed.
                if (m_oGraphicObjects.Count > 0)
                {
                    var selectedItem = m_oGraphicObjects[0].FindItem(oSelectedObject as IGraphicObject);
                    if (selectedItem != null)
                    {
                        oComboView.SelectionDisplay = selectedItem.DisplayName;

                        if (oComboView.SelectedViewItem != null)
                        {
                            // Reassigning only when the component differs avoids re-selecting the
                            // same object in the combo.
                            if (((GraphicItem)oComboView.SelectedViewItem).Component != selectedItem.Component)
                            {
                                oComboView.SelectedViewItem = selectedItem;
                            }
                        }
                        else if (oComboView.ItemsView != null)
                        {
                            // With nothing selected yet, the item is only set once the combo has
                            // an items view.
                            oComboView.SelectedViewItem = selectedItem;
                        }
                    }
                }

                ScriptView.RefreshViewState(oSelectedObject, changeFocus);
            }
            catch
            {
            }
        }

        private void oComboBox_UpdateSource()
        {
            // Clearing ItemsSource first makes the combo rebind even though the same collection
            // instance is assigned again; DoEvents lets pending layout work run.
            oComboView.ItemsSource = null;
            oComboView.ItemsSource = m_oGraphicObjects;
            oComboView.Items.Refresh();
            oComboView.UpdateLayout();
            WPFHelper.DoEvents();
        }

        private void oComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignore event from kcombobox items
            e.Handled = true;

            // Markers are hidden on every combo change, including ones ignored because of
            // multiselection.
            HideMarkers();

            // A multiselection keeps the canvas as it is; the flag records that this change did
            // not come from the combo.
            if (SelectedObjects.Count > 1)
            {
                isSelectionComboView = false;
                return;
            }

            if (e.AddedItems.Count > 0)
            {
                IGraphicObject oGraphicObject = ((GraphicItem)e.AddedItems[0]).Component;

                if (oGraphicObject != null)
                {
                    GGrouping oGroup = oGraphicObject.ParentGroup;
                    if (oGroup != null)
                    {
                        // If we select one child of the group 
                        // select the group
                        if (oGroup.IsLocked.Value)
                        {
                            // For a locked group the child is not selected on the canvas; the
                            // combo is moved to the group's item instead.
                            ClearSelection();
                            SetSelectedObject(null);

                            GraphicItem selectedGroupItem = m_oGraphicObjects[0].FindItem(oGroup);
                            oComboView.SelectedViewItem = selectedGroupItem;
                        }
                        else
                        {
                            // Avoid event for multiselection ?
                            ObservableCollection<GraphicItem> selectedItems = new ObservableCollection<GraphicItem>();
                            // A temporary empty collection is assigned while the selection is
                            // made, then reset to null.
                            oComboView.CollectionSelectedItems = selectedItems;

                            ClearSelection();
                            MakeSelection(oGraphicObject);

                            oComboView.CollectionSelectedItems = null;
                        }
                    }
                    else
                    {
                        ClearSelection();
                        MakeSelection(oGraphicObject);
                    }
                }
            }
            else
            {
                if (SelectedObjects.Count <= 1)
                {
                    ClearSelection();
                }
            }

            // Marks the current selection as made through the combo.
            isSelectionComboView = true;
        }

        private void DisableGroupChildren(GGrouping oGroup)
        {
            if (m_oGraphicObjects.Count > 0)
            {
                GraphicItem groupItem = m_oGraphicObjects[0].FindItem(oGroup);

                if (groupItem != null)
                {
                    // Children show gray while the group is locked and black once it is unlocked.
                    foreach (GraphicItem item in (IEnumerable<GraphicItem>)groupItem.Children)
                        item.ItemForeground = oGroup.IsLocked.Value ? Brushes.Gray : Brushes.Black;
                }
            }
        }

        public void SelectedGraphicItemRename(string newName)
        {
            // The cast assumes the combo has a selected item of type GraphicItem.
            GraphicItem selectedGraphicItem = (GraphicItem)oComboView.SelectedViewItem;

            // The autocomplete function list follows the object under its new name.
            if (ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(selectedGraphicItem.Name))
            {
                List<String> funcs = ConfigHelper.AutoCompleteObjectsFunctions[selectedGraphicItem.Name];
                ConfigHelper.AutoCompleteObjectsFunctions.Remove(selectedGraphicItem.Name);
                ConfigHelper.AutoCompleteObjectsFunctions.Add(newName, funcs);
            }

            selectedGraphicItem.Name = newName;

            oComboView.Items.Refresh();

            sortObj(); // pour remettre à jour la liste affichéee des objets 

            // After sorting, if the selected entry no longer carries the new name, setting null
            // and then the item forces the combo to show the renamed one.
            if (oComboView.SelectedViewItem != null)
            {
                if (((GraphicItem)oComboView.SelectedViewItem).Name != newName)
                {
                    oComboView.SelectedViewItem = null;
                    oComboView.SelectedViewItem = selectedGraphicItem;
                }
            }
        }

        private static int SortByNameAscending(System.Type type1, System.Type type2)
        {
            // Orders types by their Name using string comparison.
            return type1.Name.CompareTo(type2.Name);
        }

        public void UpdateObjectsFunctionsAutoComplete()
        {
            // The table is rebuilt from scratch, so entries for objects no longer in the document
            // disappear.
            ConfigHelper.AutoCompleteObjectsFunctions.Clear();

            foreach (IGraphicObject obj in _document.Items)
            {
                RegisterGetObjectStyle(obj);
                InsertObjectToAutoComplete(obj);
            }

            ObjectsType.Sort(SortByNameAscending);
        }
        #endregion
    }
}
