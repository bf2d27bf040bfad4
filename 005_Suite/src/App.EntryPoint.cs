using Kernel;
using Microsoft.Win32;
using Suite.Diagnostics;
using Suite.Properties;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;

namespace Suite;

public partial class App : Application
{
    static App()
    {
        AppVersionText = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SuiteEmergencyCrash.txt");
        IntervalCPUUsage = 60 * 1000;
        projectDriver = null;
        installDriver = null;
    }

    #region Handlers

    private static void WriteCrashLog(string origin, Exception exception)
    {
        try
        {
            var lines = new[]
            {
                "------------------------------- " + DateTime.Now.ToString("yyyy/MM/dd - HH:mm:ss") + " -------------------------------",
                "Origin: " + origin,
                "Process: Suite.exe",
                exception.ToString(),
                "-------------------------------------------------------------------------------------",
                string.Empty
            };

            File.AppendAllLines(AppVersionText, lines);
        }
        catch
        {
            // Intentionally ignore logging failures so the primary crash path still surfaces.
        }
    }

    private void QueryTaskbarLayout(out AppBarEdge edge, out int thickness, out bool autoHide)
    {
        AppBarData appBarData = new AppBarData();
        edge = AppBarEdge.Bottom;
        thickness = 0;
        autoHide = false;

        uint callbackStatus = SHAppBarMessage(4, ref appBarData); // ABM_GETSTATE

        switch (callbackStatus)
        {
            case 0:
            case 2:
                autoHide = false;
                break;
            case 1:
            case 3:
                autoHide = true;
                break;
            default:
                return;
        }

        SHAppBarMessage(5, ref appBarData); // ABM_GETTASKBARPOS

        switch (appBarData.Height)
        {
            case 0:
                edge = AppBarEdge.Left;
                thickness = appBarData.Bounds.Right - appBarData.Bounds.left;
                break;
            case 1:
                edge = AppBarEdge.Top;
                thickness = appBarData.Bounds.Bottom;
                break;
            case 2:
                edge = AppBarEdge.Right;
                thickness = appBarData.Bounds.Right - appBarData.Bounds.left;
                break;
            case 3:
                edge = AppBarEdge.Bottom;
                thickness = appBarData.Bounds.Bottom - appBarData.Bounds.Top;
                break;
        }
    }

    private void PositionMainWindow()
    {
        int left = 0;
        int top = 0;
        int height = 0;
        int width = 0;
        AppBarEdge edge;
        int thickness;
        bool autoHide;

        IntPtr handle = new WindowInteropHelper(MainWindow).Handle;
        System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(handle);

        QueryTaskbarLayout(out edge, out thickness, out autoHide);

        if (MainWindow.WindowState == WindowState.Maximized)
        {
            System.Drawing.Rectangle workingArea = currentScreen.WorkingArea;

            if (!currentScreen.Primary)
            {
                left = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight) + currentScreen.Bounds.Left;
                top = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight) + currentScreen.Bounds.Top;
                height = Convert.ToInt32(workingArea.Height + 2d * SystemParameters.FixedFrameHorizontalBorderHeight);
                width = Convert.ToInt32(workingArea.Width + 2d * SystemParameters.FixedFrameVerticalBorderWidth);
            }
            else
            {
                switch (edge)
                {
                    case AppBarEdge.Left:
                        left = autoHide ? 5 : thickness - Convert.ToInt32(SystemParameters.FixedFrameVerticalBorderWidth);
                        top = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight);
                        height = Convert.ToInt32(workingArea.Height + 2d * SystemParameters.FixedFrameHorizontalBorderHeight);
                        width = Convert.ToInt32(workingArea.Width + 2d * SystemParameters.FixedFrameVerticalBorderWidth - (autoHide ? 5 : 0));
                        break;
                    case AppBarEdge.Top:
                        left = -Convert.ToInt32(SystemParameters.FixedFrameVerticalBorderWidth);
                        top = autoHide ? 5 : thickness - Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight);
                        height = Convert.ToInt32(workingArea.Height + 2d * SystemParameters.FixedFrameHorizontalBorderHeight - (autoHide ? 5 : 0));
                        width = Convert.ToInt32(workingArea.Width + 2d * SystemParameters.FixedFrameVerticalBorderWidth);
                        break;
                    case AppBarEdge.Right:
                        left = -Convert.ToInt32(SystemParameters.FixedFrameVerticalBorderWidth);
                        top = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight);
                        height = Convert.ToInt32(workingArea.Height + 2d * SystemParameters.FixedFrameHorizontalBorderHeight);
                        width = Convert.ToInt32(workingArea.Width + (autoHide ? 0d : 2d * SystemParameters.FixedFrameVerticalBorderWidth));
                        break;
                    case AppBarEdge.Bottom:
                        left = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight);
                        top = -Convert.ToInt32(SystemParameters.FixedFrameHorizontalBorderHeight);
                        height = Convert.ToInt32(workingArea.Height + (autoHide ? 0d : 2d * SystemParameters.FixedFrameHorizontalBorderHeight));
                        width = Convert.ToInt32(workingArea.Width + 2d * SystemParameters.FixedFrameVerticalBorderWidth);
                        break;
                }
            }
        }
        else if (MainWindow.WindowState == WindowState.Normal)
        {
            double value = MainWindow.Width;
            if (!value.Equals(double.NaN))
            {
                width = Convert.ToInt32(MainWindow.Width);
            }

            value = MainWindow.Height;
            if (!value.Equals(double.NaN))
            {
                height = Convert.ToInt32(MainWindow.Height);
            }

            value = MainWindow.Left;
            if (!value.Equals(double.NaN))
            {
                left = Convert.ToInt32(MainWindow.Left <= 0d ? 0d : MainWindow.Left);
            }

            value = MainWindow.Top;
            if (!value.Equals(double.NaN))
            {
                top = Convert.ToInt32(MainWindow.Top <= 0d ? 0d : MainWindow.Top);
            }
        }

        SetWindowPos(handle, 0, left, top, width, height, 64); // SWP_SHOWWINDOW
    }

    [GeneratedCode("PresentationBuildTasks", "10.0.12.0")]
    [DebuggerNonUserCode()]
    public void InitializeComponent()
    {
        if (!contentLoaded)
        {
            contentLoaded = true;

            Startup += AppStartup;
            Exit += OnApplicationExit;

            DispatcherUnhandledException += OnDispatcherUnhandledException;

            var resourceLocater = new Uri("/Suite;V5.0.0.0;component/app.xaml", UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
    }
    #endregion

    [STAThread()]
    [DebuggerNonUserCode()]
    [GeneratedCode("PresentationBuildTasks", "10.0.12.0")]
    public static void Main()
    {
        App app = new App();
        app.InitializeComponent();
        app.Run();
    }

    private void ShowSmokeWindow()
    {
        new DialogStyleSmokeWindow(dialogStyleSource.GetRunAll())
        {
            Owner = MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        }.Show();
    }

    private void RunStartupTasks()
    {
        MonitorResources();
    }
}
