/*
 * Inserts a block into the report's flow document at a position given by a text pointer, and
 * removes images or charts from the paragraph where the selection starts. InsertBlock walks the
 * top-level blocks in order and places the new block before or after the first block the pointer
 * reaches, or appends it at the end. RemoveImage and RemoveChart run the same sequence, differing
 * only in the flag passed to GetImage and RemoveInnerImages: check for a match, push a memento,
 * clear the image-related fields, remove, mark dirty, then notify the selection handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Documents;
using Editors;

namespace ReportEditor
{
    public partial class ReportView : INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        #region methods
        public void InsertBlock(Block blockToInsert, TextPointer insertPointer)
        {
            // The enumerator is disposed in the finally block, so the early returns below also
            // release it.
            var exsistingBlock = this.reportDocument.DocumentTextBox.Document.Blocks.GetEnumerator();
            try
            {
                bool inserted = false;
                // In an empty document the block simply becomes the only block.
                if (this.reportDocument.DocumentTextBox.Document.Blocks.Count == 0)
                {
                    this.reportDocument.DocumentTextBox.Document.Blocks.Add(blockToInsert);
                    return;
                }
                while (exsistingBlock.MoveNext())
                {
                    var t = exsistingBlock.Current;
                    // A pointer at or before this block's content start goes in front of it; the
                    // first block the pointer does not pass wins.
                    if (insertPointer.CompareTo(t.ContentStart) <= 0)
                    {
                        this.reportDocument.DocumentTextBox.Document.Blocks.InsertBefore(t, blockToInsert);
                        inserted = true;
                        break;
                    }
                    // A pointer inside this block's content puts the new block after it, so an
                    // existing block is never split.
                    if (insertPointer.CompareTo(t.ContentEnd) <= 0)
                    {
                        this.reportDocument.DocumentTextBox.Document.Blocks.InsertAfter(t, blockToInsert);
                        inserted = true;
                        break;
                    }


                }
                if (inserted)
                    return;
                // The pointer lies past every block's content end, so the block is appended.
                this.reportDocument.DocumentTextBox.Document.Blocks.Add(blockToInsert);

            }
            finally
            {
                if (exsistingBlock != null)
                    exsistingBlock.Dispose();
            }

        }

        public void RemoveImage()
        {
            if (this.rtbReport.Selection == null)
            {
                return;
            }

            // With no matching image, nothing changes and no memento is pushed.
            if (this.reportDocument.GetImage(this.rtbReport.Selection.Start, this.rtbReport.Selection.End, false).Count == 0)
            {
                return;
            }
            // The state is saved before any edit so the removal can be undone.
            this.PushReportMemento(null);

            firstKeyDown = true;
            this._selectedImage = null;
            this.previewImage = null;

            try
            {
                if (rtbReport.Selection.Start == null || rtbReport.Selection.End == null)
                {
                    return;
                }

                // Only the paragraph holding the selection start is searched.
                var _para = rtbReport.Selection.Start.Paragraph;

                if (_para != null)
                {
                    RemoveInnerImages(_para, false);
                }
            }
            catch (Exception)
            {
            }

            // This also runs after an exception is swallowed above.
            reportDocument.IsDirty = true;
            if (this.selectionHandler != null)
            {
                // The selected image has been cleared, so the document's own properties are sent
                // instead.
                this.selectionHandler.Invoke(this.getPropertyForDoc(), null);
            }
        }



        public void RemoveChart()
        {
            if (this.rtbReport.Selection == null)
            {
                return;
            }

            if (this.reportDocument.GetImage(this.rtbReport.Selection.Start, this.rtbReport.Selection.End, true).Count == 0)
            {
                return;
            }
            // Same steps as RemoveImage, with the flag set to true.
            this.PushReportMemento(null);

            firstKeyDown = true;
            this._selectedImage = null;
            this.previewImage = null;

            try
            {
                if (rtbReport.Selection.Start == null || rtbReport.Selection.End == null)
                {
                    return;
                }

                var _para = rtbReport.Selection.Start.Paragraph;

                if (_para != null)
                {
                    RemoveInnerImages(_para, true);
                }
            }
            catch (Exception)
            {
            }

            reportDocument.IsDirty = true;
            if (this.selectionHandler != null)
            {
                this.selectionHandler.Invoke(this.getPropertyForDoc(), null);
            }
        }
        #endregion
    }
}
