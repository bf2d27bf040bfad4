/*
 * Exposes project settings on the main ribbon window as bindable properties that read and write
 * ProjectSettingsHandler and raise PropertyChanged. It also handles recent-project opening, the
 * web-folder and splash-image dialogs, and deferred refocusing of numeric text boxes. When
 * SaveType switches, it moves alarm event history between per-day .EV files in the project's
 * Alarms folder and an "ev_" database table, keeping it, moving it or deleting it according to the
 * user's answer. Recent projects live in one comma-joined configuration value: SplitRecentItems
 * turns it into a list and SaveRecentItems writes it back. The license properties turn LicenseApi
 * status and LicenseInfo into colors and labels, and the insert handlers pass a command name to
 * the current view's MenuCommand.
 */
#pragma warning disable CS8602
#region

using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Kernel.Helpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

using Cursors = System.Windows.Input.Cursors;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Timer = System.Windows.Forms.Timer;
using Configuration = ConfigSuite.Configuration;
using ProjectSettings = ConfigSuite.ProjectSettings;
using Utils = WPFHelpers.Utils;
using TabControl = System.Windows.Controls.TabControl;
using TableRow = System.Windows.Documents.TableRow;
using TextAlignment = System.Windows.TextAlignment;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Linq;

using OperationCanceledException = System.OperationCanceledException;




#endregion












namespace Suite
{
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged



    {
        /// <summary>
        /// Only a changed port is stored. After storing it, the setter raises the notification and
        /// regenerates the web info JSON in DefaultWebFolder, so that file always reflects the last
        /// port set. Assigning the same value again writes nothing and does not regenerate the
        /// file.
        /// </summary>
        public int WebPort { get { return ProjectSettingsHandler.WebPort; } set { if (ProjectSettingsHandler.WebPort != value) { ProjectSettingsHandler.WebPort = value; OnPropertyChanged("WebPort"); ProjectSettingsHandler.GenerateWebInfoJson(ProjectSettingsHandler.DefaultWebFolder); } } }

        /// <summary>
        /// These four resolution setters store and notify on every assignment, even when the value
        /// is unchanged. None of them clears its paired flag (default versus custom), so keeping
        /// the pairs exclusive is left to the caller or the binding.
        /// </summary>
        public bool IsDefaultResolution { get { return ProjectSettingsHandler.IsDefaultResolution; } set { ProjectSettingsHandler.IsDefaultResolution = value; OnPropertyChanged("IsDefaultResolution"); ; } }
        public bool IsCustomResolution { get { return ProjectSettingsHandler.IsCustomResolution; } set { ProjectSettingsHandler.IsCustomResolution = value; OnPropertyChanged("IsCustomResolution"); ; } }
        public bool IsDefaultModResolution { get { return ProjectSettingsHandler.IsDefaultModResolution; } set { ProjectSettingsHandler.IsDefaultModResolution = value; OnPropertyChanged("IsDefaultModResolution"); ; } }
        public bool IsCustomModResolution { get { return ProjectSettingsHandler.IsCustomModResolution; } set { ProjectSettingsHandler.IsCustomModResolution = value; OnPropertyChanged("IsCustomModResolution"); ; } }

        #region RecentFilesMethods
        /// <summary>
        /// Steps run in a fixed order: record the last folder, refresh the window, and ask about a
        /// running engine. Then background work is cancelled and the current project is closed. The
        /// chosen file is opened only when CloseProject returns true; otherwise nothing else
        /// happens except the final focus call.
        /// </summary>
        private void RecentOpen_MostRecentFileSelected(object sender, MostRecentFileSelectedEventArgs e)
        {
            // The open project's folder (LastProject) is kept as the folder last opened; the chosen one opens below.
            string lastProjectDirPath = Configuration.Config.GetConfigurationValue("LastProject");
            // For example, a LastProject value of D:\Proj\A\A.prj stores D:\Proj\A. An empty or
            // missing value stores an empty string, so GetDirectoryName is never called with it.
            Configuration.Config.SetConfigurationValue("LastProjectDirOpened", string.IsNullOrEmpty(lastProjectDirPath) ? "" : System.IO.Path.GetDirectoryName(lastProjectDirPath));
            UIExtensions.Refresh(this);
            // While the engine runs, answering No returns at once, before anything is closed and
            // before focus is moved to dockManager.
            if (IsRunning)
            {
                if (CustomMessageBox.Show(this, StringTable.Main_OpenProject_Confirm_Text, StringTable.Main_OpenProject_Confirm_Caption, MessageBoxButton.YesNo) ==
                    MessageBoxResult.No)
                {
                    return;
                }
                // Engine_Click is called with null sender and arguments, the same handler the
                // ribbon button uses. This happens only after the user has confirmed.
                Engine_Click(null, null);
            }

            CancelBackgroundWork();
            if (CloseProject(false))
            {
                // SupportedServers is cleared only after a successful close, so the list of the
                // project being opened starts empty.
                AbstractEditor.SupportedServers.Clear();
                // A recent entry whose file no longer exists is not opened. Instead it is dropped
                // from the stored list, the RecentFiles notification rebuilds the menu, and an
                // error naming the path is logged.
                if (System.IO.File.Exists(((MostRecentFile)e.SelectedItem).Path))
                    InitializeProject(((MostRecentFile)e.SelectedItem).Path, false, -1);
                else
                {
                    var files = SplitRecentItems(Configuration.Config.GetConfigurationValue("RecentItems"));
                    // List.Remove drops only the first entry that matches the path exactly,
                    // including case.
                    files.Remove(((MostRecentFile)e.SelectedItem).Path);
                    SaveRecentItems(files);
                    OnPropertyChanged("RecentFiles");
                    Logger.Log(ProjectSettings.LogLevel.MessageSeverity.error,
                        String.Format(StringTable.Main_Menu_ProjectPathNotFound, ((MostRecentFile)e.SelectedItem).Path));
                }
                // NumberOfTags is raised on both the open path and the missing-file path, but not
                // when CloseProject fails.
                OnPropertyChanged("NumberOfTags");
            }
            dockManager.Focus();
        }

        /// <summary>
        /// Splits on commas and trims each part. For example, "a.prj, b.prj" gives ["a.prj",
        /// "b.prj"]. A null or empty value gives an empty list, and ",," gives three empty strings.
        /// </summary>
        private List<string> SplitRecentItems(string s)
        {
            var list = new List<string>();
            if (!String.IsNullOrEmpty(s))
            {
                foreach (var item in s.Split(','))
                {
                    list.Add(item.Trim());
                }
            }
            return list;
        }
        /// <summary>
        /// Rebuilds the comma-joined value: ["a", "b", "c"] becomes "a,b,c". A comma is added only
        /// once the string is non-empty, so ["", "b"] becomes "b".
        /// </summary>
        private void SaveRecentItems(List<string> l)
        {
            var s = "";
            foreach (var item in l)
            {
                s += (string.IsNullOrEmpty(s) ? "" : ",") + item;
            }
            Configuration.Config.SetConfigurationValue("RecentItems", s);
        }

        /// <summary>
        /// Each read parses the configuration value again and returns a new list. The list is
        /// reversed so the last stored path comes first: "a,b,c" shows c, b, a. Each entry's
        /// display name comes from Paths.GetNameFromPath.
        /// </summary>
        public List<MostRecentFile> RecentFiles
        {
            get
            {
                string s = Configuration.Config.GetConfigurationValue("RecentItems");
                List<string> l = SplitRecentItems(s);
                if (l.Count > 0)
                {
                    List<MostRecentFile> recentFilesList = new List<MostRecentFile>();
                    foreach (var item in l)
                    {
                        recentFilesList.Add(new MostRecentFile(Paths.GetNameFromPath(item), item));
                    }
                    recentFilesList.Reverse();
                    return recentFilesList;
                }
                return new List<MostRecentFile>();
            }
            set
            {
                RecentFiles = value;
            }
        }

        #endregion RecentFilesMethods

        /// <summary>
        /// Does nothing while no project setting is loaded. The dialog is disposed by the using
        /// block once ShowDialog returns.
        /// </summary>
        private void ConfigureWebFolder(object sender, RoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;
            using (var _webPath = new Dialogs.WebPath())
            {
                Utils.HelpWindowUtils.CentralizeDialog(_webPath, this);

                // With no web folder configured, a default is built from the IIS root folder plus
                // the project name. The code then tries to create that folder, and a failure to
                // create it is swallowed, so the dialog still shows the default path even if the
                // folder does not exist.
                if (string.IsNullOrEmpty(ProjectSettingsHandler.DefaultWebFolder))
                {
                    ProjectSettingsHandler.DefaultWebFolder = @"C:\inetpub\wwwroot\" + Kernel.ProjectInfo.ProjectInfo.Info.ProjectName;
                    if (!Directory.Exists(ProjectSettingsHandler.DefaultWebFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(ProjectSettingsHandler.DefaultWebFolder);
                        }
                        catch
                        {
                            //Access to the path ''C:\inetpub' is denied
                        }
                    }
                }
                _webPath.CompleteFileName = ProjectSettingsHandler.DefaultWebFolder;

                _webPath.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _webPath.ShowDialog();
            }
        }
        /// <summary>
        /// Does nothing while no project setting is loaded. The splash path is resolved before the
        /// dialog is shown.
        /// </summary>
        private void ConfigureSplashImage(object sender, RoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;
            using (var _splashImage = new Dialogs.RuntimeSplashImage())
            {
                Utils.HelpWindowUtils.CentralizeDialog(_splashImage, this);

                // The fallback image name is used when the setting is empty, or when the file
                // exists neither at the given path nor at Paths.ImagesPath plus the name. The
                // second path is plain string concatenation with no separator added.
                if (string.IsNullOrEmpty(ProjectSettingsHandler.RuntimeSplashImage) ||
                    (!System.IO.File.Exists(ProjectSettingsHandler.RuntimeSplashImage) && !File.Exists(Paths.ImagesPath + ProjectSettingsHandler.RuntimeSplashImage)))
                    ProjectSettingsHandler.RuntimeSplashImage = "QuamelinLogoSplash.png";

                _splashImage.CompleteFileName = ProjectSettingsHandler.RuntimeSplashImage;

                _splashImage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _splashImage.ShowDialog();
            }
        }

        /// <summary>
        /// Hands Paths.Project and Paths.ProjectFile to the shortcut helper. Nothing is checked
        /// here first.
        /// </summary>
        private void CreateProjectShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            Utils.FileHelper.CreateShortcut(Paths.Project, Paths.ProjectFile);
        }

        /// <summary>
        /// Only the server box that currently has focus is scheduled. If neither box has focus,
        /// nothing happens.
        /// </summary>
        private void OnServerMouseDown(object sender, MouseEventArgs e)
        {
            if (txtServer1.IsFocused)
            {
                ScheduleFocusRestore(txtServer1);
            }
            else if (txtServer2.IsFocused)
            {
                ScheduleFocusRestore(txtServer2);
            }
        }
        /// <summary>
        /// Checks the four resolution boxes in order and schedules the first one that has focus.
        /// </summary>
        private void OnResolutionMouseDown(object sender, MouseEventArgs e)
        {
            if (txtResolutionWidth.IsFocused)
            {
                ScheduleFocusRestore(txtResolutionWidth);
            }
            else if (txtResolutionHeight.IsFocused)
            {
                ScheduleFocusRestore(txtResolutionHeight);
            }
            else if (txtModResolutionWidth.IsFocused)
            {
                ScheduleFocusRestore(txtModResolutionWidth);
            }
            else if (txtModResolutionHeight.IsFocused)
            {
                ScheduleFocusRestore(txtModResolutionHeight);
            }
        }
        /// <summary>
        /// Passes the box without checking it; ScheduleFocusRestore itself skips a box that has no
        /// focus.
        /// </summary>
        private void OnWebPortMouseDown(object sender, MouseEventArgs e)
        {
            ScheduleFocusRestore(txtWebPort);
        }
        private void OnPortMouseDown(object sender, MouseEventArgs e)
        {
            ScheduleFocusRestore(txtPort);
        }

        private void OnNumberOfDecimalsMouseDown(object sender, MouseEventArgs e)
        {
            ScheduleFocusRestore(txtNumberOfDecimals);
        }

        private void OnExportSeparatorMouseDown(object sender, MouseEventArgs e)
        {
            ScheduleFocusRestore(txtExportSeparator);
        }
        /// <summary>
        /// Each call creates its own 500 ms WinForms timer, with the box stored in Tag. The timer
        /// is disposed on its first tick, so it fires once. A box without focus gets no timer.
        /// </summary>
        private void ScheduleFocusRestore(PhiTextBox sender)
        {
            if (sender.IsFocused)
            {
                Timer _timer = new Timer { Tag = sender };

                _timer.Tick += new EventHandler(OnDeferredTimerTick);
                _timer.Interval = 500;
                _timer.Start();
            }
        }

        /// <summary>
        /// BeginInvoke queues FocusTextBox with the timer's Tag and returns at once. The timer is
        /// then disposed before the queued focus call runs, which is what makes the refocus a
        /// single delayed shot.
        /// </summary>
        private void OnDeferredTimerTick(Object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new TextBoxSelectAll(FocusTextBox), ((Timer)sender).Tag);
            ((Timer)sender).Dispose();
        }

        /// <summary>
        /// This delegate has the signature of FocusTextBox, so BeginInvoke can pass the box as the
        /// single argument.
        /// </summary>
        delegate void TextBoxSelectAll(PhiTextBox sender);

        /// <summary>
        /// A null Tag is ignored. Any other box simply receives focus again.
        /// </summary>
        private void FocusTextBox(PhiTextBox d)
        {
            if (d != null)
                d.Focus();
        }


        /// <summary>
        /// Moves focus straight to the combo box on mouse down, with no timer.
        /// </summary>
        private void OnStartupScreenMouseDown(object sender, MouseButtonEventArgs e)
        {
            cmbStartupScreen.Focus();
        }

        /// <summary>
        /// Moves focus straight to the trend multipliers box on mouse down.
        /// </summary>
        private void OnTrendMultipliersMouseDown(object sender, MouseButtonEventArgs e)
        {
            cbTrendPointsMultipliers.Focus();
        }


        #region historyMethods

        /// <summary>
        /// A value of 0 keeps events in .EV files and 1 keeps them in the database table, matching
        /// the two branches of existsOldFile.
        /// </summary>
        public int SaveType
        {   get
            {
                return ProjectSettingsHandler.SaveType;
            }
            set
            {
                // The setter works only on a change. If history exists in the current store, the
                // user is asked what to do: Yes sets DialogResult to false (move the history into
                // the new store) and No sets it to true (delete it). MigrateAlarmHistory then runs
                // while SaveType still holds the old value, because the new value is stored last.
                if (ProjectSettingsHandler.SaveType != value)
                {
                    if (existsOldFile())
                    {
                        var result =  CustomMessageBox.Show(StringTable.History_ChangeType_Question, StringTable.History_ChangeType_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.Yes)
                        {
                            DialogResult = false;
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            DialogResult = true;
                        }
                        MigrateAlarmHistory();
                    }
                    
                        
                    // Only 0 and 1 are ever stored. Any other value leaves the setting as it was.
                    if (value != 0 && value != 1)
                        return;
                    ProjectSettingsHandler.SaveType = value;

                }

            }
        }

        /// <summary>
        /// Looks in the store selected by the current SaveType. For 0, it reports true as soon as
        /// any file name in the Alarms folder ends with ".EV" (case-sensitive). For 1, it reports
        /// true when the "ev_" table has a max id of 0 or more. With no connection name, it returns
        /// false.
        /// </summary>
        public Boolean existsOldFile()
        {
            var result = false;
            if (SaveType == 0)
            {
                String files_path = Kernel.Helpers.Paths.AppendProjectPath("Alarms");
                if (Directory.Exists(files_path))
                {
                    foreach (string file in Directory.GetFiles(files_path))
                    {
                        if (Path.GetFileName(file).EndsWith(".EV"))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(DatabaseConnection))
                {
                    var db = new Kernel.DataBaseHelper.DatabaseManager(DatabaseConnection);
                    // The table name is "ev_" plus the suffix the manager derives from the
                    // connection. DropEventTable and ExportDatabaseEventsToFiles build the same
                    // name the same way.
                    string tableName = "ev_" + db.GetSuffix(DatabaseConnection);
                    result = db.GetMaxId(tableName) >= 0;
                    db.Close();
                }
                
            }
            return result;
        }

        /// <summary>
        /// Reads the DialogResult set in the SaveType setter and the still-old SaveType. true
        /// deletes the old history. false copies it into the other store and then deletes the old
        /// copy. null does nothing.
        /// </summary>
        private void MigrateAlarmHistory()
        {
            if (DialogResult != null)
            {
                if (DialogResult == true)
                {
                    if (SaveType == 1)
                    {
                        DropEventTable();
                    }
                    else if (SaveType == 0)
                    {
                        DeleteFileAlarms();
                    }
                }
                else
                {
                    if (SaveType == 1)
                    {
                        // Moving history in either direction needs a connection name. Without one,
                        // a warning is logged and the old history is neither copied nor deleted.
                        if (!String.IsNullOrEmpty(DatabaseConnection))
                        {
                            ExportDatabaseEventsToFiles();
                            DropEventTable();
                        }
                        else
                        {
                            var message = new Kernel.Messages.MessageData(StringTable.History_Migrate_NoConnection, this.Name);
                            Logger.Log(ProjectSettings.LogLevel.MessageSeverity.warning, message);
                        }
                    }
                    else if (SaveType == 0)
                    {
                        if (!String.IsNullOrEmpty(DatabaseConnection))
                        {
                            ImportFileEventsToDatabase();
                            DeleteFileAlarms();
                        }
                        else
                        {
                            var message = new Kernel.Messages.MessageData(StringTable.History_Migrate_NoConnection, this.Name);
                            Logger.Log(ProjectSettings.LogLevel.MessageSeverity.warning, message);
                        }

                    }
                }
            }
        }



        /// <summary>
        /// Deletes every file in the Alarms folder whose name ends in ".EV". It runs only after
        /// existsOldFile found such files there, so the folder exists at that point.
        /// </summary>
        private void DeleteFileAlarms()
        {

            foreach (string file in Directory.GetFiles(Kernel.Helpers.Paths.AppendProjectPath("Alarms")))
            {
                if (Path.GetFileName(file).EndsWith(".EV"))
                {
                    File.Delete(file);
                }
            }
        }


        /// <summary>
        /// Walks the database events one calendar day at a time, from the date of the first event
        /// up to now. Each non-empty day is appended to its own ev_yyyyMMdd.EV file in the Alarms
        /// folder. The connection is opened once and closed after the loop.
        /// </summary>
        private void ExportDatabaseEventsToFiles()
        {
            var db = new Kernel.DataBaseHelper.DatabaseManager(DatabaseConnection);
            string tableName = "ev_" + db.GetSuffix(DatabaseConnection);

            StreamWriter sw = null;
            Mutex Fmut = null;
            FileStream fs = null;
            DateTime date = db.GetFirstEventDate(tableName);
            DateTime evenDate = date.Date;
            // A first-event date equal to default(DateTime) writes no files; only the connection
            // is closed.
            if (evenDate!= default(DateTime))
            {
            
                var files_path = Kernel.Helpers.Paths.AppendProjectPath("Alarms");

                while (evenDate < DateTime.Now)
                {
                    // Each query covers one day, from 00:00:00 to 23:59:59 (AddDays(1) then
                    // AddSeconds(-1)). Days with no events create no file.
                    var response = db.GetEventEngItem(tableName, evenDate, evenDate.AddDays(1).AddSeconds(-1));
                    if (response.Count == 0)
                    {
                        evenDate = evenDate.AddDays(1);
                        continue;
                    }
                    var FName = $"{"ev"}_{evenDate:yyyyMMdd}.{"EV"}";
                    var logPath = Kernel.Helpers.Paths.FormPath(files_path, FName);
                    
                    try
                    {
                        // The named mutex is keyed on the upper-cased path with backslashes turned
                        // into slashes, because a backslash in a mutex name is read as a namespace
                        // separator. ImportFileEventsToDatabase builds the same name, so both
                        // methods serialize on the same file. If the mutex already existed,
                        // WaitOne blocks until its holder releases it.
                        Fmut = new Mutex(true, logPath.ToUpper().Replace(@"\", "/"), out var createdNew);
                        if (!createdNew)
                            Fmut.WaitOne();

                        // Append creates a missing file and otherwise writes after the lines
                        // already in it.
                        fs = new FileStream(logPath, FileMode.Append, FileAccess.Write);

                        sw = new StreamWriter(fs);
                        //Escrever no ficheiro (Marca timestamp)
                        string separator = "|";
                        foreach (var line in response)
                        {
                            // Each line holds the event time in ticks, then the message, the
                            // priority and the group, separated by "|". ImportFileEventsToDatabase
                            // reads back elements 0 to 3 in this same order.
                            sw.WriteLine(line.EventTime.Ticks + separator + line.MessageString + separator + line.PriorityInt + separator + line.GroupString);
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        //Fechar ligaÃ§Ã£o ao ficheiro (se ainda nÃ£o estiver fechado)
                        if (fs != null && fs.CanRead)
                        {
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                        }
                        // Releasing the mutex lets any other writer waiting on the same file name
                        // continue. It is released even when writing failed, because the catch
                        // swallows the exception.
                        if (Fmut != null)
                        {
                            Fmut.ReleaseMutex();
                            Fmut = null;
                        }
                        // Closing the writer flushes its buffer and closes the stream under it.
                        if (sw != null)
                            sw.Close();
                    }
                    // The date moves on one day even after a failed write, so an error skips only
                    // that day.
                    evenDate = evenDate.AddDays(1);
                }
            }
            db.Close();
        }

        /// <summary>
        /// Opens its own connection, drops the "ev_" table for the current connection, and closes
        /// the connection again.
        /// </summary>
        private void DropEventTable()
        {
            var db = new Kernel.DataBaseHelper.DatabaseManager(DatabaseConnection);
            string tableName = "ev_" + db.GetSuffix(DatabaseConnection);
            db.DropTable(tableName);
            db.Close();
        }


        /// <summary>
        /// Each .EV file in the Alarms folder is parsed line by line. All of its rows are saved to
        /// the database in one SaveItem call, so a file is imported as a whole batch.
        /// </summary>
        private void ImportFileEventsToDatabase()
        {

            foreach (string file in Directory.GetFiles(Kernel.Helpers.Paths.AppendProjectPath("Alarms")))
            {
                if (Path.GetFileName(file).EndsWith(".EV"))
                {
                    Mutex Wmut = null;
                    FileStream fs = null;
                    try
                    {
                        Wmut = new Mutex(true, file.Replace(@"\", "/").ToUpper(), out var createdNew);
                        if (!createdNew)
                            Wmut.WaitOne();

                        // FileShare.Read lets other readers open the file during the import but
                        // keeps writers out.
                        fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                        var db = new Kernel.DataBaseHelper.DatabaseManager(DatabaseConnection);

                        List<List<Kernel.DataBaseHelper.DataBaseItems>> EventList = new List<List<Kernel.DataBaseHelper.DataBaseItems>>();

                        var sr = new StreamReader(fs);
                        string s = sr.ReadLine();
                        string separator = "|";
                        while (s != null)
                        {
                            // The line is split on "|". Element 0 holds ticks and becomes ts
                            // (DECIMAL), 1 the message, 2 the priority (INTEGER) and 3 the group
                            // (Gp). Each row is built in the order Message, Priority, Gp, ts, not
                            // in file order.
                            var linha = new Kernel.Helpers.StringLine(s, separator[0]);

                            List<Kernel.DataBaseHelper.DataBaseItems> Event = new List<Kernel.DataBaseHelper.DataBaseItems>();
                            var message = new Kernel.DataBaseHelper.DataBaseItems("Message", linha.GetElement(1), "VARCHAR", DbType.String, false, false);
                            var priority = new Kernel.DataBaseHelper.DataBaseItems("Priority", linha.GetElement(2), "INTEGER", DbType.Int32, false, false);
                            var group = new Kernel.DataBaseHelper.DataBaseItems("Gp", linha.GetElement(3), "VARCHAR", DbType.String, false, false);
                            var eventTime = new Kernel.DataBaseHelper.DataBaseItems("ts", linha.GetElement(0), " DECIMAL", DbType.Decimal, false, false);
                            Event.Add(message);
                            Event.Add(priority);
                            Event.Add(group);
                            Event.Add(eventTime);
                            EventList.Add(Event);
                            s = sr.ReadLine();
                        }
                        db.SaveItem("", EventList, "ev", DatabaseConnection, false, true);
                        db.Close();
                    }
                    catch (Exception e)
                    {
                        // A failure in one file moves on to the next file. The finally block still
                        // closes the stream and releases the mutex before that happens.
                        continue;
                    }
                    finally
                    {
                        //Fechar ligaÃ§Ã£o ao ficheiro (se ainda nÃ£o estiver fechado)
                        if (fs != null && fs.CanRead)
                        {
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                        }
                        if (Wmut != null)
                        {
                            Wmut.ReleaseMutex();
                            Wmut = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The null check covers the handler running before cbConnItem exists. Hidden, unlike
        /// Collapsed, keeps the layout space of the label and combo box.
        /// </summary>
        private void OnConnectionTypeChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbConnItem != null)
            {
                if (SaveType == 0)
                {
                    lConn.Visibility = Visibility.Hidden;
                    cbConnItem.Visibility = Visibility.Hidden;
                }
                else
                {
                    lConn.Visibility = Visibility.Visible;
                    cbConnItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Once PendingFileNames holds items, it is returned as-is. Otherwise, each read builds a
        /// new list from the DataBaseConnections keys. The setter only stores into
        /// PendingFileNames.
        /// </summary>
        public List<string> ConnectionItems
        {
            get
            {
                if (PendingFileNames == null || PendingFileNames.Count == 0)
                {
                    var items = new List<string>();
                    foreach (var item in ProjectSettingsHandler.DataBaseConnections.Keys)
                    {
                        items.Add(item);
                    }
                    return items;
                }
                else
                {
                    return PendingFileNames;
                }

            }
            set
            {
                PendingFileNames = value;
            }
        }

        /// <summary>
        /// Rebuilds the connection dictionary. For entries whose element 3 is "true" (any case) and
        /// whose list has exactly 7 elements, the Data Source part of the connection string in
        /// element 0 is rewritten as an absolute path from element 6. The lists are reused as-is
        /// and changed in place.
        /// </summary>
        private void RefreshDatabaseConnections()
        {
            Dictionary<string, List<string>> dbConnections = new Dictionary<string, List<string>>();

            foreach (var item in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                List<string> S;
                if (ProjectSettingsHandler.DataBaseConnections.TryGetValue(item, out S)
                    && S[3].ToString().ToLower() == "true"
                    && S.Count == 7)
                {
                    //absolut path
                    string[] p = S[0].Split(';');                   
                    for (int i = 0; i < p.Length; i++)
                    {
                        if (p[i].StartsWith("Data Source="))
                        {
                            // For example, "Data Source=db\a.db;Version=3" with element 6 set to
                            // db\a.db becomes "Data Source=" plus that path made absolute against
                            // the project path, followed by ";Version=3".
                            p[i] = "Data Source=" + Paths.GetPathAbsolutFromProjectPath(S[6], Paths.ProjectPath);
                        }
                    }
                    var conn = "";
                    // Parts are rejoined with ";" and no separator after the last one. A trailing
                    // empty part from "x;y;" therefore restores "x;y;" exactly.
                    for (int i = 0; i < p.Length; i++)
                    {
                        conn += p[i] + (i == p.Length - 1 ? "" : ";");

                    }
                    S[0] = conn;
                }
                dbConnections.Add(item, S);
            }
            ProjectSettingsHandler.DataBaseConnections = dbConnections;


            List<string> l = new List<string>();
            foreach (var item in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                l.Add(item);
            }
            ConnectionItems = l;

            // The selected name is saved before ItemsSource is replaced and then selected again,
            // so the chosen connection survives the list refresh. After that, the audit properties
            // are notified.
            var tempOld = DatabaseConnection;
            cbConnItem.ItemsSource = ConnectionItems;
            cbConnItem.SelectedItem = tempOld;
            OnPropertyChanged("AuditDatabases");
            OnPropertyChanged("AuditDatabase");
        }

        /// <summary>
        /// Acts only when NewName is already a key, meaning the dictionary has already been
        /// renamed. It then points DatabaseConnection and AuditDatabase at NewName if either one
        /// named OldName.
        /// </summary>
        private void RenameDatabaseConnection(string OldName, string NewName)
        {

            if (!ProjectSettingsHandler.DataBaseConnections.Keys.Contains(NewName))
            {
                return;
            }

            if (!String.IsNullOrEmpty(DatabaseConnection))
            {
                if (DatabaseConnection == OldName)
                {
                    DatabaseConnection = NewName;
                }
            }

            if (!String.IsNullOrEmpty(AuditDatabase))
            {
                if (AuditDatabase == OldName)
                    AuditDatabase = NewName;
            }
        }

        /// <summary>
        /// Writes to ProjectSettingsHandler only on a change and raises no PropertyChanged, so
        /// bound views are not notified from here.
        /// </summary>
        public string DatabaseConnection
        {
            get
            {
                return ProjectSettingsHandler.DatabaseConnection;
            }
            set
            {
                if (ProjectSettingsHandler.DatabaseConnection != value)
                {
                    ProjectSettingsHandler.DatabaseConnection = value;
                }
            }
        }

        #endregion


        #region License

        /// <summary>
        /// The four states that need action pick a color from the expiration date. No date gives
        /// red, expiry within five days gives orange (expiring in 3 days: now plus 5 days is past
        /// the expiry), and a later expiry gives yellow (for example, 10 days away). Trial and
        /// Valid give green, and every other status gives red.
        /// </summary>
        public Brush LisenceStatusColor
        {
            get
            {
                switch (Kernel.License.LicenseApi.LicenseStatus)
                {
                    case Kernel.License.LicenseApi.Status.ConfigRequired:
                    case Kernel.License.LicenseApi.Status.Limit:
                    case Kernel.License.LicenseApi.Status.NetworkRequired:
                    case Kernel.License.LicenseApi.Status.RenewFloatingRequired:
                        if (!Kernel.License.LicenseApi.ExpirationDate.HasValue)
                            return System.Windows.Media.Brushes.Red;
                        var expirationDate = Kernel.License.LicenseApi.ExpirationDate.Value;
                        if (DateTime.Now.AddDays(5) > expirationDate)
                            return System.Windows.Media.Brushes.Orange;
                        else
                            return System.Windows.Media.Brushes.Yellow;

                    case Kernel.License.LicenseApi.Status.Trial:
                    case Kernel.License.LicenseApi.Status.Valid:
                        return System.Windows.Media.Brushes.Green;

                    default:
                        return System.Windows.Media.Brushes.Red;
                }
            }
        }
        /// <summary>
        /// The action-needed states show the trial label with the expiration date in the project's
        /// date format. TrialExpired and Blocked have their own labels, Trial and Valid show
        /// nothing, and every other status shows the inactive label.
        /// </summary>
        public string LicenseExpirationDateLabel
        {
            get
            {
                switch (Kernel.License.LicenseApi.LicenseStatus)
                {
                    case Kernel.License.LicenseApi.Status.ConfigRequired:
                    case Kernel.License.LicenseApi.Status.NetworkRequired:
                    case Kernel.License.LicenseApi.Status.Limit:
                    case Kernel.License.LicenseApi.Status.RenewFloatingRequired:
                        return String.Format(StringTable.License_Label_Trial, Kernel.License.LicenseApi.ExpirationDate.Value.ToString(ProjectSettingsHandler.DateFormat));
                    case Kernel.License.LicenseApi.Status.TrialExpired:
                        return StringTable.License_Label_TrialExpired;
                    case Kernel.License.LicenseApi.Status.Trial:
                    case Kernel.License.LicenseApi.Status.Valid:
                        return "";
                    case Kernel.License.LicenseApi.Status.Blocked:
                        return StringTable.License_Label_Blocked;
                    default:
                        return StringTable.License_Label_Inactive;
                }
            }
        }

        /// <summary>
        /// Maps license codes to display names; "ENG/RT" and "RT/ENG" both give
        /// "Engineering/Runtime". Any other code, including null, falls through to "Dev".
        /// </summary>
        public string LicenseType
        {
            get
            {
                var licenseType = Kernel.ProjectInfo.LicenseInfo.LicenseType;
                switch (licenseType)
                {
                    case "ENG":
                        {
                            return "Engineering";
                        }
                    case "RT":
                        {
                            return "Runtime";
                        }
                    case "ENG/RT":
                    case "RT/ENG":
                        {
                            return "Engineering/Runtime";
                        }
                    case "TRIAL":
                        {
                            return "Trial";
                        }
                    case "RED":
                        {
                            return "Redundancy";
                        }
                    default:
                        {
                            return "Dev";//no license / license invalid
                        }
                }
            }
        }

        public string LicenseSerialNumber
        {
            get
            {
                return Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber;
            }
        }

        public string LicenseVersion
        {
            get
            {
                return Kernel.ProjectInfo.LicenseInfo.LicenseVersion;
            }
        }

        /// <summary>
        /// Joins the tag count and the viewer count with a slash. For example, 500 tags and 2
        /// viewers give "500/2".
        /// </summary>
        public string LicenseTagsClients
        {
            get
            {
                var license_tags = Kernel.ProjectInfo.LicenseInfo.NumberOfTags.ToString();
                var license_clients = Kernel.ProjectInfo.LicenseInfo.NumberOfViewers.ToString();
                return license_tags + "/" + license_clients;
            }
        }

        #endregion

        /// <summary>
        /// Reads the active view as a Grid whose first child is a GView. If that view is in the
        /// middle of creating an object, the command is cleared first. The toggle's checked state
        /// then either arms the slider command or clears it.
        /// </summary>
        private void OnInsertSliderExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            if (((GView)((Grid)ActiveView.Content).Children[0]).IsCreating())
                currentView.MenuCommand("");

            if (InsSlider.IsChecked.GetValueOrDefault())
            {
                currentView.MenuCommand("GraphicsInsertSlider");
            }
            else
            {
                currentView.MenuCommand("");
            }
        }
        /// <summary>
        /// Same pattern as the slider handler, for the video player command and its toggle.
        /// </summary>
        private void OnInsertVideoPlayerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (((GView)((Grid)ActiveView.Content).Children[0]).IsCreating())
                currentView.MenuCommand("");

            if (insVideoPlayer.IsChecked.GetValueOrDefault())
                currentView.MenuCommand("GraphicsInsertVideoPlayer");
            else
                currentView.MenuCommand("");
        }

        /// <summary>
        /// Same pattern again, for the browser command and its toggle.
        /// </summary>
        private void OnInsertBrowserExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (((GView)((Grid)ActiveView.Content).Children[0]).IsCreating())
                currentView.MenuCommand("");

            if (InsBrowser.IsChecked.GetValueOrDefault())
            {
                currentView.MenuCommand("GraphicsInsertBrowser");
            }
            else
            {
                currentView.MenuCommand("");
            }
        }
        /// <summary>
        /// Same pattern again, for the date-time picker command and its toggle.
        /// </summary>
        private void OnInsertDateTimePickerExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (((GView)((Grid)ActiveView.Content).Children[0]).IsCreating())
                currentView.MenuCommand("");

            if (InsDateTimePicker.IsChecked.GetValueOrDefault())
            {
                currentView.MenuCommand("GraphicsInsertDateTimePicker");
            }
            else
            {
                currentView.MenuCommand("");
            }
        }

        /// <summary>
        /// The other insert commands, in the form of the four above: the toggle's state arms GView's create tool with
        /// the command's object or clears it. Graphics_InsertTrend has no toggle on the ribbon (null): it arms the tool.
        /// </summary>
        private void InsertGraphicsObject(RibbonToggleButton toggle, string command)
        {
            // Clears an in-progress create before arming the new command, so the two tools never
            // overlap.
            if (((GView)((Grid)ActiveView.Content).Children[0]).IsCreating())
                currentView.MenuCommand("");

            if (toggle == null || toggle.IsChecked.GetValueOrDefault())
                currentView.MenuCommand(command);
            else
                currentView.MenuCommand("");
        }

        /// <summary>
        /// Setting Handled to true blocks the typed text. When the current text is an integer,
        /// digits are blocked once it reaches 10000: "1000" plus "0" is allowed, and any further
        /// digit is blocked. Non-digits are always blocked.
        /// </summary>
        private void OnTagPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool isValid = false;
            var textbox = ((TagAutoCompleteBox)sender).TextBox;
            if (int.TryParse(textbox.Text, out int parsedInt))
            {
                if (e.Text.All(Char.IsDigit))
                {
                    if (parsedInt >= 10000)
                    {
                        isValid = true;
                    }
                    else if (parsedInt < -1)
                    {
                        textbox.Text = "15";
                        textbox.CaretIndex = textbox.Text.Length; // Put cursor at end of text
                    }
                }
                else
                {
                    isValid = true;
                }
            }
            else if (!e.Text.All(Char.IsDigit))
                isValid = true;
            e.Handled = isValid;
        }
    }

}
#pragma warning restore CS8602
