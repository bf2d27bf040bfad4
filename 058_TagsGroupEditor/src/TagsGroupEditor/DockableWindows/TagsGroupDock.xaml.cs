/*
 * A dockable pane that hosts a single TagsGroupView and passes editor operations to it: undo,
 * redo, highlight, menu commands, document access and selection. CreateView must be called first.
 * It builds the view, places it in gridTagsGroup and relays the view's Loaded event through this
 * pane's own Loaded event. Many members check oView for null first, but Container, UndoCount,
 * RedoCount, the property setters and getPropertyForDoc do not, so they need a live view. Dispose
 * releases the view and clears the reference.
 */
using AvalonDock;
using Editors;
using Kernel;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TagsGroupEditor.DockableWindows
{
    /// <summary>
    /// Logica di interazione per TagsGroupDock.xaml
    /// </summary>
    public partial class TagsGroupDock : DockableContent, IView, ISelectable, IDisposable
    {
        public TagsGroupDock()
        {
            InitializeComponent();
        }

        #region IView
        public IView CreateView(TagsGroupDocument oDocument)
        {
            oView = new TagsGroupView(oDocument);
            // The lambda drops the view as sender and raises Loaded with this pane instead, so
            // listeners receive the dock.
            oView.Loaded += (e, i) => OnLoaded(this, i);
            gridTagsGroup.Children.Add(oView);
            return this;
        }

        private void OnViewSelected(object sender, MouseButtonEventArgs e)
        {
            if (Selected != null)
                Selected(sender, e);
        }

        public FrameworkElement Container
        {
            get { return oView.Container; }
        }
        public void UpdateData()
        {
            // Moves keyboard focus into the hosted view so the view receives the following key
            // input.
            Keyboard.Focus(oView);
        }
        public void MenuCommand(String cmd)
        {
            // The view is read once into a local, so the null check and the call use the same
            // reference.
            TagsGroupView obj = oView;
            if (obj != null)
                obj.MenuCommand(cmd);
        }

        /// <summary>
        /// Runs in the preview (tunneling) stage, before the view sees the keys. The modifiers must
        /// equal exactly Control, so Ctrl+Shift+V does not match. Setting Handled stops further
        /// routing.
        /// </summary>
        void DockTagsGroup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (oView != null && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.V)
                {
                    oView.Paste();
                    e.Handled = true;
                }
                else if (e.Key == Key.A)
                {
                    oView.SelectAll();
                    // After Ctrl+A selects everything, focus moves to the grid.
                    oView.FocusOnGrid();
                    e.Handled = true;
                }
            }
        }

        public void Undo()
        {
            TagsGroupView obj = oView;
            if (obj != null)
                obj.Undo();
        }
        public void Redo()
        {
            TagsGroupView obj = oView;
            if (obj != null)
                obj.Redo();
        }


        public void Highlight(EditorReference reference)
        {
            TagsGroupView obj = oView;
            if (obj != null)
                obj.Highlight(reference);
        }

        public int UndoCount
        {
            get { return oView.UndoCount; }
        }

        public int RedoCount
        {
            get { return oView.RedoCount; }
        }

        public Editors.IDocument Document
        {
            get
            {
                TagsGroupView obj = oView;
                if (obj == null)
                    return null;

                return obj.Document;
            }
            set
            {
                oView.Document = value;
            }
        }

        public EditorReference LateHighlight
        {
            get
            {
                var obj = oView;
                if (obj == null)
                    return null;

                return obj.LateHighlight;
            }
            set
            {
                oView.LateHighlight = value;
            }
        }

        public event EventHandler Saved;

        public event MouseButtonEventHandler Selected;

        public void OnSelected()
        {
            // The sender is the document's property container, and no mouse arguments are passed.
            if (Selected != null)
                Selected(getPropertyForDoc(), null);

        }

        /// <summary>
        /// The argument is ignored and the parameterless overload runs.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            OnSelected();
        }


        /// <summary>
        /// The new keyword hides the inherited Loaded event. This event is raised only through
        /// OnLoaded.
        /// </summary>
        public new event EventHandler Loaded;

        public void OnLoaded(object sender, EventArgs e)
        {
            if (Loaded != null)
                Loaded(sender, e);
        }

        public IPropertyContainer getPropertyForDoc()
        {
            return oView.getPropertyForDoc();
        }
        #endregion

        #region IDispose

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Dispose();
                }

                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        public override void Dispose()
        {
            // Setting oView to null afterwards turns the null-checked members into no-ops.
            if (oView != null)
            {
                oView.Dispose();
                this.oView = null;
            }
            base.Dispose(true);
        }
        #endregion
        internal TagsGroupView oView;

        bool disposed = false;
    }
}
