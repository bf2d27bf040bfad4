/*
 * Locates numbered tokens inside the paragraphs of a WPF rich text document. Tokens are counted by
 * CountTokensInLine and bounded by the _nullChars and _controlChars sets. GetElementAt asks
 * GetSelectedBlockAt which inline holds the wanted token, then rescans that inline from a count
 * that includes all earlier inlines. GetNumberOfLineTokens separately walks consecutive paragraphs
 * taken from the shared _blocks cache.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        #region Public Methods

        /// <summary>
        /// Token numbers are 1-based and cumulative across the inlines. line must come in as -1 so
        /// the first step lands on inline 0, and it leaves holding the chosen index. Non-paragraph
        /// blocks and empty paragraphs return null with line unchanged.
        /// </summary>
        private Inline GetSelectedBlockAt(Block oBlock, int valueToken, ref int line)
        {
            Inline selectedInline = null;
            TextRange tr = null;
            TextRange trAll = null;
            int currentToken = 0;

            if (!(oBlock is Paragraph)) return selectedInline;

            List<Inline> inlines = (oBlock as Paragraph).Inlines.ToList();
            int inlineCount = inlines.Count;

            if (inlineCount > 0)
            {
                try
                {
                    // With a single inline, the last inline is taken without counting.
                    if (inlineCount <= 1)
                    {
                        selectedInline = inlines[inlineCount - 1];
                        line = inlineCount - 1;
                    }
                    else
                    {
                        // Stops at the first inline whose running total reaches valueToken. With
                        // per-inline counts 2, 3, 1 and valueToken 4, line goes to 0 (total 2),
                        // then to 1 (total 5), so inline 1 is chosen.
                        while (line < inlineCount && currentToken < valueToken)
                        {
                            line = line + 1;
                            Inline child = inlines[line];
                            trAll = new TextRange(child.ContentStart, child.ContentEnd);
                            currentToken += CountTokensInLine(trAll.Text);
                        }

                        selectedInline = inlines[line];
                        tr = new TextRange(selectedInline.ContentStart, selectedInline.ContentEnd);

                        // Blank inlines are skipped forward so the result has visible text.
                        while (string.IsNullOrEmpty(tr.Text.Trim()))
                        {
                            line = line + 1;
                            selectedInline = inlines[line];
                            tr = new TextRange(selectedInline.ContentStart, selectedInline.ContentEnd);
                        }
                    }
                }
                catch
                {
                    // Any index out of range lands here and falls back to the last inline, for
                    // example stepping past the end, or a valueToken of zero or less, which leaves
                    // line at -1.
                    selectedInline = inlines[inlineCount - 1];
                    line = inlineCount - 1;
                }
            }

            // Only the local list made by ToList is emptied; the paragraph's inlines stay as they
            // are.
            inlines.Clear();

            return selectedInline;
        }

        /// <summary>
        /// When the token is not found, the result is "", or a tokenStart of -1 with length 0.
        /// tokenStart is an offset within the chosen inline's text, not within the paragraph.
        /// </summary>
        public object GetElementAt(Block oBlock, int valueToken, bool isSave = false)
        {
            string token = "";
            int tokenStart = -1;
            int tokenLength = 0;
            int index = -1;
            Inline elem = GetSelectedBlockAt(oBlock, valueToken, ref index);

            if (elem != null)
            {
                TextRange tr = new TextRange(elem.ContentStart, elem.ContentEnd);
                string text = "";

                // Text of all earlier inlines is joined so token numbering continues from the
                // paragraph start. Every earlier inline is read through a TextRange.
                Inline prv = elem.PreviousInline;
                while (prv != null)
                {
                    text = new TextRange(prv.ContentStart, prv.ContentEnd).Text + text;
                    prv = prv.PreviousInline;
                }

                // With 3 tokens before this inline and valueToken 5, the second token that starts
                // here is the match.
                int currentToken = CountTokensInLine(text);
                bool inToken = false;
                bool found = false;

                for (int j = 0; j < tr.Text.Length; j++)
                {
                    char c = tr.Text[j];
                    // A comma or dot starts a token only when the other one is in _nullChars.
                    bool startsToken = char.IsLetterOrDigit(c)
                        || _controlChars.Contains(c)
                        || (c == ',' && _nullChars.Contains('.'))
                        || (c == '.' && _nullChars.Contains(','));

                    // Only a start character seen outside a token raises the count; later start
                    // characters extend the current token.
                    if (startsToken && !inToken)
                    {
                        inToken = true;
                        currentToken++;

                        if (currentToken == valueToken)
                        {
                            found = true;
                            tokenStart = j;
                        }

                        // The scan ends once the next token begins, so the collected text covers
                        // only the matched token.
                        if (currentToken > valueToken)
                        {
                            break;
                        }
                    }

                    // Characters in neither set do not end a token, so after a match they are
                    // appended until a _nullChars character closes it.
                    if (_nullChars.Contains(c))
                    {
                        inToken = false;
                    }

                    if (inToken & found)
                    {
                        token += c.ToString();
                        tokenLength++;
                    }
                }
            }

            if (isSave)
            {
                // index stays -1 when no inline was selected.
                return new int[] { tokenStart, tokenLength, index };
            }

            return token;
        }
        #endregion // 

        /// <summary>
        /// Counts paragraphs from block line until one of three things happens: an empty paragraph,
        /// the end of the document, or a paragraph with fewer than token tokens, which is still
        /// counted. With token 3 and paragraphs of 5, 4 and 2 tokens, the result is 3.
        /// </summary>
        public int GetNumberOfLineTokens(int line, int token, RichTextBox oEditor)
        {
            int totalToken = 1;
            int lineCount = 0;
            string text = "";
            Block block = null;
            List<Inline> inlines = null;

            if (oEditor != null && line >= 0 && line < oEditor.Document.Blocks.Count)
            {
                // The block list is cached in _blocks and rebuilt only when unset or under
                // unit tests, so later edits are not seen.
                if (_blocks == null || ProjectSettingsHandler.IsUnitTest) _blocks = oEditor.Document.Blocks.ToList();

                while (true)
                {
                    text = null;
                    block = _blocks[line];
                    // Non-paragraph blocks add nothing and keep the previous totalToken, whose
                    // start value of 1 stops the walk for any token above 1.
                    if (block is Paragraph)
                    {
                        inlines = (block as Paragraph).Inlines.ToList();

                        for (int i = 0; i < inlines.Count; i++)
                        {
                            Inline child = inlines[i];
                            // Only Run inlines give text; with none, text stays null and the walk
                            // stops.
                            if (child is Run) text += ((Run)child).Text;
                        }

                        inlines.Clear();
                        text = text?.Trim();

                        if (string.IsNullOrEmpty(text))
                        {
                            break;
                        }

                        totalToken = CountTokensInLine(text);
                        lineCount++;
                    }

                    line++;

                    if (line < 0 || line >= oEditor.Document.Blocks.Count) break;
                    if (totalToken - (token - 1) <= 0) break;
                }
            }

            return lineCount;
        }
    }
}
