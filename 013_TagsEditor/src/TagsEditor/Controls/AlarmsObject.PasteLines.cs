/*
 * Pastes clipboard text into the alarm grid at each selected cell. Rows are split on line breaks
 * and cells on a tab or the configured export separator, and each piece is written through
 * SetAlarmProperty. PasteFromClipboard picks one of four shapes (multi-row table, column of
 * values, single row, single value) and hands rows to PasteLines, which fills cells to the right.
 * The undo/redo paste delegate is invoked with true before the edits and false after them.
 * GetTagAlarmItem maps a row index to an item.
 */
namespace TagsEditor.Controls
{
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using TagsEditor;
    using WPFHelpers.Dialogs;

    public partial class AlarmsObject : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void PasteFromClipboard()
        {
            if (!Clipboard.ContainsText())
                return;

            // Tab is the default, and only the first character of a configured separator is used.
            char Separator = '\t';
            if (!string.IsNullOrEmpty(ProjectSettingsHandler.ExportSeparator))
                Separator = ProjectSettingsHandler.ExportSeparator[0];

            UndoRedoPasteHandler redoPasteHandler = undoRedoPasteDelegate;
            if (redoPasteHandler != null)
                redoPasteHandler(true);

            string s = ((object) Clipboard.GetData(DataFormats.UnicodeText)).ToString();
            // Strips only the last trailing CRLF, so a copied block ending in a line break does
            // not add an empty final row.
            if (s.EndsWith("\r\n"))
                s = s.Remove(s.LastIndexOf("\r\n"), "\r\n".Length);

            // Counts pieces over the whole text, ignoring line breaks, so "a\tb\r\nc\td" gives 3
            // pieces: "a", "b\r\nc" and "d".
            int num = s.Split(new char[2] { '\t', Separator }).ToList().Count;

            foreach (DataGridCellInfo selectedCell in gridTags.SelectedCells)
            {
                int index = gridTags.Items.IndexOf(selectedCell.Item);
                int columnIndex = gridTags.Columns.IndexOf(selectedCell.Column);

                // Each non-empty line is pasted as a row by PasteLines, moving down one row per
                // line from the selected cell.
                if (s.Contains("\r\n") && (s.Contains('\t') || s.Contains(Separator)))
                {
                    List<string> list2 = s.Split(new char[2] { '\r', '\n' }).ToList();
                    list2.RemoveAll(x => string.IsNullOrEmpty(x));
                    // The progress popup is shown only when there are 100 or more lines.
                    if (list2.Count >= 100)
                        ProgressBarPopup.Start(StringTable.DriverEditor_PastingItems_Progress_Caption, 0.0, (double)list2.Count, false);
                    foreach (string str in list2)
                    {
                        if (list2.Count >= 100)
                            ProgressBarPopup.IncrementProgress(1.0, string.Format(StringTable.DriverEditor_PastingItems_Progress_Message, (object)index, (object)list2.Count));
                        this.PasteLines(index, columnIndex, str, Separator);
                        ++index;
                    }
                    ProgressBarPopup.Close();
                }
                else if (s.Contains("\r\n"))
                {
                    // This branch rereads the clipboard text and drops blank lines. Each line
                    // fills one cell in the same column on the next row down.
                    List<string> list1 = Clipboard.GetText().Split(new char[2] { '\r', '\n' }).ToList();
                    list1.RemoveAll(x => string.IsNullOrWhiteSpace(x));
                    if (list1.Count >= 100)
                        ProgressBarPopup.Start(StringTable.DriverEditor_PastingItems_Progress_Caption, 0.0, (double)list1.Count, false);
                    foreach (string current in list1)
                    {
                        if (list1.Count >= 100)
                            ProgressBarPopup.IncrementProgress(1.0, string.Format(StringTable.DriverEditor_PastingItems_Progress_Message, (object)index, (object)list1.Count));
                        this.SetAlarmProperty(index, columnIndex, current);
                        ++index;
                    }
                    ProgressBarPopup.Close();
                }
                else if (s.Contains('\t') || s.Contains(Separator))
                {
                    this.PasteLines(index, columnIndex, s, Separator);
                }
                else
                {
                    this.SetAlarmProperty(index, columnIndex, s);
                }

                // When the text has 41 or more pieces, only the first selected cell receives the
                // paste.
                if (num >= 41)
                    break;
            }

            // Reads the delegate again before invoking it with false to close the paste.
            redoPasteHandler = undoRedoPasteDelegate;
            if (redoPasteHandler != null)
                redoPasteHandler(false);
        }

        private void PasteLines(
          int idx,
          int columnIndex,
          string value,
          char separator)
        {
            foreach (string s in value.Split(new char[2]
            {
        '\t',
        separator
            }).ToList())
            {
                // Pieces past column 40 are skipped. For example, starting at column 39 with 4
                // pieces, only columns 39 and 40 are written.
                if (columnIndex < 41)
                {
                    this.SetAlarmProperty(idx, columnIndex, s);
                    ++columnIndex;
                }
            }
        }

        private TagAlarmItem GetTagAlarmItem(int a)
        {
            // Indexes outside Items return null instead of throwing.
            if (a < 0 || this.Items.Count <= a)
                return (TagAlarmItem)null;
            // Uses the view's ordering when a view exists, and the raw Items order otherwise.
            if (this.itemsView != null)
                return this.itemsView.GetItemAt(a) as TagAlarmItem;
            return this.Items[a];
        }
    }
}
