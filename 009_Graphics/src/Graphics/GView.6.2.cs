/*
 * Handles the bookkeeping for dragging and selecting in the view: it clamps drag offsets against
 * the scroll offset near view edges, sizes the rubber-band selection rectangle, pulls stray items
 * back after a window resize, and clears or shrinks the selection. Selection state lives in
 * m_oSelectedObjects and m_oCommonProperties, which ClearSelection, UpdateGViewSelectedItems and
 * RemoveObjectFromSelection share. UpdateGViewSelectedItems must run after the list changes so
 * that the common-properties aggregate matches it. After that the properties handler is told which
 * properties to show.
 */
using CompositeObjects;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.EditingTools;
using Graphics.EditingTools.Commands;
using Graphics.GViewCommands;
using Graphics.Objects;
using Graphics.Strategies;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Mementos;
using Microsoft.Win32;
using ProgettoTeseo;
using ScriptWriter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml.Linq;
using TagsGroupEditor;
using TagsLibrary;
using WPFHelpers;
using WPFHelpers.WPF;
using XamlAnimatedGif;

namespace Graphics
{
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Adjusts both offsets in place. A non-negative offset is capped by the scroll offset and
        /// a negative one is floored by it. For example, offsetX 12 with scrollOffSetX 5 gives 5,
        /// and offsetX -12 with scrollOffSetX -5 gives -5.
        /// </summary>
        private void updateOffsetMovingObjects(ref double offsetX, ref double offsetY, double scrollOffSetX, double scrollOffSetY, ViewEdge edge)
        {
            // This is the fallback step used when clamping leaves zero at an edge. It is one grid
            // cell when the grid is shown, otherwise one unit.
            int gridWidth = ProjectSettingsHandler.ShowGrid ? Document.GridSize : 1;

            // Aggiorna l'offset per evitare "salti" all'indietro
            if (offsetX >= 0)
                offsetX = Math.Min(offsetX, scrollOffSetX);

            else
                offsetX = Math.Max(offsetX, scrollOffSetX);

            // At the left edge a zero offset is replaced by one step in the direction of the last
            // recorded X offset. For example, with grid 10 and m_dLastOffsetX -3, offsetX becomes
            // -10.
            if (offsetX == 0 && edge == ViewEdge.Left)
            {
                offsetX = m_dLastOffsetX > 0 ? gridWidth : -gridWidth;
            }
            if (offsetY >= 0)
                offsetY = Math.Min(offsetY, scrollOffSetY);
            else
                offsetY = Math.Max(offsetY, scrollOffSetY);

            // This is the same rule on the Y axis, applied at the top edge using m_dLastOffsetY.
            if (offsetY == 0 && edge == ViewEdge.Top)
            {
                offsetY = m_dLastOffsetY > 0 ? gridWidth : -gridWidth;
            }
        }
        #region Gestione Ridimensionamento

        /// <summary>
        /// Stretches the selection rectangle between startmovepoint and the pointer. When the
        /// pointer is left of or above the start, the rectangle's Left or Top moves to the pointer
        /// so that Width and Height stay the absolute distance. An equal coordinate leaves that
        /// dimension as it was.
        /// </summary>
        private void SelectingObjects(Point currentPoint)
        {
            if (currentPoint.X > startmovepoint.X)
            {
                m_oRectangleSelection.Width = Math.Abs(currentPoint.X - startmovepoint.X);
            }
            else if (currentPoint.X < startmovepoint.X)
            {
                Canvas.SetLeft(m_oRectangleSelection, currentPoint.X);
                m_oRectangleSelection.Width = Math.Abs(currentPoint.X - startmovepoint.X);
            }
            if (currentPoint.Y > startmovepoint.Y)
            {
                m_oRectangleSelection.Height = Math.Abs(currentPoint.Y - startmovepoint.Y);
            }
            else if (currentPoint.Y < startmovepoint.Y)
            {
                Canvas.SetTop(m_oRectangleSelection, currentPoint.Y);
                m_oRectangleSelection.Height = Math.Abs(currentPoint.Y - startmovepoint.Y);
            }

            // After each resize of the rectangle, the scroll viewer is updated.
            UpdateScrollViewerOffset();
        }

        /// <summary>
        /// For each AbstractGObject, an item whose right edge passes twice the canvas width, or
        /// whose left is below minus the canvas width, is recentred with Left = -(itemWidth -
        /// canvasWidth) / 2. For example, canvas 800 and item 200 give Left 300. Top is handled the
        /// same way with heights.
        /// </summary>
        void GView_WindowResize()
        {
            foreach (var item in _document.Items)
            {
                if (item is AbstractGObject)
                {
                    // InUndoRedo is set only while this item's position fields are rewritten and
                    // is cleared afterwards.
                    item.Location.InUndoRedo = true;
                    if (item.Location._Left + item.Size._Width > 2 * topCanvas.Width)
                    {
                        item.Location._Left = -((item.Size._Width - topCanvas.Width) / 2);
                    }
                    else if (item.Location._Left < -1 * topCanvas.Width)
                    {
                        item.Location._Left = -((item.Size._Width - topCanvas.Width) / 2);
                    }
                    if (item.Location._Top + item.Size._Height > 2 * topCanvas.Height)
                    {
                        item.Location._Top = -((item.Size._Height - topCanvas.Height) / 2);
                    }
                    else if (item.Location._Top < -1 * topCanvas.Height)
                    {
                        item.Location._Top = -((item.Size._Height - topCanvas.Height) / 2);
                    }
                    item.Location.InUndoRedo = false;
                }
            }
            // The panel is adjusted once, after every item has been repositioned.
            AdjustPanel();
        }

        /// <summary>
        /// Empties both selection containers, hides the markers, then reports the user-object or
        /// document properties to the handler. Any exception is caught and ignored.
        /// </summary>
        public void ClearSelection()
        {
            try
            {
                if (m_oSelectedObjects != null)
                    m_oSelectedObjects.Clear();
                if (m_oCommonProperties != null)
                    m_oCommonProperties.Clear();
                HideMarkers();
                if (propertiesChangedHandler != null)
                {
                    if (_document != null)
                        propertiesChangedHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds m_oCommonProperties only when two or more objects are selected. With zero or
        /// one selected it returns without touching the aggregate.
        /// </summary>
        public void UpdateGViewSelectedItems()
        {
            // PRECONDIZIONE : m_oSelectedObjects != null

            if (m_oSelectedObjects.Count <= 1)
                return;

            m_oCommonProperties.Clear();

            IGraphicObject oLast;
            int iSize = m_oSelectedObjects.Count;


            for (int iPos = 0; iPos < iSize; iPos++)
            {
                oLast = m_oSelectedObjects[iPos];
                // ClearHelpers runs once, just before the last selected item is added.
                if (iPos == iSize - 1)
                    m_oCommonProperties.ClearHelpers();
                m_oCommonProperties.SelectedItems.Add(oLast);
            }

            // Prepara m_oCommonProperties per i listener dei commenti e caratteri
            m_oCommonProperties.RegisterBeginPropertiesChanged(GViewSelectedItems_BeginPropertiesChangedEvent);
            m_oCommonProperties.RegisterEndPropertiesChanged(GViewSelectedItems_EndPropertiesChangedEvent);
            m_oCommonProperties.RegisterCanCleanTempMemento(GViewSelectedItems_CanCleanTempMemento);
            m_oCommonProperties.ForceUpdate = true;
            propertiesChangedHandler(m_oCommonProperties, null);
        }
        /// <summary>
        /// Removes the object and rebuilds the aggregate, then unmarks its component. The newest
        /// remaining item gets a black marker if it is alone and a blue one if others remain.
        /// </summary>
        private void RemoveObjectFromSelection(IGraphicObject oGraphicObject)
        {
            m_oSelectedObjects.Remove(oGraphicObject);
            UpdateGViewSelectedItems();
            oGraphicObject.Component.SetValue(Selector.IsSelectedProperty, false);
            IGraphicObject oTo = null;
            if (m_oSelectedObjects.Count > 0)
                oTo = m_oSelectedObjects[m_oSelectedObjects.Count - 1];
            if (oTo != null)
            {
                if (m_oSelectedObjects.Count == 1)
                    oTo.SetStrokeMarker(Brushes.Black);
                else
                    oTo.SetStrokeMarker(Brushes.Blue);
            }
            // Questo setting e' utile perche' prima di DeleteSelectedItems,
            // si chiamava questa funzione es. attraverso il pulsante destro e
            // il pier dello IPropertyContainer chiamava la show
            ScriptView.CanFireSelectionChanged = false;
            // With nothing left selected, the view itself becomes the selected object and the
            // document or user-object properties are shown. Selection-changed firing is re-enabled
            // before returning.
            if (m_oSelectedObjects.Count == 0)
            {
                if (propertiesChangedHandler != null)
                {
                    if (ScriptView.CanChangeSelectedLogics)
                        GView_OnSelectedGraphicObject(this, true);
                    propertiesChangedHandler(_document.IsUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);
                }
                ScriptView.CanFireSelectionChanged = true;
                return;
            }
            if (propertiesChangedHandler != null)
            {
                if (ScriptView.CanChangeSelectedLogics)
                {
                    // A single remaining object is selected directly, while several remaining
                    // objects select the view as a group.
                    if (m_oSelectedObjects.Count == 1)
                    {
                        GView_OnSelectedGraphicObject(m_oSelectedObjects[0], true);
                    }
                    else if (m_oSelectedObjects.Count > 1)
                        GView_OnSelectedGraphicObject(this, true);
                }
                propertiesChangedHandler(m_oCommonProperties, null);
            }
            ScriptView.CanFireSelectionChanged = true;
        }

        public List<IGraphicObject> SelectedObjects
        {
            get
            {
                return m_oSelectedObjects;
            }
        }

        /// <summary>
        /// Returns false when the list is null.
        /// </summary>
        public bool HasMultipleObjectsSelected
        {
            get
            {
                if (m_oSelectedObjects == null)
                    return false;
                return m_oSelectedObjects.Count > 1;
            }
        }
    }
}
