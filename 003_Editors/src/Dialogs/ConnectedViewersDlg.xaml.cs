/*
 * Shows a window listing connected viewers, filled once in the constructor and then refreshed
 * every second by a timer. Each refresh fetches raw entries, parses each with ViewerInfo.FromJson
 * and skips any that come back null. It then replaces the contents of the collection bound to the
 * grid on the UI thread. Closing the window stops and disposes the timer and nulls the collection,
 * so a tick still running finds nothing to update.
 */
using Kernel.ProjectInfo;
using Kernel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using System.Timers;

namespace Editors.Dialogs
{
    /// <summary>
    /// Interaction logic for ConnectedViewersDlg.xaml
    /// </summary>
    public partial class ConnectedViewersDlg : Window
    {
        ObservableCollection<ViewerInfo> _data;
        Timer _timer;

        public ConnectedViewersDlg()
        {
            InitializeComponent();
            _timer = new Timer(1000);
            _timer.Elapsed += OnTimedEvent;


            _data = new ObservableCollection<ViewerInfo>();
            gInfo.ItemsSource = _data;
            // The first fill runs before the timer starts, so the grid has rows before the first
            // one-second tick.
            DoWork();

            _timer.Start();
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            DoWork();
        }


        private void DoWork()
        {
            var data = LicenseInfo.GetConnectedViewers(false);
            var active = new List<ViewerInfo>();
            foreach (var d in data)
            {
                ViewerInfo v = ViewerInfo.FromJson(d);
                if (v is not null)
                    active.Add(v);
            }

            try
            {
                // Elapsed is raised on a thread-pool thread, and the bound collection must be
                // changed on the UI thread, so the update is marshalled through the dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    // OnClosed sets _data to null, so a tick that arrives after closing does
                    // nothing here.
                    if (_data != null)
                    {
                        _data.Clear();
                        foreach (var a in active)
                            _data.Add(a);
                    }
                });
            }
            catch { }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }

            if (_data != null)
                _data.Clear();

            _data = null;
            base.OnClosed(e);
        }
    }
}
