/*
 * Helpers for preparing report flow documents for RTF output. The main routine rewrites each table
 * cell's first text run so that its formatting is carried inline as marker tokens around the text.
 * It then resets the matching WPF properties so the formatting is not applied twice. Around it are
 * helpers that find the table containing a caret position, load a FlowDocument from XAML bytes,
 * run text replacement over a document's top-level blocks, and build charts on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;

namespace ReportEditor.Utils;

public abstract partial class ReportUtil
{
    public static void ThreatTableToRFTConvert(ref Table table)
    {
        if (table == null) return;

        // Only the first row group is visited, and each cell's first block must be a Paragraph
        // whose first inline is cast to Run.
        foreach (var row in table.RowGroups.First().Rows)
        {
            foreach (var cell in row.Cells)
            {
                if (!(cell.Blocks.First() is Paragraph))
                {
                    continue;
                }

                Run currentBlock = (Run)((Paragraph)cell.Blocks.First()).Inlines.FirstInline;

                // Spaces are tokenized before any prefix is added, so spaces inserted later by the
                // prefixes stay literal.
                currentBlock.Text = currentBlock.Text.Replace(" ", "$R3BLAC0SPACEHERE$");

                // Each step prepends to the text, so the finished order is size, then colour, then
                // font, then the original text. PadLeft(1) only changes an empty string, turning
                // it into a single space.
                currentBlock.Text = "$R3BLAC0HERE$f$R3BLAC0HEREFF$" + cell.FontFamily.Source.Replace(" ", "_") +
                                    "$R3BLAC0HEREFFEND$" + currentBlock.Text.PadLeft(1, ' ');
                currentBlock.Text = "$R3BLAC0HERE$cf$R3BLAC0HEREFG$\\red" +
                                    ((SolidColorBrush)cell.Foreground).Color.R + "\\green" +
                                    ((SolidColorBrush)cell.Foreground).Color.G + "\\blue" +
                                    ((SolidColorBrush)cell.Foreground).Color.B + "$R3BLAC0HEREFGEND$" +
                                    currentBlock.Text.PadLeft(1, ' ');
                // Size example: FontSize 16 gives 16 * 0.74 = 11.84, which rounds to 12, times 2
                // gives fs24.
                currentBlock.Text = "$R3BLAC0HERE$fs" + (int)(Math.Round(currentBlock.FontSize * 0.74) * 2) + currentBlock.Text.PadLeft(1, ' ');

                if (currentBlock.FontWeight.ToString().ToUpper() == "BOLD")
                {
                    // Bold, italic and underline wrap the whole string built so far, and the
                    // property is then reset so it is not applied a second time.
                    currentBlock.Text = "$R3BLAC0HERE$b" + currentBlock.Text.PadLeft(1, ' ').PadRight(1, ' ') + "$R3BLAC0HEREEND$b0";
                    currentBlock.FontWeight = FontWeight.FromOpenTypeWeight(400);
                }

                if (currentBlock.FontStyle.ToString().ToUpper() == "ITALIC")
                {
                    currentBlock.Text = "$R3BLAC0HERE$i" + currentBlock.Text.PadLeft(1, ' ').PadRight(1, ' ') + "$R3BLAC0HEREEND$i0";
                    currentBlock.FontStyle = (FontStyle)new FontStyleConverter().ConvertFrom("Normal");
                }

                if (currentBlock.TextDecorations?.Count > 0)
                {
                    // Only the first underline decoration is converted. The collection is cloned
                    // and the clone is edited, then assigned back to the run.
                    var itemremove = currentBlock.TextDecorations.FirstOrDefault(td => td.Location == TextDecorationLocation.Underline);
                    if (itemremove != null)
                    {
                        currentBlock.Text = "$R3BLAC0HERE$ul" + currentBlock.Text.PadLeft(1, ' ').PadRight(1, ' ') + "$R3BLAC0HEREEND$ul0";
                        var decorations = currentBlock.TextDecorations.Clone();
                        decorations.RemoveAt(currentBlock.TextDecorations.IndexOf(itemremove));
                        currentBlock.TextDecorations = decorations;
                    }
                }
            }
        }

        return ;
    }
    /// <summary>
    /// Walks up from the caret's paragraph through cell, row and row group to the table. It returns
    /// null when the paragraph is not directly inside a cell, and then figure is left untouched.
    /// </summary>
    public static Table GetTable(TextPointer currentTP, ref Figure figure)
    {
        if (currentTP.Paragraph != null)
        {
            if (currentTP.Paragraph.Parent is TableCell)
            {
                TableCell currentCell = currentTP.Paragraph.Parent as TableCell;
                if (currentCell.Parent is TableRow)
                {

                    TableRow currentRow = currentCell.Parent as TableRow;
                    if (currentRow.Parent is TableRowGroup)
                    {
                        TableRowGroup currentTableRowGroup = currentRow.Parent as TableRowGroup;
                        if (currentTableRowGroup.Parent is Table)
                        {
                            Table currentTable = currentTableRowGroup.Parent as Table;
                            if (currentTable != null)
                            {
                                // Set to null when the table's parent is not a Figure.
                                figure = currentTable.Parent as Figure;
                                return currentTable;
                            }
                        }
                    }
                }
            }
        }
        return null;
    }
    private static FlowDocument LoadFlowDocument(object data)
    {
        FlowDocument rtn_doc = null;
        try
        {
            FlowDocument inner = new FlowDocument();

            try
            {
                using (MemoryStream stream = new MemoryStream((byte[])data))
                {
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    // If the XAML root is not a FlowDocument, `as` yields null. If loading throws,
                    // the exception is logged and the empty document created above is returned
                    // instead.
                    inner = System.Windows.Markup.XamlReader.Load(stream) as FlowDocument;
                }
            }
            catch (Exception ex)
            {
                Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.CRITICAL, ex);
            }
            rtn_doc = inner;
        }
        catch { rtn_doc = null; }

        return rtn_doc;
    }

    private static void ReplaceTextInBlocks(object reportDocument, object flowDocument, object oldText, object newText)
    {
        // The count is read once, so only top-level blocks are searched; nested blocks rely on
        // ReplaceAllInBlock.
        int blocksCount = ((FlowDocument)flowDocument).Blocks.Count;

        for (int i = 0; i < blocksCount; i++)
        {
            Block block = ((FlowDocument)flowDocument).Blocks.ElementAt<Block>(i);
             ((ReportDocument)reportDocument).ReplaceAllInBlock(block, (string)oldText, (string)newText);
        }

    }

    private static ReportInfo InvokeOnDispatcher(ReportInfo info)
    {
        var holder = new ReportInfoHolder();
        holder.Details = info;
        try
        {
            // Invoke blocks until BuildCharts finishes on the UI thread. Any exception, including
            // a missing Application.Current, is logged, and the holder's current Details are still
            // returned.
            Application.Current.Dispatcher.Invoke(new Action(holder.BuildCharts));
        }
        catch (Exception ex)
        {
            Kernel.Helpers.Logger.Log(LogLevel.MessageSeverity.CRITICAL, ex);
        }

        return holder.Details;
    }
}
