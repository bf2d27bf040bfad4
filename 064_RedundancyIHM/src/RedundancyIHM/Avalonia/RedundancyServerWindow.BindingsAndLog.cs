/*
 * Exposes the redundancy settings, the local status colour and the run/stop button text as
 * bindable properties for the window, and keeps a log list that new messages join at the top. Most
 * setters write straight into the static RedundancyHelper fields and raise PropertyChanged so the
 * bindings refresh. The path setters also push the value to ClientLocal while the host runs.
 * SendLog moves itself onto the UI thread before touching the list or the log file.
 * PropertyChanged subscriptions are combined with a compare-and-swap loop instead of a lock.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Styling;
using ConfigSuite.Internationalization;
using Kernel.AppClient;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using static Kernel.Helpers.RedundancyHelper;

namespace RedundancyIHM.Avalonia
{
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps the local redundancy status to a brush, and any status outside the four listed ones
        /// falls back to red, the same as UNDEFINED.
        /// </summary>
        public IBrush LocalRedundancyStatusColor
        {
            get
            {
                var status = LocalRedundancyStatus;
                return status switch
                {
                    StatusOfRedundancy.UNDEFINED => Brushes.Red,
                    StatusOfRedundancy.SAVING => Brushes.Yellow,
                    StatusOfRedundancy.MAINTENANCE => Brushes.Blue,
                    StatusOfRedundancy.BALANCED => Brushes.LightGreen,
                    _ => Brushes.Red,
                };
            }
        }

        /// <summary>
        /// True for every status except UNDEFINED.
        /// </summary>
        public bool Toggle => LocalRedundancyStatus != StatusOfRedundancy.UNDEFINED;


        public string RedundancyProjectsPath
        {
            get => RedundancyHelper.RedundancyProjectsPath;
            // While the host runs the new path also goes to the live client; when stopped it is
            // only stored in RedundancyHelper.
            set
            {
                RedundancyHelper.RedundancyProjectsPath = value;
                if (IsRunning) ClientLocal.SetProjectsPath(value);

                RaisePropertyChanged(nameof(RedundancyProjectsPath));
            }
        }

        public string RedundancyLoggerPath
        {
            get => RedundancyHelper.RedundancyLoggerPath;
            set
            {
                RedundancyHelper.RedundancyLoggerPath = value;
                if (IsRunning) ClientLocal.SetLoggerPath(value);

                RaisePropertyChanged(nameof(RedundancyLoggerPath));
            }
        }

        public string RedundancyPort
        {
            get => RedundancyHelper.RedundancyPort;
            // Port and the two IPs are only stored in RedundancyHelper and raised; no running
            // client is told of the change.
            set
            {
                RedundancyHelper.RedundancyPort = value;

                RaisePropertyChanged(nameof(RedundancyPort));
            }
        }

        public string RedundancyIP1
        {
            get => RedundancyHelper.RedundancyIP1;
            set
            {
                RedundancyHelper.RedundancyIP1 = value;

                RaisePropertyChanged(nameof(RedundancyIP1));
            }
        }

        public string RedundancyIP2
        {
            get => RedundancyHelper.RedundancyIP2;
            set
            {
                RedundancyHelper.RedundancyIP2 = value;

                RaisePropertyChanged(nameof(RedundancyIP2));
            }
        }

        public string RedundancyLastProject
        {
            get => RedundancyHelper.RedundancyLastProject;
            set
            {
                RedundancyHelper.RedundancyLastProject = value;

                RaisePropertyChanged(nameof(RedundancyLastProject));
            }
        }

        /// <summary>
        /// Starts or stops the host depending on IsRunning, then refreshes the button text and
        /// status colour, both of which are read back from the new state.
        /// </summary>
        private void RunClickAsync(object? sender, RoutedEventArgs args)
        {
            if (IsRunning)
                ClientLocal.StopHost();
            else
                ClientLocal.StartHost();

            RaisePropertyChanged(nameof(ButtonContent));
            RaisePropertyChanged(nameof(LocalRedundancyStatusColor));
        }

        public string ButtonContent => !IsRunning ? StringTable.RedundancyServer_btnRun : StringTable.RedundancyServer_btnStop;

        public void SendLog(string msg)
        {
            // Calls from other threads are posted back to the UI thread as a new SendLog call and
            // return at once, so the list and the text box are only touched there.
            if (!global::Avalonia.Threading.Dispatcher.UIThread.CheckAccess()) { global::Avalonia.Threading.Dispatcher.UIThread.Post(() => SendLog(msg)); return; }
            try
            {
                var logMsg = new RedundancyLoggerItem(msg);
                    // Inserting at index 0 keeps the newest message first.
                    lLoggerItems.Insert(0, logMsg);

                    // The file target comes from the LoggerPathBox text rather than
                    // RedundancyLoggerPath. An empty box logs to the list only.
                    if (!string.IsNullOrEmpty(LoggerPathBox.Text))
                    {
                        if (!Directory.Exists(LoggerPathBox.Text))
                        {
                            Directory.CreateDirectory(LoggerPathBox.Text);
                        }

                        // Opens RedundancyLogger.txt in append mode, creating it if needed, and
                        // writes one serialized line per message. Any IO error is swallowed by the
                        // empty catch.
                        using (var file = new FileStream(Paths.FormPath(LoggerPathBox.Text, "RedundancyLogger.txt"), FileMode.Append, FileAccess.Write))
                        {
                            using (var sw = new StreamWriter(file))
                            {
                                sw.WriteLine(logMsg.Serialize());
                            }
                        }
                    }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties only the in-memory list; the log file keeps its lines.
        /// </summary>
        private void ClearLog(object o, RoutedEventArgs args)
        {
            lLoggerItems.Clear();
        }

        /// <summary>
        /// Shows the configuration window as a modal dialog owned by this window.
        /// </summary>
        private async void StartAsyncOperation(object? o, RoutedEventArgs args) => await new RedundancyServerConfigurationWindow().ShowDialog(this);

        private void OnDownloadClicked(object? o, RoutedEventArgs args) => ClientLocal.DownloadRedundancyProject();

        public event PropertyChangedEventHandler? PropertyChanged
        {
            add
            {
                // Retries until no other thread changed the field between the read and the swap.
                // For example, if another add lands after current was read, CompareExchange
                // returns that newer delegate, the loop combines again from it, and neither
                // subscription is lost.
                var current = propertyChangedHandler;
                PropertyChangedEventHandler? previous;
                do
                {
                    previous = current;
                    var combined = (PropertyChangedEventHandler?)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                var current = propertyChangedHandler;
                PropertyChangedEventHandler? previous;
                do
                {
                    previous = current;
                    // Delegate.Remove leaves the list unchanged when the handler was never added.
                    var reduced = (PropertyChangedEventHandler?)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        private void RaisePropertyChanged(params string[] propertyNames)
        {
            // Copying the field once means a concurrent unsubscribe cannot null it midway through
            // the loop, and every name in the array is raised on the same snapshot.
            var handler = propertyChangedHandler;
            if (handler is not null)
                for (int i = 0; i < propertyNames.Length; i++)
                {
                    var propertyName = propertyNames[i];
                    handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
        }
    }
}
