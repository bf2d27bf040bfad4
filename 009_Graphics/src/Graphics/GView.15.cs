/*
 * Keeps the view in step with its document by turning each property-change notification into a UI
 * update. Depending on the property, it refreshes toolbar visibility, resizes the canvas and
 * redraws the grid, repaints the background, reloads script tabs, or scrolls moved components into
 * view. Each branch returns once handled, so a single notification runs at most one branch. Only
 * Top and Left reach the scrolling code. That code reads the selection, scroll viewer and
 * mouse/paste flags that the rest of the partial class shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Controls;
using Editors;
using Kernel.Helpers;

namespace Graphics
{
    /// <summary>
    /// Lógica de interacción para GView.xaml
    /// </summary>
    public partial class GView : Grid, IView 
    {
        /// <summary>
        /// Read by the multi-selection scroll step: while it is true and the paste is not by
        /// keyboard, out-of-view selected components are not scrolled to.
        /// </summary>
        public bool IsPasting { get; set; }

        private void DocPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            var doc = Document as GDocument;

            if (e.PropertyName == "IsSubscribed")
            {
                SetChanged("IsToolbarVisible");
                return;
            }

            if (e.PropertyName == "WindowSize")
            {
                // The canvas takes the document's window size.
                topCanvas.Width = doc.WindowSize._Width;
                topCanvas.Height = doc.WindowSize._Height;

                // The offset panel may grow to three times the canvas, so an 800x600 canvas allows
                // up to 2400x1800; UpdateLayout applies the new limits before the grid is rebuilt.
                offsetPanel.MaxWidth = topCanvas.Width * 3;
                offsetPanel.MaxHeight = topCanvas.Height * 3;
                offsetPanel.UpdateLayout();

                // The grid is removed and added again only when grid display is on, so it covers
                // the new size.
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowGrid)
                {
                    removeGrid();
                    addGrid();
                }

                return;
            }

            if (e.PropertyName == "Background" || e.PropertyName == "BackgroundPictureUri")
            {
                // The image path is used only for an ImageBrush with a real picture URI, meaning
                // one that is not empty, not the localized default-image text and not the fixed
                // no-image placeholder; anything else is assigned to the canvas as is.
                if (doc.Background is ImageBrush
                    && !string.IsNullOrEmpty(doc.BackgroundPictureUri)
                    && doc.BackgroundPictureUri != ConfigSuite.Internationalization.StringTable.ImagePicker_DefaultImage
                    && doc.BackgroundPictureUri != "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png")
                {
                    UpdateTopCanvasBackgroundImage();
                }
                else
                {
                    topCanvas.Background = doc.Background;
                }

                // The property panel's background editor is synced only during undo or redo.
                if (!_document.InUndoRedo)
                    return;

                // The editor's InUndoRedo flag is raised around these assignments and cleared
                // after them.
                _oGraphicsDocProperty.Background.InUndoRedo = true;
                _oGraphicsDocProperty.Background.SelectedBrush = doc.Background;

                if (doc.Background is ImageBrush imgbrush && imgbrush.ImageSource != null)
                {
                    var sURI = imgbrush.ImageSource.ToString().Replace("file:///", "");
                    var sImagesPath = Paths.AppendProjectPath("Images") + "\\";

                    _oGraphicsDocProperty.Background.UriToPicture = sURI.Replace("/", "\\").Replace(sImagesPath, "");
                }

                _oGraphicsDocProperty.Background.InUndoRedo = false;
                return;
            }

            if (e.PropertyName == "OnOpen")
            {
                // Script code is copied into its tab and revalidated only when the change comes
                // from undo or redo; the same pattern repeats for OnWhile and OnClose.
                if (!m_oViewElement.OnOpen.InUndoRedo)
                    return;

                ScriptView.textBoxtabItemSCR_OnOpen.Text = m_oViewElement.OnOpen.Code;
                ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnOpen, false);
                return;
            }

            if (e.PropertyName == "OnWhile")
            {
                if (!m_oViewElement.OnWhile.InUndoRedo)
                    return;

                ScriptView.textBoxtabItemSCR_OnWhile.Text = m_oViewElement.OnWhile.Code;
                ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnWhile, false);
                return;
            }

            if (e.PropertyName == "OnClose")
            {
                if (!m_oViewElement.OnClose.InUndoRedo)
                    return;

                ScriptView.textBoxtabItemSCR_OnClose.Text = m_oViewElement.OnClose.Code;
                ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnClose, false);
                return;
            }

            // All other property names are ignored; only position changes lead to scrolling.
            if (e.PropertyName != "Top" && e.PropertyName != "Left")
                return;

            // The visible window in content coordinates spans from the current offset to the
            // offset plus the viewport size on each axis.
            var VerticalOffset = scroll.ContentVerticalOffset;

            var HorizontalOffset = scroll.ContentHorizontalOffset;

            var VerticalLimit = scroll.ContentVerticalOffset + scroll.ViewportHeight;

            var HorizontalLimit = scroll.ContentHorizontalOffset + scroll.ViewportWidth;

            bool bScrollHorizontal = false;

            bool bScrollVertical = false;

            //scroll the single selected component into view
            if (m_oSelectedObjects.Count == 1 && !MouseMoving && !IsResizingByMouse)
            {
                try
                {
                    // Layout is refreshed first so the transform measures the component at its new
                    // position.
                    AdjustPanel();

                    base.UpdateLayout();

                    Rect oObjectBounds = m_oSelectedObjects[0].Component.TransformToAncestor(scroll)
                        .TransformBounds(new Rect(new Point(0, 0), m_oSelectedObjects[0].Component.RenderSize));

                    // Bounds relative to the viewer plus the current offset give content
                    // coordinates; with offset 100, Left 250 and viewport 400, x is 350, inside
                    // 100 to 500, so there is no scroll. Only the top-left corner is tested.
                    double x = HorizontalOffset + oObjectBounds.Left;
                    double y = VerticalOffset + oObjectBounds.Top;

                    if (y > VerticalLimit || y < VerticalOffset)
                        bScrollVertical = true;

                    if (x > HorizontalLimit || x < HorizontalOffset)
                        bScrollHorizontal = true;

                    if (bScrollHorizontal)
                        scroll.ScrollToHorizontalOffset(x);

                    if (bScrollVertical)
                        scroll.ScrollToVerticalOffset(y);
                }
                catch (Exception)
                {
                }
            }

            // Multi-selection handling needs more than one selected object and no mouse drag, so a
            // single selection stops here.
            if (m_oSelectedObjects.Count <= 1 || MouseMoving)
                return;

            try
            {
                AdjustPanel();

                base.UpdateLayout();

                int iCount = m_oSelectedObjects.Count;

                GeneralTransform[] oGeneralTransform = new GeneralTransform[iCount];

                Rect[] oObjectBounds = new Rect[iCount];

                double[] x = new double[iCount];
                double[] y = new double[iCount];

                //components that are not visible
                var oHorizontalObjects = new List<int>();

                var oVerticalObjects = new List<int>();

                //iterating in all objects
                for (int i = 0; i < iCount; i++)
                {
                    // Components outside the scroll viewer are skipped, and their array slots keep
                    // default values.
                    if (!m_oSelectedObjects[i].Component.IsDescendantOf(scroll))
                        continue;

                    oGeneralTransform[i] = m_oSelectedObjects[i].Component.TransformToAncestor(scroll);

                    oObjectBounds[i] = oGeneralTransform[i].TransformBounds(new Rect(new Point(0, 0), m_oSelectedObjects[i].Component.RenderSize));

                    x[i] = HorizontalOffset + oObjectBounds[i].Left;
                    y[i] = VerticalOffset + oObjectBounds[i].Top;

                    // Indices of out-of-view components are collected separately per axis.
                    if (y[i] > VerticalLimit || y[i] < VerticalOffset)
                    {
                        oVerticalObjects.Add(i);
                        bScrollVertical = true;
                    }

                    if (x[i] > HorizontalLimit || x[i] < HorizontalOffset)
                    {
                        oHorizontalObjects.Add(i);
                        bScrollHorizontal = true;
                    }
                }

                // Scrolling happens when a keyboard paste put something out of view, or when
                // neither a paste nor an arrow-key move is in progress.
                if ((IsPastingByKeyBoard && (bScrollHorizontal || bScrollVertical)) || (!IsPasting && !MovingByArrows))
                {
                    // Each out-of-view component scrolls in turn, so the last index in the list
                    // decides the final horizontal offset.
                    foreach (var item in oHorizontalObjects)
                    {
                        scroll.ScrollToHorizontalOffset(x[item]);
                    }

                    // Vertical scrolling has its own check on the vertical result.
                    if ((IsPastingByKeyBoard && bScrollVertical) || (!IsPasting && !MovingByArrows))
                    {
                        foreach (var item in oVerticalObjects)
                        {
                            scroll.ScrollToVerticalOffset(y[item]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
