/*
 * Exposes the manager's document and dockable-content collections, tracks the active content, and
 * adds lookups over the views that are currently open. A change to ActiveContent goes through a
 * static callback into OnActiveContentChanged, which raises notifications, updates the old and new
 * content's IsActiveContent flags, and promotes document-pane content to ActiveDocument. The
 * ActiveContentChanged event stores its handler delegate through a lock-free compare-and-swap
 * loop. The lookup methods isOpened, GetDocumentsOpened, GetChannelDriversOpened and
 * HasDirtyTemplates each scan Documents first and then DockableContents, matching views by their
 * document's path, editor extension or dirty state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;

namespace AvalonDock
{
    public partial class DockingManager : ContentControl, IDockHost, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Hidden from designer serialization but bindable, so a collection can be supplied through
        /// data binding; the value is stored in DocumentsSourceProperty.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(true)]
        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        /// <summary>
        /// Casts the sender to DockingManager and forwards the change to the virtual instance
        /// method, so subclasses can override how the change is handled.
        /// </summary>
        private static void ActiveContentChangedCallback(object d,
            DependencyPropertyChangedEventArgs e)
            => ((DockingManager)d).OnActiveContentChanged(e);

        protected virtual void OnActiveContentChanged(DependencyPropertyChangedEventArgs e)
        {
            // Raised first, so PropertyChanged listeners are notified before ActiveContentChanged
            // handlers run and before the content flags are updated.
            RaisePropertyChanged("ActiveContent");

            if (activeContentChangedHandler != null)
                activeContentChangedHandler(this, EventArgs.Empty);

            // The as-casts skip any old or new value that is not ManagedContent, so a null or
            // foreign value changes no flags.
            var oldActive = e.OldValue as ManagedContent;
            if (oldActive != null)
                oldActive.IsActiveContent = false;

            var newActive = e.NewValue as ManagedContent;
            if (newActive != null)
                newActive.IsActiveContent = true;

            // When the active content becomes null, the method returns here and ActiveDocument
            // keeps its previous value.
            if (newActive == null)
                return;

            // Only content hosted in a DocumentPane becomes ActiveDocument; active content in any
            // other pane leaves ActiveDocument unchanged.
            if (newActive.ContainerPane is DocumentPane)
                ActiveDocument = newActive;
        }

        /// <summary>
        /// Returns the base value unchanged, so no coercion is actually applied.
        /// </summary>
        private static object CoerceActiveContent(object d, object basevalue)
        {
            return basevalue;
        }

        public event EventHandler ActiveContentChanged
        {
            add
            {
                // Reads the current delegate, combines the new handler into it, and swaps the
                // result in only if the field still holds what was read. If another thread has
                // replaced it in the meantime, CompareExchange returns that newer delegate, curr
                // differs from prev, and the loop retries on top of it, so no concurrent
                // subscription is lost.
                EventHandler prev;
                var curr = activeContentChangedHandler;
                do
                {
                    prev = curr;
                    var next = (EventHandler)Delegate.Combine(prev, value);
                    curr = Interlocked.CompareExchange(
                        ref activeContentChangedHandler,
                        next,
                        prev);
                } while (curr != prev);
            }
            remove
            {
                // Uses the same compare-and-swap retry as add, but with Delegate.Remove; removing
                // a handler that is not subscribed leaves the delegate as it was.
                EventHandler prev;
                var curr = activeContentChangedHandler;
                do
                {
                    prev = curr;
                    var next = (EventHandler)Delegate.Remove(prev, value);
                    curr = Interlocked.CompareExchange(
                        ref activeContentChangedHandler,
                        next,
                        prev);
                } while (curr != prev);
            }
        }

        /// <summary>
        /// Derived from keyboard focus within this manager, not from ActiveContent, so it is null
        /// whenever the focused element is not a DockableContent.
        /// </summary>
        public DockableContent ActiveDockableContent
            => FocusManager.GetFocusedElement(this) as DockableContent;

        public ManagedContentCollection<DockableContent> DockableContents
        {
            get { return (ManagedContentCollection<DockableContent>)GetValue(DockableContentsProperty); }
            // The protected setter writes through the read-only property key, so outside code can
            // read the collection but cannot replace it.
            protected set { SetValue(DockableContentsPropertyKey, value); }
        }

        /// <summary>
        /// Checks if the file is opened and returns its view
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>The view associated with the path file</returns>
        public IView isOpened(string path)
        {
            // Returns the first view whose document has a file, whose editor extension is not plb,
            // flb or img, and whose Path is exactly equal to the given string. No path
            // normalization is done, so paths that differ only in case or separators do not match.
            using (var documentEnumerator = Documents.GetEnumerator())
            {
                while (documentEnumerator.MoveNext())
                {
                    if (!(documentEnumerator.Current is IView)) continue;
                    var document = ((IView)documentEnumerator.Current).Document;
                    if (document == null) continue;
                    if (!((AbstractDocument)document).HasFile) continue;
                    if (document.Editor.Extention == "plb")
                        continue;
                    if (document.Editor.Extention == "flb")
                        continue;
                    if (document.Editor.Extention == "img")
                        continue;
                    if (document.Path != path)
                        continue;
                    return (IView)documentEnumerator.Current;
                }
            }

            // Applies the same filters to dockable views, only checked in a different order;
            // returns null when neither collection has a match.
            using (var dockableEnumerator = DockableContents.GetEnumerator())
            {
                while (dockableEnumerator.MoveNext())
                {
                    var view = dockableEnumerator.Current as IView;
                    if (view == null)
                        continue;

                    var document = view.Document;
                    if (document != null)
                    {
                        if (document.Editor.Extention == "plb")
                            continue;
                        if (!((Editors.AbstractDocument)document).HasFile)
                            continue;
                        if (document.Editor.Extention == "flb")
                            continue;
                        if (document.Editor.Extention == "img")
                            continue;
                        if (document.Path == path)
                            return view;
                    }
                }
            }
            return null;
        }

        public List<IDocument> GetDocumentsOpened(string extension)
        {
            // Always returns a list, empty when nothing matches; a view is added only when its
            // document and editor are both non-null and the extension matches exactly.
            var ret = new List<IDocument>();
            if (Documents != null)
            {
                foreach (var content in Documents)
                {
                    var view = content as IView;
                    if (view != null && view.Document != null &&
                        view.Document.Editor != null &&
                        view.Document.Editor.Extention == extension)
                    {
                        ret.Add(view.Document);
                    }
                }
            }

            if (DockableContents != null)
            {
                foreach (var content in DockableContents)
                {
                    var view = content as IView;
                    if (view != null && view.Document != null &&
                        view.Document.Editor != null &&
                        view.Document.Editor.Extention == extension)
                    {
                        ret.Add(view.Document);
                    }
                }
            }

            return ret;
        }

        public List<IView> GetChannelDriversOpened(string channel)
        {
            var ret = new List<IView>();
            // Returns early, because GetDirectoryName would otherwise be called on a null or empty
            // channel.
            if (string.IsNullOrEmpty(channel))
                return ret;

            // Matches by plain string prefix on the channel's directory. For a channel "a\b\c.x",
            // dir is "a\b", so "a\b\d.y" matches, "a\bc\e" also matches because it starts with the
            // same characters, and "a\b\c.x" itself is excluded.
            var dir = System.IO.Path.GetDirectoryName(channel);
            if (Documents != null)
            {
                foreach (var content in Documents)
                {
                    var view = content as IView;
                    if (view != null)
                    {
                        var doc = view.Document;
                        if (doc != null && doc.Path != channel && doc.Path.StartsWith(dir))
                        {
                            ret.Add(view);
                        }
                    }
                }
            }

            if (DockableContents != null)
            {
                foreach (var content in DockableContents)
                {
                    var view = content as IView;
                    if (view != null)
                    {
                        var doc = view.Document;
                        if (doc != null && doc.Path != channel && doc.Path.StartsWith(dir))
                        {
                            ret.Add(view);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true on the first dirty document with the "tplt" extension in either collection,
        /// and false only when none of them is dirty.
        /// </summary>
        public bool HasDirtyTemplates()
        {
            foreach (var content in Documents)
            {
                if (!(content is IView)) continue;
                var document = ((IView)content).Document;
                if (document == null) continue;
                if (document.Editor.Extention != "tplt") continue;
                if (document.IsDirty)
                    return true;
            }

            foreach (var content in DockableContents)
            {
                if (!(content is IView)) continue;
                var document = ((IView)content).Document;
                if (document == null) continue;

                if (document.Editor.Extention != "tplt") continue;
                if (document.IsDirty)
                    return true;
            }
            return false;
        }

        public ManagedContentCollection<DocumentContent> Documents
        {
            get { return (ManagedContentCollection<DocumentContent>)GetValue(DocumentsProperty); }
            // Read-only dependency property: only this class and its subclasses can assign it,
            // through DocumentsPropertyKey.
            protected set { SetValue(DocumentsPropertyKey, value); }
        }
    }
}
