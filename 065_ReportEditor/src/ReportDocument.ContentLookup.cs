/*
 * Walks the flow document in DocumentTextBox to remove chart containers, load the saved XAML
 * bytes, gather images inside a text range, prune the grid list, and find charts, report images or
 * document images by name. Every name lookup returns the first match or null. RemoveChartTexts and
 * FindAllImagesInRange need DocumentTextBox to be set already, while LoadFlowDocumentContent
 * creates it when it is missing.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using ConfigSuite.Internationalization;
using Editors;
using ReportEditor.Objects;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.MockHelper;

namespace ReportEditor
{
    public partial class ReportDocument : AbstractDocument, Kernel.Tag.IReferencedObject
    {
        /// <summary>
        /// Only paragraphs at the top level are scanned, so charts inside tables, lists or block
        /// containers stay in place. Any exception is shown as a notification using the
        /// save-failure text, and the method then returns.
        /// </summary>
        public void RemoveChartTexts()
        {
            try
            {
                Inline currInline = null;

                Block currBlock = DocumentTextBox.Document.Blocks.FirstBlock;
                while (currBlock != null)
                {
                    if (currBlock is Paragraph)
                    {
                        currInline = (currBlock as Paragraph).Inlines.FirstInline;
                        while (currInline != null)
                        {
                            // The next inline is read before any removal, because a removed inline
                            // no longer links to the rest of the paragraph.
                            Inline nextInline = currInline.NextInline;
                            if (currInline is InlineUIContainer && (currInline as InlineUIContainer).Child is MyChart)
                            {
                                (currBlock as Paragraph).Inlines.Remove(currInline);
                            }

                            currInline = nextInline;
                        }
                    }
                    currBlock = currBlock.NextBlock;
                }
            }
            catch (Exception ex)
            {
                MockHelper.Mock.notification.Show(String.Format(StringTable.AbstractDocument_Save_Exception_Alert, ex.ToString()));
                return;
            }
        }
        public void LoadFlowDocumentContent()
        {
            try
            {
                // Without saved bytes nothing is loaded, and the text box is left as it is, even
                // if it is null.
                if (documentBytes == null)
                {
                    return;
                }
                else
                {
                    if (DocumentTextBox == null) DocumentTextBox = new RichTextBox();
                    try
                    {
                        using (MemoryStream xamlStream = new MemoryStream(documentBytes))
                        {
                            xamlStream.Seek(0, SeekOrigin.Begin);

                            // A FlowDocument root replaces the whole document, while a Block root
                            // is appended to the current document. Any other root is ignored.
                            Object flowDocument = XamlReader.Load(xamlStream);

                            if (flowDocument is FlowDocument)
                            {
                                DocumentTextBox.Document = flowDocument as FlowDocument;
                            }
                            else if (flowDocument is Block)
                            {
                                DocumentTextBox.Document.Blocks.Add(flowDocument as Block);
                            }
                        }

                        // This call only runs after the XAML has loaded without an exception.
                        CleanupParallelDataLists();
                    }
                    catch (Exception ex)
                    {
                        // Parse errors are logged and swallowed here. The outer catch, which
                        // rethrows as InvalidDataException, only sees failures outside this block,
                        // such as creating the text box.
                        Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                    }
                }

            }
            catch
            {
                throw new InvalidDataException("Data provided is not in the correct RTF format.");
            }
        }

        /// <summary>
        /// An image counts only when its whole container lies in the range, meaning begin is at or
        /// before ContentStart and end is at or after ContentEnd. Only top-level block containers
        /// and inline containers directly inside top-level paragraphs are checked.
        /// </summary>
        public List<Image> FindAllImagesInRange(TextPointer begin, TextPointer end)
        {
            List<Image> images = new List<Image>();
            foreach (Block block in DocumentTextBox.Document.Blocks)
            {
                if (block is BlockUIContainer)
                {
                    Image cImage = ((BlockUIContainer)block).Child as Image;

                    if (cImage != null && begin.CompareTo((block as BlockUIContainer).ContentStart) <= 0 && end.CompareTo((block as BlockUIContainer).ContentEnd) >= 0)
                    {
                        images.Add(cImage);
                    }
                }
                else if (block is Paragraph)
                {
                    foreach (Inline ilItem in ((Paragraph)block).Inlines)
                    {
                        if (ilItem is InlineUIContainer)
                        {
                            InlineUIContainer iContainer = (InlineUIContainer)ilItem;
                            if (iContainer.Child is Image)
                            {
                                Image cImage = (Image)iContainer.Child;
                                if (begin.CompareTo((ilItem as InlineUIContainer).ContentStart) <= 0 && end.CompareTo((ilItem as InlineUIContainer).ContentEnd) >= 0)
                                {
                                    images.Add(cImage);
                                }
                            }
                        }
                    }
                }
            }
            return images;
        }

        /// <summary>
        /// Walks backwards so that a removal never shifts an index still to be visited. The last
        /// occurrence of each name is kept only if dicDataGrids holds that name, and all other
        /// entries are removed. For example, with names A, B, A and only A in the dictionary, index
        /// 2 (A) is kept, index 1 (B) is removed as unknown, and index 0 (A) is removed as a
        /// duplicate.
        /// </summary>
        public void CleanupDatagridsList()
        {
            List<string> foundGrids = null;
            for (int i = DataGrids.Count - 1; i >= 0; i--)
            {
                if (foundGrids == null) foundGrids = new List<String>();
                if (!foundGrids.Contains(DataGrids[i].Name))
                {
                    foundGrids.Add(DataGrids[i].Name);
                    if (dicDataGrids.ContainsKey(DataGrids[i].Name)) continue;
                }

                DataGrids.Remove(DataGrids[i]);
            }
        }

        /// <summary>
        /// Returns the first chart whose Name equals imageName by ordinal string equality. It
        /// returns null when the list is empty or nothing matches.
        /// </summary>
        public RChart GetChartByName(String imageName)
        {
            RChart curr;
            using (IEnumerator<RChart> enumerator = Charts.GetEnumerator())
            {
                if (!enumerator.MoveNext()) return null;
                while (true)
                {
                    curr = enumerator.Current;
                    if (curr.Name == imageName)
                        return curr;

                    if (!enumerator.MoveNext()) return null;
                }
            }
        }

        /// <summary>
        /// Unlike the other lookups, the names are compared with CompareTo, which is
        /// culture-sensitive, and a result of 0 counts as a match.
        /// </summary>
        public RImage GetRImageByName(String name)
        {
            RImage curr;
            using (IEnumerator<RImage> enumerator = images.GetEnumerator())
            {
                if (!enumerator.MoveNext()) return null;
                while (true)
                {
                    curr = enumerator.Current;
                    if (curr.Name.CompareTo(name) == 0)
                        return curr;

                    if (!enumerator.MoveNext()) return null;
                }
            }
        }

        /// <summary>
        /// The image list is rebuilt from the flow document on each call, and the first image with
        /// an equal Name is returned.
        /// </summary>
        public Image GetImageByName(String name)
        {
            Image curr;
            using (List<Image>.Enumerator enumerator = FindAllImagesFromFlowDocument().GetEnumerator())
            {
                if (!enumerator.MoveNext()) return null;
                while (true)
                {
                    curr = enumerator.Current;
                    if (curr.Name == name)
                        return curr;

                    if (!enumerator.MoveNext()) return null;
                }
            }
        }
    }
}
