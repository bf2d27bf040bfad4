/*
 * Builds the view's right-click menu and carries out the command chosen from it. createContextMenu
 * adds one entry per StringTable label and hooks GView_ContextMenuOpening. menu_Click works out
 * which command was chosen by comparing the clicked item's Header text with those same labels.
 * Lock, unlock and add-point act on the object in _lastReferencedObject. The ordering and
 * clipboard commands act on SelectedObjects whatever was clicked. The two center-marker handlers
 * act on the first selected object.
 */
using ConfigSuite.Internationalization;
using Editors;
using Graphics.Objects;
using LocationMementos;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        private void createContextMenu()
        {
            // A new ContextMenu is created on each call, so any earlier menu and its items are
            // replaced rather than added to.
            ContextMenu = new ContextMenu();

            AddMenu(StringTable.GView_ContextMenuItem_AddPoint);
            AddMenu(StringTable.GView_ContextMenuItem_MoveToFront);
            AddMenu(StringTable.GView_ContextMenuItem_MoveToBack);
            AddMenu(StringTable.GView_ContextMenuItem_TopMost);
            AddMenu(StringTable.GView_ContextMenuItem_BottomMost);

            AddMenu(StringTable.GView_ContextMenuItem_Copy);
            AddMenu(StringTable.GView_ContextMenuItem_Cut);
            AddMenu(StringTable.GView_ContextMenuItem_Paste);

            // The label strings passed here are also the keys menu_Click matches against, so
            // changing one label changes which branch a click reaches.
            AddMenu(StringTable.GView_ContextMenuItem_NoObjSelected);
            AddMenu(StringTable.GView_ContextMenuItem_Delete);
            AddMenu(StringTable.GView_ContextMenuItem_ShowCenterMarker);
            AddMenu(StringTable.GView_ContextMenuItem_HideCenterMarker);
            AddMenu(StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition);

            AddMenu(StringTable.GView_LockGroupChildren);
            AddMenu(StringTable.GView_UnlockGroupChildren);

            ContextMenuOpening += GView_ContextMenuOpening;
        }

        /// <summary>
        /// Header.ToString() is compared with each label in turn, and the first equal one wins. The
        /// first chain runs only when a clicked object was recorded; the second chain always runs.
        /// </summary>
        private void menu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem m = (MenuItem)sender;

            if (_lastReferencedObject != null)
            {
                IGraphicObject obj = GraphicObjectFromFrameworkElement(_lastReferencedObject);

                if (obj == null)
                {
                }
                else if (m.Header.ToString().CompareTo(StringTable.GView_LockGroupChildren) == 0)
                {
                    if (obj is GGrouping gGrouping)
                    {
                        gGrouping.IsLocked.Value = true;
                        // Selection-changed notifications from ScriptView are switched off while
                        // the group is reselected, so its new lock state shows without going
                        // through that path, and are switched back on afterwards.
                        ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(obj, true);
                        ScriptView.CanFireSelectionChanged = true;
                    }
                }
                else if (m.Header.ToString().CompareTo(StringTable.GView_UnlockGroupChildren) == 0)
                {
                    if (obj is GGrouping gGrouping)
                    {
                        gGrouping.IsLocked.Value = false;
                        ScriptView.CanFireSelectionChanged = false;
                        GView_OnSelectedGraphicObject(obj, true);
                        ScriptView.CanFireSelectionChanged = true;
                    }
                }
                else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_AddPoint) == 0)
                {
                    // SelectedObjects[0] is read without a count check, so this branch needs at
                    // least one selected object. The new point goes into obj, the clicked object,
                    // while l only supplies the marker lookup.
                    AbstractGObjectWithPoints l = SelectedObjects[0] as AbstractGObjectWithPoints;
                    if (l != null && obj is AbstractGObjectWithPoints)
                    {
                        _clickedMarker = l.GetNextPoint(startmovepoint, l);
                        // Both moving and sizing flags stay true only for the duration of AddPoint
                        // and are cleared right after it.
                        m_bMoving = m_bSizing = true;

                        var g = (IGraphicObject)((AbstractGObjectWithPoints)obj).AddPoint(_clickedMarker, _lastReferencedObject, startmovepoint);

                        m_bMoving = m_bSizing = false;

                        if (g != null)
                        {
                            if (obj is AbstractGObjectWithPoints withPoints)
                            {
                                _clickedMarker = withPoints.GetNextPoint(startmovepoint, withPoints);
                                // The undo record stores obj's index in m_oGraphicsArray, the
                                // marker next to startmovepoint, a clone of the location and the
                                // current rotation translate offsets, so the point insertion can
                                // be reverted.
                                var undoOperation = new LocationTransformMemento(m_oGraphicsArray.IndexOf(obj), _clickedMarker, startmovepoint, obj.Location.Clone() as Graphics.Objects.Properties.GLocation, new TranslateTransform(withPoints.GAngle.TranslateOffsetX, withPoints.GAngle.TranslateOffsetY));
                                m_oUndoRedoHistory.Do(undoOperation);
                            }

                            // The previous selection is dropped, so afterwards the object returned
                            // by AddPoint is the only selected one.
                            ClearSelection();
                            SetSelectedObject(g);
                        }
                    }
                }
            }

            if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToFront) == 0)
            {
                MoveToFront(SelectedObjects);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_MoveToBack) == 0)
            {
                MoveToBack(SelectedObjects);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_TopMost) == 0)
            {
                MoveTopmost(SelectedObjects);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_BottomMost) == 0)
            {
                MoveBackmost(SelectedObjects);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Copy) == 0)
            {
                // The command handlers take null arguments here. Paste alone receives the click's
                // event args.
                CopyExecuted(null, null);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Cut) == 0)
            {
                CutExecuted(null, null);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Paste) == 0)
            {
                PasteExecuted(null, e);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_Delete) == 0)
            {
                DeleteExecuted(null, null);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_HideCenterMarker) == 0)
            {
                // Show and Hide both call the same toggle, so the effect depends on the marker's
                // current state, not on which label was clicked.
                ShowHideCenterMarkerExecuted(null, null);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ShowCenterMarker) == 0)
            {
                ShowHideCenterMarkerExecuted(null, null);
            }
            else if (m.Header.ToString().CompareTo(StringTable.GView_ContextMenuItem_ResetCenterMarkerPosition) == 0)
            {
                ResetCenterMarkerPositionExecuted(null, null);
            }

            // Cleared after every click so that a later menu action does not act on a stale
            // object.
            _lastReferencedObject = null;
        }

        private void GraphicsDock_GotFocus(object sender)
        {
        }

        /// <summary>
        /// Does nothing while the combo dropdown is open or when the first selected object is not
        /// rotatable. It also needs a non-empty selection.
        /// </summary>
        private void ShowHideCenterMarkerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (oComboView.IsDropDownOpen)
                return;
            if (SelectedObjects[0] is not AbstractGObjectWithActionRotatable)
                return;
            var absObj = (AbstractGObjectWithActionRotatable)SelectedObjects[0];
            absObj.ChangeCenterMarkerVisibility();
            // Invalidating the panel's measure makes layout run again so the marker's change in
            // visibility is picked up.
            offsetPanel.InvalidateMeasure();

            var center = absObj.CenterMarker;
            if (center.Visible)
            {
                // Marker position on the canvas is the object's left edge plus the marker's
                // offset. For example, 500 + 40 gives x = 540.
                double x = SelectedObjects[0].Location._Left + center._Left;
                double y = SelectedObjects[0].Location._Top + center._Top;

                // If either coordinate lies past the canvas size, both scroll offsets move to the
                // marker. With a Width of 400, x = 540 scrolls horizontally to 540.
                if (x > topCanvas.Width || y > topCanvas.Height)
                {
                    scroll.ScrollToHorizontalOffset(x);
                    scroll.ScrollToVerticalOffset(y);
                }
            }
        }

        private void ResetCenterMarkerPositionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same guards as the visibility toggle: it does nothing while the dropdown is
            // open or when the first selected object is not rotatable.
            if (oComboView.IsDropDownOpen)
                return;
            if (SelectedObjects[0] is not AbstractGObjectWithActionRotatable)
                return;
            AbstractGObjectWithActionRotatable absObj = (AbstractGObjectWithActionRotatable)SelectedObjects[0];
            absObj.ResetCenterMarkerPosition();
        }
    }
}
