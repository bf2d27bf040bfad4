/*
 * Shows one progress popup at a time, running modally on its own STA thread so the caller's thread
 * stays free to do work and report progress. The two static fields are shared between the caller's
 * thread, which starts, updates and closes the popup, and the dialog thread, which creates the
 * window and later clears it through OnClosed. Each Start overload closes any previous popup, then
 * launches a new thread that builds the window and blocks in ShowDialog. Value and message updates
 * are marshalled to the dialog thread through its Dispatcher. Once the popup is closed or gone,
 * the update calls do nothing.
 */
using System.Threading;
using ProgressDialogs;

namespace WPFHelpers.Dialogs;

public abstract class ProgressBarPopup
{
    /// <summary>
    /// Runs the dialog's modal loop; null before the first Start and after Close.
    /// </summary>
    private static Thread progressThread;
    /// <summary>
    /// Assigned on the dialog thread and cleared from the caller's thread or by OnClosed; null
    /// means there is no window to update.
    /// </summary>
    private static ProgressBarPopupDialog progressWindow;

    //----------------------------------------

    public static bool IsRunning
    {
        // Both fields must be set. Start waits only about 100 ms, so a slow window may still be
        // null just after Start, and updates made then are skipped.
        get
        {
            if (progressThread == null)
            {
                return false;
            }

            return progressWindow != null;
        }
    }

    //----------------------------------------

    public static double GetMinimum()
    {
        // Returns 0 instead of failing when no window exists.
        if (progressWindow == null)
        {
            return 0;
        }

        return progressWindow.Minimum;
    }

    //----------------------------------------

    public static void SetMinimum( double value )
    {
        if ( !IsRunning )
        {
            return;
        }

        progressWindow.Minimum = value;
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static double GetMaximum()
    {
        if (progressWindow == null)
        {
            return 0;
        }

        return progressWindow.Maximum;
    }

    //----------------------------------------

    public static void SetMaximum( double value )
    {
        if ( !IsRunning )
        {
            return;
        }

        progressWindow.Maximum = value;
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void SimpleIteration()
    {
        if ( !IsRunning )
        {
            return;
        }

        // A synchronous Invoke, so the caller waits until the step is applied on the dialog
        // thread. Each call adds 1: after Start(10), ten calls bring Value to 10.
        progressWindow.Dispatcher.Invoke( () =>
        {
            progressWindow.Value++;
            if ( progressWindow == null ) return;
            progressWindow.UpdateLayout();
        } );
    }

    //----------------------------------------

    public static void IncrementProgress( double increment, string description )
    {
        if ( !IsRunning )
        {
            return;
        }

        // Adds to the current Value, and a null description shows as an empty message.
        progressWindow.Dispatcher.Invoke( () =>
        {
            progressWindow.Value     += increment;
            if ( progressWindow == null ) return;
            progressWindow.CurrentMessage = description ?? "";
            progressWindow.UpdateLayout();
        } );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Update( double progress, string description = null )
    {
        // Sets an absolute Value rather than adding to it. This method checks only that a window
        // exists, not IsRunning.
        progressWindow?.Dispatcher.Invoke( () =>
        {
            progressWindow.Value          = progress;
            if ( progressWindow == null ) return;
            progressWindow.CurrentMessage = description ?? "";
            progressWindow.UpdateLayout();
        } );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void UpdateDescription( string description )
    {
        if ( !IsRunning )
        {
            return;
        }

        progressWindow.Dispatcher.Invoke( () =>
        {
            progressWindow.CurrentMessage = description ?? "";
            progressWindow.UpdateLayout();
        } );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Start()
    {
        // Closing first keeps at most one popup and one dialog thread alive before the fields are
        // replaced.
        Close();

        ThreadStart tsDisplayProgressWindow = () =>
        {
            // The window is created on the new thread, so its Dispatcher belongs to that thread.
            // ShowDialog blocks the thread until the window closes.
            progressWindow = new ProgressBarPopupDialog();
            progressWindow.Closed += OnClosed;
            progressWindow?.UpdateLayout();
            progressWindow?.ShowDialog();
        };

        progressThread = new Thread( tsDisplayProgressWindow );
        // WPF windows need a single-threaded apartment.
        progressThread.SetApartmentState( ApartmentState.STA );
        progressThread.Start();
        // ShowDialog keeps the thread alive, so this Join acts as a pause of up to 100 ms that
        // gives the window time to appear.
        progressThread.Join( 100 );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Start( double maximum )
    {
        Close();

        ThreadStart tsDisplayProgressWindow = () =>
        {
            progressWindow = new ProgressBarPopupDialog( maximum );
            progressWindow.Closed += OnClosed;
            progressWindow?.UpdateLayout();
            progressWindow?.ShowDialog();
        };

        progressThread = new Thread( tsDisplayProgressWindow );
        progressThread.SetApartmentState( ApartmentState.STA );
        progressThread.Start();
        progressThread.Join( 100 );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Start( double minimum, double maximum )
    {
        Close();

        ThreadStart tsDisplayProgressWindow = () =>
        {
            progressWindow = new ProgressBarPopupDialog( minimum, maximum );
            progressWindow.Closed += OnClosed;
            progressWindow?.UpdateLayout();
            progressWindow?.ShowDialog();
        };

        progressThread = new Thread( tsDisplayProgressWindow );
        progressThread.SetApartmentState( ApartmentState.STA );
        progressThread.Start();
        progressThread.Join( 100 );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Start( string caption )
    {
        // A caption-only start shows an indeterminate bar with a 0 to 0 range.
        Start( caption, 0.0, 0.0, true );
    }

    //----------------------------------------

    public static void Start( string caption, double minimum, double maximum, bool isIndeterminate = false )
    {
        Close();

        ThreadStart tsDisplayProgressWindow = () =>
        {
            progressWindow = new ProgressBarPopupDialog( caption, minimum, maximum, isIndeterminate );
            progressWindow.Closed += OnClosed;
            progressWindow?.UpdateLayout();
            progressWindow?.ShowDialog();
        };

        progressThread = new Thread( tsDisplayProgressWindow );
        progressThread.SetApartmentState( ApartmentState.STA );
        progressThread.Start();
        progressThread.Join( 100 );
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    public static void Close()
    {
        // Setting DialogResult on the dialog thread ends ShowDialog, which lets the thread's
        // delegate return.
        progressWindow?.Dispatcher.Invoke( () => progressWindow.DialogResult = true );
        WPFHelper.DoEvents();

        progressWindow = null;

        if ( progressThread == null )
        {
            return;
        }

        // Interrupt raises ThreadInterruptedException in the thread if it is blocked in a wait,
        // sleep or join.
        progressThread.Interrupt();
        progressThread = null;
        WPFHelper.DoEvents();
    }

    //----------------------------------------

    private static void OnClosed( object sender, object e )
    {
        // Also runs when the user closes the window, so IsRunning turns false. The thread field
        // stays set until the next Close.
        progressWindow = null;
    }
}
