/*
 * Tears down the editor view through the standard dispose pattern. It detaches the handlers it
 * holds on its scroll viewer, panels, canvas, document, document items, zoom control, script view
 * and static event sources, then disposes or empties the collections and helpers it owns. A
 * disposed flag turns repeated calls into no-ops, and managed cleanup runs only when disposing is
 * true. The document is unhooked and disposed near the end, and _document is cleared only after
 * the static compound-undo unregistration that reads Document.FullName.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using SWF = System.Windows.Forms;
using Graphics.Dialogs;
using Graphics.Objects;
using IView = Editors.IView;
using WPFHelpers.Dialogs;
using WPFHelpers.Utils;
using Graphics.Objects.Properties;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Graphics.Objects.Thumbs;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// When disposing is false nothing is detached or released and only the disposed flag is
        /// set. A second call with either argument does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Each part is null-checked, so disposal also works for a view whose parts
                    // were never created.
                    if (scroll != null)
                    {
                        scroll.SizeChanged -= scroll_SizeChanged;
                        scroll.LostMouseCapture -= LostMouseCapture;
                        scroll.PreviewMouseDoubleClick -= scroll_PreviewMouseDoubleClick;
                        scroll.ScrollChanged -= scroll_ScrollChanged;
                        scroll.PreviewMouseDown -= scroll_PreviewMouseDown;
                        // The scroll viewer shares the offsetPanel_MouseMove handler with the
                        // offset panel, so it must be removed from both sources separately.
                        scroll.MouseMove -= offsetPanel_MouseMove;
                    }

                    if (offsetPanel != null)
                    {
                        offsetPanel.MouseMove -= offsetPanel_MouseMove;
                        offsetPanel.MouseWheel -= topCanvas_MouseWheel;
                        offsetPanel.PreviewMouseRightButtonDown -= offsetPanel_PreviewMouseRightButtonDown;
                        offsetPanel.PreviewMouseDown -= offsetPanel_PreviewMouseDown;
                        // Clearing ChildCanvas drops the panel's reference to its child canvas.
                        offsetPanel.ChildCanvas = null;
                    }

                    if (topCanvas != null)
                    {
                        topCanvas.PreviewMouseRightButtonDown -= topCanvas_PreviewMouseRightButtonDown;
                        topCanvas.Loaded -= topCanvas_Loaded;
                        topCanvas.PreviewMouseDown -= topCanvas_PreviewMouseDown;
                        topCanvas.PreviewMouseLeftButtonDown -= topCanvas_PreviewMouseLeftButtonDown;
                        topCanvas.PreviewMouseLeftButtonUp -= topCanvas_PreviewMouseLeftButtonUp;
                        topCanvas.MouseMove -= topCanvas_MouseMove;
                    }

                    // The source is cancelled before it is disposed, so code observing its token
                    // sees cancellation. Nulling it keeps the disposed source from being reused.
                    if (tokenSource != null)
                    {
                        tokenSource.Cancel();
                        tokenSource.Dispose();
                        tokenSource = null;
                    }

                    if (m_oGraphicsArray != null)
                    {
                        // Only the list is emptied here and its entries are not disposed.
                        m_oGraphicsArray.Clear();
                        m_oGraphicsArray = null;
                    }
                    if (m_oOriginalSize != null)
                    {
                        // Each stored size is disposed and its slot nulled before the list itself
                        // is cleared and released.
                        for (var i = 0; i < m_oOriginalSize.Count; i++)
                        {
                            m_oOriginalSize[i].Dispose();
                            m_oOriginalSize[i] = null;
                        }

                        m_oOriginalSize.Clear();
                        m_oOriginalSize = null;
                    }

                    if (m_oOriginalLocation != null)
                    {
                        // The stored locations are released the same way as the sizes above.
                        for (var i = 0; i < m_oOriginalLocation.Count; i++)
                        {
                            m_oOriginalLocation[i].Dispose();
                            m_oOriginalLocation[i] = null;
                        }

                        m_oOriginalLocation.Clear();
                        m_oOriginalLocation = null;
                    }

                    if (m_oSelectedObjects != null)
                    {
                        // The selection list is emptied without disposing its entries.
                        m_oSelectedObjects.Clear();
                        m_oSelectedObjects = null;
                    }
                    if (m_oGraphicObjects != null)
                    {
                        // Unlike the selection, every graphic object in this list is disposed
                        // before the list is cleared.
                        foreach (var item in m_oGraphicObjects)
                        {
                            item.Dispose();
                        }

                        m_oGraphicObjects.Clear();
                        m_oGraphicObjects = null;
                    }
                    if (m_oUndoRedoHistory != null)
                    {
                        m_oUndoRedoHistory.Clear();
                        m_oUndoRedoHistory = null;
                    }

                    if (m_oOriginalPointPosition != null)
                    {
                        // A single stored point position is disposed rather than a list.
                        m_oOriginalPointPosition.Dispose();
                        m_oOriginalPointPosition = null;
                    }

                    // All handlers this view placed on the document and its items are removed
                    // before _document.Dispose, so none remain registered while the document tears
                    // down.
                    if (_document != null)
                    {
                        // The resize event and the can-changing and accept-value callbacks on the
                        // window location and size are each removed from the exact property they
                        // were attached to.
                        _document.WindowResizeEvent -= GView_WindowResize;

                        _document.WindowLocation.Left.UnregisterCanChanging(Location_CanChanging);
                        _document.WindowLocation.Top.UnregisterCanChanging(Location_CanChanging);

                        _document.WindowSize.Width.UnregisterOnAcceptValueDouble(AcceptWindowWidth);
                        _document.WindowSize.Width.UnregisterCanChanging(Size_CanChanging);
                        _document.WindowSize.Height.UnregisterOnAcceptValueDouble(AcceptWindowHeight);
                        _document.WindowSize.Height.UnregisterCanChanging(Size_CanChanging);

                        _document.UnregisterOnPropertyChanged(DocPropertyChangedEventHandler);
                        _document.UnregisterOnPropertyChanging(GView_PropertyChanging);

                        // Items are unhooked by kind. Objects with points use
                        // SizeLocation_CanChanging on location, size and, for a GLine, its four
                        // endpoint coordinates. Groupings and other objects use
                        // Location_CanChanging and Size_CanChanging, and groupings also drop their
                        // lock and group-size handlers. Removal only works with the same handler
                        // that was added for that kind; a different one leaves the original
                        // attached.
                        foreach (var gObj in _document.Items)
                        {
                            if (gObj is AbstractGObject)
                            {
                                if (gObj is AbstractGObjectWithPoints)
                                {
                                    gObj.Location.Top.UnregisterCanChanging(SizeLocation_CanChanging);
                                    gObj.Location.Left.UnregisterCanChanging(SizeLocation_CanChanging);
                                    gObj.Size.Width.UnregisterCanChanging(SizeLocation_CanChanging);
                                    gObj.Size.Height.UnregisterCanChanging(SizeLocation_CanChanging);

                                    if (gObj is GLine line)
                                    {
                                        line.LinePosition.LineX1.UnregisterCanChanging(this.SizeLocation_CanChanging);
                                        line.LinePosition.LineY1.UnregisterCanChanging(this.SizeLocation_CanChanging);
                                        line.LinePosition.LineX2.UnregisterCanChanging(this.SizeLocation_CanChanging);
                                        line.LinePosition.LineY2.UnregisterCanChanging(this.SizeLocation_CanChanging);
                                    }
                                }
                                else if (gObj is GGrouping grouping)
                                {
                                    gObj.Location.Top.UnregisterCanChanging(Location_CanChanging);
                                    gObj.Location.Left.UnregisterCanChanging(Location_CanChanging);
                                    gObj.Size.Width.UnregisterCanChanging(Size_CanChanging);
                                    gObj.Size.Height.UnregisterCanChanging(Size_CanChanging);

                                    // Groupings carry extra subscriptions for lock changes and for
                                    // accepted width and height values.
                                    grouping.UnregisterIsLockedChanged(GGrouping_IsLockedChanged);
                                    grouping.Size.Width.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                                    grouping.Size.Height.UnregisterOnAcceptValueDouble(GroupSize_AcceptValueDoubleEvent);
                                }
                                else
                                {
                                    gObj.Location.Top.UnregisterCanChanging(Location_CanChanging);
                                    gObj.Location.Left.UnregisterCanChanging(Location_CanChanging);
                                    gObj.Size.Width.UnregisterCanChanging(Size_CanChanging);
                                    gObj.Size.Height.UnregisterCanChanging(Size_CanChanging);
                                }

                                ((AbstractGObject)gObj).UnregisterOnPropertyChanging(GView_PropertyChanging);
                            }
                            else if (gObj is GViewElement)
                            {
                                ((GViewElement)gObj).UnregisterOnPropertyChanging(GView_PropertyChanging);
                            }

                            // Every item, whatever its type, has its object-style hook removed.
                            UnregisterGetObjectStyle(gObj);
                        }

                        _document.Dispose();
                    }

                    // The zoom controller's property-changed handler is removed without disposing
                    // the controller itself.
                    if (ZoomControler != null)
                        ZoomControler.PropertyChanged -= ZoomControlerPropertyChangedEventHandler;

                    if (oComboView != null)
                    {
                        // The selection handler is removed before the combo view is disposed and
                        // released.
                        oComboView.SelectionChanged -= oComboBox_SelectionChanged;
                        oComboView.Dispose();
                        oComboView = null;
                    }

                    if (PanMode != null)
                        PanMode.Click -= PanMode_Click;

                    // Dropping these references lets the pan marker and last reference be
                    // collected with the view.
                    if (panMarker != null)
                        panMarker = null;

                    lastReference = null;

                    if (ScriptView != null)
                    {
                        // Both script-view callbacks are removed before the script view is
                        // disposed, so it cannot call back into this view afterwards.
                        ScriptView.UnregisterOnSelectGraphicObjectFromScriptView(ScriptView_SelectGraphicObject);
                        ScriptView.UnregisterOnKeyPressed(ScriptView_KeyPressedEvent);
                        ScriptView.Dispose();
                        ScriptView = null;
                    }

                    if (CollapseGridButton != null)
                        CollapseGridButton.Click -= CollapseGridButton_Click;

                    // These remove the value-changed callbacks that watch scroll bar visibility on
                    // the scroll viewer.
                    VerticalScrollBarVisibility.RemoveValueChanged(scroll, VerticalScrollBarIsChanged);
                    HorizontalScrollBarVisibility.RemoveValueChanged(scroll, HorizontalScrollBarIsChanged);

                    if (m_oRectangleSelection != null)
                        m_oRectangleSelection = null;

                    if (rotateCursor != null)
                        rotateCursor = null;

                    // The compound-undo begin and end handlers are keyed by the document's full
                    // name, so this runs before _document is cleared below.
                    WPFHelpers.Utils.Events.UnregisterGViewBeginCompoundDoHandlerEvent(GViewSelectedItems_BeginPropertiesChangedEvent1, Document.FullName, true);
                    WPFHelpers.Utils.Events.UnregisterGViewEndCompoundDoHandlerEvent(GViewSelectedItems_EndPropertiesChangedEvent1, Document.FullName, true);           

                    if (m_oRotateTransform != null)
                        m_oRotateTransform = null;

                    m_oOutsideSelectedObject = null;
                    m_oGOCreateTool = null;

                    // Static events keep a subscriber reachable for as long as its handler stays
                    // attached. Removing these lets the view be collected after it is closed.
                    Kernel.Helpers.LanguageHelper.UnRegisterUpdateGraphicsOpened(LanguageHelper_UpdateGraphicsOpenedEvent);
                    Graphics.Objects.Thumbs.RotateThumb.AdjustPanelEvent -= AdjustPanel;
                    m_oViewElement = null;

                    // The preview key handler is removed from the GView1 element.
                    if (GView1 != null)
                        GView1.PreviewKeyDown -= GView_PreviewKeyDown;

                    _lastReferencedObject = null;

                    // _document is cleared last because earlier steps read it.
                    _document = null;
                }
                // The flag is set whether or not disposing was true, which turns later calls into
                // no-ops.
                disposed = true;
            }
        }
    }
}
