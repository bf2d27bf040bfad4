/*
 * Runs a splash window on its own STA thread, where a modal dispatcher loop keeps it responsive
 * while the calling thread works. Start first closes any earlier splash, then starts the thread
 * that shows the window. Close blocks on a shared event until the window has loaded or its thread
 * has ended, then closes the window through its dispatcher. UpdateDescription passes text to that
 * window only while both the thread and window fields are set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using WPFHelpers;
using Kernel.Helpers;

namespace Viewer.Splash;

public class SplashHelper : ISplash
{
    Thread? _threadSplash;

    SplashWindow? _windowSplash;

    ManualResetEventSlim? _shownSplash;

    public bool IsRunning 
    {
        get
        {
            return _threadSplash != null && _windowSplash != null;
        }
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000")]
    public void UpdateDescription(string description)
    {
        if ( IsRunning )
        {
            // The window belongs to the splash thread, so its text must be set through that
            // thread's dispatcher; a null description shows as empty text.
            _windowSplash!.Dispatcher.Invoke(() =>
            {
                _windowSplash!.CurrentMessage = description ?? "";
                _windowSplash.UpdateLayout();
            });
            WPFHelper.DoEvents();
        }
    }

    public void Start(string description)
    {
        Close();

        var shownSplash = new ManualResetEventSlim(false);
        _shownSplash = shownSplash;
        _threadSplash = new Thread(() => 
        {
            try
            {
                _windowSplash = new SplashWindow(description) 
                {
                };
                _windowSplash.Closed += (sender, args) => 
                {
                    _windowSplash = null;
                };
                _windowSplash.Loaded += (sender, args) => shownSplash.Set();
                _windowSplash?.UpdateLayout();
                _windowSplash?.ShowDialog();
            }
            finally
            {
                // The event is also set here so that Close cannot wait forever if the window fails
                // to build or load; setting an already set event has no further effect.
                shownSplash.Set();
            }
        });
        // WPF windows need a single-threaded apartment thread.
        _threadSplash.SetApartmentState(ApartmentState.STA);
        _threadSplash.Start();
        // Gives the thread up to 100 ms to get going, without waiting for the window to appear.
        _threadSplash.Join(100);
        
        WPFHelper.DoEvents();
    }

    public void Close()
    {
        // Waits until the splash window is shown (or its thread has ended) so it can be closed.
        _shownSplash?.Wait();
        _shownSplash = null;
        var windowSplash = _windowSplash;
        if ( windowSplash != null )
        {
            windowSplash.Dispatcher.Invoke(() =>
            {
                // Setting DialogResult on a window shown with ShowDialog closes it, which ends
                // ShowDialog and lets the splash thread's method finish.
                _windowSplash!.DialogResult = true;
            });
        }

        WPFHelper.DoEvents();
        
        _windowSplash = null;

        if ( _threadSplash != null ) 
        {
            _threadSplash.Interrupt();
            _threadSplash = null;
            WPFHelper.DoEvents();
        }
    }
}
