/*
 * Hosts a RecipeView inside an AvalonDock dockable pane and exposes it to the editor shell through
 * IView and ISelectable. SetContent puts the view into gridRecipe and subscribes to its two
 * selection events. Those events are relayed outward as the Selected event. Most IView members
 * just forward to the view, so SetContent must run before they are used. Dispose unhooks those
 * events, disposes the view and clears the reference.
 */
using Editors;
using Kernel.Messages;
using System;
using System.Windows;
using System.Windows.Input;

namespace RecipeEditor.DockableWindows
{
    public partial class RecipeDock : AvalonDock.DockableContent, IView, ISelectable
    {
        /// <summary>
        /// Set by SetContent and cleared by Dispose; every member except the Document getter
        /// dereferences it without a null check.
        /// </summary>
        RecipeView view;
        bool disposed = false;

        public RecipeDock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handler for the view's SelectSmartPropertiesEvent; the object the view reports becomes
        /// the sender of Selected.
        /// </summary>
        void ChildSelectedProperties(object a)
        {
            OnSelected(a);
        }

        /// <summary>
        /// Handler for the view's SelectDocPropertiesEvent; relays a selection of the whole
        /// document.
        /// </summary>
        void DocSelectProperties()
        {
            OnSelected();
        }

        /// <summary>
        /// Call once per view: Dispose unhooks the handlers only from the view stored last.
        /// </summary>
        public void SetContent(RecipeView view)
        {
            this.view = view;
            gridRecipe.Children.Add(this.view);
            this.view.SelectSmartPropertiesEvent += ChildSelectedProperties;
            this.view.SelectDocPropertiesEvent += DocSelectProperties;
        }

        #region IView Members

        public FrameworkElement Container
        {
            get
            {
                return this.view.Container;
            }
        }

        public IDocument Document
        {
            get
            {
                if(view != null)
                {
                    return this.view.Document;
                }
                return null;
            }
            set
            {
                this.view.Document = value;
            }
        }

        public void UpdateData()
        {
            // Moves keyboard focus to the hosted view so key input reaches the recipe editor.
            Keyboard.Focus(this.view);
        }

        public void MenuCommand(string cmd)
        {
            this.view.MenuCommand(cmd);
        }

        public int UndoCount
        {
            get
            {
                return this.view.UndoCount;
            }
        }

        public int RedoCount
        {
            get
            {
                return this.view.RedoCount;
            }
        }

        public void Undo()
        {
            this.view.Undo();
        }

        public void Redo()
        {
            this.view.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            this.view.Highlight(reference);
        }

        public event EventHandler Saved
        {
            add { }
            remove { }
        }
        public event EventHandler Loaded
        {
            add { }
            remove { }
        }

        public EditorReference LateHighlight
        {
            get
            {
                return this.view.LateHighlight;
            }
            set
            {
                this.view.LateHighlight = value;
            }
        }
        #endregion

        #region ISelectable Members

        /// <summary>
        /// Raises Selected with the given object as sender and null event args; does nothing when
        /// there are no subscribers.
        /// </summary>
        public void OnSelected(object sender)
        {
            if(Selected != null)
            {
                Selected(sender, null);
            }
        }
        public void OnSelected()
        {
            if(Selected != null)
            {
                // The flag is set before raising so handlers see the view in document-properties
                // mode; it is set only when someone is subscribed.
                this.view.isDocProps = true;
                Selected(getPropertyForDoc(), null);
            }
        }
        /// <summary>
        /// The argument is ignored; this always selects the document's own properties.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            OnSelected();
        }
        public IPropertyContainer getPropertyForDoc()
        {
            return this.view.getPropertyForDoc();
        }
        public event MouseButtonEventHandler Selected;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    Dispose();
                }

                disposed = true;
            }
        }

        public override void Dispose()
        {
            // Unsubscribing first stops the disposed view from calling back into this dock, and
            // nulling the field makes a repeated call skip this block.
            if(view != null)
            {
                this.view.SelectSmartPropertiesEvent -= ChildSelectedProperties;
                this.view.SelectDocPropertiesEvent -= DocSelectProperties;
                this.view.Dispose();
                this.view = null;
            }
            base.Dispose(true);
        }
    }
}
