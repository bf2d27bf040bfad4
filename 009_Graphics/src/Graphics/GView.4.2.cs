/*
 * Handles the view's mouse-driven editing: starting a rubber-band selection, placing a new
 * object's first point, and clearing drag state afterwards. An object drag begins in
 * Create_object, which records a snapped creation point, captures the mouse and starts a 100 ms
 * timer. Each tick runs the MouseWhile delegate on the UI thread, and during creation that
 * delegate scrolls the view when the pointer reaches an edge. The mode flags m_bMoving, m_bSizing,
 * m_bSelecting and m_bDuplicating are shared by these methods, and CleanHelperOffsets resets them.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Graphics.DockableWindows;
using Graphics.Objects;
using Kernel.Logic;
using Microsoft.Win32;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        private void UpdateComboBoxItems()
        {
            this.oComboBox_UpdateSource();
            if (ScriptView != null)
            {
                // Selection-changed firing on ScriptView stays off while the selection is
                // reported, and is turned back on afterwards.
                ScriptView.CanFireSelectionChanged = false;
                if (ScriptView.CanChangeSelectedLogics)
                {
                    // When no object or several objects are selected, the view itself is reported;
                    // only a single selection reports that object.
                    GView_OnSelectedGraphicObject(m_oSelectedObjects.Count != 1 ? (object)this : m_oSelectedObjects[0], true);
                }
                ScriptView.CanFireSelectionChanged = true;
            }
        }

        public bool Sizing
        {
            get => m_bSizing;
            set
            {
                m_bSizing = value;
            }
        }

        public bool Moving
        {
            get => m_bMoving;
            set => m_bMoving = value;
        }

        /// <summary>
        /// True only when neither a resize nor a move is in progress.
        /// </summary>
        private bool SizeLocation_CanChanging() => m_bSizing != true && m_bMoving != true;

        private bool Size_CanChanging() => m_bSizing != true;

        private bool Location_CanChanging() => m_bMoving != true;

        private void CleanHelperOffsets()
        {
            IGraphicObject oHitGraphicObject = this.GraphicObjectFromFrameworkElement(this.HitTest(startmovepoint));
            // A Control-release over an AbstractGObject ends only the move and duplicate modes.
            // Sizing, selecting and the recorded original sizes and locations are kept.
            if (Mouse.LeftButton == MouseButtonState.Released
                && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control
                && oHitGraphicObject is AbstractGObject)
            {
                m_bMoving = false;
                m_bDuplicating = false;
                return;
            }

            m_bMoving = false;
            m_bSizing = false;
            m_bSelecting = false;

            m_bDuplicating = false;
            m_bRotating = false;

            m_bNotFirstClick = false;
            // The recorded original sizes and locations are dropped so that the next drag records
            // them again.
            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();

            if (m_oRectangleSelection != null)
            {
                m_oRectangleSelection.Width = 0;
                m_oRectangleSelection.Height = 0;
            }
        }

        private void drawSelectionRect(Point hitPoint)
        {
            FrameworkElement oHitControl = this.HitTest(hitPoint);
            IGraphicObject oHitGraphicObject = this.GraphicObjectFromFrameworkElement(oHitControl);

            // A rubber band starts only on empty space or on the view element itself; a hit on any
            // other graphic object leaves the method.
            if (oHitControl != null
                && !(oHitGraphicObject is GViewElement))
            {
                return;
            }

            m_bSelecting = true;

            Canvas.SetLeft(m_oRectangleSelection, hitPoint.X);
            Canvas.SetTop(m_oRectangleSelection, hitPoint.Y);

            // Holding Control or Shift keeps the current selection so that the rectangle adds to
            // it.
            if (Keyboard.Modifiers != ModifierKeys.Control
                && Keyboard.Modifiers != ModifierKeys.Shift)
            {
                ClearSelection();
                HideMarkers();

                this.SetSelectedObject(null);

                if (selectDocHandler != null)
                    selectDocHandler();
            }

            // m_bMouseCapturing is true only for the duration of the CaptureMouse call, so only
            // handlers raised during that call see it set.
            m_bMouseCapturing = true;
            this.topCanvas.CaptureMouse();
            m_bMouseCapturing = false;
        }

        private void Create_object(System.Windows.Input.MouseButtonEventArgs e)
        {
            Point hitPoint = Mouse.GetPosition(this.topCanvas);

            if (!m_oGOCreateTool.IsCreatingAnObject())
            {
                return;
            }

            int i = 0;
            // This waits on the calling thread while validation runs, for at most three one-second
            // sleeps (i = 0, 1, 2). Then it clears the flag whether or not validation has
            // finished.
            if (LogicalCompiler.ValidatingApplication)
            {
                while (i <= 2
                    && LogicalCompiler.ValidatingApplication)
                {
                    System.Threading.Thread.Sleep(1000);
                    i++;
                }
                LogicalCompiler.ValidatingApplication = false;
            }

            m_bMouseCapturing = true;
            this.topCanvas.CaptureMouse();
            m_bMouseCapturing = false;

            this.ClearSelection();

            m_oGOCreateTool.AddCreationPoint(this.SnapPointToGrid(hitPoint));

            // The timer is created only once, so later calls change what it runs by replacing
            // MouseWhile instead of starting another timer.
            MouseWhile = new OnMouseWhile(this.CreatingObject_OnMouseWhile);
            if (whileTimer == null)
            {
                whileTimer = new Timer(new TimerCallback(this.CreateWhile));
                whileTimer.Change(0, 100);
            }

            if (ScriptView != null)
            {
                ScriptView.UpdateLogicalCompiler();
            }
            e.Handled = true;
        }

        private void CreateWhile(object state)
        {
            // The timer fires on a thread-pool thread; Invoke runs MouseWhile on the UI thread and
            // blocks the timer thread until it returns.
            base.Dispatcher.Invoke(MouseWhile, null);
        }

        private void CreatingObject_OnMouseWhile()
        {
            if (!(((Grid)base.Parent).Parent is GraphicsDock))
            {
                return;
            }

            ViewEdge e3 = GetCurrentScrollViewerEdge(true);

            bool bRight = (e3 & ViewEdge.Right) != ViewEdge.None;
            bool bLeft = (e3 & ViewEdge.Left) != ViewEdge.None;
            bool bBottom = (e3 & ViewEdge.Bottom) != ViewEdge.None;
            bool bTop = (e3 & ViewEdge.Top) != ViewEdge.None;

            Point hitPoint = Mouse.GetPosition(this.topCanvas);
            double a = 0d;
            double a2 = 0d;

            // Right overrides Left and Top overrides Bottom, because each is assigned after the
            // other. If ScrollMovementLimit × ResizeMultiplier is 20, a pointer at the right edge
            // gives a = 20 and a2 = 0.
            if (bLeft)
            {
                a = -(ScrollMovementLimit * ResizeMultiplier);
            }

            if (bRight)
            {
                a = ScrollMovementLimit * ResizeMultiplier;
            }

            if (bBottom)
            {
                a2 = ScrollMovementLimit * ResizeMultiplier;
            }

            if (bTop)
            {
                a2 = -(ScrollMovementLimit * ResizeMultiplier);
            }

            // The flag is set before the creation checks, so it follows the edge state even when
            // no object is being created.
            m_bAutomaticResizing = (a != 0 || a2 != 0);

            if (!this.m_bAutomaticResizing)
            {
                return;
            }
            else if (this.m_oGOCreateTool == null)
            {
                return;
            }
            else if (!m_oGOCreateTool.IsCreatingAnObject())
            {
                return;
            }

            // The point is pushed past the edge by the offsets and snapped before it is passed to
            // the creation tool. That lets the new object grow into the area being scrolled to.
            Point point = new Point(hitPoint.X + a, hitPoint.Y + a2);

            point = this.SnapPointToGrid(point);
            m_oGOCreateTool.UpdateCanvas(point, Keyboard.Modifiers == ModifierKeys.Shift);

            AdjustPanel();

            // The offsets are truncated to whole numbers before the scroll viewer is moved.
            UpdateScrollViewerOffset((int)a, (int)a2, ViewEdge.None);
        }
    }
}
