/*
 * Drives an autocomplete popup for tags typed into the report's rich text box and, when asked,
 * writes the chosen entry into the document. RefreshAutoComplete first rules out undo/redo,
 * highlighting, a caret not after non-whitespace, and a caret outside a tag. It then opens the
 * popup if needed, collects tag names and finds where the tag ends. From there it either filters
 * the list or replaces document text. The popup, the list, caretAnchor and isFiltering are fields
 * shared with the other ReportView methods; ReleaseWhenListEmpty closes the popup once the list
 * has no entries.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Editors;
using WPFHelpers.Controls;

namespace ReportEditor
{
    public partial class ReportView : ScrollViewer, IView, IDisposable, IComponentConnector, ISelectable, INotifyPropertyChanged
    {
        /// <summary>
        /// With complete false it only filters the popup by the typed text; with complete true it
        /// writes the selected entry, or the first matching list entry, over the tag text and
        /// restores the caret.
        /// </summary>
        private void RefreshAutoComplete(bool complete)
        {
            // Text changes coming from undo/redo or highlighting never open or filter the popup;
            // only the flag is set.
            if (inUndoRedo || isHighlighting)
            {
                isFiltering = true;
                return;
            }

            if (!IsCaretAfterNonWhitespace())
            {
                isFiltering = true;
                return;
            }

            // When caretAnchor is set, it is used in place of the live caret, here and when
            // collecting tag names.
            TextPointer tagStart = FindTagPointer(caretAnchor ?? rtbReport.CaretPosition);
            if ((tagStart == null))
            {
                if ((autoCompleteBox != null))
                {
                    // With no tag under the caret but a popup still open, the run after the
                    // adjacent inline is removed if its background is LightBlue, and the popup's
                    // handlers are then released.
                    Inline inline = rtbReport.CaretPosition.GetAdjacentElement(LogicalDirection.Forward) as Inline;
                    if (inline != null && inline.NextInline is Run)
                    {
                        TextRange nextRange = new TextRange(rtbReport.CaretPosition, inline.NextInline.ContentEnd);
                        if (nextRange.GetPropertyValue(TextElement.BackgroundProperty) is SolidColorBrush brush
                            && brush.Color == Colors.LightBlue
                            && inline.NextInline.Parent is Paragraph paragraph)
                        {
                            paragraph.Inlines.Remove(inline.NextInline);
                        }
                    }

                    ReleaseHandlers();
                }

                isFiltering = true;
                return;
            }

            TextRange tagRange = new TextRange(tagStart, RTBReport.CaretPosition);
            string tagText = tagRange.Text;

            if ((autoCompleteBox == null))
            {
                // After the popup opens, the caret moves to the end of the inline that follows
                // currentInline, when there is one.
                OpenAutoComplete(tagStart);
                if ((currentInline.NextInline != null))
                    rtbReport.CaretPosition = currentInline.NextInline.ContentEnd;
            }

            isFiltering = true;

            // A popup that is still null means OpenAutoComplete did not create one, so the
            // anchored caret is restored and nothing is edited.
            if ((autoCompleteBox == null))
            {
                if ((caretAnchor != null))
                    rtbReport.CaretPosition = caretAnchor;
                ReleaseWhenListEmpty();
                return;
            }

            // lineRange runs from the tag start to the paragraph end; later branches test it for
            // line breaks and tabs and may replace it as a whole.
            TextPointer paragraphEnd = tagStart.Paragraph.ContentEnd;
            TextRange lineRange = new TextRange(tagStart, paragraphEnd);

            CollectTagNames(tagStart, caretAnchor ?? rtbReport.CaretPosition);
            // cachedText holds all text from the tag start to the document end; if no end pointer
            // resolves from it, highlightText is tried instead and the pointer is moved one
            // insertion position forward.
            cachedText = new TextRange(tagStart, rtbReport.Document.ContentEnd).Text;

            TextPointer tagEnd = ResolvePointerForText(tagStart, cachedText);
            if ((tagEnd == null))
            {
                tagEnd = ResolvePointerForText(tagStart, highlightText);
                if ((tagEnd == null))
                    return;
                tagEnd = tagEnd.GetNextInsertionPosition(LogicalDirection.Forward);
            }

            TextRange editRange = new TextRange(rtbReport.CaretPosition, tagEnd);

            if (!complete)
            {
                // Only filter the list with the text typed after the marker.
                if (!tagText.Contains("@"))
                    tagText = "@" + tagText;

                // The list filter is whatever follows the prefix that ReadUntilMarker returns;
                // text with no "@" has one added first, so "ab" is read as "@ab".
                string marker = ReadUntilMarker(tagText);
                string filter = tagText.Substring(marker.Length);

                // The popup text and ItemsSource are updated only when the filter changed and the
                // list has entries.
                if (autoCompleteBox != null && autoCompleteBox.Text != filter && chartList != null && chartList.Count > 0)
                {
                    autoCompleteBox.Text = filter;
                    if ((autoCompleteBox != null))
                        autoCompleteBox.ItemsSource = chartList;
                }

                if (autoCompleteBox == null || chartList != null)
                {
                    if ((caretAnchor != null))
                        rtbReport.CaretPosition = caretAnchor;
                }

                ReleaseWhenListEmpty();
                return;
            }

            bool moveToLineEnd = false;
            Figure figure = new Figure();

            TextPointer selectionStart;
            if ((rtbReport.Selection != null))
                selectionStart = rtbReport.Selection.Start ?? rtbReport.CaretPosition;
            else
                selectionStart = rtbReport.CaretPosition;

            // GetTable fills the figure through its ref argument; a null table sends the edit down
            // the plain-text branch.
            Table table = GetTable(selectionStart, ref figure);

            // With nothing selected, the first list entry, wrapped in an AutoCompleteItem, becomes
            // the selection; an empty or null list leaves it null.
            object selected = autoCompleteBox.AdapterSelectedItem;
            if (selected == null)
            {
                if (chartList == null || chartList.Count <= 0)
                    selected = null;
                else
                    selected = new AutoCompleteItem(chartList[0].ToString());
            }
            autoCompleteBox.AdapterSelectedItem = selected;

            // Outside a table, or when the rest of the line has a line break or tab, the range
            // from the tag start to the next context position is replaced. The choices are tried
            // in order: the item's Name, a selection that starts with the typed text, the first
            // list entry, then ReplaceCommonPrefix when more than one character was typed.
            if (table == null || lineRange.Text.Contains("\r") || lineRange.Text.Contains("\n") || lineRange.Text.Contains("\t"))
            {
                TextPointer contextEnd = tagEnd.GetNextContextPosition(LogicalDirection.Forward);
                if ((contextEnd != null))
                    editRange = new TextRange(tagStart, contextEnd);

                // leading is the prefix ReadUntilMarker returns; typed is the rest of the range,
                // matched against entries without regard to case.
                string leading = ReadUntilMarker(editRange.Text);
                string typed = editRange.Text.Substring(leading.Length);

                if (autoCompleteBox.AdapterSelectedItem is AutoCompleteItem completion)
                {
                    editRange.Text = completion.Name;
                }
                else if (autoCompleteBox.AdapterSelectedItem != null && autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(typed, StringComparison.InvariantCultureIgnoreCase))
                {
                    editRange.Text = autoCompleteBox.AdapterSelectedItem.ToString();
                }
                else if (chartList != null && chartList.Count > 0 && chartList[0].ToString().StartsWith(typed, StringComparison.InvariantCultureIgnoreCase))
                {
                    editRange.Text = chartList[0].ToString();
                }
                else if (autoCompleteBox.AdapterSelectedItem != null && typed.Length > 1)
                {
                    editRange.Text = ReplaceCommonPrefix(typed, autoCompleteBox.AdapterSelectedItem.ToString());
                }

                // Keep the leading whitespace in front of the inserted text.
                if ((leading.Trim() == ""))
                    editRange.Text = leading + editRange.Text;
            }
            else if (autoCompleteBox.AdapterSelectedItem != null && autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(editRange.Text))
            {
                // In a table cell, a selection that starts with the edit text (case-sensitive)
                // replaces the rest of the line.
                lineRange.Text = autoCompleteBox.AdapterSelectedItem.ToString();
            }
            else if (autoCompleteBox.AdapterSelectedItem != null && autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(editRange.Text[0].ToString()))
            {
                // Characters move from the end of head into tail until the selection starts with
                // head; the selection is then written with tail kept. Example: edit text "abX" and
                // selection "abcd" give tail "X", head "ab", result "abcdX".
                string tail = "";
                string head = editRange.Text;
                for (int index = editRange.Text.Length - 1; index >= 0; index--)
                {
                    tail = tail.Insert(0, head[index].ToString());
                    head = head.Remove(head.Length - 1);
                    if (autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(head, StringComparison.InvariantCultureIgnoreCase))
                    {
                        editRange.Text = autoCompleteBox.AdapterSelectedItem.ToString() + tail;
                        break;
                    }
                }
            }
            else if (autoCompleteBox.AdapterSelectedItem != null && autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(lineRange.Text, StringComparison.InvariantCultureIgnoreCase))
            {
                lineRange.Text = autoCompleteBox.AdapterSelectedItem.ToString();
                // Marks that the caret should end up at the end of the replaced line rather than
                // the edit range.
                moveToLineEnd = true;
            }
            else if (autoCompleteBox.AdapterSelectedItem != null && autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(lineRange.Text[0].ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                string tail = "";
                string head = lineRange.Text;
                for (int index = lineRange.Text.Length - 1; index >= 0; index--)
                {
                    tail = tail.Insert(0, head[index].ToString());
                    head = head.Remove(head.Length - 1);
                    // Same trimming as above, but over the whole line and matched
                    // case-sensitively.
                    if (autoCompleteBox.AdapterSelectedItem.ToString().StartsWith(head))
                    {
                        lineRange.Text = autoCompleteBox.AdapterSelectedItem.ToString() + tail;
                        moveToLineEnd = true;
                        break;
                    }
                }
            }
            else if (chartList.Count > 0)
            {
                // Last fallback: the first list entry replaces the edit text only when it starts
                // with it.
                if (chartList[0].ToString().StartsWith(editRange.Text, StringComparison.InvariantCultureIgnoreCase))
                    editRange.Text = chartList[0].ToString();
            }

            // The caret goes to the edit end, or to the line end if the line was replaced; an
            // anchored caret set below takes precedence.
            rtbReport.CaretPosition = editRange.End;
            if (moveToLineEnd)
                rtbReport.CaretPosition = lineRange.End;

            if (autoCompleteBox == null || chartList != null)
            {
                if ((caretAnchor != null))
                    rtbReport.CaretPosition = caretAnchor;
            }

            // The popup is released and focus goes back to the editor after a completion, whatever
            // the list holds.
            ReleaseHandlers();
            rtbReport.Focus();
            ReleaseWhenListEmpty();

            // Closes the popup and refocuses the editor only when the list exists but has no
            // entries.
            void ReleaseWhenListEmpty()
            {
                if (chartList != null && chartList.Count == 0)
                {
                    ReleaseHandlers();
                    rtbReport.Focus();
                }
            }
        }
    }
}
