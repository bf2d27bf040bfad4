/*
 * Holds the event plumbing and state fields of a WPF user control that edits tags. Four multicast
 * events (undo/redo paste, data grid selection change, paste of a new tag and tag insertion) each
 * keep a private backing delegate and use custom add/remove accessors. These accessors update that
 * field with a lock-free compare-and-swap loop instead of a lock. Each Register method first
 * strips any existing subscriptions with the same target method before adding the handler, so
 * repeated registration does not stack duplicate calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using ConfigSuite;
using Microsoft.Win32;
using Kernel;
using Memento;
using WPFHelpers.Controls;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using Image = System.Drawing.Image;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using AlarmsEditor.Controls;
using System.Windows.Documents;
using OPCHDAClientEditor;
using Point = System.Windows.Point;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for TagsObject.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public partial class TagsObject : UserControl, IDisposable
    {
        #region Undo/Redo & Events
        /// <summary>
        /// Backing delegate for UndoRedoPasteEvent; null means nobody is subscribed.
        /// </summary>
        private UndoRedoPasteHandler? undoRedoPasteDelegate;
        public event UndoRedoPasteHandler UndoRedoPasteEvent
        {
            // Delegates are immutable, so each attempt builds a new combined delegate from a
            // snapshot. CompareExchange stores it only if the field still holds that snapshot. If
            // another thread changed the field in between, the loop retries with the fresh value.
            // Without the retry, one of two concurrent subscribers could be silently dropped.
            add
            {
                UndoRedoPasteHandler? tmp;
                UndoRedoPasteHandler? comparand;

                do
                {
                    tmp = undoRedoPasteDelegate;
                    comparand = (UndoRedoPasteHandler?)Delegate.Combine(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref undoRedoPasteDelegate, comparand, tmp));
            }
            // Mirrors the add loop with Delegate.Remove. If value is not in the list, the result
            // equals the snapshot and nothing changes. Removing the last subscriber leaves the
            // field null.
            remove
            {
                UndoRedoPasteHandler? tmp;
                UndoRedoPasteHandler? comparand;

                do
                {
                    tmp = undoRedoPasteDelegate;
                    comparand = (UndoRedoPasteHandler?)Delegate.Remove(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref undoRedoPasteDelegate, comparand, tmp));
            }
        }
        /// <summary>
        /// Removing matching entries first means calling this twice with the same handler leaves
        /// one invocation entry rather than two, so the handler runs once per raise.
        /// </summary>
        public void RegisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            if (undoRedoPasteDelegate != null)
                UnregisterUndoRedoPaste(handler);

            UndoRedoPasteEvent += handler;
        }
        public void UnregisterUndoRedoPaste(UndoRedoPasteHandler handler)
        {
            // Guards against calling GetInvocationList on a null delegate when there are no
            // subscribers.
            if (undoRedoPasteDelegate == null)
                return;

            // GetInvocationList returns a separate array, so unsubscribing inside the loop does
            // not disturb the enumeration.
            foreach (Delegate dlg in undoRedoPasteDelegate.GetInvocationList())
            {
                // Matches on Method alone, not Target. The same method bound to different object
                // instances is therefore all removed, for example two TagsObject-hosting windows
                // subscribing the same handler method.
                if (dlg.Method != handler.Method)
                    continue;

                // Removes the exact delegate found in the list, so its own target is what gets
                // unsubscribed.
                UndoRedoPasteEvent -= (UndoRedoPasteHandler)dlg;
            }
        }
        /// <summary>
        /// Backing delegate for DataGridSelectionChangedEvent, updated by the same compare-and-swap
        /// pattern.
        /// </summary>
        private DataGridSelectionChangedHandler? dataGridSelectionChangedDelegate;
        public event DataGridSelectionChangedHandler DataGridSelectionChangedEvent
        {
            add
            {
                DataGridSelectionChangedHandler? tmp;
                DataGridSelectionChangedHandler? comparand;

                do
                {
                    tmp = dataGridSelectionChangedDelegate;
                    comparand = (DataGridSelectionChangedHandler?)Delegate.Combine(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref dataGridSelectionChangedDelegate, comparand, tmp));
            }
            remove
            {
                DataGridSelectionChangedHandler? tmp;
                DataGridSelectionChangedHandler? comparand;

                do
                {
                    tmp = dataGridSelectionChangedDelegate;
                    comparand = (DataGridSelectionChangedHandler?)Delegate.Remove(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref dataGridSelectionChangedDelegate, comparand, tmp));
            }
        }
        /// <summary>
        /// Same de-duplication as RegisterUndoRedoPaste, applied to selection-changed handlers.
        /// </summary>
        public void RegisterDataGridSelectionChanged(DataGridSelectionChangedHandler handler)
        {
            if (dataGridSelectionChangedDelegate != null)
                UnregisterDataGridSelectionChanged(handler);

            DataGridSelectionChangedEvent += handler;
        }
        public void UnregisterDataGridSelectionChanged(DataGridSelectionChangedHandler handler)
        {
            if (dataGridSelectionChangedDelegate == null)
                return;

            // Matches by Method only, so every entry for that method is removed whatever object it
            // is bound to.
            foreach (Delegate dlg in dataGridSelectionChangedDelegate.GetInvocationList())
            {
                if (dlg.Method != handler.Method)
                    continue;

                DataGridSelectionChangedEvent -= (DataGridSelectionChangedHandler)dlg;
            }
        }
        /// <summary>
        /// Backing delegate for PasteNewTagEvent; null when there are no subscribers.
        /// </summary>
        private PasteNewTagHandler? pasteNewTagDelegate;
        public event PasteNewTagHandler PasteNewTagEvent
        {
            add
            {
                PasteNewTagHandler? tmp;
                PasteNewTagHandler? comparand;

                do
                {
                    tmp = pasteNewTagDelegate;
                    comparand = (PasteNewTagHandler?)Delegate.Combine(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref pasteNewTagDelegate, comparand, tmp));
            }
            remove
            {
                PasteNewTagHandler? tmp;
                PasteNewTagHandler? comparand;

                do
                {
                    tmp = pasteNewTagDelegate;
                    comparand = (PasteNewTagHandler?)Delegate.Remove(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref pasteNewTagDelegate, comparand, tmp));
            }
        }
        /// <summary>
        /// Clears earlier subscriptions of the same method before adding, so a handler is not
        /// invoked several times per paste.
        /// </summary>
        public void RegisterPasteNewTag(PasteNewTagHandler handler)
        {
            if (pasteNewTagDelegate != null)
                UnregisterPasteNewTag(handler);

            PasteNewTagEvent += handler;
        }
        public void UnregisterPasteNewTag(PasteNewTagHandler handler)
        {
            if (pasteNewTagDelegate == null)
                return;

            // Takes the invocation list as an array snapshot before the loop changes the event
            // through its remove accessor.
            Delegate[] d = pasteNewTagDelegate.GetInvocationList();

            foreach (var dlg in d)
            {
                if (dlg.Method != handler.Method)
                    continue;

                PasteNewTagEvent -= (PasteNewTagHandler)dlg;
            }
        }
        /// <summary>
        /// Despite its name this is the backing delegate for InsertTagEvent, not a single handler.
        /// </summary>
        private InsertTagHandler? insertTagHandler;
        public event InsertTagHandler InsertTagEvent
        {
            add
            {
                InsertTagHandler? tmp;
                InsertTagHandler? comparand;

                do
                {
                    // Same snapshot/combine/compare-and-swap retry as the other events.
                    tmp = insertTagHandler;
                    comparand = (InsertTagHandler?)Delegate.Combine(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref insertTagHandler, comparand, tmp));
            }
            remove
            {
                InsertTagHandler? tmp;
                InsertTagHandler? comparand;

                do
                {
                    tmp = insertTagHandler;
                    comparand = (InsertTagHandler?)Delegate.Remove(tmp, value);
                } while (tmp != Interlocked.CompareExchange(ref insertTagHandler, comparand, tmp));
            }
        }
        /// <summary>
        /// When any insert subscriber exists, UnregisterInsertTag runs with the handler before it
        /// is added.
        /// </summary>
        public void RegisterInsertTag(InsertTagHandler handler)
        {
            if (insertTagHandler != null)
                UnregisterInsertTag(handler);

            InsertTagEvent += handler;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts as an empty string-to-string map; the field is nullable, so code using it may
        /// need a null check.
        /// </summary>
        private Dictionary<string, string>? cellValues = new();
        private HashSet<MenuItem>? menuItems = new();
        private bool isInitialized;
        /// <summary>
        /// Starts as a view over an empty string list, so the field is non-null before any tags are
        /// supplied.
        /// </summary>
        private ListCollectionView tagsView = new(new List<string>());
        private bool isDisposed;
        /// <summary>
        /// Static, so one value is shared by every TagsObject in the process.
        /// </summary>
        private static TagsObject? Instance;

        #endregion
    }
}
