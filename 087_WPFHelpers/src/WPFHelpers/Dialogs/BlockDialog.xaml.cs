/*
 * Shows a window that blocks use for the login-blocked time from the security settings, counting
 * down once per second. The Closing handler cancels every close until the countdown reaches zero;
 * then the tick handler detaches itself and the Closing handler, and closes the window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

namespace WPFHelpers.Dialogs;

public partial class BlockDialog : Window
{
    private readonly DispatcherTimer _timer;

    private TimeSpan _time;

    public BlockDialog()
    {
        InitializeComponent();
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        // The setting is read as minutes, so 1 gives 00:01:00.
        _time = new TimeSpan(0, ProjectSettingsHandler.SecuritySettings.LoginBlockedTime, 0);
        tbTime.Text = _time.ToString();
        _timer.Tick += Countdown_Tick;
        _timer.Start();
        Closing += BlockDialog_Closing;
    }

    private void BlockDialog_Closing(object? sender, CancelEventArgs e)
    {
        e.Cancel = true;
    }

    private void Countdown_Tick(object? sender, EventArgs e)
    {
        // With 1 minute, sixty ticks bring the display to 00:00:00, and the next tick closes the
        // window.
        if (!(_time.TotalSeconds > 0.0))
        {
            _timer.Tick -= Countdown_Tick;
            _timer.Stop();
            // The Closing handler must go first, or it would cancel the Close below.
            Closing -= BlockDialog_Closing;
            Close();
            return;
        }

        _time = _time.Add(new TimeSpan(0, 0, -1));
        tbTime.Text = _time.ToString();
    }
}
