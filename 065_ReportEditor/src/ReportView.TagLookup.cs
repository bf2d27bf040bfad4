/*
 * Finds where the @-tag that owns a caret position starts in a WPF rich text paragraph, and
 * resolves tag names into nested TagManager scopes. FindTagPointer reads the paragraph text up to
 * the caret from right to left, tracking @, square brackets and separators. It can shift a found
 * index by GetBulletIndentLevel's list-marker offset before turning it into a TextPointer.
 * TryResolveTag narrows a TagManager reference one name at a time, starting from the static
 * TagsMap when no scope is given yet.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Microsoft.Win32;

using Editors;
using Kernel;
using Kernel.Tag;

namespace ReportEditor
{
    /// <summary>
    /// Representa el panel donde se muestra el <see cref="Report"/> seleccionado.
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Busca el inicio de la etiqueta (@) que corresponde a la posición indicada,
        /// teniendo en cuenta los corchetes anidados del párrafo.
        /// </summary>
        /// <param name="a">Posición desde la que se busca hacia atrás</param>
        /// <returns><see cref="TextPointer"/> al inicio de la etiqueta, o null si no hay ninguna</returns>
        private TextPointer FindTagPointer(TextPointer a)
        {
            // Net count of brackets seen while walking leftwards: each ']' adds one and each '['
            // subtracts one, so -1 means the walk has left one unclosed '[' behind it.
            int depth = 0;

            if (a.Paragraph == null)
            {
                return null;
            }

            string text = new TextRange(a.Paragraph.ContentStart, a).Text;
            // RightToLeft makes matches[0] the match nearest to a; separatorPattern is included so
            // separators also appear as matches and can stop a scan.
            MatchCollection matches = new Regex("[@\\[\\]]|" + separatorPattern, RegexOptions.RightToLeft).Matches(text);

            // Leading separator matches are passed over; the first @, '[' or ']' reached decides
            // the result, since each of those branches returns.
            for (int e = 0; e < matches.Count; e++)
            {
                string value = matches[e].Value;

                if (value == "@")
                {
                    // The index checked here is that of the nearest match; it is accepted at text
                    // start, after a separator, after '[' or as the last character.
                    int index = matches[0].Index;
                    if (index == 0
                        || text.Substring(0, index).LastIndexOfAny(separators) == index - 1
                        || text[index - 1] == '['
                        || index == text.Length - 1)
                    {
                        // The bullet offset is zero or negative, so list markers in the text pull
                        // the position back before it is mapped from ContentStart.
                        index += GetBulletIndentLevel(text);
                        return FindPosition(index, a.Paragraph.ContentStart);
                    }

                    return null;
                }

                if (value == "[")
                {
                    // Example: for text "@x[" the matches are '[' at 2 then '@' at 0; depth drops
                    // to -1, and the @ at index 0 is returned as the owning tag.
                    foreach (Group match in matches)
                    {
                        if (match.Value == "]")
                        {
                            depth++;
                        }
                        else if (match.Value == "[")
                        {
                            depth--;
                        }
                        else if (match.Value == "@")
                        {
                            if (depth != -1)
                            {
                                continue;
                            }

                            if (match.Index == 0
                                || text.Substring(0, match.Index).LastIndexOfAny(separators) == match.Index - 1
                                || text[match.Index - 1] == '[')
                            {
                                return FindPosition(match.Index, a.Paragraph.ContentStart);
                            }
                        }
                        else if (depth == -1)
                        {
                            // A separator met while directly inside the open bracket means no tag
                            // owns the caret.
                            return null;
                        }
                    }

                    return null;
                }

                if (value == "]")
                {
                    int found = -1;

                    // Example: for "@a[b]" the matches are ']' at 4, '[' at 2 and '@' at 0; depth
                    // goes 1, 0, and the @ at depth 0 is returned.
                    foreach (Group match in matches)
                    {
                        if (match.Value == "]")
                        {
                            depth++;
                        }
                        else if (match.Value == "[")
                        {
                            depth--;
                        }
                        else if (match.Value == "@")
                        {
                            if (depth == 0)
                            {
                                if (match.Index == 0
                                    || text.Substring(0, match.Index).LastIndexOfAny(separators) == match.Index - 1
                                    || text[match.Index - 1] == '[')
                                {
                                    return FindPosition(match.Index, a.Paragraph.ContentStart);
                                }
                            }
                            else if (depth > 0
                                && (match.Index == 0
                                    || text.Substring(0, match.Index).LastIndexOfAny(separators) == match.Index - 1))
                            {
                                // Because matches run right to left, each later hit overwrites
                                // found, so the leftmost qualifying @ inside closed brackets is
                                // kept.
                                found = match.Index;
                            }
                        }
                        else if (depth == 0)
                        {
                            return null;
                        }
                    }

                    if (found < 0)
                    {
                        return null;
                    }

                    return FindPosition(found, a.Paragraph.ContentStart);
                }
            }

            // Reached when there are no matches or only separator matches.
            return null;
        }

        /// <summary>
        /// Calcula el desplazamiento que producen la viñeta o la numeración al comienzo de una línea
        /// de una lista, para imitar MSWord.
        /// </summary>
        /// <param name="a">Texto de la línea del TextPointer</param>
        /// <returns>Desplazamiento (cero o negativo)</returns>
        private int GetBulletIndentLevel(string a)
        {
            int level = 0;

            // Only text containing a tab is treated as a list line.
            if (!a.Contains('\t'))
            {
                return level;
            }

            //Viñeta (punto medio)
            if (a[0] == '•')
            {
                if (a.Length <= 2 || a[1] != '\t')
                {
                    return level;
                }

                // "•\tx" gives -1; "•\t x" gives -2.
                level--;
                if (a[2] != ' ')
                {
                    return level;
                }

                level--;
                return level;
            }

            //Numeración
            int dotIndex = a.IndexOf(".");
            // A missing dot or one at index 0 means no numbering.
            if (dotIndex <= 0)
            {
                return level;
            }

            // Each character before the dot must be a digit and costs one step, e.g. "12.\t x"
            // gives -2 here, -3 after the dot, then -4.
            for (int index = 0; index < dotIndex; index++)
            {
                if (!int.TryParse(a[index].ToString(), out int digit))
                {
                    // A non-digit returns 0 rather than the partial count.
                    return 0;
                }

                level--;
            }

            level--;
            if (a.Length <= dotIndex + 2 || a[dotIndex + 1] != '\t' || a[dotIndex + 2] != ' ')
            {
                return level;
            }

            level--;
            return level;
        }

        /// <summary>
        /// On true the ref argument is replaced by the TagManager the name resolves to; on false it
        /// is left unchanged.
        /// </summary>
        private bool TryResolveTag(string _value, int _start, int _end, ref TagManager _tagManager)
        {
            string tagName;
            ITypeString tag;
            object tagValue;

            // Takes the characters from _start up to but not including _end.
            tagName = _value.Substring(_start, _end - _start);
            {
                string prefixed = tagName;
                if (prefixed.StartsWith('@'.ToString()))
                {
                    tagName = tagName.Substring(1);
                }
            }
            // Only the name before the first '[' is looked up, so "@a[x]" resolves "a".
            if (tagName.Contains('['))
            {
                tagName = tagName.Substring(0, tagName.IndexOf('['));
            }

            // With a current scope, the name is looked up in it as given, without changing case.
            if (_tagManager != null)
            {
                tagValue = _tagManager.Get(tagName);

                if (tagValue is TagManager)
                {
                    _tagManager = tagValue as TagManager;
                    return true;
                }

                // For a vector, the element at Current is used when it is a TagManager.
                if (tagValue is AbstractVector && (tagValue as AbstractVector).Current is TagManager)
                {
                    _tagManager = (tagValue as AbstractVector).Current as TagManager;
                    return true;
                }

                return false;
            }

            // Without a scope, the static TagsMap is searched by the upper-cased name.
            if (TagManager.TagsMap.ContainsKey(tagName.ToUpper()) == false)
            {
                return false;
            }

            tag = TagManager.TagsMap[tagName.ToUpper()] as ITypeString;

            if (tag is TagManager)
            {
                _tagManager = tag as TagManager;
                return true;
            }

            if (tag is AbstractVector && (tag as AbstractVector).Current is TagManager)
            {
                _tagManager = (tag as AbstractVector).Current as TagManager;
                return true;
            }

            return false;
        }
    }
}
