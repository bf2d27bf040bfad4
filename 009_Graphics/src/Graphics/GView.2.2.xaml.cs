/*
 * Decides, each time the view's context menu is about to open, whether it opens at all and which
 * of its items are shown and enabled. The handler first blocks the menu while the create tool is
 * building an object, or when the click came from a ScrollViewer. It then goes on only for clicks
 * on the view itself or on a GridSplitter. It walks the menu items, recognising each one by its
 * header text against StringTable entries, and sets its state from the current SelectedObjects and
 * from the CanCopy, CanCut, CanPaste, CanDelete and CanUngroup checks. A selection that contains
 * any GNetControl gets a shorter set of items, and a final pass limits the two order items to
 * single selections.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs in WPF's ContextMenuOpening event. Setting e.Handled to true stops the menu from
        /// opening, while returning without it lets the menu open with the item states set here, or
        /// with those left from the previous opening.
        /// </summary>
        private void GView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The as cast yields null when the raising element is not a FrameworkElement; such a
            // source then fails the check below and leaves the menu unchanged.
            var source = e.Source as FrameworkElement;
            // Checked before the source, so a right click during object creation never opens the
            // menu, whatever element was clicked.
            if (m_oGOCreateTool.IsCreatingAnObject() == true)
            {
                e.Handled = true; // Pour éviter que la composition déclenche l'ouverture du menu contextuel
                return;
            }

            // A ScrollViewer source suppresses the menu in the same way as the creation case.
            if (source is ScrollViewer)
            {
                e.Handled = true; // Pour éviter que la composition déclenche l'ouverture du menu contextuel
                return;
            }

            // Any other source, including null, returns without marking the event handled, so the
            // menu still opens but its items keep their previous state.
            if ((source == null) || (!(source is GView) && !(source is System.Windows.Controls.GridSplitter)))
                return;

            var menu = this.ContextMenu;
            if (menu != null)
            {
                // Items are identified only by their header text, so a header that equals none of
                // the StringTable entries tested below falls to the default branch. Under a
                // GNetControl selection it keeps its old state instead.
                foreach (MenuItem child in menu.Items)
                {
                    var header = child.Header.ToString();
                    // When at least one GNetControl is selected, only the six edit and order items
                    // are updated. Every other item, including the no-selection label, is left
                    // with whatever visibility it had before.
                    if (SelectedObjects.OfType<GNetControl>().Any())
                    {
                        if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToFront) == 0)
                        {
                            // Enabled only for a non-empty selection; the visibility set here is
                            // overridden by the final pass at the end of the loop.
                            child.IsEnabled = SelectedObjects.Count > 0;
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToBack) == 0)
                        {
                            child.IsEnabled = SelectedObjects.Count > 0;
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Copy) == 0)
                        {
                            // Copy, cut, delete and paste take their enabled state from the
                            // matching Can methods rather than from the selection count.
                            child.IsEnabled = CanCopy();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Cut) == 0)
                        {
                            child.IsEnabled = CanCut();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Delete) == 0)
                        {
                            child.IsEnabled = CanDelete();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Paste) == 0)
                        {
                            child.IsEnabled = CanPaste();
                            child.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Shown but always disabled, so it reads as a label rather than a command.
                        if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_NoObjSelected) == 0)
                        {
                            child.Visibility = Visibility.Visible;
                            child.IsEnabled = false;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToFront) == 0)
                        {
                            child.Visibility = Visibility.Visible;
                            child.IsEnabled = SelectedObjects.Count > 0;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToBack) == 0)
                        {
                            child.Visibility = Visibility.Visible;
                            child.IsEnabled = SelectedObjects.Count > 0;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Copy) == 0)
                        {
                            child.Visibility = Visibility.Visible;
                            child.IsEnabled = CanCopy();
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Cut) == 0)
                        {
                            child.IsEnabled = CanCut();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Paste) == 0)
                        {
                            child.IsEnabled = CanPaste();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_TopMost) == 0)
                        {
                            child.IsEnabled = SelectedObjects.Count > 0;
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_BottomMost) == 0)
                        {
                            child.IsEnabled = SelectedObjects.Count > 0;
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_Delete) == 0)
                        {
                            child.IsEnabled = CanDelete();
                            child.Visibility = Visibility.Visible;
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_ShowCenterMarker) == 0)
                        {
                            // Show and hide are mutually exclusive. With one rotatable object
                            // selected, show appears only while its CenterMarker is hidden and
                            // hide only while it is visible. With zero, several or non-rotatable
                            // objects, both collapse.
                            if (SelectedObjects.Count == 1 && (SelectedObjects[0] is AbstractGObjectWithActionRotatable) && !((AbstractGObjectWithActionRotatable)SelectedObjects[0]).CenterMarker.Visible)
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = true;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_HideCenterMarker) == 0)
                        {
                            if (SelectedObjects.Count == 1 && (SelectedObjects[0] is AbstractGObjectWithActionRotatable) && ((AbstractGObjectWithActionRotatable)SelectedObjects[0]).CenterMarker.Visible)
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = true;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition) == 0)
                        {
                            // Unlike show and hide, reset depends only on there being a single
                            // rotatable object, not on whether the marker is visible.
                            if (SelectedObjects.Count == 1 && (SelectedObjects[0] is AbstractGObjectWithActionRotatable))
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = true;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_AddPoint) == 0)
                        {
                            // Adding a point is offered for exactly one selected polyline or
                            // polygon.
                            if (SelectedObjects.Count == 1 && (SelectedObjects[0] is GPolyLine || SelectedObjects[0] is GPolygon))
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = true;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_RemovePoint) == 0)
                        {
                            // Removing a point also requires the click to come from a Rectangle,
                            // and it applies to GPolyLine only, not to GPolygon.
                            if (source is System.Windows.Shapes.Rectangle && SelectedObjects.Count == 1 && SelectedObjects[0] is GPolyLine)
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = true;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        // define group state
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_LockGroupChildren) == 0)
                        {
                            // Both lock items appear only when CanUngroup holds. The first
                            // selected object is then read as a GGrouping, and its IsLocked value
                            // enables exactly one of the pair: lock when the group is unlocked,
                            // unlock when it is locked.
                            if (CanUngroup())
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = !(m_oSelectedObjects[0] as GGrouping).IsLocked.Value;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_UnlockGroupChildren) == 0)
                        {
                            if (CanUngroup())
                            {
                                child.Visibility = Visibility.Visible;
                                child.IsEnabled = (m_oSelectedObjects[0] as GGrouping).IsLocked.Value;
                            }
                            else
                            {
                                child.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Without a GNetControl selection, any header not listed above is
                            // collapsed.
                            child.Visibility = Visibility.Collapsed;
                        }
                    }
                    // Send to front/back only visible when only 1 item selected
                    if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToFront) == 0)
                    {
                        // This pass runs after both branches and overrides the visibility they
                        // set. With 1 selected object the item is visible; with 0 or 3 it is
                        // collapsed, even though its IsEnabled came from Count > 0.
                        child.Visibility = (SelectedObjects.Count ==1 )? Visibility.Visible: Visibility.Collapsed;
                    }
                    else if (header.CompareTo(ConfigSuite.Internationalization.StringTable.GView_ContextMenuItem_MoveToBack) == 0)
                    {
                        // Same rule as move-to-front, so the two order items always appear and
                        // disappear together.
                        child.Visibility = (SelectedObjects.Count ==1 )? Visibility.Visible: Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
