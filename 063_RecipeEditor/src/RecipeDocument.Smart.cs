using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using ConfigSuite.ProjectSettings;
using Kernel.Tag;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor
{
    public partial class RecipeDocument
    {
        /// <summary>
        /// The tokens of a line of text, counted as GetElementAt counts them: a token starts at a
        /// letter, a digit or a smart-recipe token character and ends at a separator.
        /// </summary>
        public int CountTokensInLine(string text)
        {
            int count = 0;
            bool inToken = false;

            foreach (char c in text ?? "")
            {
                bool startsToken = char.IsLetterOrDigit(c)
                    || _controlChars.Contains(c)
                    || (c == ',' && _nullChars.Contains('.'))
                    || (c == '.' && _nullChars.Contains(','));

                if (startsToken && !inToken)
                {
                    inToken = true;
                    count++;
                }

                if (_nullChars.Contains(c))
                {
                    inToken = false;
                }
            }

            return count;
        }

        /// <summary>
        /// How many tokens the line holds from token number token (counted from 1) to its end: the
        /// columns of an item that runs until the end of its line.
        /// </summary>
        public int GetNumberOfColumnsTokens(int line, int token, RichTextBox oEditor)
        {
            if (oEditor == null || line < 0 || line >= oEditor.Document.Blocks.Count)
                return 0;

            if (_blocks == null || ProjectSettingsHandler.IsUnitTest)
                _blocks = oEditor.Document.Blocks.ToList();

            Paragraph paragraph = _blocks[line] as Paragraph;
            if (paragraph == null)
                return 0;

            string text = new TextRange(paragraph.ContentStart, paragraph.ContentEnd).Text;
            return Math.Max(0, CountTokensInLine(text) - (token - 1));
        }

        /// <summary>
        /// The tags a smart item reads or writes, in order: the tag itself, or the first quant
        /// elements of a vector.
        /// </summary>
        private void GenerateArray(ITypeString runtimeTag, int quant, List<ITag> ltag)
        {
            if (runtimeTag is ITag tag)
            {
                ltag.Add(tag);
                return;
            }

            if (runtimeTag is AbstractVector vector)
            {
                int added = 0;
                foreach (AbstractTypeString element in vector.GetTags())
                {
                    if (added >= quant)
                        break;

                    if (element is ITag elementTag)
                    {
                        ltag.Add(elementTag);
                        added++;
                    }
                }
            }
        }

        /// <summary>
        /// After the text was read again from its file, each smart item with anchors is moved to the
        /// line where its anchors now stand (GetAnchorLine); an item whose anchors are found nowhere
        /// keeps its line.
        /// </summary>
        public void FixItemsLine(RichTextBox oEditor)
        {
            _blocks = null;

            foreach (SmartItem item in SmartConfig.SmartItems)
            {
                if (item.Anchors.All(anchor => anchor.IsEmpty()))
                    continue;

                int line = GetAnchorLine(oEditor, item);
                if (line >= 0)
                    item.Line = line;
            }

            _blocks = null;
        }
    }
}
