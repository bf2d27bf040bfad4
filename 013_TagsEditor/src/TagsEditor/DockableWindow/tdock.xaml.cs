/*
 * TDock is a dockable window that hosts a single TView built for a TDocument and passes almost all
 * editor requests on to it. Most members return a neutral value when no view exists (null, -1, 0
 * or true). CreateView must run first: it builds the view, registers the view's FillView with the
 * document, fills it once, and then adds it to the grid. When a tag or the document properties get
 * selected, OnSelected works out what to show and raises the Selected event with it. Dispose
 * undoes the registrations made in CreateView before it disposes the view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Kernel.Messages;
using Kernel.Tag;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.DockableWindow
{
    /// <summary>
    ///     Interação lógica para TDock.xaml
    /// </summary>
    public partial class TDock : AvalonDock.DockableContent, Editors.IView, Editors.ISelectable, IDisposable
    {
        /// <summary>
        /// Holds the view created by CreateView. It is null before that call and after Dispose,
        /// which is why most members check it first.
        /// </summary>
        private TView thisView;

        /// <summary>
        /// Only stored and returned through LateHighlight within this class.
        /// </summary>
        private EditorReference _lateHighlight;
        /// <summary>
        /// Backing delegate for the Selected event; it is invoked with the object to show as sender
        /// and null event args.
        /// </summary>
        private MouseButtonEventHandler mbehSelected;

        /// <summary>
        /// Set once the Dispose(bool) body has run, so a repeated call does nothing.
        /// </summary>
        private bool disposed;

        public TView TViewGrid
        {
            get
            {
                return thisView;
            }
        }

        public TDock()
        {
            //IView
            InitializeComponent();
        }

        public IView CreateView(TDocument oDocument)
        {
            // The document's fill-view registrations are reset before the new view's FillView is
            // registered, and then FillView is called once directly.
            thisView = new TView(oDocument);

            //popula a view, mas a primeira vez para ser mais rapido
            oDocument.zeraEventoFillView();
            oDocument.RegisterFillViewEvent(new TDocument.FillView(thisView.FillView));
            thisView.FillView();

            // Clearing IsDirty after the first fill means that filling the view is not counted as
            // an edit.
            oDocument.IsDirty = false;

            thisView.SelectDocPropertiesEvent += OnSelectDocProperties;

            //Tem que estar depois do FillView, porque ele cria o TagList
            gridTags.Children.Add(thisView);

            // Returns the dock itself, so the caller receives this window as the IView.
            return this;
        }

        public void UpdateTagTypes()
        {
            if (thisView != null)
                thisView.UpdateTagTypes();
        }

        public void UpdateTagCommGroups()
        {
            if (thisView != null)
                thisView.UpdateTagCommGroups();
        }

        private void OnSelectDocProperties()
        {
            // Resetting to -1 makes OnSelected treat the current list index as a new selection.
            thisView.LastSelectedItemIndex = -1;
            OnSelected();
        }

        public bool CanSaveDataType(string datatype)
        {
            if (thisView != null)
                return thisView.CanSaveDataType(datatype);
            // With no view there is nothing to object to, so any data type is allowed.
            return true;
        }

        public void UpdateTagWrapperObjects(System.Collections.Generic.Dictionary<string, string> dChangedTypes, bool applyToAllMembers, System.Collections.Generic.Dictionary<string, string> changedTags = null)
        {
            thisView?.UpdateTagWrapperObjects(dChangedTypes, applyToAllMembers, changedTags);
        }

        public void FillView(Kernel.Tag.TagManager tm)
        {
            // Passes false as the view's second FillView argument.
            if (thisView != null)
                thisView.FillView(tm, false);
        }

        public int GetSelectedIndex()
        {
            if (thisView != null)
                return thisView.GetSelectedIndex();
            // -1 matches the "no selection" value used for LastSelectedItemIndex.
            return -1;
        }

        public void SetSelectedIndex(int newIndex)
        {
            if (thisView != null)
                thisView.SetSelectedIndex(newIndex);
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public Editors.IDocument Document
        {
            get
            {
                if (thisView != null)
                    return thisView.Document;
                return null;
            }
            set
            {
                // Unlike the getter, the setter needs a view to exist.
                thisView.Document = value;
            }
        }

        public void UpdateData()
        {
            if (thisView != null)
                thisView.UpdateData();
        }

        public void MenuCommand(string cmd)
        {
            // For a save, pending edits are pushed from the view first, then the view performs the
            // save, and only then is Saved raised. Undo and Redo go through the null-checked
            // methods; any other command goes straight to the view, so it needs one.
            if (cmd == "Save" || cmd == "SaveAs")
            {
                UpdateData();
                thisView?.MenuCommand(cmd);
                OnSaved();
            }
            else if (cmd == "Undo")
                Undo();
            else if (cmd == "Redo")
                Redo();
            else
                thisView.MenuCommand(cmd);
        }
        public int UndoCount
        {
            get
            {
                if (thisView != null)
                    return thisView.UndoCount;
                return 0;
            }
        }

        public int RedoCount
        {
            get
            {
                if (thisView != null)
                    return thisView.RedoCount;
                return 0;
            }
        }

        public void Undo()
        {
            if (thisView != null)
                thisView.Undo();
        }
        public void Redo()
        {
            if (thisView != null)
                thisView.Redo();
        }

        public void Highlight(EditorReference reference)
        {
            if (thisView != null)
                thisView.Highlight(reference);
        }


        public event EventHandler Saved;

        /// <summary>
        /// Both accessors discard the handler, so subscribing to Loaded never results in a call.
        /// </summary>
        public event EventHandler Loaded
        {
            add
            {
            }
            remove
            {
            }
        }

        public EditorReference LateHighlight
        {
            get
            {
                return _lateHighlight;
            }
            set
            {
                _lateHighlight = value;
            }
        }

        #region

        /// <summary>
        /// The view handles the event first. If it reports that the view did not change,
        /// subscribers get the document's property container and the tag list selection is cleared.
        /// </summary>
        public void OnSelected(BoolEventArgs e)
        {
            if (thisView != null)
            {
                thisView.OnSelected(e);

                if (!e.ViewChanged)
                {
                    if (mbehSelected != null)
                        mbehSelected((getPropertyForDoc()), null);
                    thisView.TagList.UnselectAll();
                }
            }
        }

        public void OnSaved()
        {
            if (Saved != null)
                Saved(this, new EventArgs());
        }

        public IPropertyContainer getPropertyForDoc()
        {
            if (thisView == null)
                return null;
            return thisView.getPropertyForDoc();
        }

        public void OnSelected()
        {
            if (thisView == null)
                return;

            // With no selected tag, subscribers (if any) see the document properties, and the
            // remembered index is reset.
            TagWrapper selectedWrapper = thisView.SelectedTag();

            if (selectedWrapper == null)
            {
                if (mbehSelected != null)
                {
                    thisView.LastSelectedItemIndex = -1;
                    mbehSelected((getPropertyForDoc()), null);
                }
                return;
            }

            // A wrapper with no name is rebuilt from the manager's tag at the list's selected
            // index, using -1 as its third argument.
            if (selectedWrapper.Name == null && thisView.TagList.SelectedIndex >= 0)
            {
                if (thisView.Document != null)
                    selectedWrapper = new TagWrapper(thisView, ((TDocument)thisView.Document).Manager.Tags[thisView.TagList.SelectedIndex], -1);
            }

            thisView.SetSelectedProperty(selectedWrapper, true);

            // The wrapper is always shown, but the remembered index only changes when the list
            // index differs from it; for example, moving from index 1 to index 3 stores 3.
            if (thisView.TagList.SelectedIndex == thisView.LastSelectedItemIndex)
                return;

            // If the comparison of the selected items returns true, -1 is stored instead of the
            // index.
            if (thisView.TagList.CompareSelectedItemsWithOne(false, true, false))
                thisView.LastSelectedItemIndex = -1;
            else
                thisView.LastSelectedItemIndex = thisView.TagList.SelectedIndex;
        }


        public void RefreshOnDocumentDeleting(bool clearOriginalTags = true)
        {
            // Requires a view; there is no null check here.
            thisView.RefreshOnDocumentDeleting(clearOriginalTags);
        }

        public void RefreshOnDocumentDeleted()
        {
            thisView.RefreshOnDocumentDeleted();
        }

        public event MouseButtonEventHandler Selected
        {
            add
            {
                // Lock-free add: read the delegate, combine the new handler into it, and swap it
                // in only if the field still holds what was read. If another thread changed the
                // field in between, CompareExchange returns that new value and the loop tries
                // again with it.
                MouseButtonEventHandler selected = this.mbehSelected;
                MouseButtonEventHandler previous;

                do
                {
                    previous = selected;
                    MouseButtonEventHandler combined = (MouseButtonEventHandler)Delegate.Combine(previous, value);
                    selected = Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.mbehSelected, combined, previous);
                }
                while (selected != previous);
            }
            remove
            {
                // Same retry loop as add, but with Delegate.Remove, so concurrent unsubscriptions
                // are not lost.
                MouseButtonEventHandler selected = this.mbehSelected;
                MouseButtonEventHandler previous;

                do
                {
                    previous = selected;
                    MouseButtonEventHandler remaining = (MouseButtonEventHandler)Delegate.Remove(previous, value);
                    selected = Interlocked.CompareExchange<MouseButtonEventHandler>(ref this.mbehSelected, remaining, previous);
                }
                while (selected != previous);
            }

        }

        public void OnSelected(object obj)
        {
            // Lets callers send any object to the Selected subscribers.
            if (mbehSelected != null)
                mbehSelected(obj, null);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // When disposing, the public Dispose detaches the view before the base class
                    // cleans up.
                    this.Dispose();
                }

                base.Dispose(disposing);
                this.disposed = true;
            }
        }

        //Eventos que cada janela deve se desregistrar antes de morrer
        public override void Dispose()
        {
            // A new FillView delegate over the same view and method is equal to the one registered
            // in CreateView, so it unregisters it. The cast assumes the document is a TDocument.
            if (this.thisView != null)
            {
                ((TDocument)thisView.Document).UnregisterFillViewEvent(new TDocument.FillView(thisView.FillView));
                thisView.SelectDocPropertiesEvent -= OnSelectDocProperties;
                thisView.Dispose();
                // Nulling the view makes later calls fall back to their no-view defaults.
                this.thisView = null;
            }

            base.Dispose(true);
        }
    }
}
