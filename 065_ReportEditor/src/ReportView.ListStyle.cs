/*
 * Toggles list formatting on the paragraphs under the rich text box's selection. ApplyListStyle
 * first records the selection as symbol offsets from the document start and finds the selection's
 * top-level block through UpdateBlockIndex, which stores it in the shared blockIndex field that
 * GetBlockIndex reads. Each selected top-level block is then changed in one of three ways: a
 * paragraph is wrapped in a new List, an item is moved out of its list back into a paragraph, or a
 * list's marker style is switched. The offsets are shifted by the element tags added or removed,
 * the selection is restored from them, and RenumberLists runs last.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Linq;
using Editors;

namespace ReportEditor
{
    public partial class ReportView : ScrollViewer
    {
        /// <summary>
        /// Returns the value cached by the last UpdateBlockIndex call without recomputing it, so it
        /// can be stale after the document changes.
        /// </summary>
        private int GetBlockIndex()
        {
            return blockIndex;
        }

        private void UpdateBlockIndex()
        {
            Block block = null;
            // IndexOf searches only the document's top-level blocks, so it gives -1 when the
            // selection starts in a paragraph nested inside another block.
            blockIndex = rtbReport.Document.Blocks.ToList().IndexOf(rtbReport.Selection.Start.Paragraph);
            if (blockIndex < 0) //paragraph is nested inside another block
            {
                // GetListAncestor is tried first and GetParagraphAncestor only when it returns
                // null; blockIndex stays -1 if the block found is not top-level or both calls
                // return null.
                block = GetListAncestor(rtbReport.Selection.Start.Paragraph);
                if (block == null)
                    block = GetParagraphAncestor(rtbReport.Selection.Start.Paragraph);
                blockIndex = rtbReport.Document.Blocks.ToList().IndexOf(block);
            }
        }

        private void ApplyListStyle(TextMarkerStyle marker)
        {
            TextPointer selectionEnd;
            TextPointer selectionStart;
            int offsetStart;
            int offsetEnd;
            int numLines;
            bool isExistingBullet;
            bool isExistingNumbered;

            selectionStart = rtbReport.Selection.Start;
            selectionEnd = rtbReport.Selection.End;
            // Offsets count element start and end tags as well as characters, which lets the
            // selection be rebuilt after the blocks are restructured.
            offsetStart = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Selection.Start);
            offsetEnd = rtbReport.Document.ContentStart.GetOffsetToPosition(rtbReport.Selection.End);
            UpdateBlockIndex();
            // Captured before any block changes, so every line in the loop below makes the same
            // add, remove or switch decision.
            isExistingNumbered = IsNumberingChecked();
            isExistingBullet = IsBulletChecked();

            if (!string.IsNullOrEmpty(rtbReport.Selection.Text) && rtbReport.Selection.Text.Contains("\n"))
            {
                if (blockIndex < 0) return;

                // Each piece of the split is one block: "a\nb\nc" gives 3, so blocks blockIndex to
                // blockIndex+2 are processed; a trailing newline adds one more piece.
                numLines = rtbReport.Selection.Text.Split('\n').Length;

                for (int i = 0; i < numLines; i++)
                {
                    // Blocks past the end of the document are skipped.
                    if (i + blockIndex >= rtbReport.Document.Blocks.Count)
                        continue;

                    Paragraph existingPara = rtbReport.Document.Blocks.ElementAt(i + blockIndex) as Paragraph;
                    if (existingPara != null)//to add bullets or numbering
                    {
                        // After the removal, index i+blockIndex points at the following block, so
                        // InsertBefore puts the new list where the paragraph was. An empty
                        // document or a paragraph that was last takes the other two branches.
                        rtbReport.Document.Blocks.Remove(existingPara);
                        List newList = new List(new ListItem(existingPara));

                        newList.MarkerStyle = marker;
                        SetListStyle(newList);

                        if (rtbReport.Document.Blocks.Count == 0)
                            rtbReport.Document.Blocks.Add(newList);
                        else if (i + blockIndex < rtbReport.Document.Blocks.Count)
                            rtbReport.Document.Blocks.InsertBefore(rtbReport.Document.Blocks.ElementAt(i + blockIndex), newList);
                        else
                            rtbReport.Document.Blocks.InsertAfter(rtbReport.Document.Blocks.ElementAt(rtbReport.Document.Blocks.Count - 1), newList);

                        // The List and ListItem start tags add 2 symbols in front of the first
                        // paragraph's text, and each wrapped paragraph adds 4 tags before the end.
                        // For example, wrapping two paragraphs turns offsets 10 and 30 into 12 and
                        // 38.
                        if (i == 0)
                            offsetStart += 2;
                        offsetEnd += 4;
                    }
                    else
                    {
                        // A block that is neither a paragraph nor a list is left unchanged.
                        List currentListItem = rtbReport.Document.Blocks.ElementAt(i + blockIndex) as List;
                        if (currentListItem == null)
                            continue;
                        if ((marker == TextMarkerStyle.Decimal && isExistingNumbered) || (marker == TextMarkerStyle.Disc && isExistingBullet))//to remove numbering or bullets
                        {
                            Paragraph para = FindParagraphInChildren(currentListItem);
                            ListItem paraItem = GetListItemAncestor(para);
                            // Clearing the item detaches the paragraph so it can be added again as
                            // a top-level block.
                            paraItem.Blocks.Clear();
                            currentListItem.ListItems.Remove(paraItem);
                            // The whole List is removed only once its last item is gone, and the
                            // paragraph is then reinserted at the list's former index.
                            if (currentListItem.ListItems.Count == 0)
                                rtbReport.Document.Blocks.Remove(currentListItem);

                            if (rtbReport.Document.Blocks.Count == 0)
                                rtbReport.Document.Blocks.Add(para);
                            else if (i + blockIndex < rtbReport.Document.Blocks.Count)
                                rtbReport.Document.Blocks.InsertBefore(rtbReport.Document.Blocks.ElementAt(i + blockIndex), para);
                            else
                                rtbReport.Document.Blocks.InsertAfter(rtbReport.Document.Blocks.ElementAt(rtbReport.Document.Blocks.Count - 1), para);

                            // This mirrors the +2 and +4 used when wrapping; the List tags are
                            // lost only once the last item of the list is unwrapped.
                            if (i == 0)
                                offsetStart -= 2;
                            offsetEnd -= currentListItem.ListItems.Count == 0 ? 4 : 2;
                        }
                        else//to switch between bullets and numbering
                        {
                            // Only the marker changes and no tags are added, so the offsets stay
                            // the same.
                            currentListItem.MarkerStyle = marker;
                        }
                    }
                }

                // Pointers are rebuilt from the adjusted offsets because the structure under the
                // old ones has changed.
                selectionStart = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetStart);
                selectionEnd = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetEnd);
            }
            else
            {
                // Returns before touching the selection or RenumberLists when no top-level block
                // was found.
                if (blockIndex < 0 || blockIndex > rtbReport.Document.Blocks.Count) return;

                Paragraph existingPara = rtbReport.Document.Blocks.ElementAt(blockIndex) as Paragraph;
                if (existingPara != null)//to add bullets or numbering
                {
                    rtbReport.Document.Blocks.Remove(existingPara);
                    List newList = new List(new ListItem(existingPara));

                    newList.MarkerStyle = marker;
                    SetListStyle(newList);

                    if (rtbReport.Document.Blocks.Count == 0)
                        rtbReport.Document.Blocks.Add(newList);
                    else if (blockIndex < rtbReport.Document.Blocks.Count)
                        rtbReport.Document.Blocks.InsertBefore(rtbReport.Document.Blocks.ElementAt(blockIndex), newList);
                    else
                        rtbReport.Document.Blocks.InsertAfter(rtbReport.Document.Blocks.ElementAt(rtbReport.Document.Blocks.Count - 1), newList);

                    // Both ends of the selection lie inside this one paragraph, so both move past
                    // the two new start tags.
                    selectionStart = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetStart + 2);
                    selectionEnd = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetEnd + 2);
                }
                else
                {
                    // In this path, a block that is not a paragraph is taken to be a List.
                    List currentListItem = rtbReport.Document.Blocks.ElementAt(blockIndex) as List;
                    if ((marker == TextMarkerStyle.Decimal && isExistingNumbered) || (marker == TextMarkerStyle.Disc && isExistingBullet))//to remove numbering or bullets
                    {
                        Paragraph para = FindParagraphInChildren(currentListItem);
                        ListItem paraItem = GetListItemAncestor(para);
                        paraItem.Blocks.Clear();
                        currentListItem.ListItems.Remove(paraItem);
                        if (currentListItem.ListItems.Count == 0)
                            rtbReport.Document.Blocks.Remove(currentListItem);

                        if (rtbReport.Document.Blocks.Count == 0)
                            rtbReport.Document.Blocks.Add(para);
                        else if (blockIndex < rtbReport.Document.Blocks.Count)
                            rtbReport.Document.Blocks.InsertBefore(rtbReport.Document.Blocks.ElementAt(blockIndex), para);
                        else
                            rtbReport.Document.Blocks.InsertAfter(rtbReport.Document.Blocks.ElementAt(rtbReport.Document.Blocks.Count - 1), para);

                        // The inverse of wrapping: the List and ListItem start tags before the
                        // text are gone, so both ends move back by 2.
                        selectionStart = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetStart - 2);
                        selectionEnd = rtbReport.Document.ContentStart.GetPositionAtOffset(offsetEnd - 2);
                    }
                    else//to switch between bullets and numbering
                    {
                        // The selection keeps the original pointers here, since no elements move.
                        currentListItem.MarkerStyle = marker;
                    }
                }
            }

            // Renumbering comes after both the structure and the selection are final, and uses the
            // block index found at the start.
            rtbReport.Selection.Select(selectionStart, selectionEnd);
            RenumberLists(blockIndex);
        }
    }
}
