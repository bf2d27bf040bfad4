using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Editors;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// TypeIndex 0 is one token, 1 a run of columns, 2 a run of lines, and 3 a block of columns
        /// by lines; any other value does nothing.
        /// </summary>
        private void SelectText(Objects.Properties.SmartItem smartWord, Brush _background, RichTextBox oEditor, bool isAnchoring = false)
        {
            // selezione di un singolo token
            if (smartWord.TypeIndex == 0)
            {
                SetAnchorBackgroundColor(smartWord.Line, _background, smartWord.Token, oEditor, isAnchoring);
                return;
            }

            if (smartWord.TypeIndex == 1)
            {
                // quant relativa a tutte le colonne
                int quant = smartWord.Quant1;
                // When UntilEnd1 is set, the count is computed from the editor content instead of
                // taken from Quant1.
                if (smartWord.UntilEnd1)
                    quant = GetNumberOfColumnsTokens(smartWord.Line, smartWord.Token, oEditor);

                if (_background != null)
                {
                    // A count of zero or less makes no calls, so nothing is highlighted.
                    for (int column = 0; column < quant; column++)
                        SetAnchorBackgroundColor(smartWord.Line, _background, smartWord.Token + column, oEditor, isAnchoring);
                }
                else
                {
                    // la rimozione del colore procede a ritroso
                    for (int column = quant - 1; column >= 0; column--)
                        SetAnchorBackgroundColor(smartWord.Line, _background, smartWord.Token + column, oEditor, isAnchoring);
                }
            }
            else if (smartWord.TypeIndex == 2)
            {
                // quant relativa a tutte le righe
                int quant = smartWord.Quant1;
                if (smartWord.UntilEnd1)
                    quant = GetNumberOfLineTokens(smartWord.Line, smartWord.Token, oEditor);

                if (_background != null)
                {
                    for (int quantC = 0; quantC < quant; quantC++)
                        SetAnchorBackgroundColor(smartWord.Line + quantC, _background, smartWord.Token, oEditor, isAnchoring);
                }
                else
                {
                    // la rimozione del colore procede a ritroso
                    for (int quantC = quant - 1; quantC >= 0; quantC--)
                        SetAnchorBackgroundColor(smartWord.Line + quantC, _background, smartWord.Token, oEditor, isAnchoring);
                }
            }
            else if (smartWord.TypeIndex == 3)
            {
                // numero di colonne e di righe dell'area
                int columns = smartWord.Quant1;
                int lines = smartWord.Quant2;

                if (smartWord.UntilEnd1)
                    columns = GetNumberOfColumnsTokens(smartWord.Line, smartWord.Token, oEditor);

                // The line count for a block comes from UntilEnd2 and Quant2, independently of the
                // column count.
                if (smartWord.UntilEnd2)
                    lines = GetNumberOfLineTokens(smartWord.Line, smartWord.Token, oEditor);

                if (_background != null)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        // Every cell of the block is coloured, so a 3 by 2 area makes six calls.
                        for (int row = 0; row < lines; row++)
                            SetAnchorBackgroundColor(smartWord.Line + row, _background, smartWord.Token + column, oEditor, isAnchoring);
                    }
                }
                else
                {
                    // la rimozione del colore procede a ritroso
                    for (int column = columns - 1; column >= 0; column--)
                    {
                        for (int row = lines - 1; row >= 0; row--)
                            SetAnchorBackgroundColor(smartWord.Line + row, _background, smartWord.Token + column, oEditor, isAnchoring);
                    }
                }
            }
        }

        /// <summary>
        /// Out-of-range lines return silently, so callers may pass counts that run past the last
        /// line.
        /// </summary>
        public void SetAnchorBackgroundColor(int line, Brush color, int token, RichTextBox oEditor, bool isAnchoring = false)
        {
            // variabili per la manipolazione delle linee e dell'highlight
            Block paragraph;
            int[] range;
            TextRange textRange;
            TextPointer textPointer;

            // inizializzare l'highlight generale
            if (_blocks == null || ProjectSettingsHandler.IsUnitTest)
                _blocks = oEditor.Document.Blocks.ToList();

            // se il numero della linea selezionata è negativo
            if (line < 0)
                return;

            // il numero della riga è maggiore del numero delle righe dell'highlight
            if (line >= _blocks.Count)
                return;

            // impostare l'highlight corrente all'indice corrente
            paragraph = _blocks[line];

            // ottenere un oggetto di indici determinato dalla linea corrente
            range = GetElementAt(paragraph, token, true) as int[];

            // An empty index array means the token was not found on this line.
            if (range.Length < 1)
                return;

            // A negative inline index means no inline holds the token, so nothing is coloured.
            if (range[2] < 0)
                return;

            // ricavo le posizioni e creo un nuovo range testuale
            textPointer = ((Paragraph)paragraph).Inlines.ElementAt(range[2]).ContentStart.GetPositionAtOffset(range[0]);
            // range[2] picks the inline, range[0] is the offset into it and range[1] the length;
            // for example {3, 5, 1} spans five positions from offset 3 of the second inline.
            textRange = new TextRange(textPointer, textPointer.GetPositionAtOffset(range[1]));

            // colorare il range di testo se non è vuoto
            if (!string.IsNullOrEmpty(textRange.Text.Trim()))
                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, color);
        }
    }
}
