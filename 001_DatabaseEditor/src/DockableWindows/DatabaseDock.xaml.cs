/*
 * A dockable panel that hosts one DBView for a database document and forwards editing, undo and
 * redo, highlighting and menu commands to it. CreateView must be called first: it builds the view,
 * places it in gridDatabase and subscribes to the view's Loaded and property-selection events, and
 * most other members use the view without a null check. The view's Loaded is re-raised through
 * this dock's own Loaded event, save commands raise Saved after the view handles them, and
 * property selection raises Selected and the static GotFocusEvent. Dispose unhooks those handlers,
 * disposes the view and clears the reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using Kernel.Messages;
using Editors;
using System.Windows.Interop;
using Kernel;
using System.Threading;

namespace DatabaseEditor.DockableWindows
{
    /// <summary>
    /// Interaction logic for DatabaseDock.xaml
    /// </summary>
    ///
    //=====================================================================================
    public partial class DatabaseDock : DockableContent, IView, ISelectable, ITagsGridDock
    {
        //=================================================================================
        // Class Data
        //=================================================================================
        #region Members
        //-----------------------------------------------------------------------------

        // View
        DBView m_oDBView = null;

        // Events
        public static event GotFocusHandler GotFocusEvent;
        /// <summary>
        /// Raised by OnSelected with the document's property container as sender and null event
        /// args.
        /// </summary>
        public event MouseButtonEventHandler Selected;
        /// <summary>
        /// Backing delegates for the custom Loaded and Saved events below, which update them with
        /// compare-and-swap loops.
        /// </summary>
        event EventHandler m_ContentLoaded;
        event EventHandler m_Saved;

        // Flag
        bool m_bDisposed = false;

        #endregion

        //=================================================================================
        // Constructor
        //=================================================================================
        #region Properties
        //-----------------------------------------------------------------------------
        //=================================================================================
        public DatabaseDock()
        {
            // Only loads the XAML, which creates gridDatabase; no view exists until CreateView
            // runs.
            InitializeComponent();
        }
        
        //=================================================================================
        // IView
        //=================================================================================

        //---------------------------------------------------------------------------------
        public IView CreateView(DBDocument oDocument)
        {
            // Create the view
            m_oDBView = new DBView(oDocument);

            // Add the view to the canvas
            gridDatabase.Children.Add(m_oDBView);

            // Tell me when the view is loaded
            m_oDBView.Loaded += new System.Windows.RoutedEventHandler(OnViewLoaded);
            // A property-selection request from the view ends in OnSelected, raising Selected and
            // GotFocusEvent.
            m_oDBView.SelectDocPropertiesEvent += new DBView.SelectDocPropertiesHandler(m_oDBView_SelectDocPropertiesEvent);

            // Returns the dock itself rather than the view, so callers go through this wrapper for
            // every IView call.
            return this;
        }

        //---------------------------------------------------------------------------------
        public void UpdateView()
        {
            // Requires CreateView to have run, since m_oDBView is used directly.
            m_oDBView.UpdateConnectionItems();
        }
   
        //=================================================================================
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            // Re-raises with the dock as sender, so subscribers to this dock's Loaded see the
            // dock, not the inner view.
            OnLoaded(this, e);
        }

        //=================================================================================
        public System.Windows.FrameworkElement Container
        {
            get { return m_oDBView.Container; }
        }

        //---------------------------------------------------------------------------------
        public void UpdateData()
        {
            // All UpdateData does here is move keyboard focus onto the view.
            Keyboard.Focus(m_oDBView);
        }

        //---------------------------------------------------------------------------------
        public void MenuCommand(string cmd)
        {
            // Exact, case-sensitive comparison; any other string goes straight to the view without
            // raising Saved.
            if (cmd == "Save" || cmd == "SaveAs")
            {
                // Refresh any data before we save the file
                UpdateData();

                m_oDBView.MenuCommand(cmd);

                // Raised once the view's handling returns, for both Save and SaveAs.
                OnSaved();
            }
            else
                m_oDBView.MenuCommand(cmd);
        }

        //---------------------------------------------------------------------------------
        public int UndoCount { get => m_oDBView.UndoCount; }

        //---------------------------------------------------------------------------------
        public int RedoCount { get => m_oDBView.RedoCount; }

        //---------------------------------------------------------------------------------
        public IDocument Document
        {
            get
            {
                // Only the getter guards against a missing view, returning null before CreateView
                // or after Dispose.
                if (m_oDBView != null)
                    return m_oDBView.Document;
                else
                    return null;
            }
            set
            {
                // Unlike the getter, this needs a live view.
                m_oDBView.Document = value;
            }
        }

        //---------------------------------------------------------------------------------
        public void RenameOpenedTagsGrid()
        {
            m_oDBView.RenameOpenedTagsGrid();
        }

        //---------------------------------------------------------------------------------
        public new void Undo()
        {
            m_oDBView.Undo();
        }

        //---------------------------------------------------------------------------------
        public new void Redo()
        {
            m_oDBView.Redo();
        }

        //---------------------------------------------------------------------------------
        public void Highlight(EditorReference reference)
        {
            // Focus is placed on the view within this dock's focus scope before the view
            // highlights the reference.
            FocusManager.SetFocusedElement(this, m_oDBView);

            m_oDBView.Highlight(reference);
        }

        //---------------------------------------------------------------------------------
        public new event EventHandler Loaded
        {
            add
            {
                // Lock-free add: each pass rereads the field and combines the handler, and
                // CompareExchange stores the result only if the field still holds what was read.
                // If another thread added a handler in between, the exchange returns a different
                // delegate and the loop retries with that one included, so neither addition is
                // lost.
                EventHandler handler = m_ContentLoaded;
                EventHandler newHandler;

                do
                {
                    handler = m_ContentLoaded;
                    newHandler = handler + value;
                }
                while (Interlocked.CompareExchange<EventHandler>(ref m_ContentLoaded, newHandler, handler) != handler);
            }
            remove
            {
                EventHandler handler = m_ContentLoaded;
                EventHandler newHandler;

                do
                {
                    handler = m_ContentLoaded;
                    // Delegate subtraction removes the last occurrence of value; if value is not
                    // subscribed the delegate is unchanged, and removing the only handler leaves
                    // null.
                    newHandler = handler - value;
                } while (Interlocked.CompareExchange<EventHandler>(ref m_ContentLoaded, newHandler, handler) != handler);
            }
        }

        //---------------------------------------------------------------------------------
        public void OnLoaded(object sender, EventArgs e)
        {
            // With no subscriber the field is null and nothing is raised.
            if (m_ContentLoaded != null)
                m_ContentLoaded(sender, e);
        }

        //-------------------------------------------------------------------------------------------
        public EditorReference LateHighlight
        {
            // Passes straight through to the view.
            get { return m_oDBView.LateHighlight; }
            set
            {
                m_oDBView.LateHighlight = value;
            }
        }

        //---------------------------------------------------------------------------------
        public event EventHandler Saved
        {
            // Same compare-and-swap scheme as Loaded, applied to m_Saved.
            add
            {
                EventHandler handler = m_Saved;
                EventHandler newHandler;

                do
                {
                    handler = m_Saved;
                    newHandler = handler + value;
                }
                while (Interlocked.CompareExchange<EventHandler>(ref m_Saved, newHandler, handler) != handler);
            }
            remove
            {
                EventHandler handler = m_Saved;
                EventHandler newHandler;

                do
                {
                    handler = m_Saved;
                    newHandler = handler - value;
                }
                while (Interlocked.CompareExchange<EventHandler>(ref m_Saved, newHandler, handler) != handler);
            }
        }

        //-------------------------------------------------------------------------------------------
        public void OnSelected()
        {
            // With no Selected subscriber the method returns early, so GotFocusEvent is not raised
            // either.
            if (Selected == null)
                return;

            Selected(getPropertyForDoc(), null);

            // Static event shared by every DatabaseDock instance, carrying the view that got
            // focus.
            if (GotFocusEvent != null)
                GotFocusEvent(m_oDBView);
        }
        //---------------------------------------------------------------------------------
        public void OnSelected(BoolEventArgs e)
        {
            // The argument is ignored; this overload only exists to call the parameterless one.
            OnSelected();
        }

        //---------------------------------------------------------------------------------
        public void OnSaved()
        {
            // Sender is the dock, not the view.
            if (m_Saved != null)
                m_Saved(this, new EventArgs());
        }
 
        //---------------------------------------------------------------------------------
        public Editors.IPropertyContainer getPropertyForDoc()
        {
            return m_oDBView.getPropertyForDoc();
        }
        /// <summary>
        /// Handler attached in CreateView and detached in Dispose.
        /// </summary>
        public void m_oDBView_SelectDocPropertiesEvent()
        {
            OnSelected();
        }

        #endregion

        //=================================================================================
        // Dispose
        //=================================================================================
        #region Dispose

        //---------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Makes repeated calls no-ops once disposal has completed.
            if (m_bDisposed)
                return;

            // On the managed path the parameterless override runs first, unhooking and releasing
            // the view before the base class disposes.
            if (disposing)
            {
                // Free managed
                Dispose();
            }

            // Free unmanaged
            base.Dispose(disposing);

            // Flag dispose has taken place
            m_bDisposed = true;
        }

        //---------------------------------------------------------------------------------
        public override void Dispose()
        {
            // The null check lets Dispose run again, or before CreateView, without touching a
            // view.
            if (m_oDBView != null)
            {
                // A freshly created delegate still detaches the original handler, because delegate
                // equality compares target and method.
                m_oDBView.Loaded -= new System.Windows.RoutedEventHandler(OnViewLoaded);
                m_oDBView.SelectDocPropertiesEvent -= new DBView.SelectDocPropertiesHandler(m_oDBView_SelectDocPropertiesEvent);
                m_oDBView.Dispose();
                // Clearing the reference makes the Document getter return null from now on.
                m_oDBView = null;
            }
            base.Dispose(true);
        }
        #endregion
    }
}
