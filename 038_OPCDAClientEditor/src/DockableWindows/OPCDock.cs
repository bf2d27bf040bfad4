/*
 * Hosts one OPCDAView inside a dockable pane and passes most IView calls (undo and redo, menu
 * commands, highlighting, the document) on to it. CreateView builds the view, adds it to gridOPCDA
 * and hooks its events: the view's WPF Loaded is re-raised as this dock's Loaded, and its
 * SelectDocPropertiesEvent goes to OnSelected, which raises Selected and then the static
 * GotFocusEvent. Save and SaveAs first move keyboard focus to the view, then pass the command on,
 * then raise Saved. Dispose unhooks those handlers, disposes the view and clears the field.
 */
using AvalonDock;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Kernel.Messages;
using Editors;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OPCDAClientEditor.DockableWindows
{
    /// <summary>
    /// Interaction logic for OPCDADock.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1038")]
    public partial class OPCDock : DockableContent, IView, ISelectable, IDisposable,
            ITagsGridDock
    {
        /// <summary>
        /// Static, so there is one subscriber list shared by every OPCDock; handlers receive the
        /// view of whichever dock raised it.
        /// </summary>
        public delegate void GotFocusHandler(OPCDAView oView);
        public static event GotFocusHandler GotFocusEvent;

        /// <summary>
        /// Null until CreateView and again after Dispose; Container, UndoCount, RedoCount, Undo,
        /// Redo, Highlight, MenuCommand and getPropertyForDoc dereference it without a check and
        /// throw NullReferenceException in those states.
        /// </summary>
        private OPCDAView m_oOPCDAView;
        /// <summary>
        /// Backing delegate for the Selected event, only changed through the compare-and-swap loops
        /// in its accessors.
        /// </summary>
        MouseButtonEventHandler m_oSelected;
        /// <summary>
        /// Only stored and returned by LateHighlight; no other member here reads it.
        /// </summary>
        EditorReference m_lastestEditorRef;

        private event EventHandler m_oLoadedEvent;
        private event EventHandler m_oSavedEvent;

        /// <summary>
        /// Makes Dispose(bool) do its work once; later calls return at once.
        /// </summary>
        private bool _isDisposed = false;

        // Constructor for XAML
        public OPCDock()
            : base()
        {
            // The InitializeComponent() call is required for XAML-defined
            // objects. It does all the wiring-up of various events and
            // property sets that were defined in XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Returns this dock rather than the new view, so callers talk to the view only through the
        /// forwarding members below; a second call would overwrite the field while the first view
        /// stays in the grid.
        /// </summary>
        public IView CreateView(OPCDADocument oDocument)
        {
            m_oOPCDAView = new OPCDAView(oDocument);

            gridOPCDA.Children.Add(m_oOPCDAView);
            m_oOPCDAView.SelectDocPropertiesEvent +=
                new OPCDAView.SelectDocPropertiesHandler(m_oOPCDAView_SelectDocPropertiesEvent);
            m_oOPCDAView.Loaded +=
                new RoutedEventHandler(this.OnViewLoaded);
            return this;
        }

        /// <summary>
        /// Re-raises with the dock as sender, so Loaded subscribers never see the inner view.
        /// </summary>
        void OnViewLoaded(object e, RoutedEventArgs o)
        {
            this.OnLoaded(this, o);
        }

        public System.Windows.FrameworkElement Container
        {
            get
            {
                return m_oOPCDAView.Container;
            }
        }

        /// <summary>
        /// Moves keyboard focus to the view and transfers no data; before CreateView it does
        /// nothing.
        /// </summary>
        public void UpdateData()
        {
            if (m_oOPCDAView == null)
                return;
            System.Windows.Input.Keyboard.Focus(m_oOPCDAView);
        }

        public void MenuCommand(string cmd)
        {
            // Exact, case-sensitive match: "save" falls through to the plain forwarding path and
            // raises no Saved.
            if (cmd == "Save" ||
                cmd == "SaveAs")
            {
                UpdateData();
                m_oOPCDAView.MenuCommand(cmd);
                // Raised after the view's MenuCommand returns, as no result of it is checked here.
                OnSaved();
                return;
            }
            // Every other command is forwarded with no focus change and no event.
            m_oOPCDAView.MenuCommand(cmd);
        }


        #region IView Members

        public int UndoCount
        {
            get
            {
                return m_oOPCDAView.UndoCount;
            }
        }

        public int RedoCount
        {
            get
            {
                return m_oOPCDAView.RedoCount;
            }
        }

        public IDocument Document
        {
            get
            {
                // Only the getter tolerates a missing view; the setter below throws before
                // CreateView.
                if (m_oOPCDAView == null)
                    return null;
                else
                    return m_oOPCDAView.Document;
            }
            set
            {
                m_oOPCDAView.Document = value;
            }
        }

        public event MouseButtonEventHandler Selected
        {
            add
            {
                // Lock-free add: read the current list, build the combined one, and swap it in
                // only if the field still holds what was read; if another thread changed it
                // meanwhile, CompareExchange returns that newer value, the test fails and the loop
                // retries with it. For example, if A is added while B is also being added, one
                // swap fails and is retried on top of the other, so both handlers remain.
                MouseButtonEventHandler oDelegate;
                MouseButtonEventHandler oPrevious;
                do
                {
                    oDelegate = m_oSelected;
                    MouseButtonEventHandler oDelegate2 =
                        (MouseButtonEventHandler)Delegate.Combine(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oSelected,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
                return;
            }
            remove
            {
                MouseButtonEventHandler oDelegate;
                MouseButtonEventHandler oPrevious;
                do
                {
                    // Same retry loop as add, but with Delegate.Remove; removing a handler that
                    // was never added leaves the list unchanged.
                    oDelegate = m_oSelected;
                    MouseButtonEventHandler oDelegate2 =
                        (MouseButtonEventHandler)Delegate.Remove(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oSelected,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
                return;
            }
        }

        #region ITagsGridDock Members

        public void RenameOpenedTagsGrid()
        {
            if (m_oOPCDAView == null)
                return;
            m_oOPCDAView.RenameOpenedTagsGrid();
        }

        #endregion


        public void Undo()
        {
            m_oOPCDAView.Undo();
        }

        public void Redo()
        {
            m_oOPCDAView.Redo();
        }

        public EditorReference LateHighlight
        {
            get
            {
                return m_lastestEditorRef;
            }
            set
            {
                m_lastestEditorRef = value;
            }
        }
        public void Highlight(EditorReference reference)
        {
            // Keyboard focus and the pane's logical focus are both set to the view before it
            // highlights the reference.
            Keyboard.Focus(m_oOPCDAView);
            FocusManager.SetFocusedElement(this, m_oOPCDAView);

            m_oOPCDAView.Highlight(reference);
        }

        #endregion

        #region IView Members

        public event EventHandler Loaded
        {
            add
            {
                // Same compare-and-swap loop as Selected, on the Loaded list.
                EventHandler oDelegate;
                EventHandler oPrevious;
                do
                {
                    oDelegate = m_oLoadedEvent;
                    EventHandler oDelegate2 =
                        (EventHandler)Delegate.Combine(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oLoadedEvent,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
            }
            remove
            {
                EventHandler oDelegate;
                EventHandler oPrevious;
                do
                {
                    oDelegate = m_oLoadedEvent;
                    EventHandler oDelegate2 =
                        (EventHandler)Delegate.Remove(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oLoadedEvent,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
                return;
            }
        }

        /// <summary>
        /// Public, so it can also be raised directly; it is reached from the view through
        /// OnViewLoaded.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            if (m_oLoadedEvent != null)
                m_oLoadedEvent(sender, e);
        }

        public event EventHandler Saved
        {
            add
            {
                // Same compare-and-swap loop, on the Saved list.
                EventHandler oDelegate;
                EventHandler oPrevious;
                do
                {
                    oDelegate = m_oSavedEvent;
                    EventHandler oDelegate2 =
                        (EventHandler)Delegate.Combine(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oSavedEvent,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
            }
            remove
            {
                EventHandler oDelegate;
                EventHandler oPrevious;
                do
                {
                    oDelegate = m_oSavedEvent;
                    EventHandler oDelegate2 =
                        (EventHandler)Delegate.Remove(oDelegate, value);
                    oPrevious =
                        System.Threading.Interlocked.CompareExchange(ref m_oSavedEvent,
                                                                     oDelegate2,
                                                                     oDelegate);
                }
                while (oPrevious != oDelegate);
                return;
            }
        }

        public void OnSelected()
        {
            // GotFocusEvent is nested under this check, so with no Selected subscriber neither
            // event fires.
            if (m_oSelected != null)
            {
                // The sender passed is the view's property container, not the dock, and the event
                // args are null.
                m_oSelected(getPropertyForDoc(), null);
                if (GotFocusEvent != null)
                    GotFocusEvent(m_oOPCDAView);
            }
        }

        public void OnSelected(BoolEventArgs e)
        {
            // The argument is ignored.
            OnSelected();
        }

        public void OnSaved()
        {
            // Sender is the dock, with fresh empty EventArgs.
            if (m_oSavedEvent != null)
                m_oSavedEvent(this, new EventArgs());
        }

        #endregion

        #region IView Members


        public IPropertyContainer getPropertyForDoc()
        {
            return m_oOPCDAView.getPropertyForDoc();
        }

        #endregion

        /// <summary>
        /// Wired to the view in CreateView and unhooked in Dispose.
        /// </summary>
        public void m_oOPCDAView_SelectDocPropertiesEvent()
        {
            OnSelected();
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            // Set before any release work, so a re-entrant call through Dispose() cannot run this
            // body again.
            _isDisposed = true;

            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }
            // On the disposing path the public Dispose releases the view first, then the base
            // class is disposed.
            Dispose();
            base.Dispose(disposing);
        }


        public override void Dispose()
        {
            if (m_oOPCDAView != null)
            {
                // Removal works with fresh delegate instances because delegates compare equal when
                // target and method match.
                m_oOPCDAView.SelectDocPropertiesEvent -=
                    new OPCDAView.SelectDocPropertiesHandler(m_oOPCDAView_SelectDocPropertiesEvent);
                m_oOPCDAView.Loaded -=
                    new RoutedEventHandler(this.OnViewLoaded);
                m_oOPCDAView.Dispose();
                // Cleared so a repeated call skips this block; this method does not consult
                // _isDisposed.
                m_oOPCDAView = null;
            }
            base.Dispose(true);
        }

        #endregion
    }
}
