/*
 * Pulls queued log entries into the displayed queue and copies selected grid rows to the
 * clipboard. RefreshWindow drains incomingLogs through PassesSourceFilter into logEntries and, at
 * most every two seconds, trims logEntries to its newest 1000 entries. CopySelectedRows builds one
 * text per clipboard format by asking OnCopyingRowClipboardContent for each selected row's cells.
 * PauseChangedEvent keeps its subscribers in the static pauseChangedHandler field, which every
 * LogWindow shares.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Kernel.Helpers;
using WPFHelpers.Utils;

namespace OutputTabs
{
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : WPFHelpers.Controls.DataGridFix, INotifyPropertyChanged
    {
        #region Pause Checkbox
        /// <summary>
        /// Subscribers are added and removed without a lock. Each accessor reads the current
        /// delegate, builds the new one and swaps it in with CompareExchange. If another thread
        /// replaced the field in between, it retries, so neither change is lost.
        /// </summary>
        public static event PauseChanged PauseChangedEvent
        {
            add
            {
                PauseChanged tempHandler;
                PauseChanged newHandler;
                do
                {
                    tempHandler = pauseChangedHandler;
                    newHandler = (PauseChanged) Delegate.Combine(tempHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref pauseChangedHandler, newHandler, tempHandler) !=
                         tempHandler);
            }
            remove
            {
                PauseChanged tempHandler;
                PauseChanged newHandler;
                do
                {
                    tempHandler = pauseChangedHandler;
                    newHandler = (PauseChanged) Delegate.Remove(tempHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref pauseChangedHandler, newHandler, tempHandler) !=
                         tempHandler);
            }
        }

        #endregion

        /// <summary>
        /// Refresh the screen to an up to date status.
        /// </summary>
        public void RefreshWindow()
        {
            // Nothing happens unless new logs are waiting, logEntries exists and ThreadHelper
            // allows secondary-thread work. Until then, logs stay in incomingLogs.
            if (incomingLogs.IsEmpty) return;
            if (logEntries == null || !ThreadHelper.CanExecuteSecondaryThreads)
                return;

            // Every queued log is removed here; a log that fails the source filter is dropped and
            // not kept for later.
            while (incomingLogs.TryDequeue(out var log))
            {
                if (PassesSourceFilter(log))
                    logEntries.Enqueue(log);
            }

            // New entries are always moved in, but the cap is enforced only once two seconds have
            // passed since the last trim, so logEntries can briefly hold more than 1000.
            if ((DateTime.UtcNow - lastRefreshTime).TotalSeconds < 2) return;

            // For example, 1250 entries gives len 250, so the 250 oldest are dequeued. At 1000 or
            // fewer, len is zero or negative and the loop does nothing.
            var len = logEntries.Count - 1000;
            for (int i = 0; i < len; i++)
            {
                logEntries.Dequeue();
            }
            // The timestamp changes only when a trim pass runs, not on every drain.
            lastRefreshTime = DateTime.UtcNow;
        }
        #region Copy & Paste
        private void CopySelectedRows(object e, EventArgs f)
        {
            // Each of the four formats gets its own builder, which accumulates the text of every
            // selected row.
            var formats = new Collection<string> {DataFormats.Html, DataFormats.Text, DataFormats.UnicodeText, DataFormats.CommaSeparatedValue };
            // Initializing a new dictionary of DataFromat to StingBuilder
            var dictionary = new Dictionary<string, StringBuilder>(formats.Count);
            // Data format initialization
            foreach (var key in formats)
            {
                dictionary[key] = new StringBuilder();
            }
            // Copying cells to clipboard
            for (var row = 0; row < SelectedItems.Count; row++)
            {
                // Getting the row clipboard event arguments
                var item = SelectedItems[row] as LogDataSet;
                if (item == null) continue;
                // Display columns 0 to 3 are requested. OnCopyingRowClipboardContent skips the
                // first, so each row yields Source, Description and TimeStamp cells.
                var dataGridRowClipboardEventArgs = new DataGridRowClipboardEventArgs(item, 0, 3, false);
                OnCopyingRowClipboardContent(dataGridRowClipboardEventArgs);
                // Appending the formatted row for every format
                foreach (var format in formats)
                {
                    dictionary[format].Append(dataGridRowClipboardEventArgs.FormatClipboardCellValues(format));
                }

                // Copying formatted data to clipboard
                try
                {
                    // The clipboard is rewritten after each row with the text gathered so far, so
                    // the last write holds all selected rows.
                    var dataObject = new DataObject();
                    foreach (var format in formats)
                    {
                        dataObject.SetData(format, dictionary[format].ToString(), true);
                    }
                    Clipboard.SetDataObject(dataObject);
                }
                catch (Exception)
                {
                    //Try to prevent crash
                }
            }
        }
        protected void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
           
               var startColumnDisplayIndex = args.StartColumnDisplayIndex;
                // Starting one past the start index means display index 0 is never copied.
                startColumnDisplayIndex++;
                // Display index 1 maps to Source, 2 maps to Description, and any other index maps
                // to TimeStamp. An item that is not a LogDataSet contributes an empty string
                // instead.
                for (var endColumnDisplayIndex = startColumnDisplayIndex; endColumnDisplayIndex <= args.EndColumnDisplayIndex; endColumnDisplayIndex++)
                {
                    var dataGridColumn = Grid.ColumnFromDisplayIndex(endColumnDisplayIndex);
                    object obj = null;
                    // Copy cell data to clipboard
                    if (endColumnDisplayIndex == 1)
                    {
                        if (args.Item is LogDataSet logDataSet)
                        {
                          obj = logDataSet.Source;
                        }
                        else
                        {
                            obj = "";
                        }
                    }
                    else if (endColumnDisplayIndex == 2)
                    {
                        if (args.Item is LogDataSet logDataSet)
                        {
                            obj = logDataSet.Description;
                        }
                        else
                        {
                            obj = "";
                        }
                    }
                    else
                    {
                        if (args.Item is LogDataSet logDataSet)
                        {
                            obj = logDataSet.TimeStamp;
                        }
                        else
                        {
                            obj = "";
                        }
                    }
                    // Each cell pairs the row item and its grid column with the chosen value, in
                    // display order.
                    args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, dataGridColumn, obj));
                }
            
        }
        #endregion
    }
}
