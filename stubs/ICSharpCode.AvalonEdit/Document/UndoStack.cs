// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): the undo history of a document.
// Every change is recorded; Undo puts the removed text back, Redo makes the change again.
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class UndoStack
    {
        private readonly List<DocumentChangeEventArgs> undo = new List<DocumentChangeEventArgs>();
        private readonly List<DocumentChangeEventArgs> redo = new List<DocumentChangeEventArgs>();
        private TextDocument document;
        private bool replaying;

        internal void Attach(TextDocument owner)
        {
            document = owner;
        }

        public bool CanUndo
        {
            get { return undo.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redo.Count > 0; }
        }

        public bool Undo()
        {
            if (undo.Count == 0)
                return false;
            DocumentChangeEventArgs change = undo[undo.Count - 1];
            undo.RemoveAt(undo.Count - 1);
            replaying = true;
            try
            {
                document.Replace(change.Offset, change.InsertionLength, change.RemovedText);
            }
            finally
            {
                replaying = false;
            }
            redo.Add(change);
            return true;
        }

        public bool Redo()
        {
            if (redo.Count == 0)
                return false;
            DocumentChangeEventArgs change = redo[redo.Count - 1];
            redo.RemoveAt(redo.Count - 1);
            replaying = true;
            try
            {
                document.Replace(change.Offset, change.RemovalLength, change.InsertedText);
            }
            finally
            {
                replaying = false;
            }
            undo.Add(change);
            return true;
        }

        /// <summary>
        /// Forgets the whole history.
        /// </summary>
        public void ClearAll()
        {
            undo.Clear();
            redo.Clear();
        }

        /// <summary>
        /// Every change becomes its own undo step. AvalonEdit merges the changes made inside one
        /// document update group (BeginUpdate to EndUpdate) into a single step.
        /// </summary>
        internal void Push(DocumentChangeEventArgs change)
        {
            if (replaying)
                return;
            undo.Add(change);
            redo.Clear();
        }
    }
}
