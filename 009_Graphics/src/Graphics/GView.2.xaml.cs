/*
 * Builds the view's right-click menu and routes each clicked item to an action by comparing the
 * item's header text with localized StringTable entries. menu_Click first handles actions tied to
 * _lastReferencedObject: locking or unlocking a grouping's children, and inserting a point, which
 * also records an undo memento. It then runs stacking, clipboard, delete and center-marker actions
 * on the current selection, and clears _lastReferencedObject at the end. The center-marker
 * commands act on the first selected object only when it is rotatable, and do nothing while the
 * combo drop-down is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Graphics.Controls;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Editors;
using Undo.LocationMementos;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        #region ContextMenu
      
        /// <summary>
        /// menu_Click identifies a clicked item only by comparing its Header text with these same
        /// StringTable entries, so the entries added here and the comparisons there must stay in
        /// step.
        /// </summary>
        private void createContextMenu()
        {
            ContextMenu = new System.Windows.Controls.ContextMenu();            
            AddMenu(StringTable.GView_ContextMenuItem_AddPoint);
            AddMenu(StringTable.GView_ContextMenuItem_MoveToFront);
            AddMenu(StringTable.GView_ContextMenuItem_MoveToBack);
            AddMenu(StringTable.GView_ContextMenuItem_TopMost);
            AddMenu(StringTable.GView_ContextMenuItem_BottomMost);
            AddMenu(StringTable.GView_ContextMenuItem_Copy);
            AddMenu(StringTable.GView_ContextMenuItem_Cut);
            AddMenu(StringTable.GView_ContextMenuItem_Paste);
            AddMenu(StringTable.GView_ContextMenuItem_NoObjSelected);
            AddMenu(StringTable.GView_ContextMenuItem_Delete);
            AddMenu(StringTable.GView_ContextMenuItem_ShowCenterMarker);
            AddMenu(StringTable.GView_ContextMenuItem_HideCenterMarker);
            AddMenu(StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition);            
            AddMenu(StringTable.GView_LockGroupChildren);
            AddMenu(StringTable.GView_UnlockGroupChildren);

            // The handler is attached on each call, so calling this method twice would replace the
            // menu but leave two subscriptions.
            ContextMenuOpening += GView_ContextMenuOpening;
        }

        /// <summary>
        /// The header checks are separate ifs rather than else-ifs, so every branch whose string
        /// matches runs; the shape-specific branches run only when _lastReferencedObject is set.
        /// </summary>
        private void menu_Click(object sender, RoutedEventArgs e)
        {
            var item = (System.Windows.Controls.MenuItem)sender;
            if (_lastReferencedObject != null)
            {
                // The result is null for the background or an unselectable item; the as casts
                // below then yield null and the lock and unlock branches are skipped.
                IGraphicObject referencedObject = GraphicObjectFromFrameworkElement(_lastReferencedObject);
                // if user clicked on background or unselectable Item. Unselectable items cant reference an item.
                if (referencedObject == null)
                {
                    // No shape is referenced, so the shape actions below do nothing and the
                    // stacking and clipboard actions still run on the current selection.
                }

                if (item.Header.ToString().CompareTo(StringTable.GView_LockGroupChildren) == 0)
                {
                    var grouping = referencedObject as GGrouping;
                    if (grouping != null)
                    {
                        grouping.IsLocked.Value = true;
                        // Selection notifications are switched off only while the grouping is
                        // reselected, then restored, so this reselection after the lock change
                        // does not fire ScriptView's selection event.
                        ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(referencedObject, true);
                        ScriptView.CanFireSelectionChanged = true;
                    }
                }

                // Mirror of the lock branch, clearing IsLocked instead of setting it.
                if (item.Header.ToString().CompareTo(StringTable.GView_UnlockGroupChildren) == 0)
                {
                    var grouping = referencedObject as GGrouping;
                    if (grouping != null)
                    {
                        grouping.IsLocked.Value = false;
                        ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(referencedObject, true);
                        ScriptView.CanFireSelectionChanged = true;
                    }
                }

                if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_AddPoint) == 0)
                {
                    // Both the first selected object and the clicked shape must be objects with
                    // points.
                    var selectedWithPoints = SelectedObjects[0] as AbstractGObjectWithPoints;
                    if (selectedWithPoints != null && referencedObject is AbstractGObjectWithPoints)
                    {
                        _clickedMarker = selectedWithPoints.GetNextPoint(startmovepoint, selectedWithPoints);
                        // The moving and sizing flags are raised only for the duration of the
                        // AddPoint call and lowered right after it.
                        m_bMoving = m_bSizing = true;
                        var newObject = (IGraphicObject)((AbstractGObjectWithPoints)referencedObject).AddPoint(_clickedMarker, _lastReferencedObject, startmovepoint);
                        m_bMoving = m_bSizing = false;
                        if (newObject != null)
                        {
                            if (referencedObject is AbstractGObjectWithPoints)
                            {               
                                // The marker is looked up again after insertion, so the memento
                                // refers to the point as it exists on the shape now.
                                _clickedMarker = ((AbstractGObjectWithPoints)referencedObject).GetNextPoint(startmovepoint, (AbstractGObjectWithPoints)referencedObject);
                                // The memento stores the shape's index in m_oGraphicsArray, the
                                // marker, the click point, a Clone of its location and its current
                                // translate offsets, and is applied through m_oUndoRedoHistory.Do.
                                var memento = new RemovePointMemento(m_oGraphicsArray.IndexOf(referencedObject), _clickedMarker, startmovepoint, referencedObject.Location.Clone() as GLocation, new TranslateTransform(((AbstractGObjectWithPoints)referencedObject).GAngle.TranslateOffsetX, ((AbstractGObjectWithPoints)referencedObject).GAngle.TranslateOffsetY));
                                m_oUndoRedoHistory.Do(memento);
                            }

                            // The selection is replaced by the object AddPoint returned.
                            ClearSelection();
                            SetSelectedObject(newObject);
                        }
                    }
                }
            }

            // These actions use the current selection and run whether or not a shape was
            // referenced.
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToFront) == 0)
            {
                MoveToFront(SelectedObjects);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToBack) == 0)
            {
                MoveToBack(SelectedObjects);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_TopMost) == 0)
            {
                MoveTopmost(SelectedObjects);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_BottomMost) == 0)
            {
                MoveBackmost(SelectedObjects);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Copy) == 0)
            {
                // Command handlers are called directly with null arguments; only Paste receives
                // the click's event args.
                CopyExecuted(null, null);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Cut) == 0)
            {
                CutExecuted(null, null);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Paste) == 0)
            {
                PasteExecuted(null, e);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Delete) == 0)
            {
                DeleteExecuted(null, null);               
            }
            // Show and Hide share one handler, which toggles the marker's visibility.
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_HideCenterMarker) == 0
                || item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ShowCenterMarker) == 0)
            {
                ShowHideCenterMarkerExecuted(null, null);
            }
            if (item.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition) == 0)
            {
                ResetCenterMarkerPositionExecuted(null, null);
            }

            // Cleared so that a later menu click does not act on a stale reference.
            _lastReferencedObject = null;
        }
        #endregion

        #region Commands

        private void GraphicsDock_GotFocus(object sender)
        {
          
        }

        private void ShowHideCenterMarkerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // No action while the combo drop-down is open.
            if (oComboView.IsDropDownOpen) return;

            // Only the first selected object is considered, and only when it is rotatable.
            if (SelectedObjects[0] is AbstractGObjectWithActionRotatable)
            {
                ((AbstractGObjectWithActionRotatable)SelectedObjects[0]).ChangeCenterMarkerVisibility();

                // The panel is re-measured because the marker's visibility just changed.
                offsetPanel.InvalidateMeasure();

                var cm = ((AbstractGObjectWithActionRotatable)SelectedObjects[0]).CenterMarker;

                // If the toggle hid the marker, there is nothing to scroll to.
                if (!cm.Visible) return;

                // Marker position in canvas coordinates is the object's offset plus the marker's
                // offset, e.g. left 500 plus marker left 40 gives 540.
                var markerX = SelectedObjects[0].Location._Left + cm._Left;

                var markerY = SelectedObjects[0].Location._Top + cm._Top;

                // If either coordinate lies beyond the canvas size, both scroll offsets jump to
                // the marker; with a canvas width of 520, a markerX of 540 scrolls horizontally to
                // 540.
                if (markerX > topCanvas.Width || markerY > topCanvas.Height)
                {
                    scroll.ScrollToHorizontalOffset(markerX);
                    scroll.ScrollToVerticalOffset(markerY);
                }
            }
        }

        private void ResetCenterMarkerPositionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (oComboView.IsDropDownOpen) return;

            // The reset applies only when the first selected object is rotatable; for any other
            // object nothing happens.
            if (SelectedObjects[0] is AbstractGObjectWithActionRotatable)
            {
                ((AbstractGObjectWithActionRotatable)SelectedObjects[0]).ResetCenterMarkerPosition();              
            }
        }
        #endregion

    }
}
