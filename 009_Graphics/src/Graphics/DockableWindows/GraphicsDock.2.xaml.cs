/*
 * Hosts a GView graphics editor inside a dockable panel and exposes it through IView and
 * ISelectable, mostly by forwarding calls to the view. CreateView must run first: it builds the
 * view, places it in gridGraphics and subscribes to its Loaded, Selected and
 * SelectDocPropertiesEvent events, which this dock re-raises. Before that and after Dispose the
 * view field is null. Query members then answer false, 0 or null, while Undo, Redo, Highlight,
 * MenuCommand, the Document setter and the property getters expect a view to exist.
 */
using AvalonDock;
using Editors;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Graphics.DockableWindows
{
    public partial class GraphicsDock : DockableContent, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every dock; any MenuCommand call sets it to true and nothing
        /// here resets it.
        /// </summary>
        public static bool EnabledSave = false;
        public delegate void GotFocusHandler(object sender);
        /// <summary>
        /// Null until CreateView and again after Dispose, which is why most members test it first.
        /// </summary>
        private GView m_oGView;
        /// <summary>
        /// Decides whether the parameterless OnSelected reports user-object or document properties
        /// when at most one object is selected.
        /// </summary>
        private bool m_isUserObject;
        /// <summary>
        /// Stops Dispose(bool) from running its work a second time.
        /// </summary>
        private bool m_disposed;

        public GView gView
        {
            get { return m_oGView; }
        }

        public GraphicsDock()
        {
            InitializeComponent();
        }

        public GraphicsDock(bool isUserObject) : this()
        {
            IsUserObject = isUserObject;
        }

        /// <summary>
        /// The returned view is the dock itself, so callers work with the dock as the IView.
        /// </summary>
        public Editors.IView CreateView(GDocument oDocument)
        {
            m_oGView = new GView(oDocument);
            m_oGView.Loaded += new EventHandler(OnViewLoaded);
            gridGraphics.Children.Add(m_oGView);
            m_oGView.SelectDocPropertiesEvent += new GView.SelectDocPropertiesHandler(m_oGView_SelectDocPropertiesEvent);
            m_oGView.Selected += new MouseButtonEventHandler(OnViewSelected);
            return this;
        }

        /// <summary>
        /// Goes through OnLoaded so scroll offsets and focus are restored before subscribers hear
        /// of the load.
        /// </summary>
        private void OnViewLoaded(object sender, EventArgs e)
        {
            OnLoaded(this, e);
        }

        public FrameworkElement Container
        {
            get
            {
                if (m_oGView == null)
                    return null;
                return m_oGView.Container;
            }
        }

        public void UpdateData()
        {
            // UpdateData here only moves keyboard focus to the view.
            System.Windows.Input.Keyboard.Focus(m_oGView);
        }

        /// <summary>
        /// Every command first raises EnabledSave and runs in the view; Saved fires only after
        /// "Save" or "SaveAs" has been handled by the view.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            EnabledSave = true;
            m_oGView.MenuCommand(cmd);
            if (cmd == "Save")
            {
                if (Saved != null)
                    Saved(this, new EventArgs());
            }
            else
            {
                if (cmd == "SaveAs")
                {
                    if (Saved != null)
                        Saved(this, new EventArgs());
                }
            }
        }

        public bool CanGroup()
        {
            if (m_oGView == null)
                return false;
            return m_oGView.CanGroup();
        }

        public bool CanUngroup()
        {
            if (m_oGView == null)
                return false;
            return m_oGView.CanUngroup();
        }

        public bool CanResize()
        {
            if (m_oGView == null)
                return false;
            return m_oGView.CanResize();
        }

        public bool CanExecuteRibbons()
        {
            if (m_oGView == null)
                return false;
            return m_oGView.CanExecuteRibbons();
        }

        public bool CanExecuteZIndex()
        {
            if (m_oGView == null)
                return false;
            return m_oGView.CanExecuteZIndex();
        }
        public int UndoCount
        {
            get
            {
                if (m_oGView == null)
                    return 0;
                return m_oGView.UndoCount;
            }
        }
        public int RedoCount
        {
            get
            {
                if (m_oGView == null)
                    return 0;
                return m_oGView.RedoCount;
            }
        }

        public Editors.IDocument Document
        {
            get
            {
                var oView = m_oGView;
                if (oView == null)
                    return null;
                return oView.Document;
            }
            set
            {
                // Unlike the getter, the setter assumes a view exists.
                m_oGView.Document = value;
            }
        }

        public event MouseButtonEventHandler Selected;

        public void Undo()
        {
            m_oGView.Undo();
        }

        public void Redo()
        {
            m_oGView.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            m_oGView.Highlight(reference);
        }


        /// <summary>
        /// Hides the inherited Loaded, so handlers attached through a base-type reference subscribe
        /// to the framework event instead of this one.
        /// </summary>
        public new event EventHandler Loaded;

        /// <summary>
        /// Restores the view's saved HOffset and VOffset, refreshes group box borders and focuses
        /// the canvas; Loaded is raised even when there is no view.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            if (m_oGView != null)
            {
                m_oGView.scroll.ScrollToHorizontalOffset(m_oGView.HOffset);
                m_oGView.scroll.ScrollToVerticalOffset(m_oGView.VOffset);
                m_oGView.UpdateGGroupBoxesBorders();
                m_oGView.FocusCanvas();
            }
            if (Loaded != null)
                Loaded.Invoke(sender, e);
        }

        private void FocusScroll()
        {
            // Checked again because the queued call may run after the view was disposed.
            if (m_oGView == null)
                return;
            System.Windows.Input.Keyboard.Focus(m_oGView.scroll);
            m_oGView.UpdateScroll();
        }

        public void FocusView()
        {
            // Queued at Send priority, so focus moves on the dispatcher as soon as current work
            // allows, not inside this call.
            base.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(FocusScroll));

        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            return m_oGView.getPropertyForDoc();
        }
        public Editors.IPropertyContainer getPropertyForUserObject()
        {
            return m_oGView.getPropertyForUserObject();
        }
        private void OnViewSelected(object sender, MouseButtonEventArgs e)
        {
            if (Selected != null)
                Selected(sender, e);
        }

        public EditorReference LateHighlight
        {
            // Without a view, reads give null and writes are dropped.
            get { return m_oGView == null ? null : m_oGView.LateHighlight; }
            set { if (m_oGView != null) m_oGView.LateHighlight = value; }
        }

        public event EventHandler Saved;

        public void OnSelected()
        {
            OnSelected(IsUserObject);
        }

        /// <summary>
        /// Selected receives the property container as sender with null args. With 3 selected
        /// objects it gets CommonProperties; with 0 or 1 it gets user-object or document properties
        /// according to the flag. The view's own OnSelected runs only when at least one object is
        /// selected.
        /// </summary>
        public void OnSelected(bool isUserObject)
        {
            if (m_oGView == null || Selected == null)
                return;

            if (m_oGView.SelectedObjects.Count > 1)
                Selected(m_oGView.CommonProperties, null);
            else
                Selected(isUserObject ? getPropertyForUserObject() : getPropertyForDoc(), null);

            if (m_oGView.SelectedObjects.Count != 0)
                m_oGView.OnSelected();
        }

        public void OnSelected(BoolEventArgs e)
        {
            if (m_oGView != null)
                m_oGView.OnSelected(e);
            else if (base.Content is GView)
                ((GView)base.Content).OnSelected(e);
        }

        public void m_oGView_SelectDocPropertiesEvent()
        {
            OnSelected();
        }

        public bool IsUserObject
        {
            get { return m_isUserObject; }
            set { m_isUserObject = value; }
        }

        /// <summary>
        /// The managed path delegates to the public Dispose before the base class cleans up; the
        /// flag is set only at the end.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_disposed)
                return;
            if (disposing)
                Dispose();
            base.Dispose(disposing);
            m_disposed = true;
        }

        /// <summary>
        /// Освобождает ресурсы этой доковой панели.
        /// </summary>
        public override void Dispose()
        {
            if (m_oGView != null)
            {
                // Removal succeeds with new delegate instances because delegates compare equal by
                // target and method.
                m_oGView.Loaded -= new EventHandler(OnViewLoaded);
                m_oGView.Selected -= new MouseButtonEventHandler(OnViewSelected);
                m_oGView.SelectDocPropertiesEvent -= new GView.SelectDocPropertiesHandler(m_oGView_SelectDocPropertiesEvent);
                m_oGView.Dispose();
                // Clearing the field makes the null checks elsewhere treat the dock as having no
                // view.
                m_oGView = null;
            }
            base.Dispose(true);
        }
    }
}
