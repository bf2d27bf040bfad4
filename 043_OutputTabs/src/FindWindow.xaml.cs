/*
 * Collects search results raised through the static MessageData events and shows them in a
 * read-only grid. AddOutput only stores each result in a private buffer. RefreshWindow later moves
 * the buffered results into the static oTags list, which every instance uses as its ItemsSource,
 * so all FindWindow instances show and clear the same rows. Double-clicking a row rebuilds a
 * MessageData from it and raises HighLightErrorEvent. Ctrl+C copies the selected rows to the
 * clipboard in four text formats.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.Controls;

namespace OutputTabs
{
    /// <summary>
    /// Interaction logic for FindWindow.xaml
    /// </summary>
    public partial class FindWindow : DataGridFix
    {
        /// <summary>
        /// Signature of HighLightErrorEvent, whose handlers receive the MessageData rebuilt from a
        /// double-clicked row.
        /// </summary>
        public delegate void MsgHandler(MessageData _messageData);

        /// <summary>
        /// Static, so it is shared by every instance. It is a plain List with no change
        /// notifications, so each change must be followed by Items.Refresh before the grid shows
        /// it.
        /// </summary>
        public static List<FindDataSet> oTags= new List<FindDataSet>();
        /// <summary>
        /// Pending results written by AddOutput. RefreshWindow drains them into oTags while holding
        /// a lock on this list.
        /// </summary>
        private readonly List<FindDataSet> m_tags;
        private readonly List<MessageData> m_messages;
        public static event MsgHandler? HighLightErrorEvent;


        public FindWindow()
        {

            m_tags = new List<FindDataSet>();

            InitializeComponent();

            this.PreviewKeyDown+= new KeyEventHandler(OnPreviewKeyDown); 
            this.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.GridLinesVisibility = DataGridGridLinesVisibility.None;
            // Removing the handler before adding it keeps a single handler on a row container that
            // the grid loads again.
            this.LoadingRow += (e, _row) => {
                    // Attach double click event to the whole row in case user clicks on an empty area
                    _row.Row.MouseDoubleClick -= OnItemSourceMouseDoubleClick;
                    _row.Row.MouseDoubleClick += OnItemSourceMouseDoubleClick;
                    };
                    // Every edit is cancelled, so users cannot change the cells.
                    this.BeginningEdit += (e, _options) => _options.Cancel = true;

            // Static events, so each constructed instance adds its own subscription.
            MessageData.FindTagMessageEvent += OnAddFindTagMessage;
            MessageData.ClearFindDataSetEvent  += OnClearAll;
            
            m_messages = new List<MessageData>();
           
            this.ItemsSource = oTags;
            
        }
        private void OnAddFindTagMessage(MessageData _messageData)
        {
            AddOutput(_messageData);
        }
        private void OnClearAll()
        {
            ClearFind();
        }

        private void OnItemSourceMouseDoubleClick(object _sender, System.Windows.Input.MouseButtonEventArgs _e)
        {
            // Returns when nothing is selected or the selection is not a FindDataSet.
            if ((SelectedValue is FindDataSet findDataSet) == false)
            {
                return;
            }
            FindDataSet tag = (FindDataSet)SelectedValue;

            // Nothing is highlighted when WPFHelper reports null, which can happen while no viewer
            // is active or loading.
            if (WPFHelper.GetActiveViewerIsLoading() == null)
            {
                return;
            }

            if (HighLightErrorEvent == null)
            {
                return;
            }
            // The stored Reference is cast back to EditorReference to rebuild the message. The
            // Type is copied separately because it is not passed to the constructor.
            MessageData messageData = new MessageData(tag.Message, tag.File, (EditorReference)tag.Reference);
             messageData.m_Type = tag.Type;
              HighLightErrorEvent(messageData);

        }


        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public void ClearFind()
        {
            // Clears the shared static list, which empties every FindWindow. Items.Refresh is
            // needed because List raises no change notifications. The buffer in m_tags is not
            // touched.
            oTags.Clear();
            m_messages.Clear();
            Items.Refresh();
        }

        /// <summary>
        /// Adds a new tag to the log
        /// </summary>
        /// <param name="messageData"></param>
        public void AddOutput( MessageData  messageData)
        {
            // The new row stays invisible until RefreshWindow moves it into oTags.
            FindDataSet dataTag = new FindDataSet();

            dataTag.Message = messageData.m_sMessage;
            dataTag.File = messageData.m_sFile;
            dataTag.Reference = messageData.m_Reference;

            // When there is no reference, Info is an empty string.
            dataTag.Info = (messageData.m_Reference == null) ? "" : messageData.m_Reference.GetReferenceInfo();
            dataTag.Type = messageData.m_Type;
            // IsUDT is true only for a TagEditorReference whose m_isUDT is set, and false for
            // every other reference type.
            dataTag.IsUDT = (messageData.m_Reference is TagEditorReference tagEditorReference) ? tagEditorReference.m_isUDT : false;

            m_tags.Add(dataTag);
        }

        /// <summary>
        /// Clears the log
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_args"></param>
        private void ClearLog(object _sender, EventArgs _args)
        {
            ClearFind();
        }

        
        private void OnPreviewKeyDown(Object _sender, System.Windows.Input.KeyEventArgs _e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Handle the case for Ctrl + C
                if (_e.Key == Key.C)
                {
                    // The sender is this grid, because the handler is attached to its own
                    // PreviewKeyDown.
                    DataGrid LogGrid = (DataGrid)_sender;
                    CopySearchOutput(LogGrid, new EventArgs());
                    _e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Copies the search output to the clipboard
        /// </summary>
        /// <param name="_sender"></param>
        /// <param name="_args"></param>
        public void CopySearchOutput(object _sender, EventArgs _args)
        {
            // Each selected row is written in all four formats, so pasting works in HTML,
            // plain-text and CSV targets.
            Collection<String> lDataFormatsCollection = new Collection<String>(new string[]{
                                                                                DataFormats.Html,
                                                                                DataFormats.Text,
                                                                                DataFormats.UnicodeText,
                                                                                DataFormats.CommaSeparatedValue });
            Dictionary<string, StringBuilder> selectedContents = new Dictionary<string, StringBuilder>(lDataFormatsCollection.Count);
            foreach (string format in lDataFormatsCollection)
                selectedContents[format] = new StringBuilder();
            int currItemIndex = 0;
            // get contents for each selected row for each selected format
            while (currItemIndex < SelectedItems.Count)
            {
                if (SelectedItems[currItemIndex] is FindDataSet selectedTagData)
                {
                    // The columns run from display index 0 to 2, so each row gives Message, File
                    // and Info. The final false means the row is not treated as the current cell.
                    DataGridRowClipboardEventArgs dataGridRowClipboardEventArgs = new DataGridRowClipboardEventArgs(selectedTagData, 0, 2, false);
                    OnCopyingRowClipboardContent(dataGridRowClipboardEventArgs);
                    foreach (string format in lDataFormatsCollection)
                    {
                        // Appends this row to the text built so far in each format. For example,
                        // in CommaSeparatedValue the row becomes one CSV line.
                        selectedContents[format].Append(dataGridRowClipboardEventArgs.FormatClipboardCellValues(format));
                    }

                    // Each pass replaces the clipboard with every row gathered so far, so after
                    // the last selected row it holds all of them. Exceptions from clipboard access
                    // are swallowed so a failed copy does not escape the key handler.
                    try
                    {
                        // add each clipboard format's content to DataObject then place into Clipboard
                        DataObject dtObj = new DataObject();
                        foreach (string format in lDataFormatsCollection)
                            dtObj.SetData(format, selectedContents[format].ToString(), true);
                        Clipboard.SetDataObject(dtObj);
                    }
                    catch (Exception)
                    {
                    }
                }
                currItemIndex++;
            }
        }

        /// <summary>
        /// Cells are filled from fixed FindDataSet fields by display index instead of from column
        /// bindings: index 0 gives Message, 1 gives File, and any higher index gives Info. An item
        /// that is not a FindDataSet gives empty cells.
        /// </summary>
        protected override void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
            int _columnIndex = 0;
            DataGridColumn _currentColumn;
            object _content;
            while (_columnIndex <= args.EndColumnDisplayIndex)
            {
                // Indexes before StartColumnDisplayIndex are skipped, because the loop always
                // counts up from 0.
                if (_columnIndex < args.StartColumnDisplayIndex)
                {
                    ++_columnIndex;
                    continue;
                }
                _currentColumn = Grid.ColumnFromDisplayIndex(_columnIndex);
                if (_columnIndex == 0)
                {
                    _content = (args.Item is FindDataSet findDataSet0) ? findDataSet0.Message : "";
                }
                else if (_columnIndex == 1)
                {
                    _content = (args.Item is FindDataSet findDataSet1) ? findDataSet1.File : "";
                }
                else
                {
                    _content = (args.Item is FindDataSet findDataSet2) ? findDataSet2.Info : "";
                }
                args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, _currentColumn, _content));
                ++_columnIndex;
            }
        }

        /// <summary>
        /// Does the list have any items in
        /// </summary>
        /// <returns></returns>
        public bool HasItemsToShow()
        {
            // Counts only results still waiting in the buffer, not the rows already shown in
            // oTags.
            return m_tags.Count > 0;
        }

        /// <summary>
        /// Refresh this window
        /// </summary>
        public void RefreshWindow()
        {
            // When ThreadHelper.CanExecuteSecondaryThreads is false, nothing is moved and the
            // results stay buffered.
            if (ThreadHelper.CanExecuteSecondaryThreads)
            {
                lock (m_tags)
                {
                    if (m_tags.Count > 0)
                    {
                        // Items are taken from the end of the buffer, so they are added to oTags
                        // in reverse order of arrival. For example, buffered A, B, C are added as
                        // C, B, A.
                        while (m_tags.Count > 0)
                        {
                            oTags.Add(m_tags[m_tags.Count - 1]);
                            m_tags.RemoveAt(m_tags.Count - 1);
                        }
                        Items.Refresh();
                        // The scroll target is Items[Count - 2], so scrolling needs at least two
                        // items.
                        if (Items.Count > 1)
                        {
                            ScrollIntoView(Items[Items.Count - 2]);// scroll to the last item
                        }
                    }
                }
            }
        }

    }



}
