/*
 * Shows output and error messages in a read-only grid and mirrors them into per-day engineering
 * log files on disk. Messages arrive through the MessageData callbacks, are turned into
 * ErrorDataSet rows by AddOutput and parked in a concurrent queue; the rows reach the visible
 * collection only when RefreshWindow drains that queue, which keeps at most 1000 of them.
 * Double-clicking a row rebuilds a MessageData and raises the static HighLightErrorEvent. The same
 * control edits the dump and engineering-log settings in ProjectSettingsHandler, reverting any
 * textbox entry that is not a positive integer. Engineering-log writes from any instance or thread
 * are serialized by one static lock.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.Log;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers.MockHelper;

namespace OutputTabs
{
    /// <summary>
    /// Interaktionslogik für OutputWindow.xaml
    /// </summary>
    public partial class OutputWindow : WPFHelpers.Controls.DataGridFix
    {
        /// <summary>
        /// Rows currently shown; bound as ItemsSource in the constructor and touched only by
        /// RefreshWindow, ClearOutput, copy and save.
        /// </summary>
        private ObservableCollection<ErrorDataSet> dds = new();

        /// <summary>
        /// Rows built by AddOutput but not yet shown; a thread-safe queue so producers need not be
        /// on the UI thread, emptied by RefreshWindow.
        /// </summary>
        private ConcurrentQueue<ErrorDataSet> _errorDataSets = new();
        
        
        /// <summary>
        /// Shared by every OutputWindow instance; one subscription receives double-click requests
        /// from all of them.
        /// </summary>
        private static MsgHandler _handler;
        public static event MsgHandler HighLightErrorEvent
        {
            // Lock-free add: the handler read at the start of each pass is combined with the new
            // one, and CompareExchange stores the result only if _handler still equals that read.
            // If another thread changed it in between, CompareExchange returns the newer delegate,
            // the loop condition fails and the pass is retried, so no concurrent subscription is
            // lost.
            add
            {
                MsgHandler handler;
                MsgHandler original;
                do
                {
                    handler = _handler;
                    original = handler;
                    MsgHandler newHandler = (MsgHandler)Delegate.Combine(original, value);
                    handler = Interlocked.CompareExchange(ref _handler, newHandler, original);
                }
                while (handler != original);
            }
            // Same compare-and-swap retry loop as add, but removing the delegate from the chain.
            remove
            {
                MsgHandler handler;
                MsgHandler original;
                do
                {
                    handler = _handler;
                    original = handler;
                    MsgHandler newHandler = (MsgHandler)Delegate.Remove(original, value);
                    handler = Interlocked.CompareExchange(ref _handler, newHandler, original);
                }
                while (handler != original);
            }
        }

        /// <summary>
        /// Culture used to format row timestamps; chosen here and again on every project-settings
        /// start.
        /// </summary>
        private CultureInfo ci;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public OutputWindow() : base()
        {
            InitializeComponent();
            Grid.PreviewKeyDown += Grid_PreviewKeyDown;
            // Reloads the settings controls and the timestamp culture whenever project settings
            // start.
            ProjectSettingsHandler.RegisterProjectSettingsStarted(OnProjectSettingsStarted); 
            
            MessageData.RegisterOnOutputMessage(OnOutputMessage); 
            MessageData.RegisterOnOutputMessageList(OnOutputMessageList); 
            MouseDoubleClick += Row_MouseDoubleClick;
            // Cancelling every edit keeps the grid read-only.
            BeginningEdit += CancelBeginningEdit;

            GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
            
            // When the project's date-time format contains "tt" (the AM/PM designator), en-US is
            // used so the designator renders as AM/PM; otherwise the thread's culture applies.
            // Without a current project setting the format is not consulted.
            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt",0, ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
                ci = CultureInfo.CreateSpecificCulture("en-US");
            else
                ci = Thread.CurrentThread.CurrentCulture;
            
            // Both Loaded handlers refresh all four settings controls, so whichever loads first
            // fills them all.
            chkSaveDumpFiles.Loaded += CheckBoxLoad;
            txtDaysToKeepDumpFiles.Loaded += TextBoxLoad;
            chkSaveEngineeringLogFiles.Loaded += CheckBoxLoad;
            txtNumberOfEngineeringLogFilesToKeep.Loaded += TextBoxLoad;

            ItemsSource = dds;
            
            BorderBrush = Brushes.Transparent;
        }

        /// <summary>
        /// Reports pending queued rows, not displayed ones; true means RefreshWindow has work to
        /// do.
        /// </summary>
        public bool HasItemsToShow()
        {
            return _errorDataSets.Count > 0;
        }
        
        /// <summary>
        /// Pushes the newly started project's values into the settings controls and repeats the
        /// constructor's culture choice, since the date-time format may differ per project.
        /// </summary>
        private void OnProjectSettingsStarted()
        {
            chkSaveDumpFiles.IsChecked = ProjectSettingsHandler.SaveDumpFiles;
            txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
            chkSaveEngineeringLogFiles.IsChecked = ProjectSettingsHandler.SaveEngineeringLogFiles;
            txtNumberOfEngineeringLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep.ToString();

            if (ProjectSettingsHandler.CurrentProjectSetting != null
                && ProjectSettingsHandler.DateTimeFormatWithSeparator.IndexOf("tt",0, ProjectSettingsHandler.DateTimeFormatWithSeparator.Length) != -1)
                ci = CultureInfo.CreateSpecificCulture("en-US");
            else
                ci = Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Ctrl+C with no other modifier copies the selected rows in this control's own formats;
        /// marking the event handled stops the grid's default copy from also running.
        /// </summary>
        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.C || Keyboard.Modifiers != ModifierKeys.Control)
                return;
            
            DataGrid gd = (DataGrid)sender;
            CopySelection(gd, new EventArgs());
            e.Handled = true;
        }

        /// <summary>
        /// The line column comes from whichever editor reference the message carries: script,
        /// graphic, function-library, events and tunneling references supply their line number, tag
        /// references have none, and anything else falls back to the message's own line text, null
        /// when empty. The reference itself becomes the row's Object, which the double-click
        /// handler reads back. The message is disposed once its data has been copied.
        /// </summary>
        private void OnOutputMessage(MessageData message)
        {
            switch (message.m_Reference)
            {
                case ScriptEditorReference rf1:
                    AddOutput(message.m_sMessage, rf1.Line.ToString(), message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                case GraphicEditorReference rf2:
                    AddOutput(message.m_sMessage, rf2.Line.ToString(), message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                case FunctionLibraryEditorReference rf3:
                    AddOutput(message.m_sMessage, rf3.m_iLine.ToString(), message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                case EventsEditorReference rf5:
                    AddOutput(message.m_sMessage, rf5.Line.ToString(), message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                case TunnelingEditorReference rf6:
                    AddOutput(message.m_sMessage, rf6.Line.ToString(), message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                case TagEditorReference:
                    AddOutput(message.m_sMessage, null, message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
                default:
                    AddOutput(message.m_sMessage, !string.IsNullOrEmpty(message.m_sLine) ? message.m_sLine : null, message.m_sFile, message.m_Reference, message.m_dtMessageDate, message.m_sFilePath);
                    break;
            }
            message.Dispose();
            message = null;
        }
        
        /// <summary>
        /// Consumes the list from the front, so the caller's list is empty afterwards; a null list
        /// is ignored.
        /// </summary>
        private void OnOutputMessageList(List<MessageData> messages)
        {
            if (messages != null)
            {
                while (messages.Count > 0)
                {
                    OnOutputMessage(messages[0]);
                    messages.RemoveAt(0);
                }
            }
        }

        private void CancelBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }
        
        /// <summary>
        /// Recovers an editor reference from the row's Object, either directly or from a wrapped
        /// MessageData, and forwards a new MessageData with description, file, path and that
        /// reference to all HighLightErrorEvent subscribers. The line argument is passed as null.
        /// </summary>
        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(SelectedValue is not ErrorDataSet)
                return;

            var rd = (ErrorDataSet)SelectedValue;
            EditorReference rf = null;
            if (rd.Object is MessageData)
            {
                rf = ((MessageData)rd.Object).m_Reference;
            }
            else if (rd.Object is EditorReference)
            {
                rf = (EditorReference)rd.Object;
            }
            
            var ev = new MessageData(rd.Description, rd.File, null, rd.FilePath, rf);
            if (_handler != null)
                _handler(ev);
        }

        /// <summary>
        /// Removes only displayed rows; anything still queued appears on the next RefreshWindow.
        /// </summary>
        public void ClearOutput()
        {
            dds.Clear();
        }
        
        private void ClearLog(object sender, EventArgs args)
        {
            ClearOutput();
        }
        
        /// <summary>
        /// Toggles the global pause flag on LogHelper and then notifies PauseChangedEvent
        /// listeners.
        /// </summary>
        private void PauseOutput_Click(object sender, EventArgs e)
        {
            LogHelper.PauseOutPut = !LogHelper.PauseOutPut;

            if (PauseChangedEvent != null)
                PauseChangedEvent();
        }

        private void SaveDumpFiles_Click(object sender, EventArgs e)
        {
            if (sender is not CheckBox)
                return;
                
            bool? fg = ((CheckBox)sender).IsChecked;
            ProjectSettingsHandler.SaveDumpFiles = fg.Value;
        }

        /// <summary>
        /// Only a positive integer is stored; text such as "abc" or "0" is replaced by the
        /// currently stored value.
        /// </summary>
        private void txtDaysToKeepDumpFiles_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(txtDaysToKeepDumpFiles.Text, out int i))
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }
                
            if (i <= 0)
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }
            
            ProjectSettingsHandler.DaysToKeepDumpFiles = i;
        }
        
        /// <summary>
        /// Escape discards the edit and Enter applies it with the same rules as losing focus; other
        /// keys are left to the textbox.
        /// </summary>
        private void txtDaysToKeepDumpFiles_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }

            if (e.Key != Key.Enter)
                return;
            
            if (!int.TryParse(txtDaysToKeepDumpFiles.Text, out int i))
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }
                
            if (i <= 0)
            {
                txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
                return;
            }
            
            ProjectSettingsHandler.DaysToKeepDumpFiles = i;
        }
        
        /// <summary>
        /// Writes the displayed rows, one StringTable.OutputSave line each, to a file picked
        /// through the Mock notification dialog, starting in the project folder with the name
        /// "Log". Queued rows not yet refreshed are not included. Any exception is reported to the
        /// user with its message.
        /// </summary>
        private void SaveLog_Click(object sender, EventArgs e)
        {
            try
            {
                bool? dlg1 = false;
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = StringTable.FilterText;
                sfd.FileName = "Log";
                sfd.InitialDirectory = Paths.ProjectPath;
                Mock.notification.saveFileDlg = sfd;
                dlg1 = Mock.notification.SaveFileShowDialog();
                
                if (dlg1.Value)
                {
                    StreamWriter sw = new StreamWriter(sfd.OpenFile());
                    string test = "";
                    foreach (ErrorDataSet rd in dds)
                    {
                        test = string.Format(StringTable.OutputSave,rd.Description, rd.File, rd.Line, rd.Object, rd.TimeStamp);
                        sw.WriteLine(test);
                    }
                    sw.Close();
                    sw.Dispose();
                    Mock.notification.Show(Mock.MainWindow, StringTable.FileSaveSuccessfully);
                }
            }
            catch (Exception ae)
            {
                Mock.notification.Show(Mock.MainWindow, StringTable.FileSaveError + ae.Message);
            }
        }
        
        /// <summary>
        /// Walks up the logical parents of the clicked element until it reaches the enclosing
        /// ContextMenu and closes it.
        /// </summary>
        protected void CloseMenu(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement o = sender as FrameworkElement;
            while (o != null)
            {
                if (o is ContextMenu)
                {
                    (o as ContextMenu).IsOpen = false;
                    break;
                }
                o = o.Parent as FrameworkElement;
            }
        }
        
        /// <summary>
        /// Produces HTML, text, Unicode text and CSV versions of the selection. Each selected
        /// ErrorDataSet gets a clipboard args object spanning display columns 0 to 4,
        /// OnCopyingRowClipboardContent fills its five cells, and FormatClipboardCellValues renders
        /// that row in every format, appended to one builder per format. Clipboard exceptions are
        /// caught and ignored.
        /// </summary>
        private void CopySelection(object sender, EventArgs e)
        {
            Collection<string> dataFormats = new Collection<string>(new[]
            {
                DataFormats.Html,
                DataFormats.Text,
                DataFormats.UnicodeText,
                DataFormats.CommaSeparatedValue,
            });

            var clipboardCopyContent = new Dictionary<string, System.Text.StringBuilder>(dataFormats.Count);
            for (var i = 0; i < SelectedItems.Count; ++i)
            {
                var dataGridRowItem = SelectedItems[i] as ErrorDataSet;
                if (dataGridRowItem is null) continue;
                
                var cargs = new DataGridRowClipboardEventArgs(dataGridRowItem, 0, 4, false);
                OnCopyingRowClipboardContent(cargs);

                foreach (var format in dataFormats)
                {
                    if (clipboardCopyContent.ContainsKey(format) is false) clipboardCopyContent[format] = new System.Text.StringBuilder();
                    
                    clipboardCopyContent[format].Append(cargs.FormatClipboardCellValues(format));
                }
            }

            // The dictionary gains entries only for ErrorDataSet rows, so an empty selection
            // leaves the clipboard unchanged.
            if ((clipboardCopyContent?.Count ?? 0) == 0)
                return;

            try
            {
                var data = new DataObject();
                foreach (var key in clipboardCopyContent.Keys)
                {
                    data.SetData(key, clipboardCopyContent[key].ToString(), true);
                }

                Clipboard.SetDataObject(data);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Cell text is chosen by display index, not by the column's binding: 0 description, 1
        /// file, 2 line, 3 Object's ToString, 4 timestamp; any other index and null values yield an
        /// empty string.
        /// </summary>
        protected void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
            var rowData = args.Item as ErrorDataSet;

            for (var i = args.StartColumnDisplayIndex; i <= args.EndColumnDisplayIndex; ++i)
            {
                var column = Grid.ColumnFromDisplayIndex(i) ?? null;

                string content;
                switch (i)
                {
                    case 0:
                        content = rowData?.Description ?? "";
                        break;
                    case 1:
                        content = rowData?.File ?? "";
                        break;
                    case 2:
                        content = rowData?.Line ?? "";
                        break;
                    case 3:
                        content = rowData?.Object?.ToString() ?? "";
                        break;
                    case 4:
                        content = rowData?.TimeStamp ?? "";
                        break;
                    default:
                        content = "";
                        break;
                }

                args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, column, content));
            }
        }
        
        /// <summary>
        /// Wird ausgelöst, wenn die Ausgabe angehalten oder fortgesetzt wird.
        /// </summary>
        public event PauseChanged PauseChangedEvent;
        
        /// <summary>
        /// Neues Ereignis auf der OutputWindow hinzufügen
        /// </summary>
        /// <param name="description">Beschreibung</param>
        /// <param name="line">Zeile im Editor</param>
        /// <param name="file">Datei mit der ein Problem aufzufinden ist</param>
        /// <param name="obj">Objekt, mit der ein Problem aufzufinden ist</param>
        /// <param name="date">Datum und Uhrzeit, an der der Fehler auftrat</param>
        public void AddOutput(string description, string line, string file, object obj, DateTime date, string filePath)
        {
            // An empty description is dropped only while no row is displayed, so leading blank
            // messages are skipped but later ones still produce rows.
            if (dds.Count == 0 && string.IsNullOrEmpty(description))
                return;
                        
            ErrorDataSet rd = new ErrorDataSet();
            rd.Description = description;
            rd.Line = line;
            rd.File = file;
            rd.Object = obj;
            // Without a current project setting the timestamp stays unset; otherwise it joins the
            // project date format and millisecond time format with a space, formatted in the
            // culture chosen earlier.
            if (ProjectSettingsHandler.CurrentProjectSetting != null)
                rd.TimeStamp = date.ToString(ProjectSettingsHandler.DateFormat
                    + " " + ProjectSettingsHandler.TimeFormatWithMillisecond, ci);
            rd.FilePath = filePath;

            // The row becomes visible only after RefreshWindow runs.
            _errorDataSets.Enqueue(rd);

            // The engineering log is written synchronously on the caller's thread, before this
            // method returns.
            if (ProjectSettingsHandler.SaveEngineeringLogFiles)
                WriteEngineeringLog(rd);
        }

        /// <summary>
        /// Aktualisiert das UI, wenn neue Daten im Outputfenster angezeigt werden sollen
        /// </summary>
        public void RefreshWindow()
        {
            ErrorDataSet rd;

            // Does nothing while ThreadHelper.CanExecuteSecondaryThreads is false; the queue then
            // keeps its rows for a later call.
            if (!ThreadHelper.CanExecuteSecondaryThreads)
                return;

            while (_errorDataSets.TryDequeue(out rd))
            {
                // Caps the display at 1000 rows: with 1000 present, the oldest is removed before
                // appending, so the count stays at 1000. Inserting at Count appends, and each
                // appended row is scrolled into view.
                if (dds.Count == 1000)
                    dds.RemoveAt(0);
                
                dds.Insert(dds.Count,rd);
                ScrollIntoView(rd);
            }
        }
        
        public void CheckBoxLoad(object sender, RoutedEventArgs e)
        {
            chkSaveDumpFiles.IsChecked = ProjectSettingsHandler.SaveDumpFiles;
            chkSaveEngineeringLogFiles.IsChecked = ProjectSettingsHandler.SaveEngineeringLogFiles;
        }
        
        public void TextBoxLoad(object sender, RoutedEventArgs e)
        {
            txtDaysToKeepDumpFiles.Text = ProjectSettingsHandler.DaysToKeepDumpFiles.ToString();
            txtNumberOfEngineeringLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep.ToString();
        }
        
        public void txtNumberOfEngineeringLogFilesToKeep_LostFocus(object sender, RoutedEventArgs e)
        {
            IsEngineeringTextboxCorrectl();
        }

        public void txtNumberOfEngineeringLogFilesToKeep_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                IsEngineeringTextboxCorrectl();
            }
            else if (e.Key == Key.Escape)
            {
                txtNumberOfEngineeringLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep.ToString();
            }
        }
        
        public void SaveEngineeringLogFilesClick(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox)
                return;
                
            bool? fg = ((CheckBox)sender).IsChecked;
            ProjectSettingsHandler.SaveEngineeringLogFiles = fg.Value;
        }
        
        
        /// <summary>
        /// Same positive-integer rule as the dump-days box: a non-number or a value of zero or
        /// below restores the stored count.
        /// </summary>
        private void IsEngineeringTextboxCorrectl()
        {
            int i = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep;
            
            if (!int.TryParse(txtNumberOfEngineeringLogFilesToKeep.Text, out i))
            {
                txtNumberOfEngineeringLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep.ToString();
                return;
            }

            if (i <= 0)
            {
                txtNumberOfEngineeringLogFilesToKeep.Text = ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep.ToString();
                return;
            }
            
            ProjectSettingsHandler.NumberOfEngineeringLogFilesToKeep = i;
        }
        
        /// <summary>
        /// Creates the log folder and the engineering-log folder if absent; creation errors are
        /// ignored here, and opening the file afterwards then fails inside WriteEngineeringLog's
        /// own catch.
        /// </summary>
        private static void EnsureLogFolders()
        {
            try
            {
                if (!Directory.Exists(Paths.DefaultLogFolderPath))
                    Directory.CreateDirectory(Paths.DefaultLogFolderPath);
                
                if (!Directory.Exists(Paths.DefaultEngineeringLogPath))
                    Directory.CreateDirectory(Paths.DefaultEngineeringLogPath);
            }
            catch { }
        }
        
        /// <summary>
        /// Static, so the version header is written once per process, into whichever log file is
        /// opened first, not once per file.
        /// </summary>
        private static bool _versionHeaderWritten = false;
        private static object _engineeringLogLock= new object();
        private static string _logFileDateFormat;
        
        /// <summary>
        /// The file name embeds the date in the static constructor's format, so with a date-only
        /// format each calendar day gets its own file.
        /// </summary>
        private static string GetEngineeringLogFilePath(DateTime date)
        {
            return Path.Combine(Paths.DefaultEngineeringLogPath,string.Format("EngineeringLog_{0:"+ _logFileDateFormat + "}.txt", date));
        }
        
        /// <summary>
        /// Holds the static lock for the whole append so entries from several threads or windows do
        /// not interleave. The file is chosen by the current time, not the message's date, and
        /// opened in append mode for each entry. Each entry is one StringTable.OutputSaveWithTime
        /// line stamped with the current long time string, followed by a dashed separator line.
        /// </summary>
        private static void WriteEngineeringLog(object data)
        {
            bool lockTaken = false;
            string r = "";
            try
            {
                // Passing lockTaken lets the finally block release the monitor only if it was
                // actually acquired.
                Monitor.Enter(_engineeringLogLock, ref lockTaken);
                
                EnsureLogFolders();

                StreamWriter w = null;
                try
                {
                    w = new StreamWriter(GetEngineeringLogFilePath(DateTime.Now), true);

                    if (_versionHeaderWritten == false)
                    {
                        w.WriteLine("Version: " + ConfigSuite.Configuration.Version.JalleTixVersion);
                        w.WriteLine("");
                        w.WriteLine("---------------------------------------------------------------------------");
                        _versionHeaderWritten = true;
                    }

                    r = string.Format(StringTable.OutputSaveWithTime, ((ErrorDataSet)data).Description, ((ErrorDataSet)data).File, ((ErrorDataSet)data).Line, ((ErrorDataSet)data).Object, DateTime.Now.ToLongTimeString());
                    w.WriteLine(r);
                    w.WriteLine("---------------------------------------------------------------------------");
                    w.Dispose();
                    w = null;
                }
                catch
                {
                    // On failure the writer, if it was opened, is closed so the file handle is
                    // released; the entry is lost.
                    if (w != null)
                        w.Close();
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_engineeringLogLock);
            }
        }

        /// <summary>
        /// Runs once per process, so the file-name date format reflects the project date format in
        /// effect at first use of the type; for example "dd.MM.yyyy" with "." as separator becomes
        /// "dd-MM-yyyy", keeping the separator out of the file name.
        /// </summary>
        static OutputWindow()
        {
            _logFileDateFormat = ProjectSettingsHandler.DateFormat.Replace(ProjectSettingsHandler.DateSeparator, "-");
        }
    }
}
