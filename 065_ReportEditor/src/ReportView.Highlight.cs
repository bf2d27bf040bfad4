/*
 * Moves focus and selection to the place a report editor reference points at: the enable
 * expression box, the trigger tag picker, a cell of a table inside a figure, or a line and column
 * of the report text. The reference's info string and its Position pick the targets, and
 * ObjToFocus records the control for the final setFocus call. The document's dirty flag is saved
 * first and written back last, so highlighting leaves it as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Editors;
using Kernel;
using Kernel.Messages;
using PhiTextBox = WPFHelpers.Controls.PhiTextBox;
using TextBox = System.Windows.Controls.TextBox;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {
        public void Highlight(EditorReference reference)
        {
            ReportEditorReference oReference = (ReportEditorReference)reference;
            // Showing a reference is no edit: the document keeps the dirty state it had before.
            bool bWasDirty = Document.IsDirty;

            // These checks are separate ifs, not a chain, so one reference can run several
            // branches, and the last branch reached sets ObjToFocus.
            if (oReference.GetReferenceInfo() == "Enable")
            {
                FocusManager.SetFocusedElement(this, BControl.expContent());
                BControl.FocusTagExpression();
                ObjToFocus = BControl;
            }

            if (oReference.GetReferenceInfo() == "Trigger")
            {
                FocusManager.SetFocusedElement(this, m_oTagPickerTrigger.GetTextObj());
                m_oTagPickerTrigger.GetTextObj().SelectAll();
                ObjToFocus = m_oTagPickerTrigger.GetTextObj();
            }

            // A table target is chosen by "Table" anywhere in the info string. Only tables inside
            // Figure inlines of top-level paragraphs are searched. RowGroup, Row and Cell are
            // bounds-checked, so a reference beyond a table's size is skipped.
            if (oReference.GetReferenceInfo().Contains("Table"))
            {
                foreach (Block current in rtbReport.Document.Blocks)
                {
                    Paragraph paragraph = current as Paragraph;
                    if (paragraph == null)
                        continue;

                    foreach (Inline inline in paragraph.Inlines)
                    {
                        if (!(inline is Figure))
                            continue;

                        #region InlineFigurContainer
                        foreach (Block fc in ((AnchoredBlock)inline).Blocks)
                        {
                            if (!(fc is Table table) || table.RowGroups.Count <= oReference.RowGroup || table.RowGroups[oReference.RowGroup].Rows.Count <= oReference.Row || table.RowGroups[oReference.RowGroup].Rows[oReference.Row].Cells.Count <= oReference.Cell)
                                continue;

                            foreach (Block cellBlock in table.RowGroups[oReference.RowGroup].Rows[oReference.Row].Cells[oReference.Cell].Blocks)
                            {
                                TextRange tr = new TextRange(cellBlock.ContentStart, cellBlock.ContentEnd);
                                // The whole name is escaped and matched after an "@", ignoring
                                // case. Each match replaces the selection, so when there are
                                // several matches the last one stays selected.
                                foreach (Match matche in new Regex(Regex.Escape("@" + oReference.Name), RegexOptions.Compiled | RegexOptions.IgnoreCase).Matches(tr.Start.GetTextInRun(LogicalDirection.Forward)))
                                {
                                    // This is set only when a match is found, and this method
                                    // never sets it back.
                                    EnableMementoDuringHighlight = false;
                                    rtbReport.Selection.Select(tr.Start.GetPositionAtOffset(matche.Index, LogicalDirection.Forward), tr.Start.GetPositionAtOffset(matche.Index + matche.Length, LogicalDirection.Forward));
                                }
                            }
                        }
                        #endregion
                    }
                }

                ObjToFocus = rtbReport;
            }

            if (oReference.Position > 0)
            {
                // Set Focus to richtextbox
                FocusManager.SetFocusedElement(this, rtbReport);

                // Line is one-based in the reference, and the count below is zero-based.
                int line = oReference.Line - 1;

                #region ElemententAnzahl auf der jeweiligen Seite prüfen
                int blocksBeforePage = -1;
                int currentBlocksCount = 0;
                foreach (Block tSequence in rtbReport.Document.Blocks)
                {
                    if (tSequence is List list)
                    {
                        int listcount = list.ListItems.Count;
                        if (currentBlocksCount + listcount > line)
                        {
                            if (line >= blocksBeforePage + 1)
                            {
                                blocksBeforePage++;
                            }
                            break;
                        }
                        currentBlocksCount += listcount;
                    }
                    else
                    {
                        currentBlocksCount++;
                    }

                    if (line < blocksBeforePage + 1)
                    {
                        break;
                    }

                    blocksBeforePage++;
                }
                #endregion

                if (rtbReport.Document.Blocks.Count > blocksBeforePage)
                {
                    Block textsOnPage = rtbReport.Document.Blocks.ElementAt(blocksBeforePage);
                    TextRange tpr = new TextRange(textsOnPage.ContentStart, textsOnPage.ContentEnd);
                    // Only square brackets in the name are escaped here, unlike the table search.
                    // Other regex characters in the name keep their meaning, and case is ignored.
                    foreach (Match matche in new Regex(("@" + oReference.Name).Replace("[", "\\[").Replace("]", "\\]"), RegexOptions.Compiled | RegexOptions.IgnoreCase).Matches(tpr.Start.GetTextInRun(LogicalDirection.Forward)))
                    {
                        if (string.IsNullOrEmpty(matche.Value))
                            continue;

                        if (textsOnPage is List textList)
                        {
                            // Column is one-based, so a match at index 4 fits Column 5.
                            if (matche.Index + 1 != oReference.Column)
                                continue;

                            // For a list, currentBlocksCount is the number of lines before it. In
                            // the example above, itemIndex is 2 - 1 = 1, the second item, and the
                            // match's offset is applied from that item's start.
                            int itemIndex = line - currentBlocksCount;
                            if (itemIndex < 0 || textList.ListItems.Count <= itemIndex)
                                continue;

                            ListItem listItem = textList.ListItems.ElementAt(itemIndex);
                            tpr = new TextRange(listItem.ContentStart, listItem.ContentEnd);
                            rtbReport.Selection.Select(tpr.Start.GetPositionAtOffset(matche.Index, LogicalDirection.Forward), tpr.Start.GetPositionAtOffset(matche.Index + matche.Length, LogicalDirection.Forward));
                        }
                        else if (matche.Index + 1 == oReference.Column)
                        {
                            rtbReport.Selection.Select(tpr.Start.GetPositionAtOffset(matche.Index, LogicalDirection.Forward), tpr.Start.GetPositionAtOffset(matche.Index + matche.Length, LogicalDirection.Forward));
                        }
                    }
                }

                ObjToFocus = rtbReport;
            }

            setFocus();
            Document.IsDirty = bWasDirty;
        }
    }
}
