/*
 * Tears down a GView by detaching the handlers it had hooked onto its scroll viewer, canvases,
 * script view, toolbar controls, document and the document's graphic objects, then clearing and
 * dropping its collections and helper references. It follows the Dispose(bool) pattern: a disposed
 * flag turns repeat calls into no-ops, and managed cleanup runs only when disposing is true.
 * Handlers on each document item are removed by walking _document.Items, so that walk must finish
 * before the document is disposed and released.
 */
using Graphics.Objects;

namespace Graphics
{
    public partial class GView
    {
        /// <summary>
        /// When disposing is false nothing is unhooked or released; only the flag is set, so a
        /// later call with true does no cleanup either.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag is set only at the very end, so if any step below throws, a later call runs
            // the whole sequence again from the top.
            if (disposed)
                return;

            if (disposing)
            {
                // The scroll viewer is passed as the owner so the visibility change notifications
                // for that instance stop reaching this view.
                HorizontalScrollBarVisibility.RemoveValueChanged(scroll, HorizontalScrollBarIsChanged);
                VerticalScrollBarVisibility.RemoveValueChanged(scroll, VerticalScrollBarIsChanged);

                // The registry is keyed by Document.FullName, so these calls sit before the
                // document is disposed and _document cleared further down. Fresh delegates can
                // remove the originals because delegate equality compares target and method.
                WPFHelpers.Utils.Events.UnregisterGViewBeginCompoundDoHandlerEvent(new WPFHelpers.Utils.Events.GViewBeginCompoundDoHandler(GViewSelectedItems_BeginPropertiesChangedEvent1), Document.FullName, true);
                WPFHelpers.Utils.Events.UnregisterGViewEndCompoundDoHandlerEvent(new WPFHelpers.Utils.Events.GViewEndCompoundDoHandler(GViewSelectedItems_EndPropertiesChangedEvent1), Document.FullName, true);

                // AdjustPanelEvent is reached through the type, so it is static; leaving this
                // handler attached would keep the view reachable through the static event.
                Graphics.Objects.Thumbs.RotateThumb.AdjustPanelEvent -= AdjustPanel;
                Kernel.Helpers.LanguageHelper.UnRegisterUpdateGraphicsOpened(LanguageHelper_UpdateGraphicsOpenedEvent);

                // The script view's callbacks are removed before it is disposed, so disposal
                // cannot call back into this view.
                if (ScriptView != null)
                {
                    ScriptView.UnregisterOnSelectGraphicObjectFromScriptView(ScriptView_SelectGraphicObject);
                    ScriptView.UnregisterOnKeyPressed(ScriptView_KeyPressedEvent);
                    ScriptView.Dispose();
                    ScriptView = null;
                }

                if (topCanvas != null)
                {
                    topCanvas.Loaded -= topCanvas_Loaded;
                    topCanvas.PreviewMouseDown -= topCanvas_PreviewMouseDown;
                    topCanvas.PreviewMouseRightButtonDown -= topCanvas_PreviewMouseRightButtonDown;
                    topCanvas.PreviewMouseLeftButtonDown -= topCanvas_PreviewMouseLeftButtonDown;
                    topCanvas.PreviewMouseLeftButtonUp -= topCanvas_PreviewMouseLeftButtonUp;
                    topCanvas.MouseMove -= topCanvas_MouseMove;
                }

                // The wheel handler here is topCanvas_MouseWheel, and ChildCanvas is cleared so
                // the panel no longer holds the canvas.
                if(offsetPanel != null)
                {
                    offsetPanel.MouseMove -= offsetPanel_MouseMove;
                    offsetPanel.MouseWheel -= topCanvas_MouseWheel;
                    offsetPanel.PreviewMouseRightButtonDown -= offsetPanel_PreviewMouseRightButtonDown;
                    offsetPanel.PreviewMouseDown -= offsetPanel_PreviewMouseDown;
                    offsetPanel.ChildCanvas = null;
                }

                if (GView1 != null)
                {
                    GView1.PreviewKeyDown -= GView_PreviewKeyDown;
                }

                if(scroll != null)
                {
                    scroll.SizeChanged -= scroll_SizeChanged;
                    scroll.ScrollChanged -= scroll_ScrollChanged;
                    scroll.PreviewMouseDoubleClick -= scroll_PreviewMouseDoubleClick;
                    scroll.PreviewMouseDown -= scroll_PreviewMouseDown;
                    // offsetPanel_MouseMove is attached to both the panel and the scroll viewer,
                    // so it has to be removed from each source separately.
                    scroll.MouseMove -= offsetPanel_MouseMove;
                    scroll.LostMouseCapture -= LostMouseCapture;
                }

                if (m_oSelectedObjects != null)
                {
                    m_oSelectedObjects.Clear();
                    m_oSelectedObjects = null;
                }

                if(m_oGraphicsArray != null)
                {
                    m_oGraphicsArray.Clear();
                    m_oGraphicsArray = null;
                }

                if (m_oUndoRedoHistory != null)
                {
                    m_oUndoRedoHistory.Clear();
                    m_oUndoRedoHistory = null;
                }

                // Each stored size object is disposed and its slot nulled before the list is
                // cleared; a null entry would throw here.
                if(m_oOriginalSize != null)
                {
                    for (int i = 0; i < m_oOriginalSize.Count; i++)
                    {
                        m_oOriginalSize[i].Dispose();
                        m_oOriginalSize[i] = null;
                    }
                    m_oOriginalSize.Clear();
                    m_oOriginalSize = null;
                }

                // Same pattern as the sizes above, applied to the saved locations.
                if (m_oOriginalLocation != null)
                {
                    for (int i = 0; i < m_oOriginalLocation.Count; i++)
                    {
                        m_oOriginalLocation[i].Dispose();
                        m_oOriginalLocation[i] = null;
                    }
                    m_oOriginalLocation.Clear();
                    m_oOriginalLocation = null;
                }

                if (m_oOriginalPointPosition != null)
                {
                    m_oOriginalPointPosition.Dispose();
                    m_oOriginalPointPosition = null;
                }

                // Cancel has to come before Dispose, because cancelling a disposed source throws
                // ObjectDisposedException; the null-conditional calls skip both when no source was
                // created.
                tokenSource?.Cancel();     // Tell all our tasks to cancel if they haven't completed.
                tokenSource?.Dispose();    // Dispose the cancellation handle.
                tokenSource = null;

                if (_document != null)
                {
                    // Event
                    _document.WindowResizeEvent -= GView_WindowResize;

                    // These calls remove the guards and accept callbacks that tied the document's
                    // window size and location to this view.
                    _document.UnregisterOnPropertyChanged(DocPropertyChangedEventHandler);
                    _document.UnregisterOnPropertyChanging(GView_PropertyChanging);
                    _document.WindowSize.Width.UnregisterCanChanging(Size_CanChanging);
                    _document.WindowSize.Height.UnregisterCanChanging(Size_CanChanging);
                    _document.WindowSize.Width.UnregisterOnAcceptValueDouble(AcceptWindowWidth);
                    _document.WindowSize.Height.UnregisterOnAcceptValueDouble(AcceptWindowHeight);
                    _document.WindowLocation.Left.UnregisterCanChanging(Location_CanChanging);
                    _document.WindowLocation.Top.UnregisterCanChanging(Location_CanChanging);

                    // Point-based objects share SizeLocation_CanChanging across location and size,
                    // and lines also across their four endpoint coordinates. Other objects use the
                    // separate Location_CanChanging and Size_CanChanging handlers, and groupings
                    // also have lock and size-accept callbacks. Both kinds of AbstractGObject, and
                    // GViewElement items, lose the property-changing handler.
                    foreach (IGraphicObject f in _document.Items)
                    {
                        if (f is AbstractGObject)
                        {
                            if (f is AbstractGObjectWithPoints)
                            {
                                f.Location.Top.UnregisterCanChanging(SizeLocation_CanChanging);
                                f.Location.Left.UnregisterCanChanging(SizeLocation_CanChanging);
                                f.Size.Width.UnregisterCanChanging(SizeLocation_CanChanging);
                                f.Size.Height.UnregisterCanChanging(SizeLocation_CanChanging);
                                if (f is GLine)
                                {
                                    ((GLine)f).LinePosition.LineX1.UnregisterCanChanging(SizeLocation_CanChanging);
                                    ((GLine)f).LinePosition.LineY1.UnregisterCanChanging(SizeLocation_CanChanging);
                                    ((GLine)f).LinePosition.LineX2.UnregisterCanChanging(SizeLocation_CanChanging);
                                    ((GLine)f).LinePosition.LineY2.UnregisterCanChanging(SizeLocation_CanChanging);
                                }
                            }
                            else
                            {
                                f.Location.Top.UnregisterCanChanging(Location_CanChanging);
                                f.Location.Left.UnregisterCanChanging(Location_CanChanging);
                                f.Size.Width.UnregisterCanChanging(Size_CanChanging);
                                f.Size.Height.UnregisterCanChanging(Size_CanChanging);

                                if (f is GGrouping)
                                {
                                    ((GGrouping)f).UnregisterIsLockedChanged(GGrouping_IsLockedChanged);
                                    ((GGrouping)f).Size.Width.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                                    ((GGrouping)f).Size.Height.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                                }
                            }

                            ((AbstractGObject)f).UnregisterOnPropertyChanging(GView_PropertyChanging);
                        }
                        else if (f is GViewElement)
                            ((GViewElement)f).UnregisterOnPropertyChanging(GView_PropertyChanging);

                        // This runs for every item whatever its type, including items that match
                        // neither branch above.
                        UnregisterGetObjectStyle(f);
                    }

                    // The document is disposed only after every item has been unhooked, since the
                    // loop above reads its Items.
                    _document.Dispose();
                    _document = null;
                }

                // The handler is detached before the combo view is disposed and released.
                if (oComboView != null)
                {
                    oComboView.SelectionChanged -= oComboBox_SelectionChanged;
                    oComboView.Dispose(); oComboView = null;
                }

                // The toolbar buttons and zoom control are only unhooked, not disposed or nulled.
                if (CollapseGridButton != null)
                {
                    CollapseGridButton.Click -= CollapseGridButton_Click;
                }
                if (ZoomControler != null)
                {
                    ZoomControler.PropertyChanged -= ZoomControlerPropertyChangedEventHandler;
                }

                if (PanMode != null)
                {
                    PanMode.Click -= PanMode_Click;
                }

                // Each graphic item is disposed before the list is cleared, so item resources are
                // released rather than just dropped with the list.
                if (m_oGraphicObjects != null)
                {
                    foreach (GraphicItem item in m_oGraphicObjects)
                    {
                        item.Dispose();
                    }
                    m_oGraphicObjects.Clear();
                    m_oGraphicObjects = null;
                }

                // The remaining fields are set to null so the view no longer holds its tools,
                // selection helpers, transforms, markers or cursor.
                if (m_oGOCreateTool != null)
                    m_oGOCreateTool = null;
                _lastReferencedObject = null;

                if (m_oRectangleSelection != null)
                    m_oRectangleSelection = null;

                m_oRotateTransform = null;

                if(m_oOutsideSelectedObject != null)
                {
                    m_oOutsideSelectedObject = null;
                }

                m_oViewElement = null;

                if(panMarker != null)
                {
                    panMarker = null;
                }

                lastReference = null;
                rotateCursor = null;
            }

            // Set whether or not disposing was true, so any further call returns at the guard
            // above.
            disposed = true;
        }
    }
}
