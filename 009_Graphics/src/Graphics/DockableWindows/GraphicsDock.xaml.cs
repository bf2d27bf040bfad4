/*
 * GraphicsDock is a dockable pane that hosts a single GView, which CreateView builds for a
 * GDocument and places in gridGraphics. The dock forwards the view's Selected, Loaded and
 * SelectDocProperties notifications outward as its own events, and it passes editing, undo and
 * menu commands down to the view. Most members fall back to false, 0, null or no action while no
 * view exists, that is, before CreateView or after Dispose. MenuCommand, UpdateData, the Document
 * setter and the getPropertyFor methods dereference the view directly, so CreateView must run
 * before them. Dispose detaches the dock's handlers from the view before disposing it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel;
using Kernel.Messages;
using System.Threading;
using System.Windows.Threading;
using Editors;
using AvalonDock;

namespace Graphics.DockableWindows
{
	/// <summary>
	/// Interaction logic for GraphicsDock.xaml
	/// </summary>
	public partial class GraphicsDock : DockableContent, IView, ISelectable, IDisposable
	{
		private Graphics.GView m_oGView;
		/// <summary>
		/// Static, so it is shared by every GraphicsDock; the "Save" menu command sets it to true
		/// and nothing in this class resets it.
		/// </summary>
		public static bool EnabledSave = false;
		/// <summary>
		/// Chooses which property container OnSelected() reports when at most one object is
		/// selected: the user-object properties when true, the document properties when false.
		/// </summary>
		private bool m_IsUserObject;
		/// <summary>
		/// Set at the end of Dispose(bool) so that later calls to that method return immediately.
		/// </summary>
		private bool m_disposed;
		#region public members
		public delegate void GotFocusHandler(object sender);
		#endregion

		#region Events
		#region Selected
		private MouseButtonEventHandler m_selectedHandler;
		public event MouseButtonEventHandler Selected
		{
			add
			{
				// Lock-free add: read the field, combine, then swap only if the field still holds
				// what was read; if another thread changed it in between, CompareExchange returns
				// the newer value and the loop retries with it, so no concurrent subscription is
				// lost.
				MouseButtonEventHandler selectedHandlerTemp, oldValue, newValue;
				selectedHandlerTemp = m_selectedHandler;
				do
				{
					oldValue = selectedHandlerTemp;
					// Combining with a null oldValue yields value itself, so the first subscriber
					// needs no special case.
					newValue = (MouseButtonEventHandler)System.Delegate.Combine(oldValue, value);
					selectedHandlerTemp = System.Threading.Interlocked.CompareExchange(ref m_selectedHandler, newValue, oldValue);
				} while (selectedHandlerTemp != oldValue);
			}
			remove
			{
				MouseButtonEventHandler selectedHandlerTemp, oldValue, newValue;
				selectedHandlerTemp = m_selectedHandler;
				do
				{
					oldValue = selectedHandlerTemp;
					// Removing the last handler yields null, which is what the raise sites test to
					// detect that there are no subscribers.
					newValue = (MouseButtonEventHandler)System.Delegate.Remove(oldValue, value);
					selectedHandlerTemp = System.Threading.Interlocked.CompareExchange(ref m_selectedHandler, newValue, oldValue);
				} while (selectedHandlerTemp != oldValue);
			}
		}
		#endregion
		#region Loaded
		private EventHandler m_LoadedHandler;
		/// <summary>
		/// Uses the same compare-exchange accessors as Selected; OnLoaded raises this event.
		/// </summary>
		public event EventHandler Loaded
		{
			add
			{
				EventHandler loadedHandlerTemp, oldValue, newValue;
				loadedHandlerTemp = m_LoadedHandler;
				do
				{
					oldValue = loadedHandlerTemp;
					newValue = (EventHandler)System.Delegate.Combine(oldValue, value);
					loadedHandlerTemp = System.Threading.Interlocked.CompareExchange(ref m_LoadedHandler, newValue, oldValue);
				} while (loadedHandlerTemp != oldValue);
			}
			remove
			{
				EventHandler loadedHandlerTemp, oldValue, newValue;
				loadedHandlerTemp = m_LoadedHandler;
				do
				{
					oldValue = loadedHandlerTemp;
					newValue = (EventHandler)System.Delegate.Remove(oldValue, value);
					loadedHandlerTemp = System.Threading.Interlocked.CompareExchange(ref m_LoadedHandler, newValue, oldValue);
				} while (loadedHandlerTemp != oldValue);
			}
		}
		#endregion
		#region Saved
		private EventHandler m_evSavedHandler;
		/// <summary>
		/// Raised on the Save and SaveAs menu commands
		/// </summary>
		public event EventHandler Saved
		{
			// Uses the same compare-exchange accessors as Selected; only MenuCommand raises it,
			// for "Save" and "SaveAs".
			add
			{
				EventHandler savedInstance, oldValue, newValue;
				savedInstance = m_evSavedHandler;
				do
				{
					oldValue = savedInstance;
					newValue = (EventHandler)System.Delegate.Combine(oldValue, value);
					savedInstance = System.Threading.Interlocked.CompareExchange(ref m_evSavedHandler, newValue, oldValue);
				} while (savedInstance != oldValue);
			}
			remove
			{
				EventHandler savedInstance, oldValue, newValue;
				savedInstance = m_evSavedHandler;
				do
				{
					oldValue = savedInstance;
					newValue = (EventHandler)System.Delegate.Remove(oldValue, value);
					savedInstance = System.Threading.Interlocked.CompareExchange(ref m_evSavedHandler, newValue, oldValue);
				} while (savedInstance != oldValue);
			}
		}
		#endregion
		#endregion

        #region Constructors
        public GraphicsDock()
		{
			InitializeComponent();
		}

        /// <summary>
        /// isUserObject is stored before any view exists, and later steers OnSelected() toward the
        /// user-object property set.
        /// </summary>
        public GraphicsDock(bool isUserObject)
        {
            InitializeComponent();
            IsUserObject = isUserObject;
        }
		#endregion
        #region IDisposable Members
        /// <summary>
        /// Unsubscribes the three handlers so the disposed view holds no delegates pointing back at
        /// this dock, then disposes the view and clears the field; after that, members take their
        /// no-view branches.
        /// </summary>
        public override void Dispose()
        {
            if (m_oGView != null)
            {
                // Unsubscribing works with a new delegate instance because delegates compare equal
                // when they have the same target and method.
                m_oGView.Selected -= new MouseButtonEventHandler(m_oGView_Selected);
                m_oGView.Loaded -= new EventHandler(m_oGView_Loaded);
                m_oGView.SelectDocPropertiesEvent -= new Graphics.GView.SelectDocPropertiesHandler(m_oGView_SelectDocPropertiesEvent);
                m_oGView.Dispose();
                m_oGView = null;
            }
            base.Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated disposal through this overload a no-op once the flag is set; when
            // disposing, the view is released through the public Dispose() before base disposal
            // runs.
            if (m_disposed)
                return;

            if (disposing)
            {
                Dispose();
            }
            base.Dispose(disposing);
            m_disposed = true;
        }
		#endregion
		#region IView Members
        public GView gView
        {
            get
            {
                return m_oGView;
            }
        }
		/// <summary>
		/// Create the IView that will be contained by the Dockable
		/// </summary>
		public IView CreateView(GDocument oDocument)
		{
            // Subscribes to the view's events before adding it to the grid, so its first Loaded
            // and selection notifications reach this dock.
            m_oGView = new global::Graphics.GView(oDocument);
            this.m_oGView.SelectDocPropertiesEvent += new global::Graphics.GView.SelectDocPropertiesHandler(this.m_oGView_SelectDocPropertiesEvent);
			this.m_oGView.Selected += new System.Windows.Input.MouseButtonEventHandler(m_oGView_Selected);
			this.m_oGView.Loaded += new System.EventHandler(m_oGView_Loaded);

            this.gridGraphics.Children.Add(this.m_oGView);
			// Returns the dock itself, so callers work with the view through the dock's
			// null-guarded members.
			return this;
		}

        private void m_oGView_Loaded(object sender, EventArgs e)
        {
            // Passes this dock as the sender, so Loaded subscribers see the dock and not the inner
            // view.
            OnLoaded(this, e);
        }

        #region focus

        public void FocusView()
        {
            // Queued at Send priority, the dispatcher's highest, so it runs ahead of other pending
            // work but only after the current call returns; the view is checked inside the lambda
            // because it may have been disposed by then.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send,
            () =>
                {
                    if (this.m_oGView != null)
                    {
                        Keyboard.Focus(this.m_oGView.scroll);
                        this.m_oGView.UpdateScroll();
                    }
                });
        }

        /// <summary>
        /// This is a support method whose purpose is to call the event.
        /// </summary>
        private void m_oGView_Selected(object a, MouseButtonEventArgs b)
        {
            // Forwards the view's sender and arguments unchanged.
            if (m_selectedHandler != null)
                m_selectedHandler(a, b);
        }

        public FrameworkElement Container
        {
            get
            {
                if (this.m_oGView != null)
                {
                    return this.m_oGView.Container;
                }

                return null;
            }
        }
        public void UpdateData()
        {
            Keyboard.Focus(this.m_oGView);
        }
        public void MenuCommand(string cmd)
        {
            // "Save" sets EnabledSave, lets the view save and then raises Saved; "SaveAs" only
            // raises Saved and never reaches the view; any other command, for example "Copy", goes
            // straight to the view.
            switch (cmd)
            {
                case "Save":
                    GraphicsDock.EnabledSave = true;
                    this.m_oGView.MenuCommand(cmd);
                    if (m_evSavedHandler != null)
                    {
                        this.m_evSavedHandler(this, new EventArgs());
                    }
                    break;
                case "SaveAs":
                    if (this.m_evSavedHandler != null)
                    {
                        this.m_evSavedHandler(this, new EventArgs());
                    }

                    break;
                default:
                    this.m_oGView.MenuCommand(cmd);
                    break;
            }

        }

        public bool CanGroup()
        {
            // Reports false while no view exists, and each Can* method below does the same, so the
            // commands they gate stay unavailable.
            if (this.m_oGView == null)
            {
                return false;
            }
            else
            {
                return this.m_oGView.CanGroup();
            }
        }
        public bool CanUngroup()
        {
            if (this.m_oGView == null)
            {
                return false;
            }
            else
            {
                return this.m_oGView.CanUngroup();
            }
        }
        public bool CanResize()
        {
            if (this.m_oGView == null)
            {
                return false;
            }
            else
            {
                return this.m_oGView.CanResize();
            }
        }
        public bool CanExecuteRibbons()
        {
            if (this.m_oGView == null)
            {
                return false;
            }
            else
            {
                return this.m_oGView.CanExecuteRibbons();
            }
        }
        public bool CanExecuteZIndex()
        {
            if (this.m_oGView == null)
            {
                return false;
            }
            else
            {
                return this.m_oGView.CanExecuteZIndex();
            }
        }
        #endregion

        #region Edition Commands
        public int UndoCount
        {
            get
            {
                if (this.m_oGView == null)
                {
                    return 0;
                }
                else
                {
                    return this.m_oGView.UndoCount;
                }
            }

        }
        public int RedoCount
        {
            get
            {
                if (this.m_oGView == null)
                {
                    return 0;
                }
                else
                {
                    return this.m_oGView.RedoCount;
                }
            }
        }
        public IDocument Document
        {
            get
            {
                // Null when no view exists; the setter, by contrast, requires a view to have been
                // created.
                return m_oGView == null ? null : m_oGView.Document;
            }
            set
            {
                this.m_oGView.Document = value;

            }
        }

        public void Undo()
        {
            if (this.m_oGView == null)
            {
                return;
            }
            this.m_oGView.Undo();
        }
        public void Redo()
        {
            if (this.m_oGView == null)
            {
                return;
            }
            this.m_oGView.Redo();
        }
        public void Highlight(EditorReference reference)
        {
            if (this.m_oGView == null)
            {
                return;
            }
            this.m_oGView.Highlight(reference);
        }
        #endregion Edition Commands

        #region Events needed for layout management
        /// <summary>
        /// Reads as null with no view; a value set while no view exists is discarded.
        /// </summary>
        public Kernel.Messages.EditorReference LateHighlight
        {
            get
            {
                if (this.m_oGView == null)
                {
                    return null;
                }
                else
                {
                    return this.m_oGView.LateHighlight;
                }
            }
            set
            {
                if (this.m_oGView != null)
                {
                    this.m_oGView.LateHighlight = value;
                }

            }
        }
        #endregion
        #endregion

        public void OnLoaded(object sender, EventArgs e)
        {
            // Loaded subscribers run first; then the view's scroll position is restored from its
            // stored VOffset and HOffset, group box borders are refreshed and the canvas takes
            // focus.
            if (this.m_LoadedHandler != null)
                this.m_LoadedHandler(sender, e);
            if (m_oGView != null)
            {
                this.m_oGView.scroll.ScrollToVerticalOffset(this.m_oGView.VOffset);
                this.m_oGView.scroll.ScrollToHorizontalOffset(this.m_oGView.HOffset);
                this.m_oGView.UpdateGGroupBoxesBorders();
                this.m_oGView.FocusCanvas();
            }
            return;
        }

        /// <summary>
        /// Aux function to force Selection update
        /// </summary>
        public void OnSelected()
        {
            if (m_oGView == null)
                return;

            // Uses the flag given to the constructor or to IsUserObject to pick the property
            // container.
            OnSelected(IsUserObject);
        }
        public void OnSelected(bool isUserObject)
        {
            if (this.m_oGView == null)
                return;

            if (this.m_selectedHandler == null)
                return;

            // Subscribers receive a property container as the sender and null mouse arguments. For
            // example, with 3 objects selected they get CommonProperties, and with 0 or 1 they get
            // the document or user-object properties depending on the flag.
            if (this.m_oGView.SelectedObjects.Count > 1)
                this.m_selectedHandler(this.m_oGView.CommonProperties, null);
            else
                this.m_selectedHandler(isUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);

            // With nothing selected, the document properties are still sent above, but the view's
            // own selection handling is skipped.
            if (this.m_oGView.SelectedObjects.Count == 0)
                return;
            this.m_oGView.OnSelected();
        }
        public void OnSelected(BoolEventArgs e)
        {
            // Prefers the created view; otherwise it falls back to the dock's Content when that is
            // itself a GView, and does nothing if neither exists.
            if (m_oGView != null)
            {
                m_oGView.OnSelected(e);
                return;
            }

            if (base.Content is GView)
            {
                ((GView)this.Content).OnSelected(e);
            }
        }
    

        public IPropertyContainer getPropertyForDoc()
        {
           // Requires a view, as does getPropertyForUserObject; OnSelected checks for one before
           // calling either.
           return m_oGView.getPropertyForDoc();
        }

        public IPropertyContainer getPropertyForUserObject()
        {
            return m_oGView.getPropertyForUserObject();
        }

        public void m_oGView_SelectDocPropertiesEvent()
        {
            // When the view signals that the document properties should be shown, this reruns the
            // selection path, so subscribers receive a fresh property container.
            OnSelected();
        }

        public bool IsUserObject
        {
            get { return m_IsUserObject; }
            set { m_IsUserObject = value;}
        }
    }
}
