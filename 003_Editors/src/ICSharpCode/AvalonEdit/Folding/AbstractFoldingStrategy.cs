/*
 * Base for folding strategies: a subclass computes the foldings for a document, and UpdateFoldings
 * passes them, with the reported first error offset, to the given FoldingManager.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Folding
{
    public abstract class AbstractFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            // This 0 never reaches the manager, because the out parameter must be assigned by
            // every override before it returns.
            int firstErrorOffset = 0;
            IEnumerable<NewFolding> newFoldings;
            {
                newFoldings = CreateNewFoldings(document, out firstErrorOffset);
            }

            manager.UpdateFoldings(newFoldings, firstErrorOffset);

        }

        public abstract IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset);
    }
}
