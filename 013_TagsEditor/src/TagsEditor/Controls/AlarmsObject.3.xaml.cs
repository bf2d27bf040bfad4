/*
 * Pastes delimited clipboard text into the selected cells of gridTags, and clears isLoaded when
 * Tab is released. The paste path needs clipboard text and a selection that passes two bounds
 * checks. It then parses the text into per-column value lists, writes them with PasteGridData and
 * commits the grid's edits. The whole paste is bracketed by undoRedoHandler calls with true and
 * then false. Exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;
using WPFHelpers;
using Kernel.Helpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using static WPFHelpers.Controls.DataGridFix;
using System.IO;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged
    {
        #region Events

        private void ResetPasteFlagOnKeyUp(object sender, KeyEventArgs e)
        {
            // Only releasing Tab clears isLoaded; every other key leaves it unchanged.
            if (e.Key == Key.Tab)
            {
                isLoaded = false;
            }
        }

        #region events right click copy paste
        private void TryPasteFromClipboard()
        {
            PasteClipboardIntoGrid(gridTags);
        }

        private void PasteClipboardIntoGrid(DataGrid grid)
        {
            try
            {
                if (Clipboard.ContainsText())
                {
                    IList<DataGridCellInfo> list = grid.SelectedCells;
                    if (list != null && list.Count > 0)
                    {
                        // The selection bounds come back as an AlarmKey, with a count returned
                        // through maxSelectedIndex.
                        AlarmKey selection = GetSelectionBounds(grid, list, out int maxSelectedIndex);

                        // When the count differs from the number of selected cells, the paste ends
                        // silently with no warning shown.
                        if (maxSelectedIndex == list.Count)
                        {
                            if (selection.HasCellCount(maxSelectedIndex))
                            {
                                // Copying the delegate to a local before the null-conditional call
                                // means the null check and the invoke use the same reference.
                                UndoRedoPasteHandler paste = undoRedoHandler;
                                paste?.Invoke(true);

                                string clipboardContent = Clipboard.GetData(DataFormats.UnicodeText).ToString();

                                char[] seps;
                                // Tab always splits cells, and the first character of
                                // ExportSeparator is added as a second separator, so ";" yields
                                // ['\t', ';'].
                                if (!string.IsNullOrEmpty(ProjectSettingsHandler.ExportSeparator))
                                {
                                    seps = ['\t', ProjectSettingsHandler.ExportSeparator[0]];
                                }
                                else
                                {
                                    seps = ['\t'];
                                }

                                // Only CRLF pairs split rows.
                                const string rows = "\r\n";

                                (Dictionary<int, List<string>> selectedColumns, AlarmKey target) = ParseClipboardText(clipboardContent, seps, rows);

                                PasteGridData(selection, selectedColumns, target);
                                // Committing after the write ends any cell edit still open on the
                                // grid.
                                CommitAllEdits(grid);

                                paste = undoRedoHandler;
                                paste?.Invoke(false);
                            }
                            else
                            {
                                CustomMessageBox.Show(StringTable.AlarmGrid_PasteClipboardContent_InvalidMultipleSelection, StringTable.AlarmGrid_PasteClipboardContent_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                                // The logged path swaps '/' for the platform separator, so "a/b"
                                // becomes "a\b" on Windows.
                                Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(StringTable.AlarmGrid_PasteClipboardContent_InvalidMultipleSelection, DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), DocumentFolder));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error, new MessageData(string.Format(StringTable.AlarmGrid_PasteClipboardContent_Exception, ex.Message), DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), DocumentFolder));
            }
        }
        #endregion events right click copy paste
        #endregion Events
    }
}
