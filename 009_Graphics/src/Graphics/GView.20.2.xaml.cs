/*
 * Keeps the view in step with changes to its graphics document by reacting to each changed
 * property name. Window size changes resize the canvas, widen the offset panel's limits and
 * rebuild the grid. Background changes repaint the canvas and, during undo or redo, refill the
 * background editor. Script changes made by undo or redo are copied into the script tabs. Left or
 * Top changes scroll the viewer so the moved selection stays in view.
 */
using Editors;
using Kernel;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace Graphics
{
	/// <summary>
	/// Interação lógica para GView.xam
	/// </summary>
	public partial class GView : IView
	{
        /// <summary>
        /// Dispatches on the changed property name with plain string comparisons; names not matched
        /// below have no effect.
        /// </summary>
        private void DocPropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // The cast assumes Document is a GDocument; any other type throws before any branch
            // runs.
            var doc = (GDocument)Document;
            if (e.PropertyName == "IsSubscribed")
            {
                // Only re-raises the IsToolbarVisible notification so bindings re-read it; nothing
                // else changes.
                SetChanged("IsToolbarVisible");
                return;
            }

            if (e.PropertyName == "WindowSize")
            {
                topCanvas.Width = doc.WindowSize._Width;
                topCanvas.Height = doc.WindowSize._Height;

                // The panel may grow to three times the canvas in each direction, e.g. an 800x600
                // canvas allows up to 2400x1800.
                offsetPanel.MaxWidth = topCanvas.Width * 3;
                offsetPanel.MaxHeight = topCanvas.Height * 3;
                offsetPanel.UpdateLayout();

                // The grid is rebuilt so it matches the new size, and only while the grid is
                // shown.
                if (ProjectSettingsHandler.ShowGrid)
                {
                    removeGrid();
                    addGrid();
                }
                return;
            }
            if ((e.PropertyName == "Background") || (e.PropertyName == "BackgroundPictureUri"))
            {
                // Goes through UpdateTopCanvasBackgroundImage only for an ImageBrush with a real
                // picture URI, meaning one that is not empty and not either placeholder image;
                // every other brush is assigned directly.
                if ((doc.Background is ImageBrush)
                    && !string.IsNullOrEmpty(doc.BackgroundPictureUri)
                    && (doc.BackgroundPictureUri != StringTable.ImagePicker_DefaultImage)
                    && (doc.BackgroundPictureUri != "/Objects/Properties/BrushControl/DefaultImages/NoImageSelected-en_US.png"))
                    UpdateTopCanvasBackgroundImage();
                else
                    topCanvas.Background = doc.Background;

                // During undo or redo the background editor is given the restored brush, with its
                // InUndoRedo flag raised only around these assignments.
                if (_document.InUndoRedo)
                {
                    _oGraphicsDocProperty.Background.InUndoRedo = true;
                    _oGraphicsDocProperty.Background.SelectedBrush = doc.Background;

                    var image = doc.Background as ImageBrush;

                    if (image?.ImageSource != null)
                    {
                        var sUriSourceOfImage =
                            image.ImageSource.ToString().Replace("file:///", "");

                        var sBasePathImages = Paths.AppendProjectPath("Images") + "\\";
                        _oGraphicsDocProperty.Background.UriToPicture = sUriSourceOfImage.Replace("/", "\\").Replace(sBasePathImages, "");
                    }
                    _oGraphicsDocProperty.Background.InUndoRedo = false;
                }
                return;
            }
            if (e.PropertyName == "OnClose")
            {
                // Script text is copied into its tab and revalidated only when the change came
                // from undo or redo.
                if (m_oViewElement.OnClose.InUndoRedo)
                {
                    ScriptView.textBoxtabItemSCR_OnClose.Text = m_oViewElement.OnClose.Code;
                    ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnClose, false);
                }
                return;
            }
            if (e.PropertyName == "OnOpen")
            {
                if (m_oViewElement.OnOpen.InUndoRedo)
                {
                    ScriptView.textBoxtabItemSCR_OnOpen.Text = m_oViewElement.OnOpen.Code;
                    ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnOpen, false);
                }
                return;
            }
            if (e.PropertyName == "OnWhile")
            {
                if (m_oViewElement.OnWhile.InUndoRedo)
                {
                    ScriptView.textBoxtabItemSCR_OnWhile.Text = m_oViewElement.OnWhile.Code;
                    ScriptView.ValidateTabsScript(ScriptView.textBoxtabItemSCR_OnWhile, false);
                }
                return;
            }
            if ((e.PropertyName == "Left") || (e.PropertyName == "Top"))
            {
                // The visible window in content coordinates runs from the current offsets to the
                // offsets plus the viewport size.
                double xScroll = 0, yScroll = 0, maxScrollx = 0, maxScrolly = 0;
                yScroll = scroll.ContentVerticalOffset;
                xScroll = scroll.ContentHorizontalOffset;
                maxScrolly = scroll.ContentVerticalOffset + scroll.ViewportHeight;
                maxScrollx = scroll.ContentHorizontalOffset + scroll.ViewportWidth;

                bool scrollx = false, scrolly = false;

                // The single-object case runs only while the object is neither being dragged by
                // mouse nor resized.
                if ((m_oSelectedObjects.Count == 1) && !MouseMoving && !IsResizingByMouse)
                {
                    try
                    {
                        AdjustPanel();
                        UpdateLayout();

                        // Bounds relative to the scroll viewer plus the current offset give
                        // content coordinates, e.g. offset 100 and top 50 give 150. Only the
                        // top-left corner is tested, and scrolling puts that corner at the
                        // viewport's origin. Any exception silently abandons the adjustment.
                        Rect selected = m_oSelectedObjects[0].Component.TransformToAncestor(scroll).TransformBounds(new Rect(new Point(0, 0), m_oSelectedObjects[0].Component.RenderSize));

                        double xOffset = xScroll + selected.Left;
                        double yOffset = yScroll + selected.Top;

                        //Adjusts vertical scroll
                        if ((yOffset > maxScrolly) || (yOffset < yScroll))
                            scrolly = true;

                        //Adjusts horizontal scroll
                        if ((xOffset > maxScrollx) || (xOffset < xScroll))
                            scrollx = true;

                        if (scrollx)
                            scroll.ScrollToHorizontalOffset(xOffset);

                        if (scrolly)
                            scroll.ScrollToVerticalOffset(yOffset);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Stops for zero or one selected object or during a mouse move, so the
                // multi-object part never repeats the single-object case.
                if ((m_oSelectedObjects.Count <= 1) || (MouseMoving))
                    return;

                try
                {
                    AdjustPanel();
                    UpdateLayout();
                    int count = m_oSelectedObjects.Count;
                    GeneralTransform[] generalTransforms = new GeneralTransform[count];
                    Rect[] bounds = new Rect[count];
                    double[] xOffset = new double[count];
                    double[] yOffset = new double[count];

                    List<int> paintedOut = new List<int>();
                    List<int> indices = new List<int>();

                    for (int i = 0; i < count; i++)
                    {
                        // Objects outside the scroll viewer keep default array slots and join
                        // neither list.
                        if (!m_oSelectedObjects[i].Component.IsDescendantOf(scroll))
                            continue;
                        generalTransforms[i] = m_oSelectedObjects[i].Component.TransformToAncestor(scroll);
                        bounds[i] = generalTransforms[i].TransformBounds(new Rect(new Point(0, 0), m_oSelectedObjects[i].Component.RenderSize));

                        xOffset[i] = xScroll + bounds[i].Left;
                        yOffset[i] = yScroll + bounds[i].Top;

                        // indices gathers objects out of view vertically, paintedOut those out of
                        // view horizontally.
                        if ((yOffset[i] > maxScrolly) || (yOffset[i] < yScroll))
                        {
                            indices.Add(i);
                            scrolly = true;
                        }
                        if ((xOffset[i] > maxScrollx) || (xOffset[i] < xScroll))
                        {
                            paintedOut.Add(i);
                            scrollx = true;
                        }
                    }

                    // Scrolling happens for a mouse move, meaning neither pasting nor arrow
                    // moving, or for a keyboard paste with something out of view. Arrow moves
                    // alone never scroll here.
                    bool movingByMouse = !IsPasting && !MovingByArrows;

                    if ((IsPastingByKeyBoard && scrollx) || movingByMouse)
                    {
                        // Each call overrides the previous one, so the last out-of-view object in
                        // selection order sets the final offset.
                        foreach (int indice in paintedOut)
                            scroll.ScrollToHorizontalOffset(xOffset[indice]);
                    }

                    if ((IsPastingByKeyBoard && scrolly) || movingByMouse)
                    {
                        foreach (int indice in indices)
                            scroll.ScrollToVerticalOffset(yOffset[indice]);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
