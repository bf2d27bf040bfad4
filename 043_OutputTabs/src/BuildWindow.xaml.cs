/*
 * Shows build output as rows of a data grid. Messages come in one at a time or as lists through
 * MessageData registrations, and both paths end in AddBuildOutput. AddBuildOutput turns each
 * message into an ErrorDataSet with a formatted timestamp and parks it, under a lock, in a waiting
 * list. RefreshWindow later moves the parked rows into the bound collection. A double-click raises
 * the shared static HighLightErrorEvent with the row's editor reference. Ctrl+C or CopyBuildOutput
 * puts the selected rows on the clipboard in four formats, and the OnCopyingRowClipboardContent
 * override supplies each row's cell text.
 */
namespace OutputTabs
{
    using ConfigSuite.ProjectSettings;
    using Kernel.Helpers;
    using Kernel.Messages;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using WPFHelpers.Controls;
    using MessageData = Kernel.Messages.MessageData;

    /// <summary>
    /// Interaction logic for BuildWindow.
    /// </summary>
    public partial class BuildWindow : DataGridFix
    {
        /// <summary>
        /// Auf Grund der neuen BuildOutput Funktionalität die Kopien der Ausgabe dieser Liste in den BuildList Wrapper kopieren.
        /// </summary>
        private readonly ObservableCollection<ErrorDataSet> m_cSourceListe;

        /// <summary>
        /// This list is a "waiting room" where items will be listet until the update is done.
        /// </summary>
        private readonly List<ErrorDataSet> m_cSourceListeTempolaer;

        /// <summary>
        /// The culture info.
        /// </summary>
        private CultureInfo m_cultureInfo;

        /// <summary> The error MSG handler. </summary>
        /// <param name="msgData">Information describing the message.</param>
        public delegate void MsgHandler(MessageData msgData);

        /// <summary>Initialises a new instance of the OutputTabs.BuildWindow class.</summary>
        public BuildWindow()
        {
            // Loads the XAML-defined part of the control before the collections, bindings and
            // handlers below are set up.
            this.InitializeComponent();

            // The observable collection is what the grid displays, so inserts in RefreshWindow and
            // the clear in ClearBuildOutput update the view.
            this.m_cSourceListe = new ObservableCollection<ErrorDataSet>();
            // The waiting list is filled by AddBuildOutput and drained by RefreshWindow. It is
            // also the object both of them lock on.
            this.m_cSourceListeTempolaer = new List<ErrorDataSet>();

            this.ItemsSource = this.m_cSourceListe;

            // Single messages and message lists are registered separately, but both reach
            // AddBuildOutput through OnOutputMessage.
            MessageData.RegisterBuildOutputMessageEvent(this.OnOutputMessage);
            MessageData.RegisterOnBuildOutputMessageList(this.OnOutputMessageList);

            this.MouseDoubleClick += this.OnMouseDoubleClick;
            this.PreviewKeyDown += this.OnPreviewKeyDown;

            this.BorderBrush = Brushes.Transparent;

            this.GridLinesVisibility = DataGridGridLinesVisibility.None;

            // Re-runs the culture choice whenever project settings start, so timestamps follow the
            // current settings.
            ProjectSettingsHandler.RegisterProjectSettingsStarted(this.updateProjectSettings);

            // "tt" is the AM/PM designator in .NET format strings. If the format contains it, for
            // example "hh:mm:ss tt", en-US is used so the markers come out as AM/PM. Otherwise the
            // thread culture is kept, which is also the case when no project setting is loaded.
            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", System.StringComparison.Ordinal) != -1)
            {
                this.m_cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            }
            else
            {
                this.m_cultureInfo = Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// updates the project settings.
        /// </summary>
        private void updateProjectSettings()
        {
            // Same decision as in the constructor, and the two must stay in step.
            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt", System.StringComparison.Ordinal) != -1)
            {
                this.m_cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            }
            else
            {
                this.m_cultureInfo = Thread.CurrentThread.CurrentCulture;
            }
        }

        /// <summary>
        /// HighLight an error.
        /// </summary>
        public static event MsgHandler HighLightErrorEvent;

        /// <summary>
        /// Are there items with content to show?.
        /// </summary>
        /// <returns>
        /// Returns the value.
        /// </returns>
        public bool HasItemsToShow()
        {
            // Counts only rows still waiting for RefreshWindow, not rows already shown, and reads
            // the count without taking the lock.
            return m_cSourceListeTempolaer.Count > 0;
        }

        [SuppressMessage("MicrosoftDesign", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "DO not need to fix.")]
        private void OnOutputMessageList(List<MessageData> messageData)
        {
            if (messageData != null)
            {
                // Handles index 0 and then removes it, so messages keep their arrival order. The
                // caller's list is empty afterwards.
                while (messageData.Count > 0)
                {
                    this.OnOutputMessage(messageData[0]);

                    messageData.RemoveAt(0);
                }
            }
        }

        private void OnOutputMessage(MessageData cData)
        {
            // Only the message fields are kept. The reference is stored as the row's Object, where
            // OnMouseDoubleClick reads it back.
            this.AddBuildOutput(cData.m_sMessage, cData.m_sLine, cData.m_sFile, cData.m_Reference, cData.m_dtMessageDate);
        }

        /// <summary>
        /// Notification about a build error.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="line">The line.</param>
        /// <param name="file">The file.</param>
        /// <param name="obj">The object.</param>
        /// <param name="date">The date.</param>
        [SuppressMessage("MicrosoftDesign", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception on compile paths too long.")]
        public void AddBuildOutput(string description, string line, string file, object obj, DateTime date)
        {
            // Do not add empty lines from 'Buildoutput'.
            if (this.m_cSourceListe.Count == 0 && string.IsNullOrEmpty(description))
            {
                // Empty descriptions are dropped only while nothing is displayed yet. Once a row
                // is shown, empty lines are queued like any other row.
                return;
            }

            var cData = new ErrorDataSet();

            cData.Description = description;
            cData.Line = line;
            cData.Object = obj;
            cData.File = file;

            // With no project setting loaded, TimeStamp stays unset. Otherwise the date and time
            // formats are joined by a space, so "yyyy-MM-dd" and "HH:mm:ss.fff" give "yyyy-MM-dd
            // HH:mm:ss.fff".
            if (ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                cData.TimeStamp = date.ToString(ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormatWithMillisecond, this.m_cultureInfo);
            }

            var c = this.m_cSourceListeTempolaer;
            var lockWasTaken = false;

            try
            {
                // The lock on the waiting list stops this Add from overlapping the drain in
                // RefreshWindow. The flag makes sure Exit runs only if Enter actually succeeded.
                Monitor.Enter(c, ref lockWasTaken);

                this.m_cSourceListeTempolaer.Add(cData);
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(c);
                }
            }
        }

        /// <summary>
        /// Edit error.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">Event information to send to registered event handlers.</param>
        [SuppressMessage("MicrosoftDesign", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "DO not need to fix.")]
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // Only rows of type ErrorDataSet react. Other selections do nothing.
            if (this.SelectedValue is ErrorDataSet)
            {
                var cData = (ErrorDataSet)this.SelectedValue;

                EditorReference cEditorView = null;

                // Hier wird eine mögliich Referenz auf einen Editor ermittelt.
                if (cData.Object is EditorReference)
                {
                    // The editor reference is stored either directly or inside a MessageData. For
                    // any other object it stays null.
                    cEditorView = (EditorReference)cData.Object;
                }
                else if (cData.Object is MessageData)
                {
                    cEditorView = ((MessageData)cData.Object).m_Reference;
                }

                // Only the description, file and editor reference are passed on, not the line.
                var cMsgData = new MessageData(cData.Description, cData.File, cEditorView);

                // Hier wird nun der Editor zum Error aufgeklappt.
                if (HighLightErrorEvent != null)
                {
                    HighLightErrorEvent(cMsgData);
                }
            }
        }

        /// <summary>
        /// Clears the build output.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event arguments.</param>
        public void ClearBuildOutput(object sender, EventArgs args)
        {
            // Clears only the displayed rows. Rows still waiting appear again on the next
            // RefreshWindow.
            this.m_cSourceListe.Clear();
        }

        [SuppressMessage("MicrosoftDesign", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "DO not need to fix.")]
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C)
            {
                // The modifiers must be exactly Control, so Ctrl+Shift+C is not caught here.
                // Setting Handled stops the grid's own copy from also running.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    var cSource = (DataGrid)sender;

                    this.CopyBuildOutput(cSource, new EventArgs());
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Copies the selected build output to the clipboard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">RoutedEventArgs eg (mouse click).</param>
        [SuppressMessage("MicrosoftDesign", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "DO not need to fix.")]
        public void CopyBuildOutput(object sender, EventArgs args)
        {
            // Each clipboard format gets its own builder, and rows are appended to all of them in
            // selection order.
            var cColumns = new Collection<string> { DataFormats.Html, DataFormats.Text, DataFormats.UnicodeText, DataFormats.CommaSeparatedValue };
            var cValues = new Dictionary<string, StringBuilder>(cColumns.Count);
            ErrorDataSet cData = null;

            foreach (var cColumn in cColumns)
            {
                cValues[cColumn] = new StringBuilder();
            }

            for (var i = 0; i < this.SelectedItems.Count; i++)
            {
                cData = this.SelectedItems[i] as ErrorDataSet;

                if (cData == null)
                {
                    continue;
                }

                // Display indexes 0 to 3 inclusive ask for four cells per row: description, file,
                // line and timestamp.
                var clipboardRowEventArgs = new DataGridRowClipboardEventArgs(cData, 0, 3, false);

                // Calling the override directly fills ClipboardRowContent with this class's own
                // cell text.
                this.OnCopyingRowClipboardContent(clipboardRowEventArgs);

                foreach (var cColumn in cColumns)
                {
                    // FormatClipboardCellValues renders the row in the given format, such as
                    // tab-separated text or comma-separated values.
                    cValues[cColumn].Append(clipboardRowEventArgs.FormatClipboardCellValues(cColumn));
                }

                // The clipboard is rewritten after every row with everything gathered so far, so
                // the last write holds all selected rows. Clipboard exceptions are swallowed, and
                // with no matching selection the clipboard is left untouched.
                try
                {
                    var clipboardData = new DataObject();

                    foreach (var cColumn in cColumns)
                    {
                        // Passing true lets the data object convert the stored strings to
                        // compatible formats.
                        clipboardData.SetData(cColumn, cValues[cColumn].ToString(), true);
                    }

                    Clipboard.SetDataObject(clipboardData);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Ereignisbehandlungsroutine für DataGrid.CopyingRowClipboardContent.
        /// </summary>
        /// <param name="args">Die Ereignisdaten.</param>
        protected override void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
            // Get the cell values.
            for (var colIdx = args.StartColumnDisplayIndex; colIdx <= args.EndColumnDisplayIndex; colIdx++)
            {
                // The column object is looked up by display index for the cell content. The cell
                // text itself is picked by the index alone.
                object cellContent = null;
                var column = this.Grid.ColumnFromDisplayIndex(colIdx);

                // get the `content` of the underlying cell as object.
                switch (colIdx)
                {
                    // Index 0 maps to Description.
                    case 0:
                        var description = string.Empty;

                        if (args.Item is ErrorDataSet)
                        {
                            description = ((ErrorDataSet)args.Item).Description;
                        }

                        cellContent = description;
                        break;

                    // Index 1 maps to File.
                    case 1:
                        var file = string.Empty;

                        if (args.Item is ErrorDataSet)
                        {
                            file = ((ErrorDataSet)args.Item).File;
                        }

                        cellContent = file;
                        break;

                    case 2:
                        var line = string.Empty;

                        if (args.Item is ErrorDataSet)
                        {
                            // A null Line becomes an empty string.
                            line = ((ErrorDataSet)args.Item).Line ?? string.Empty;
                        }

                        cellContent = line;
                        break;

                    // Index 3, and any higher index, maps to TimeStamp.
                    default:
                        var timeStamp = string.Empty;

                        if (args.Item is ErrorDataSet)
                        {
                            timeStamp = ((ErrorDataSet)args.Item).TimeStamp;
                        }

                        cellContent = timeStamp;
                        break;
                }

                // Cells are added in column order, which is the order the formatters join them.
                args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, column, cellContent));
            }
        }

        /// <inheritdoc />
        public void RefreshWindow()
        {
            // If secondary threads may not run, the method returns and rows keep waiting until a
            // later call.
            if (!ThreadHelper.CanExecuteSecondaryThreads)
            {
                return;
            }

            var c = this.m_cSourceListeTempolaer;
            var lockWasTaken = false;

            try
            {
                Monitor.Enter(c, ref lockWasTaken);

                // Inserting at Count appends, so the oldest waiting row is shown first. Scrolling
                // after each insert leaves the last row in view.
                while (this.m_cSourceListeTempolaer.Count > 0)
                {
                    this.m_cSourceListe.Insert(this.m_cSourceListe.Count, this.m_cSourceListeTempolaer[0]);

                    base.ScrollIntoView(this.m_cSourceListeTempolaer[0]);

                    // Removing index 0 after each copy keeps the order, and the loop ends once the
                    // waiting list is empty.
                    this.m_cSourceListeTempolaer.RemoveAt(0);
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(c);
                }
            }
        }
    }
}
