/*
 * Walks WPF flow-document content to find embedded images and tables. The image search starts at
 * each top-level block and goes down through paragraphs and figures. When a file with the matched
 * image's name exists in the images folder, it reloads the image from that file. It maps each
 * image's Name to a text pointer at its position. Table removal searches through tables nested
 * inside figures and swaps the matched table for a numbered placeholder paragraph. Report loading
 * runs an export on the application dispatcher and returns the tables the export collected.
 */
using Kernel.Helpers;
using ReportEditor.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ReportEditor.Utils
{
  public abstract partial class ReportUtil
  {
    /// <summary>
    /// Returns true once rTable is found and replaced, which ends the search. count numbers the
    /// placeholders and rises only on success, so a count of 0 produces "Table0" and leaves count
    /// at 1.
    /// </summary>
    private static bool RemoveTable(
      RTable rTable,
      Block block,
      Figure oFigure,
      ref int count)
    {
      if (oFigure == null)
        return false;
      if (rTable._figure == oFigure)
      {
                // The placeholder is inserted before the table is removed, because InsertAfter
                // uses the table as its anchor and needs it still in the collection.
                oFigure.Blocks.InsertAfter(rTable._table, new Paragraph(new Run("Table" + count.ToString())));
                oFigure.Blocks.Remove(rTable._table);
        // block is the block holding this figure. If the paragraph after it holds only an empty
        // run, that run is removed.
        Paragraph nextParagraph = block.NextBlock as Paragraph;
        if (nextParagraph != null && nextParagraph.Inlines.Count == 1)
        {
          Run run = nextParagraph.Inlines.FirstInline as Run;
          if (run != null && run.Text == "")
            nextParagraph.Inlines.Remove(nextParagraph.Inlines.FirstInline);
        }
        ++count;
        return true;
      }
      // If this figure is not the table's own figure, only a table in the figure's first block is
      // searched. The recursive call passes the cell paragraph as block.
      Table table = oFigure.Blocks.FirstBlock as Table;
      if (table == null)
        return false;
      foreach (TableRowGroup rowGroup in table.RowGroups)
      {
        foreach (TableRow row in rowGroup.Rows)
        {
          foreach (TableCell cell in row.Cells)
          {
            foreach (Block cellBlock in cell.Blocks)
            {
              Paragraph paragraph = cellBlock as Paragraph;
              if (paragraph == null)
                continue;
              foreach (Inline inline in paragraph.Inlines)
              {
                // The && short-circuits, so the first nested match returns true through every
                // level of recursion.
                if (inline is Figure && RemoveTable(rTable, cellBlock, (Figure) inline, ref count))
                  return true;
              }
            }
          }
        }
      }
      return false;
    }

    private static ReportInfo LoadReport(
      ReportInfo reportInfo,
      ref List<Table> tempTables,
      bool IsCorrection = false,
      bool WithTemp = true)
    {
      // cache carries the inputs and collects the output. ExportReportWithCharts reads and writes
      // these fields.
      InstanceCache cache = new InstanceCache();
      cache.IsEnabled = IsCorrection;
      cache.Info = reportInfo;
      cache.IsActive = WithTemp;
      cache.Tables = new List<Table>();
      try
      {
        // Invoke runs the export on the UI thread and waits for it. Any exception is swallowed, so
        // the caller gets whatever Info and Tables held at that point.
        System.Windows.Application.Current.Dispatcher.Invoke(new Action(cache.ExportReportWithCharts));
      }
      catch
      {
      }
      tempTables = cache.Tables;
      return cache.Info;
    }

    public static Dictionary<string, TextPointer> FindAllImagesFromFlowDocumentEx(
      FlowDocument flowDocument,
      IList<RImage> rImages)
    {
      Dictionary<string, TextPointer> dictionary = new Dictionary<string, TextPointer>();
      // If the same image name appears in more than one block, the later block's pointer replaces
      // the earlier one.
      foreach (Block block in flowDocument.Blocks)
      {
        foreach (KeyValuePair<string, TextPointer> current in FindAllImagesFromBlock(block, rImages))
        {
          if (!dictionary.ContainsKey(current.Key))
            dictionary.Add(current.Key, current.Value);
          else
            dictionary[current.Key] = current.Value;
        }
      }
      return dictionary;
    }

    public static Dictionary<string, TextPointer> FindAllImagesFromBlock(
      Block block,
      IList<RImage> rImages)
    {
      Dictionary<string, TextPointer> dictionary = new Dictionary<string, TextPointer>();
      if (block is BlockUIContainer)
      {
        ImageSelector binding = new ImageSelector();
        binding.TargetImage = ((BlockUIContainer) block).Child as Image;
        if (binding.TargetImage != null)
        {
          // Takes the first RImage for which MatchesImageName holds. The image is still recorded
          // in the dictionary even when nothing matches.
          RImage rimg = rImages.FirstOrDefault<RImage>(new Func<RImage, bool>(binding.MatchesImageName));
          if (rimg != null)
          {
            // Keeps only the file name of the source path and appends it to ImagesPath, so
            // "c:\x\a.png" becomes ImagesPath + "a.png". If no such file exists, the image keeps
            // its current source.
            string path = Paths.ImagesPath + Path.GetFileName(rimg.Source.Path);
            if (File.Exists(path))
            {
              BitmapImage bitmapImage = new BitmapImage();
              bitmapImage.BeginInit();
              bitmapImage.UriSource = new Uri(path);
              bitmapImage.EndInit();
              ((Image) ((BlockUIContainer) block).Child).Source = bitmapImage;
            }
          }
          // The key is the image's Name and the value is the start of its container block.
          dictionary.Add(binding.TargetImage.Name, block.ContentStart);
        }
      }
      else
      {
        Paragraph paragraph = block as Paragraph;
        if (paragraph != null)
        {
          foreach (Inline inline in paragraph.Inlines)
          {
            if (inline is InlineUIContainer)
            {
              ImageSelector selector = new ImageSelector();
              selector.TargetImage = ((InlineUIContainer) inline).Child as Image;
              if (selector.TargetImage != null)
              {
                RImage rimg = rImages.FirstOrDefault<RImage>(new Func<RImage, bool>(selector.MatchesImageName));
                if (rimg != null)
                {
                  string path = Paths.ImagesPath + Path.GetFileName(rimg.Source.Path);
                  if (File.Exists(path))
                  {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(path);
                    bitmapImage.EndInit();
                    selector.TargetImage.Source = bitmapImage;
                  }
                }
                // The indexer is used here so that a name repeated within one paragraph keeps the
                // last pointer instead of throwing.
                dictionary[selector.TargetImage.Name] = inline.ContentStart;
              }
            }
            else
            {
              Figure figure = inline as Figure;
              if (figure != null)
              {
                // Each block inside a figure is searched recursively, and its results are merged
                // with the same rule that the last entry wins.
                foreach (Block block1 in figure.Blocks)
                {
                  foreach (KeyValuePair<string, TextPointer> current in FindAllImagesFromBlock(block1, rImages))
                  {
                    if (!dictionary.ContainsKey(current.Key))
                      dictionary.Add(current.Key, current.Value);
                    else
                      dictionary[current.Key] = current.Value;
                  }
                }
              }
            }
          }
        }
      }
      return dictionary;
    }
  }
}
