using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Editors;
using Kernel.Tag;

namespace ReportEditor
{
    // Members of the document that its pieces and the view use and none declares, written from those calls.
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>The brush FontColor keeps (the colour the editor's SetColor command applies).</summary>
        private Brush fontColor;

        /// <summary>Released with the document (Dispose).</summary>
        private object documentSource;

        /// <summary>
        /// Brings the lists kept beside the text in line with it: images and chart pictures (Images) and
        /// grids (DataGrids) whose element the text no longer holds are dropped; the charts' settings stay,
        /// since an undo of the text brings their pictures back. While it runs isCleaningParallelLists is
        /// set, so the view records no undo step for the removals.
        /// </summary>
        public void CleanupParallelDataLists()
        {
            if (DocumentTextBox == null || isCleaningParallelLists)
                return;
            isCleaningParallelLists = true;
            try
            {
                HashSet<string> names = new HashSet<string>();
                foreach (Block block in DocumentTextBox.Document.Blocks)
                    CollectElementNames(block, names);
                for (int i = Images.Count - 1; i >= 0; i--)
                {
                    if (!names.Contains(Images[i].Name))
                        Images.RemoveAt(i);
                }
                for (int i = DataGrids.Count - 1; i >= 0; i--)
                {
                    if (!names.Contains(DataGrids[i].Name))
                        DataGrids.RemoveAt(i);
                }
            }
            finally
            {
                isCleaningParallelLists = false;
            }
        }

        /// <summary>
        /// The names of the images and tables a block holds, at any depth.
        /// </summary>
        private static void CollectElementNames(Block block, HashSet<string> names)
        {
            switch (block)
            {
                case Paragraph paragraph:
                    CollectElementNames(paragraph.Inlines, names);
                    break;
                case Table table:
                    names.Add(table.Name);
                    if (table.Tag != null)
                        names.Add(table.Tag.ToString());
                    foreach (TableCell cell in table.RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells))
                        foreach (Block inner in cell.Blocks)
                            CollectElementNames(inner, names);
                    break;
                case List list:
                    foreach (ListItem item in list.ListItems)
                        foreach (Block inner in item.Blocks)
                            CollectElementNames(inner, names);
                    break;
                case Section section:
                    foreach (Block inner in section.Blocks)
                        CollectElementNames(inner, names);
                    break;
                case BlockUIContainer container when container.Child is Image image:
                    names.Add(image.Name);
                    break;
            }
        }

        private static void CollectElementNames(InlineCollection inlines, HashSet<string> names)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is InlineUIContainer container && container.Child is Image image)
                    names.Add(image.Name);
                else if (inline is Span span)
                    CollectElementNames(span.Inlines, names);
                else if (inline is AnchoredBlock anchored)
                    foreach (Block inner in anchored.Blocks)
                        CollectElementNames(inner, names);
            }
        }

        /// <summary>
        /// The images (isChart false: names "Image...") or chart pictures (isChart true: "Chart...") that lie
        /// wholly between the two positions, with where each stands.
        /// </summary>
        public Dictionary<Image, TextPointer> GetImage(TextPointer start, TextPointer end, bool isChart)
        {
            imageTextPointers = new Dictionary<Image, TextPointer>();
            if (start != null && end != null && start.Paragraph != null)
                GetInnerImages(start.Paragraph, start, end, isChart);
            return imageTextPointers;
        }

        /// <summary>
        /// Every image of the text (GetImageByName looks a picture up by its name among them).
        /// </summary>
        public List<Image> FindAllImagesFromFlowDocument()
        {
            if (DocumentTextBox == null)
                return new List<Image>();
            return FindAllImagesInRange(DocumentTextBox.Document.ContentStart, DocumentTextBox.Document.ContentEnd);
        }

        /// <summary>
        /// The table of the text with the given name, in a figure of a paragraph or nested in a cell of
        /// another table; null when there is none.
        /// </summary>
        public Table GetTableByName(string name)
        {
            if (DocumentTextBox == null || string.IsNullOrEmpty(name))
                return null;
            foreach (Block block in DocumentTextBox.Document.Blocks)
            {
                Table table = FindTable(block, name);
                if (table != null)
                    return table;
            }
            return null;
        }

        private static Table FindTable(Block block, string name)
        {
            if (block is Table table)
            {
                if (table.Name == name)
                    return table;
                foreach (TableCell cell in table.RowGroups.SelectMany(g => g.Rows).SelectMany(r => r.Cells))
                {
                    foreach (Block inner in cell.Blocks)
                    {
                        Table found = FindTable(inner, name);
                        if (found != null)
                            return found;
                    }
                }
            }
            else if (block is Paragraph paragraph)
            {
                foreach (Figure figure in paragraph.Inlines.OfType<Figure>())
                {
                    foreach (Block inner in figure.Blocks)
                    {
                        Table found = FindTable(inner, name);
                        if (found != null)
                            return found;
                    }
                }
            }
            else if (block is Section section)
            {
                foreach (Block inner in section.Blocks)
                {
                    Table found = FindTable(inner, name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }
}
