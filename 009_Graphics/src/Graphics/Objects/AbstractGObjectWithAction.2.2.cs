/*
 * Connects a graphics object's WPF component to its mouse handler methods when the object
 * subscribes to an engine, and disconnects them when it unsubscribes. For a Grid or UniformGrid
 * component, unless the object is a GBitmap, the handlers go on each child element instead of on
 * the panel. LoadContainer and CleanContainer set or clear each mouse logic object's Container
 * back-reference before calling the base class.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Threading;
using Kernel.Engine;
using System.Windows.Input;

namespace Graphics.Objects;

public abstract partial class AbstractGObjectWithAction : AbstractGObject
{
    /// <summary>
    /// Stores the engine before calling the base class. With activate true it creates new delegates
    /// and attaches them with handledEventsToo set to true, so they still fire when a child control
    /// has already marked the event handled. With activate false it removes the stored delegates.
    /// </summary>
    public override void Subscribe(IEngine e, bool activate)
    {
        _engine = e;
        base.Subscribe(e, activate);
        if (activate)
        {
            // The delegates are kept in fields because RemoveHandler only detaches the same
            // delegate instances that were added. A newly built delegate would not match.
            _downHandler = new MouseButtonEventHandler(this.MouseDownHandler);
            _upHandler = new MouseButtonEventHandler(this.MouseUpHandler);
            _rightDownHandler = new MouseButtonEventHandler(this.MouseRightDownHandler);
            _rightUpHandler = new MouseButtonEventHandler(this.MouseRightUpHandler);
            _doubleClickHandler = new MouseButtonEventHandler(this.MouseDoubleClickHandler);
            // Only children present in the panel at this moment receive handlers. The removal
            // branch below walks whatever children the panel has when it runs.
            if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
            {
                if (this._component is Panel panel)
                {
                    foreach (UIElement uielement in panel.Children)
                    {
                        uielement.AddHandler(UIElement.MouseLeftButtonDownEvent, _downHandler, true);
                        uielement.AddHandler(UIElement.MouseLeftButtonUpEvent, _upHandler, true);
                        uielement.AddHandler(UIElement.MouseRightButtonDownEvent, _rightDownHandler, true);
                        uielement.AddHandler(UIElement.MouseRightButtonUpEvent, _rightUpHandler, true);
                        // The generic MouseDownEvent is raised for every button press, so this
                        // handler receives all presses, not just double clicks.
                        uielement.AddHandler(UIElement.MouseDownEvent, _doubleClickHandler, true);
                    }
                }
            }
            else
            {
                _component.AddHandler(UIElement.MouseLeftButtonDownEvent, _downHandler, true);
                _component.AddHandler(UIElement.MouseLeftButtonUpEvent, _upHandler, true);
                _component.AddHandler(UIElement.MouseRightButtonDownEvent, _rightDownHandler, true);
                _component.AddHandler(UIElement.MouseRightButtonUpEvent, _rightUpHandler, true);
                _component.AddHandler(UIElement.MouseDownEvent, _doubleClickHandler, true);
            }
        }
        else
        {
            // Each handler field is checked separately, so deactivating before any activation
            // removes nothing. The panel-or-component test repeats the one used when attaching, so
            // removal targets the same kind of element.
            if (_downHandler is not null)
            {
                if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
                {
                    if (this._component is Panel panel)
                        foreach (UIElement c in panel.Children)
                            c.RemoveHandler(UIElement.MouseLeftButtonDownEvent, _downHandler);
                }
                else
                    _component.RemoveHandler(UIElement.MouseLeftButtonDownEvent, _downHandler);
            }

            // Same removal pattern as above, applied to the left button up handler.
            if (_upHandler is not null)
            {
                if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
                {
                    if (this._component is Panel panel)
                        foreach (UIElement c in panel.Children)
                            c.RemoveHandler(UIElement.MouseLeftButtonUpEvent, _upHandler);
                }
                else
                    _component.RemoveHandler(UIElement.MouseLeftButtonUpEvent, _upHandler);
            }

            if (_rightDownHandler is not null)
            {
                if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
                {
                    if (this._component is Panel panel)
                        foreach (UIElement c in panel.Children)
                            c.RemoveHandler(UIElement.MouseRightButtonDownEvent, _rightDownHandler);
                }
                else
                    _component.RemoveHandler(UIElement.MouseRightButtonDownEvent, _rightDownHandler);
            }

            if (_rightUpHandler is not null)
            {
                if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
                {
                    if (this._component is Panel panel)
                        foreach (UIElement c in panel.Children)
                            c.RemoveHandler(UIElement.MouseRightButtonUpEvent, _rightUpHandler);
                }
                else
                    _component.RemoveHandler(UIElement.MouseRightButtonUpEvent, _rightUpHandler);
            }

            // This handler was attached to MouseDownEvent, so it must be detached from that event,
            // not from a left button event.
            if (_doubleClickHandler is not null)
            {
                if (this is not GBitmap && (this._component is Grid || this._component is UniformGrid))
                {
                    if (this._component is Panel panel)
                        foreach (UIElement c in panel.Children)
                            c.RemoveHandler(UIElement.MouseDownEvent, _doubleClickHandler);
                }
                else
                    _component.RemoveHandler(UIElement.MouseDownEvent, _doubleClickHandler);
            }
        }
    }

    protected override void LoadComponentData()
    {
        // When CheckViability fails, this returns before both the hotkey setup and base loading.
        if (!CheckViability())
            return;
        // The display key joins the name text and the parent document name with an underscore. For
        // example, "Button1" in document "Main" gives "Button1_Main", and with no parent document
        // it gives "Button1_".
        HotKey?.InitializeDisplays(Name.Text + "_" + (ParentDocument is not null ? ParentDocument.Name : ""));
        base.LoadComponentData();
    }

    public override void LoadContainer()
    {
        // On the thread named SaveHTMLThread this returns early, which also skips
        // base.LoadContainer.
        if (Thread.CurrentThread.Name == "SaveHTMLThread") { return; }
        // Each mouse logic object that is present gets this object as its Container.
        if (MouseDoubleClickLogic != null) MouseDoubleClickLogic.Container = this;
        if (MouseDownLogic != null) MouseDownLogic.Container = this;
        if (MouseRightDownLogic != null) MouseRightDownLogic.Container = this;
        if (MouseRightUpLogic != null) MouseRightUpLogic.Container = this;
        if (MouseWhileLogic != null) MouseWhileLogic.Container = this;
        if (MouseUpLogic != null) MouseUpLogic.Container = this;
        base.LoadContainer();
    }

    public override void CleanContainer()
    {
        // Mirrors LoadContainer by clearing each present logic's Container, but without the
        // thread-name check.
        if (MouseDoubleClickLogic != null) MouseDoubleClickLogic.Container = null;
        if (MouseDownLogic != null) MouseDownLogic.Container = null;
        if (MouseRightDownLogic != null) MouseRightDownLogic.Container = null;
        if (MouseRightUpLogic != null) MouseRightUpLogic.Container = null;
        if (MouseWhileLogic != null) MouseWhileLogic.Container = null;
        if (MouseUpLogic != null) MouseUpLogic.Container = null;
        base.CleanContainer();
    }
}
