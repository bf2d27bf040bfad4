// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.CodeCompletion): an entry of a completion list,
// which puts its text into the text area when chosen.
using System;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }

        string Text { get; }

        /// <summary>
        /// What the list shows for the entry.
        /// </summary>
        object Content { get; }

        object Description { get; }

        double Priority { get; }

        /// <summary>
        /// Puts the entry into the text area; completionSegment is the text typed since the list
        /// opened.
        /// </summary>
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }
}
