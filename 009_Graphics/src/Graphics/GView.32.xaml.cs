/*
 * Fills the editor's topCanvas with the WPF components of the document's graphic objects and then
 * rebuilds the view's object arrays and state. Objects are placed either in the order of the names
 * in RuntimeViewObjectsOrder or, when that list is null or empty, in the order of _document.Items.
 * Objects that have no component are gathered, logged as errors and removed from the document
 * after placement. Errors are logged rather than thrown, and the finally block clears the
 * document's initializing flag, or ThreadHelper.IsOpeningGraphics when there is no document. Both
 * layout handlers just re-run AdjustPanel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Objects;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace Graphics
{
    /// <summary>
    /// This class implements the graphica user interface for the graphic editor.
    /// </summary>
    public partial class GView : IView
    {
        private void InitializeView()
        {
            try
            {
                try
                {
                    // Early returns on disposal leave m_bIsLoading set to true, but the outer
                    // finally block still runs.
                    m_bIsLoading = true;
                    List<IGraphicObject> viewChildren = new List<IGraphicObject>();
                    if (disposed)
                    {
                        return;
                    }

                    // Saved-order path: the canvas is cleared first because every listed object is
                    // added again, and a new selection rectangle replaces the old one.
                    if (_document.RuntimeViewObjectsOrder != null && _document.RuntimeViewObjectsOrder.Count > 0)
                    {
                        topCanvas.Children.Clear();
                        m_oRectangleSelection = CreateSelectionRect(null);
                        if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowGrid)
                        {
                            addGrid();
                        }
                        // InUndoRedo is true for the whole loop and is reset afterwards, together
                        // with IsDirty being forced to false.
                        _document.InUndoRedo = true;
                        int num = 0;
                        foreach (var str in _document.RuntimeViewObjectsOrder)
                        {
                            if (disposed)
                            {
                                return;
                            }
                            // Each name matches the first item whose Name.Text is equal to it.
                            // Names with no matching item are skipped, and duplicate names match
                            // the same item again.
                            var s = _document.Items.FirstOrDefault(o => o.Name.Text == str);
                            if (s == null)
                            {
                                continue;
                            }
                            RegisterGetObjectStyle(s);
                            if (s.Component != null)
                            {
                                // Components are added collapsed; their visibility is set later
                                // for the whole view by UpdateObjectVisibility(false).
                                s.Component.Visibility = Visibility.Collapsed;
                                UpdateObjectVisibility(s, false);
                                topCanvas.Children.Add(s.Component);
                                RegisterObjectPreviewMouseWheelEvent(s);
                                num += 1;
                                // Pending UI events are pumped once for every 50 components added,
                                // for example after the 50th and the 100th.
                                if ((num % 50) == 0)
                                {
                                    WPFHelper.DoEvents();
                                }
                            }
                            else
                            {
                                viewChildren.Add(s);
                            }
                            initializeGraphicObject(s);
                        }
                        _document.IsDirty = false;
                        _document.InUndoRedo = false;
                    }
                    else
                    {
                        if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.ShowGrid)
                        {
                            addGrid();
                        }
                        m_oRectangleSelection = CreateSelectionRect(null);
                        foreach (var o in _document.Items)
                        {
                            if (disposed)
                            {
                                return;
                            }
                            // GViewElement items are never placed on the canvas in this path, but
                            // they are still passed to initializeGraphicObject.
                            if (!(o is GViewElement))
                            {
                                if (o.Component != null)
                                {
                                    topCanvas.Children.Add(o.Component);
                                    RegisterObjectPreviewMouseWheelEvent(o);
                                    // In this path events are pumped after every component that is
                                    // added, not every 50th.
                                    WPFHelper.DoEvents();
                                }
                                else
                                {
                                    viewChildren.Add(o);
                                }
                            }
                            initializeGraphicObject(o);
                        }
                    }

                    // Each object without a component is logged with its item and parent names and
                    // then removed through the GDocument.
                    foreach (var o in viewChildren)
                    {
                        Logger.Log(LogLevel.MessageSeverity.Error, new Kernel.Messages.MessageData(
                            string.Format(StringTable.Gview_DLLError, o.ItemName, o.ParentName),
                            _document.FullNameDocument, null, _document.Path,
                            _document.GetEditorReference()));
                        ((GDocument)Document).removeObjectFromList(o, true);
                    }

                    ReorderGraphicsArray();
                    // The graphics arrays are cleared before being filled, so the fill starts from
                    // an empty set.
                    GraphicsObjectsClear();
                    GraphicObjectsFill(false);
                    scroll.ScrollChanged += new ScrollChangedEventHandler(scroll_ScrollChanged);
                    UpdateObjectVisibility(false);
                    m_bHasInitializedView = true;
                    m_bIsLoading = false;
                    // A highlight target stored in m_LateHighlightGraphics is applied once the
                    // view is marked as initialized, then cleared so it is applied only once.
                    if (m_LateHighlightGraphics != null)
                    {
                        Highlight(m_LateHighlightGraphics);
                        m_LateHighlightGraphics = null;
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log(LogLevel.MessageSeverity.Error, exc);
                }
            }
            finally
            {
                // This runs after success, after a logged exception and after an early return on
                // disposal.
                if (_document != null)
                {
                    _document.IsInitializingObjects = false;
                }
                else
                {
                    ThreadHelper.IsOpeningGraphics = false;
                }
            }
        }

        /// <summary>
        /// Calls AdjustPanel, the same work as HandleLayoutRefresh.
        /// </summary>
        private void HandleLayoutUpdate()
        {
            AdjustPanel();
        }

        private void HandleLayoutRefresh()
        {
            AdjustPanel();
        }
    }
}
