
/*
 * Handles the mouse interaction of the graphic view around its canvas: pressing in the scroll area
 * outside the drawing panel, drawing a rectangular selection, and adding creation points for new
 * graphic objects. When a press starts a creation, a timer calls CreatingObject_OnMouseWhile every
 * 100 ms on the UI thread, which pushes the creation point and scrolls the view while the pointer
 * sits on a viewport edge. The m_bMoving, m_bSizing, m_bSelecting, m_bDuplicating and m_bRotating
 * flags hold the current gesture, and CleanHelperOffsets resets them once it ends. startmovepoint
 * is stored on a press and read again by CleanHelperOffsets.
 */
using Editors;


using Graphics.DockableWindows;
using Graphics.Objects;
using Graphics.Objects.Properties;

using Kernel;
using Kernel.Logic;

using Microsoft.CodeAnalysis;
using Microsoft.Win32;



using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;


using WPFHelpers;

using Xceed.Wpf.Toolkit.Primitives;


using Size = Graphics.Objects.Properties.GSize;

namespace Graphics
{
    /// <summary>
    /// principale définition de la vue graphique de base
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, INotifyPropertyChanged
    {
        /// <summary>
        /// Refreshes the combobox data sources, then reloads their states for the single selected
        /// object, or for the view itself when zero or several objects are selected.
        /// </summary>
        private void UpdateComboBoxItems()
        {
            // Mise à jour du datasource des combobox
            oComboBox_UpdateSource();

            if (ScriptView != null)
            {
                // Selection-changed notifications stay off while the comboboxes are reloaded and
                // are turned back on at the end.
                ScriptView.CanFireSelectionChanged = false;
                if (ScriptView.CanChangeSelectedLogics)
                {
                    // On charge les combobox avec les états
                    GView_OnSelectedGraphicObject(m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : this, true);
                }
                ScriptView.CanFireSelectionChanged = true;
            }
        }

        #region " Fields "

        /// <summary>
        /// Only reads and writes m_bSizing, with no other side effect.
        /// </summary>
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
            set
            {
                m_bMoving = value;
            }
        }

        /// <summary>
        /// Returns true only when the view is neither resizing nor moving objects.
        /// </summary>
        private bool SizeLocation_CanChanging()
        {
            if (m_bSizing == false)
            {
                if (m_bMoving == false)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever no resize is in progress, even during a move.
        /// </summary>
        private bool Size_CanChanging()
        {
            if (m_bSizing == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever no move is in progress, even during a resize.
        /// </summary>
        private bool Location_CanChanging()
        {
            if (m_bMoving == false)
            {
                return true;
            }

            return false;
        }

        #endregion " Fields "

        #region " Private methods "

        /// <summary>
        /// clean up des éléments utilisé alors pour le positionnement des objets graphiques ou une sélection rectangulaire
        /// </summary>
        private void CleanHelperOffsets()
        {
            IGraphicObject oIGraphicObject;
            FrameworkElement oFrameworkElement;

            // Hit testing a l'emplacement de la sourie
            oFrameworkElement = HitTest(startmovepoint);
            oIGraphicObject = GraphicObjectFromFrameworkElement(oFrameworkElement);

            // Bouton relâché avec Ctrl sur un objet graphique : on ne quitte que le déplacement et la duplication
            if (Mouse.LeftButton != MouseButtonState.Pressed && Keyboard.Modifiers == ModifierKeys.Control && oIGraphicObject is AbstractGObject)
            {
                m_bMoving = false;
                m_bDuplicating = false;
                return;
            }

            // On quite le dragging d'un objet
            m_bMoving = false;
            m_bSizing = false;

            m_bSelecting = false;
            // On quite la duplication d'un objet
            m_bDuplicating = false;

            // On quite la rotation d'un objet
            m_bRotating = false;

            m_bNotFirstClick = false;
            // Clearing the caches of original sizes and locations means the next gesture records
            // them again.
            m_oOriginalSize.Clear();
            m_oOriginalLocation.Clear();

            // On enlève la selection rectangulaire
            if (m_oRectangleSelection != null) { m_oRectangleSelection.Width = 0; m_oRectangleSelection.Height = 0; }
        }

        /// <summary>
        /// affichage du cadre de sélection rectangulaire
        /// </summary>
        private void drawSelectionRect(System.Windows.Point hitPoint)
        {
            FrameworkElement h = HitTest(hitPoint);

            // Prendre s'il on fait une sélection rectangulaire ou pas en fonction du hit test
            IGraphicObject i = GraphicObjectFromFrameworkElement(h);
            // A hit on the view's own GViewElement counts as empty space, so the rectangle is
            // drawn from the background as well as from a point where nothing is hit.
            if ((h != null) && !(i is GViewElement))
            {
                // Nous avons déjà touché un objet graphique
                return;
            }

            // Nous n'avons pas touché à un objet graphique
            // Nous allons dessiner la rectangle de sélection
            m_bSelecting = true;
            Canvas.SetLeft(m_oRectangleSelection, hitPoint.X);
            Canvas.SetTop(m_oRectangleSelection, hitPoint.Y);

            // Sans Ctrl ni Shift, on repart d'une sélection vide
            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Shift)
            {
                ClearSelection();
                HideMarkers();
                SetSelectedObject(null);

                if (propertiesRefreshHandler != null) { propertiesRefreshHandler(); }
            }

            // m_bMouseCapturing is true only while CaptureMouse runs.
            m_bMouseCapturing = true;
            topCanvas.CaptureMouse();
            m_bMouseCapturing = false;
        }

        /// <summary>
        /// boucle pour générer des objets graphiques de manière récurrente
        /// </summary>
        private void CreateWhile(object state)
        {
            // The timer callback runs on a thread-pool thread, so Invoke runs MouseWhile
            // synchronously on the UI thread, where the WPF elements can be reached.
            Dispatcher.Invoke(MouseWhile, null);
        }

        #endregion " Private methods "

        #region " Events subscribers "

        private void CreatingObject_OnMouseWhile()
        {
            // Sur les extrème de la fenêtre, resize le viewport
            if (!(this.Parent is Grid g) || !(g.Parent is GraphicsDock)) { return; }

            ViewEdge eWhere = GetCurrentScrollViewerEdge(true);
            bool bRightEdge = (eWhere & ViewEdge.Right) != 0;
            bool bLeftEdge = (eWhere & ViewEdge.Left) != 0;
            bool bBottomEdge = (eWhere & ViewEdge.Bottom) != 0;
            bool bTopEdge = (eWhere & ViewEdge.Top) != 0;

            var originalPosition = Mouse.GetPosition(topCanvas);

            double iHorizontalChange = 0;
            double iVerticalChange = 0;

            if (bLeftEdge)
            {
                // For example, with a limit of 5 and a multiplier of 3, the point moves 15 units
                // per tick, or about 150 units per second at the 100 ms period.
                iHorizontalChange = -ScrollMovementLimit * ResizeMultiplier;
            }
            // When both sides are flagged, right overrides left, and the later top test overrides
            // bottom in the same way.
            if (bRightEdge)
            {
                iHorizontalChange = ScrollMovementLimit * ResizeMultiplier;
            }

            if (bBottomEdge)
            {
                iVerticalChange = ScrollMovementLimit * ResizeMultiplier;
            }
            if (bTopEdge)
            {
                iVerticalChange = -ScrollMovementLimit * ResizeMultiplier;
            }

            // The flag is set before the creation-tool checks, so it reflects the edge even when
            // nothing is being created.
            m_bAutomaticResizing = iHorizontalChange != 0 || iVerticalChange != 0;

            if (!m_bAutomaticResizing)
            {
                return;
            }

            if (m_oGOCreateTool == null) { return; }

            if (!m_oGOCreateTool.IsCreatingAnObject()) { return; }

            var newPosition = new System.Windows.Point(
                originalPosition.X + iHorizontalChange,
                originalPosition.Y + iVerticalChange);

            // Shift is passed to the tool together with the grid-snapped position shifted towards
            // the edge.
            m_oGOCreateTool.UpdateCanvas(SnapPointToGrid(newPosition), Keyboard.Modifiers == ModifierKeys.Shift);

            AdjustPanel();

            // The int cast truncates towards zero, so a change of 7.5 scrolls by 7 and -7.5 by -7.
            UpdateScrollViewerOffset((int)iHorizontalChange, (int)iVerticalChange, ViewEdge.None);
        }

        private void scroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                FocusManager.SetFocusedElement(this, scroll);

                System.Windows.Point oGlobalPosition = Mouse.GetPosition(topCanvas);

                // Un clic à l'intérieur du canvas n'est pas traité ici
                if (oGlobalPosition.X > 0 && oGlobalPosition.X < topCanvas.Width && oGlobalPosition.Y > 0 && oGlobalPosition.Y < topCanvas.Height)
                {
                    return;
                }

                // On garde la position en mémoire
                startmovepoint = e.GetPosition(topCanvas);

                System.Windows.Point oPanelPosition = Mouse.GetPosition(offsetPanel);
                System.Windows.Point oCanvasTotalSizeLimit = new System.Windows.Point(offsetPanel.ActualWidth, offsetPanel.ActualHeight);
                System.Windows.Point oLocalPosition = Mouse.GetPosition(scroll);
                List<ScrollBar> oScrollBars = WPFHelper.FindAllVisualChild<ScrollBar>(scroll);

                // Hors des barres de défilement
                bool bInsideViewport = (oLocalPosition.Y < scroll.ActualHeight - oScrollBars[^1].ActualHeight) && (oLocalPosition.X < scroll.ActualWidth - oScrollBars[^2].ActualWidth);
                // For example, with a 1000-unit-wide canvas, X counts as near anywhere between
                // -1000 and 2000.
                bool bNearCanvas = oGlobalPosition.X > -topCanvas.Width && oGlobalPosition.X < topCanvas.Width * 2 && oGlobalPosition.Y > -topCanvas.Height && oGlobalPosition.Y < topCanvas.Height * 2;
                bool bInsidePanel = oPanelPosition.X > 0 && oPanelPosition.X < oCanvasTotalSizeLimit.X && oPanelPosition.Y > 0 && oPanelPosition.Y < oCanvasTotalSizeLimit.Y;

                var obj = Mouse.DirectlyOver;
                bool IsThumb;
                if (obj is null) { IsThumb = false; }
                else
                {
                    // A hit whose templated parent is a Thumb, such as a scroll bar thumb, starts
                    // no rectangular selection.
                    if (obj is FrameworkElement f) { IsThumb = (f.TemplatedParent is Thumb); }
                    else { IsThumb = false; }
                }

                if (bInsideViewport && !bInsidePanel)
                {
                    if (!IsThumb)
                    {
                        if (m_oGOCreateTool.IsCreatingAnObject() == false)
                        {
                            // Si on crée un path on a besoin que du premier clic.
                            if (m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon && m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine && m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                            {
                                drawSelectionRect(oGlobalPosition);
                            }
                        }
                    }
                }

                // This check is separate from the selection test, so a press can both start a
                // rectangle and reach Create_object, which itself returns unless a creation is in
                // progress.
                if (bInsideViewport && bNearCanvas)
                {
                    // On crée
                    Create_object(e);
                }
            }
            catch (Exception)
            {
                // Any exception during the press ends the selection gesture instead of
                // propagating.
                SelectControl_Finalize();
            }
        }

        #endregion " Events subscribers "

        private void Create_object(MouseButtonEventArgs e)
        {
            System.Windows.Point posit = Mouse.GetPosition(topCanvas);

            // Nothing happens unless the creation tool already has an object in progress.
            if (!m_oGOCreateTool.IsCreatingAnObject()) { return; }

            int i = 0;

            // Après env 3 secondes on stoppe la validation
            while ((Kernel.Logic.LogicalCompiler.ValidatingApplication) == true)
            {
                Thread.Sleep(1000);
                i++;

                if (i > 2) { Kernel.Logic.LogicalCompiler.ValidatingApplication = false; break; }
            }

            m_bMouseCapturing = true;
            topCanvas.CaptureMouse();
            m_bMouseCapturing = false;

            ClearSelection();

            // The press position is snapped to the grid before it becomes a creation point.
            m_oGOCreateTool.AddCreationPoint(SnapPointToGrid(posit));

            // Démarre la boucle de création
            MouseWhile = new OnMouseWhile(CreatingObject_OnMouseWhile);
            // The timer is created once and reused, and Change(0, 100) fires it at once and then
            // every 100 ms.
            whileTimer ??= new Timer(CreateWhile);
            whileTimer.Change(0, 100);

            if (ScriptView != null) { ScriptView.UpdateLogicalCompiler(); }
            // Marking the event handled stops it from routing to further handlers.
            e.Handled = true;
        }
    }
}
