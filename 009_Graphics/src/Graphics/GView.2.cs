/*
 * Decides, each time the view's context menu is about to open, which of its items are shown and
 * which are enabled, based on what was right-clicked and on the current selection. The menu is
 * cancelled outright while an object is being created, or when the event source or the menu is
 * missing. A right-click on the view background or a splitter leaves only a disabled placeholder
 * item. Otherwise each item is identified by comparing its header text with localized StringTable
 * entries, and its state is set from the selection count, the type of the single selected object
 * and the CanDelete, CanCut, CanCopy, CanPaste and CanUngroup checks. Because items are matched by
 * header text, changing a StringTable entry so it no longer equals the item's header makes that
 * item skip its rule.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Data;
using Graphics.DataQuality;
using Graphics.Display;
using Graphics.Objects;
using Graphics.Utility;
using Graphics.Validators;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        private void GView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Setting e.Handled to true in a ContextMenuOpening handler stops WPF from opening the
            // menu, so no menu appears at all while the create tool reports an object in progress.
            if (m_oGOCreateTool.IsCreatingAnObject())
            {
                e.Handled = true;
                return;
            }

            ContextMenu oContextMenu = null;
            MenuItem? oMenuItem = null;
            // The as-cast yields null when the source is not a FrameworkElement; that case, like a
            // view with no ContextMenu, cancels the menu rather than showing items in an undefined
            // state.
            FrameworkElement? oFrameworkElement = e.Source as FrameworkElement;
            oContextMenu = ContextMenu;
            if (oFrameworkElement is null || oContextMenu is null)
            {
                e.Handled = true;
                return;
            }

            // A hit on the view itself or on a splitter means no graphic object was under the
            // pointer, so every real item is collapsed and the menu opens with one greyed-out
            // placeholder entry.
            if (oFrameworkElement is GView || oFrameworkElement is GridSplitter)
            {
                foreach (MenuItem item in ContextMenu.Items)
                {
                    oMenuItem = item;

                    if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_NoObjSelected) == 0)
                    {
                        oMenuItem.IsEnabled = false;
                        oMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                return;
            }

            // Every item is first made visible, and the regions below may collapse it again. An
            // item whose header matches none of the regions stays visible, and its IsEnabled keeps
            // whatever value it had before.
            foreach (MenuItem item in oContextMenu.Items)
            {
                oMenuItem = item;

                oMenuItem.Visibility = Visibility.Visible;

                // The placeholder only belongs to the background case, so it is hidden whenever an
                // element was hit.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_NoObjSelected) == 0)
                {
                    oMenuItem.Visibility = Visibility.Collapsed;
                    continue;
                }

                #region AddPoint
                // Shown and enabled only when exactly one object is selected and it is a GPolyLine
                // or GPolygon; any other selection, including none or several polylines, collapses
                // it.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_AddPoint) == 0)
                {
                    if (SelectedObjects.Count == 1 &&
                       (SelectedObjects[0] is GPolyLine || SelectedObjects[0] is GPolygon))
                    {
                        oMenuItem.Visibility = Visibility.Visible;
                        oMenuItem.IsEnabled = true;
                    }
                    else
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region RemovePoint
                // Uses the same visibility rule as AddPoint, but it is enabled only when the
                // right-clicked element is a WPF Rectangle shape. For example, with one polygon
                // selected, a right-click on any other kind of element shows this item greyed out.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_RemovePoint) == 0)
                {
                    if (SelectedObjects.Count == 1 &&
                       (SelectedObjects[0] is GPolyLine || SelectedObjects[0] is GPolygon))
                    {
                        oMenuItem.Visibility = Visibility.Visible;
                        oMenuItem.IsEnabled = oFrameworkElement is System.Windows.Shapes.Rectangle;
                    }
                    else
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region Delete
                // Visible for any non-empty selection; whether it can be used is left entirely to
                // CanDelete().
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Delete) == 0)
                {
                    if (SelectedObjects.Count > 0)
                    {
                        oMenuItem.Visibility = Visibility.Visible;
                        oMenuItem.IsEnabled = CanDelete();
                    }
                    else
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region Cut
                // Cut and Copy keep the visibility set above, so they are always shown and only
                // their enabled state follows CanCut() and CanCopy().
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Cut) == 0)
                {
                    oMenuItem.IsEnabled = CanCut();
                }
                #endregion

                #region Copy
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Copy) == 0)
                {
                    oMenuItem.IsEnabled = CanCopy();
                }
                #endregion

                #region Paste
                // Paste is offered only when nothing is selected; with even one selected object it
                // is collapsed regardless of CanPaste().
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Paste) == 0)
                {
                    if (SelectedObjects.Count <= 0)
                    {
                        oMenuItem.Visibility = Visibility.Visible;
                        oMenuItem.IsEnabled = CanPaste();
                    }
                    else
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region LockGroupChildren
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_LockGroupChildren) == 0)
                {
                    // The && short-circuits, so the GGrouping cast runs only when CanUngroup() is
                    // true. The cast assumes that in that case the first entry of
                    // m_oSelectedObjects is a GGrouping whose IsLocked holds a value. Lock is
                    // offered only for an unlocked group.
                    if (CanUngroup() && !((GGrouping)m_oSelectedObjects[0]).IsLocked.Value)
                    {
                        oMenuItem.IsEnabled = true;
                        oMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        oMenuItem.IsEnabled = false;
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region UnlockGroupChildren
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_UnlockGroupChildren) == 0)
                {
                    // This is the mirror of the lock item: it is offered only when the group is
                    // locked. Together the two items ensure that at most one of them appears for a
                    // group.
                    if (CanUngroup() && ((GGrouping)m_oSelectedObjects[0]).IsLocked.Value)
                    {
                        oMenuItem.IsEnabled = true;
                        oMenuItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        oMenuItem.IsEnabled = false;
                        oMenuItem.Visibility = Visibility.Collapsed;
                    }
                }
                #endregion

                #region MoveToFront
                // The four z-order items share one rule: visible with any selection, with their
                // enabled state left unchanged. The continue only skips the remaining header
                // comparisons for this item.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToFront) == 0)
                {
                    oMenuItem.Visibility = Visibility.Visible;
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                }
                #endregion

                #region MoveToBack
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToBack) == 0)
                {
                    oMenuItem.Visibility = Visibility.Visible;
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                }
                #endregion

                #region TopMost
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_TopMost) == 0)
                {
                    oMenuItem.Visibility = Visibility.Visible;
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                }
                #endregion

                #region BottomMost
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_BottomMost) == 0)
                {
                    oMenuItem.Visibility = Visibility.Visible;
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                }
                #endregion

                #region ShowCenterMarker
                // Collapsed unless exactly one object is selected and it derives from
                // AbstractGObjectWithActionRotatable.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ShowCenterMarker) == 0)
                {
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects.Count > 1)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects[0] is not AbstractGObjectWithActionRotatable)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }

                    // The item is collapsed first and revealed only when the marker is currently
                    // hidden, so Show appears just when it would change something.
                    oMenuItem.Visibility = Visibility.Collapsed;
                    if (((AbstractGObjectWithActionRotatable)SelectedObjects[0]).CenterMarker.Visible)
                    {
                        continue;
                    }
                    oMenuItem.Visibility = Visibility.Visible;
                    oMenuItem.IsEnabled = true;
                }
                #endregion

                #region HideCenterMarker
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_HideCenterMarker) == 0)
                {
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects.Count > 1)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects[0] is not AbstractGObjectWithActionRotatable)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    // This is the reverse of ShowCenterMarker: for a single rotatable object,
                    // exactly one of the Show and Hide items is visible, depending on
                    // CenterMarker.Visible.
                    oMenuItem.Visibility = Visibility.Collapsed;
                    if (!((AbstractGObjectWithActionRotatable)SelectedObjects[0]).CenterMarker.Visible)
                    {
                        continue;
                    }
                    oMenuItem.Visibility = Visibility.Visible;
                    oMenuItem.IsEnabled = true;
                }
                #endregion

                #region ResetCenterMarkerPosition
                // Reset needs the same single rotatable selection but ignores the marker's
                // visibility, so it is offered whether the marker is shown or hidden.
                if (oMenuItem.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition) == 0)
                {
                    if (SelectedObjects.Count == 0)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects.Count > 1)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    else if (SelectedObjects[0] is not AbstractGObjectWithActionRotatable)
                    {
                        oMenuItem.Visibility = Visibility.Collapsed;
                        continue;
                    }
                    oMenuItem.Visibility = Visibility.Visible;
                    oMenuItem.IsEnabled = true;
                }
                #endregion
            }
        }
    }
}
