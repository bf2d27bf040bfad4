using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using Graphics.Controls;
using Graphics.DockableWindows;
using Graphics.Objects;
using Graphics.Objects.Properties;
using ICSharpCode.AvalonEdit.Editing;

namespace Graphics
{
    public partial class GView : Grid, Editors.IView
    {
        #region Events
#if false // repeat of GView.6.2.xaml.cs
        private void topCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton != MouseButton.Middle)
                    return;

                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    // Ends the pan when one is already running, or when neither scrollbar is
                    // visible and there is nothing to scroll. Otherwise a middle press starts a
                    // pan. Middle releases are ignored here.
                    if (m_bPanning ||
                        (scroll.ComputedHorizontalScrollBarVisibility != Visibility.Visible &&
                         scroll.ComputedVerticalScrollBarVisibility != Visibility.Visible))
                    {
                        EndPan();
                        e.Handled = true;
                    }
                    else
                    {
                        panModeMouse = true;
                        PanInitialSettings(e.GetPosition(topCanvas), e.GetPosition(scroll));
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any failure finalizes the create tool and refreshes the ribbon.
                SelectControl_Finalize();
            }
        }
#endif
        public bool ChangeFocusToCombobox
        {
            get => changeFocusToCB;
            set => changeFocusToCB = value;
        }
        private void topCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                m_oOutsideSelectedObject = null;  //clear the outside selected object when we click at the view

                startmovepoint = e.GetPosition(topCanvas);

                // Pan a scrollable canvas:
                if (m_bPanning)
                {
                    EndPan();

                    e.Handled = true;
                    return;
                }

                // Pre-pan starts a pan only when a scrollbar is visible. Otherwise the click falls
                // through to selection.
                if (m_bPrePan && (scroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible ||
                    scroll.ComputedVerticalScrollBarVisibility == Visibility.Visible))
                {
                    PanInitialSettings(e.GetPosition(topCanvas), e.GetPosition(scroll));
                    e.Handled = true;
                    return;
                }

                // A handler that returns true consumes the click.
                if (logicObjectsErrorHandler != null && logicObjectsErrorHandler())
                {
                    e.Handled = true;
                    return;
                }

                Point p = Mouse.GetPosition(sender as IInputElement);

                Create_object(e);
                _clickedMarker = -1;

                FrameworkElement fe = HitTest(p);

                var document = Parent as GraphicsDock;

                // The view sits either directly in a GraphicsDock or in a Grid inside one.
                if (Parent is Grid)
                {
                    document = (Parent as Grid).Parent as GraphicsDock;
                }

                var manContent = document as ManagedContent;
                if (manContent != null)
                {
                    manContent.Activate();

                    if (manContent.Manager.ActiveContent != manContent)
                        manContent.Manager.SelectDocument(manContent);
                }

                Focus();

                FrameworkDownUp = fe;
                DownHitPoint = p;

                IGraphicObject obj = GraphicObjectFromFrameworkElement(fe);

                // Drag a rectangle to select all items inside it
                if (!m_oGOCreateTool.IsCreatingAnObject() &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                {
                    drawSelectionRect(p);
                }

                // New selection or moving
                if (obj != null && !(obj is GViewElement))
                {
                    // The flag is suppressed only during MakeSelection and is always true
                    // afterwards, whatever it was before.
                    ChangeFocusToCombobox = false;
                    MakeSelection(obj);
                    ChangeFocusToCombobox = true;

                    m_bMoving = true;
                    DynamicCanvas.CanShrink = false;
                    DynamicCanvas.IsMoving = true;

                    // Takes focus away from a script text area so later keys do not go to it.
                    if (Keyboard.FocusedElement is TextArea)
                    {
                        Keyboard.Focus(scroll);
                    }

                    if (e.ClickCount == 2)
                    {
                        // For these selection types no script editor opens. The return also skips
                        // the size snapshot, the capture and setting Handled.
                        if (ScriptView.CurrentSelection is AbstractGObjectWithoutAction ||
                            ScriptView.CurrentSelection is AbstractObjectWithItems)
                            return;

                        ShowScript();
                    }
                }

                // Rebuilt on every click. Entries follow the order of m_oSelectedObjects, so index
                // i of both lists belongs to the same object.
                m_oOriginalSize.Clear();
                m_oOriginalLocation.Clear();

                // With several objects selected, sizing is switched off. With exactly one,
                // m_bSizing keeps its current value.
                if (m_oSelectedObjects.Count > 1)
                {
                    _mouseInitialPoint = new Dictionary<IGraphicObject, Point>();
                    m_bSizing = false;

                    foreach (var selectedObject in m_oSelectedObjects)
                    {
                        /*for each selected object store it's staring point for resizing process*/
                        m_oOriginalSize.Add(selectedObject.Size.Clone() as GSize);
                        m_oOriginalLocation.Add(selectedObject.Location.Clone() as GLocation);
                        // The point is relative to each object's own component, giving each
                        // object's grab offset.
                        _mouseInitialPoint.Add(selectedObject, Mouse.GetPosition(selectedObject.Component));
                    }
                }
                else if (m_oSelectedObjects.Count == 1)
                {
                    _mouseInitialPoint = new Dictionary<IGraphicObject, Point>();

                    m_oOriginalSize.Add(m_oSelectedObjects[0].Size.Clone() as GSize);
                    m_oOriginalLocation.Add(m_oSelectedObjects[0].Location.Clone() as GLocation);
                    _mouseInitialPoint.Add(m_oSelectedObjects[0], Mouse.GetPosition(m_oSelectedObjects[0].Component));
                }

                if (m_bSizing || m_bMoving || m_bPanning || m_bRotating)
                {
                    // The flag is true only while CaptureMouse runs, so code reached during the
                    // call can tell that this handler took the capture.
                    m_bMouseCapturing = true;
                    topCanvas.CaptureMouse();
                    m_bMouseCapturing = false;
                }

                e.Handled = true;
            }
            catch (Exception)
            {
                SelectControl_Finalize();
            }
            
        }
        public void SelectControl_Finalize()
        {
            if (activeRibbon != null)
                activeRibbon();

            m_oGOCreateTool.Finalize(false, null);
        }



        #endregion
    }
}
