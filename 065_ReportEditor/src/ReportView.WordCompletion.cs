/*
 * Handles autocomplete and undo bookkeeping for the report editor. A key press pushes a pending
 * resize or content change onto the undo history. Picking a suggestion from the drop-down replaces
 * the tag text at the caret and moves the caret past it, and a mouse release commits the
 * highlighted suggestion. Mouse-down sets isFocusHandled and a committing mouse-up clears it. Two
 * helpers work on tag paths: one walks nested tag managers, the other keeps only the integer
 * entries of each bracketed index list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Editors;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        #region WordCompletion
        private void HandleKeyDown(Object sender, KeyEventArgs e)
        {
            // Resize is checked before content change, and each branch nulls documentCopy after
            // pushing it, so each snapshot is pushed at most once.
            if (isResizing)
            {
                isResizing = false;
                PushReportMemento(documentCopy);
                documentCopy = null;
            }
            if (contentChanged)
            {
                contentChanged = false;
                PushRichTextMemento(documentCopy);
                documentCopy = null;
            }
        }

        private void HandleDropDownClosed(Object sender, RoutedEventArgs e)
        {
            // Refresh is skipped while undo or redo is replaying. This path passes false, while
            // the mouse-up commit passes true.
            if (!((ReportDocument)Document).InUndoRedo && autoCompleteBox != null && autoCompleteBox.IsDropDownOpen)
            {
                RefreshAutoComplete(false);
            }
        }

        private void HandleSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (isLoaded || e.AddedItems.Count == 0 || (String)e.AddedItems[0] == "")
                return;

            if (currentParagraph == null || currentInline == null)
                return;

            // The text from the tag start to the document end is cached so ResolvePointerForText
            // can find where the tag ends.
            TextPointer selStart = FindTagPointer(rtbReport.CaretPosition);
            if (selStart == null)
                return;
            cachedText = new TextRange(selStart, rtbReport.Document.ContentEnd).Text;
            TextPointer selEnd = ResolvePointerForText(selStart, cachedText);
            if (selEnd == null)
                return;

            TextRange textRange = new TextRange(selStart, selEnd);
            textRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(Colors.White));
            textRange.Text = (String)e.AddedItems[0];
            if (chartList.Count == 0)
                ReleaseHandlers();

            // The replacement changed the text length, so the tag end is resolved again before the
            // caret is moved.
            cachedText = new TextRange(selStart, rtbReport.Document.ContentEnd).Text;
            selEnd = ResolvePointerForText(selStart, cachedText);
            if (selEnd == null)
                return;
            // Moves the caret one insertion position forward while it still lies before the tag
            // end.
            if (rtbReport.CaretPosition.CompareTo(selEnd) < 0 && rtbReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward) != null)
            {
                rtbReport.CaretPosition = rtbReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward);
            }

            selStart = FindTagPointer(rtbReport.CaretPosition);
            // If no tag start is found at the caret, the search is retried once from the next
            // insertion position; at the document end it gives up.
            if (selStart == null)
            {
                TextPointer nextPosition = rtbReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward);
                if (nextPosition == null)
                    return;
                rtbReport.CaretPosition = nextPosition;
                selStart = FindTagPointer(rtbReport.CaretPosition);
                if (selStart == null)
                    return;
            }

            rtbReport.CaretPosition = selStart;
            // Advances one insertion position per character of the chosen suggestion from the tag
            // start, so for "Speed" the caret moves five positions and ends right after the
            // inserted plain text.
            int sameCount = 0;
            while (sameCount < ((String)e.AddedItems[0]).Length)
            {
                RTBReport.CaretPosition = RTBReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward);
                ++sameCount;
            }
            RTBReport.Focus();
        }

        private void HandleMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (autoCompleteBox != null)
            {
                // Commits only when an item is highlighted, and marks the event handled so the
                // click is not processed further.
                if (autoCompleteBox.AdapterSelectedItem == null)
                    return;
                RefreshAutoComplete(true);
                isFocusHandled = false;
                e.Handled = true;
            }
        }

        private void HandleMouseDown(Object sender, MouseButtonEventArgs e)
        {
            isFocusHandled = true;
        }

        /// <summary>
        /// Walks down from tag, looking up a member on each step by the second-to-last path segment
        /// with idx + 1 as the level. A vector is followed only when its Current element is a tag
        /// manager. The walk stops when the lookup returns the same node or the vector's sample.
        /// idx reports the steps taken, and a three-segment path allows at most two steps.
        /// </summary>
        private Kernel.Tag.ITypeString ResolveTagPath(Kernel.Tag.ITypeString tag, string[] strArray, out int idx)
        {
            Kernel.Tag.ITypeString current = tag, previous;
            for (idx = 0; idx < strArray.Length - 1; ++idx)
            {
                if (!(current is Kernel.Tag.TagManager))
                {
                    if (!(current is Kernel.Tag.AbstractVector) || !(((Kernel.Tag.AbstractVector)current).Current is Kernel.Tag.TagManager))
                        break;
                }
                previous = current;
                current = Kernel.Tag.TagManager.FindMember(current, strArray[strArray.Length - 2], idx + 1);
                if (ReferenceEquals(current, previous))
                    break;
                if (previous is Kernel.Tag.AbstractVector && ReferenceEquals(current, ((Kernel.Tag.AbstractVector)previous).getSample()))
                    break;
            }
            return current;
        }

        /// <summary>
        /// Rewrites bracket groups so that only their integer entries remain, e.g. "v[ 1, x]"
        /// becomes "v[1]". Brackets are matched by depth, so "v[a[1]]" is one group: stripping its
        /// brackets leaves "a1", which is not an integer, giving "v[]". An unclosed bracket
        /// truncates the result just after it, so "v[1" returns "v[".
        /// </summary>
        private String NormalizeBracketPath(String a)
        {
            String matchTextSnippet = a;
            String currentVar = "";
            Int32 currentMinIndex = 0;

            while (currentMinIndex < matchTextSnippet.Length && matchTextSnippet.Substring(currentMinIndex).Contains('['))
            {
                Int32 openIndex = currentMinIndex + matchTextSnippet.Substring(currentMinIndex).IndexOf('[');
                currentVar = matchTextSnippet.Substring(currentMinIndex).Split('[')[0];
                if (currentVar.StartsWith(lastText))
                    currentVar = currentVar.Substring(1);

                Int32 depth = 0;
                Int32 closeIndex = -1;
                foreach (Match match in new Regex("[\\[\\]]").Matches(matchTextSnippet.Substring(currentMinIndex)))
                {
                    if (match.Value == "[")
                    {
                        ++depth;
                    }
                    else if (match.Value == "]")
                    {
                        --depth;
                        if (depth == 0)
                        {
                            closeIndex = currentMinIndex + match.Index;
                            break;
                        }
                    }
                }

                if (closeIndex == -1)
                    return matchTextSnippet.Substring(0, openIndex + 1);

                String replaceIndex = matchTextSnippet.Substring(openIndex, closeIndex - openIndex + 1);
                String[] varList = replaceIndex.Split(',');
                replaceIndex = "[";
                for (Int32 i = 0; i < varList.Length; ++i)
                {
                    if (varList[i].Contains("["))
                        varList[i] = varList[i].Replace("[", "");
                    if (varList[i].Contains("]"))
                        varList[i] = varList[i].Replace("]", "");
                    // TryParse accepts surrounding whitespace, so " 1" yields 1, and entries that
                    // fail to parse are dropped.
                    if (Int32.TryParse(varList[i], out Int32 index))
                        replaceIndex = String.Concat(replaceIndex, (i == 0 ? "" : ","), index.ToString());
                }
                replaceIndex += "]";

                // Only the first textual occurrence of the original group is replaced. Scanning
                // then resumes at the rewritten group's length plus one past its opening bracket.
                Regex regex = new Regex(Regex.Escape(matchTextSnippet.Substring(openIndex, closeIndex - openIndex + 1)));
                matchTextSnippet = regex.Replace(matchTextSnippet, replaceIndex, 1);
                currentMinIndex = openIndex + replaceIndex.Length + 1;
            }
            return matchTextSnippet;
        }

        #endregion
    }
}
