// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Folding): keeps the foldings of a document,
// sorted by start, moving them with the document's changes. The editor shows the text unfolded.
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class FoldingManager
    {
        private readonly List<FoldingSection> foldings = new List<FoldingSection>();

        public FoldingManager(TextDocument document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Document.Changed += OnDocumentChanged;
        }

        public TextDocument Document { get; }

        public IEnumerable<FoldingSection> AllFoldings
        {
            get { return foldings.ToList(); }
        }

        /// <summary>
        /// Makes a folding manager for the text area's document.
        /// </summary>
        public static FoldingManager Install(TextArea textArea)
        {
            if (textArea == null)
                throw new ArgumentNullException(nameof(textArea));
            return new FoldingManager(textArea.Document);
        }

        /// <summary>
        /// Stops following the document.
        /// </summary>
        public static void Uninstall(FoldingManager manager)
        {
            if (manager == null)
                throw new ArgumentNullException(nameof(manager));
            manager.Document.Changed -= manager.OnDocumentChanged;
        }

        public FoldingSection CreateFolding(int startOffset, int endOffset)
        {
            if (startOffset > endOffset)
                throw new ArgumentException("startOffset must be less than endOffset");
            FoldingSection section = new FoldingSection(startOffset, endOffset);
            int index = foldings.FindIndex(f => f.StartOffset > startOffset);
            foldings.Insert(index < 0 ? foldings.Count : index, section);
            return section;
        }

        public void RemoveFolding(FoldingSection folding)
        {
            foldings.Remove(folding);
        }

        public void Clear()
        {
            foldings.Clear();
        }

        /// <summary>
        /// Replaces the foldings with the new ones, which must be sorted by start. A folding that
        /// is found again (same start and end) keeps whether it is folded; a new one starts as
        /// DefaultClosed says. When firstErrorOffset is not -1, the foldings from that offset on
        /// are kept even if absent, since the strategy could not read that far.
        /// </summary>
        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            if (newFoldings == null)
                throw new ArgumentNullException(nameof(newFoldings));
            if (firstErrorOffset < 0)
                firstErrorOffset = int.MaxValue;

            List<FoldingSection> old = foldings.ToList();
            foldings.Clear();
            int lastStart = -1;
            foreach (NewFolding newFolding in newFoldings)
            {
                if (newFolding.StartOffset < lastStart)
                    throw new ArgumentException("newFoldings must be sorted by start offset");
                lastStart = newFolding.StartOffset;
                if (newFolding.StartOffset >= firstErrorOffset)
                    continue;

                FoldingSection existing = old.FirstOrDefault(f => f.StartOffset == newFolding.StartOffset && f.EndOffset == newFolding.EndOffset);
                if (existing != null)
                {
                    old.Remove(existing);
                    existing.Title = newFolding.Name;
                    foldings.Add(existing);
                }
                else
                {
                    foldings.Add(new FoldingSection(newFolding.StartOffset, newFolding.EndOffset) { Title = newFolding.Name, IsFolded = newFolding.DefaultClosed });
                }
            }
            foldings.AddRange(old.Where(f => f.StartOffset >= firstErrorOffset));
            foldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
        }

        private void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            // A folding whose text was removed whole goes with it.
            foldings.RemoveAll(f => e.RemovalLength > 0 && f.StartOffset >= e.Offset && f.EndOffset <= e.Offset + e.RemovalLength);
            foreach (FoldingSection folding in foldings)
            {
                int start = folding.StartOffset < e.Offset ? folding.StartOffset : e.GetNewOffset(folding.StartOffset);
                int end = folding.EndOffset < e.Offset ? folding.EndOffset : e.GetNewOffset(folding.EndOffset);
                folding.StartOffset = start;
                folding.EndOffset = Math.Max(start, end);
            }
        }
    }
}
