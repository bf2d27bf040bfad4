/*
 * Works out where a tag expression typed into the report's rich text box ends, so that a text
 * pointer can be placed just after it. FindBracketIndex scans plain text with a regex for
 * brackets, dots and the separator pattern, and returns the last index of the expression, or -1
 * when it is rejected. GetInsertionPointAfterText reads the text from a pointer to its paragraph
 * end and turns that index into a position through FindPosition. ResolvePointerForText looks at
 * the character after the caret to choose between that route and measuring the given text
 * directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using Tag = Kernel.Tag;
using Editors;

using System.Windows.Documents;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Returns the index of the last character that belongs to the tag expression
        /// at the start of the given text.
        /// </summary>
        private int FindBracketIndex(string text)
        {
            int index = -1;

            // Only the first bracket or separator matters here, and it picks which of the three
            // scans below applies.
            Match first = new Regex("[\\[\\]]|" + separatorPattern).Match(text);

            if (!first.Success)
            {
                // With no bracket or separator, the whole text counts as one expression.
                return text.Length - 1;
            }

            if (first.Groups[0].Value == "[")
            {
                int depth = 0;
                bool closed = false;
                int segmentStart = 0;
                Tag.TagManager manager = null;
                bool invalid = false;

                // Dots are only matched in this branch, because they split segments only after a
                // bracketed part.
                MatchCollection matches = new Regex("[\\[\\]\\.]|" + separatorPattern).Matches(text);

                foreach (Group group in matches)
                {
                    if (group.Value == "[")
                    {
                        if (closed)
                        {
                            // A second bracket after the outer pair has closed starts new content,
                            // so the expression ends just before it. For "[a]]" the pairs close at
                            // index 2 and the extra "]" at 3 gives 2.
                            index = group.Index - 1;
                            break;
                        }

                        depth++;
                    }
                    else if (group.Value == "]")
                    {
                        if (closed)
                        {
                            index = group.Index - 1;
                            break;
                        }

                        depth--;

                        if (depth == 0)
                        {
                            closed = true;
                        }
                    }
                    else if (group.Value == ".")
                    {
                        // Dots inside brackets belong to the bracketed content and are skipped.
                        if (depth != 0)
                        {
                            continue;
                        }

                        // The manager is passed by ref so each resolved segment can carry over
                        // into the next call. On success the scan reopens for a further bracketed
                        // part after the dot.
                        if (TryResolveTag(text, segmentStart, group.Index, ref manager))
                        {
                            closed = false;
                            segmentStart = group.Index + 1;
                        }
                        else
                        {
                            // When the segment does not resolve, the whole path before the dot is
                            // checked. An unknown path makes the call return -1.
                            string path = NormalizeBracketPath(text.Substring(0, group.Index));

                            if (Kernel.Tag.TagManager.GetITag(path) == null)
                            {
                                invalid = true;
                                break;
                            }
                        }
                    }
                    else if (group.Value == "\r" || depth == 0)
                    {
                        // A carriage return at any depth, or another separator at depth 0, ends
                        // the expression. A text of two characters or fewer is rejected instead.
                        if (text.Length <= 2)
                        {
                            invalid = true;
                            break;
                        }

                        index = group.Index - 1;
                        break;
                    }
                }

                if (invalid)
                {
                    return -1;
                }

                if (index == -1)
                {
                    // An expression that never hits a terminator runs to the end of the text.
                    index = text.Length - 1;
                }

                return index;
            }

            if (first.Groups[0].Value == "]")
            {
                // A leading "]" ends the expression just before it.
                return first.Groups[0].Index - 1;
            }

            if (text.Length <= 1)
            {
                // Here the first match is a separator. With a text of at most one character, index
                // is still -1.
                return index;
            }

            return first.Index - 1;
        }

        private TextPointer GetInsertionPointAfterText(TextPointer pointer)
        {
            if (pointer == null)
            {
                return null;
            }

            string text = new TextRange(pointer, pointer.Paragraph.ContentEnd).Text;
            // The part returned by ReadUntilMarker is removed, so the scan starts at the
            // expression itself.
            string prefix = ReadUntilMarker(text);
            text = text.Substring(prefix.Length);

            int index = FindBracketIndex(text);

            return FindPosition(index, pointer).GetNextInsertionPosition(LogicalDirection.Forward);
        }

        private TextPointer ResolvePointerForText(TextPointer pointer, string text)
        {
            if (pointer == null)
            {
                return null;
            }

            // Trailing tabs and line breaks are dropped so they do not count as separators when
            // the text is measured.
            while (text.EndsWith("\t") || text.EndsWith("\r") || text.EndsWith("\n"))
            {
                text = text.Remove(text.Length - 1);
            }

            // At the end of the document there is no next character to check, so the paragraph
            // text is scanned instead.
            if (rtbReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward) == null)
            {
                return GetInsertionPointAfterText(pointer);
            }

            string nextText = new TextRange(rtbReport.CaretPosition, rtbReport.CaretPosition.GetNextInsertionPosition(LogicalDirection.Forward)).Text;

            if (nextText.IndexOfAny(separators) == 0
                || nextText.IndexOf('[') == 0
                || nextText.IndexOf(']') == 0)
            {
                return GetInsertionPointAfterText(pointer);
            }

            int index = FindBracketIndex(text);
            // Adding one turns the last index into a length. "abc" with no separator gives 2, then
            // 3, while a rejected -1 becomes 0 and falls through to null.
            index++;

            if (index > 0)
            {
                return FindPosition(index, pointer);
            }

            return null;
        }
    }
}
