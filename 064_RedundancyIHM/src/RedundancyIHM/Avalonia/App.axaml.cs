/*
 * Loads the application's XAML and applies one culture to the string table and to the current
 * thread's formatting and UI culture. Once the framework is initialized, the process exits if
 * ProcessHelper denies permission to run; otherwise a RedundancyServerWindow becomes the main
 * window under a classic desktop lifetime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.Threading;

namespace RedundancyIHM.Avalonia;

public class App : Application
{
    
    // ---------------------------------------------------------------------
    // Initialize
    // ---------------------------------------------------------------------

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        var culture = InternationalizationHelper.GetCulture();

        StringTable.Culture        = culture;
        Thread.CurrentThread.CurrentCulture   = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
    }


    // ---------------------------------------------------------------------
    // OnFrameworkIntizalizationCompleted
    // ---------------------------------------------------------------------

    public override void OnFrameworkInitializationCompleted()
    {
        IClassicDesktopStyleApplicationLifetime? desktop;

        // This is checked before any window exists, so a refused start shows no UI.
        if (ProcessHelper.HasPermissionToRun() == false)
        {
            Environment.Exit(0);
            return;
        }
            

        // The cast gives null under a non-desktop lifetime, which leaves no main window set.
        desktop = ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;

        if (desktop != null)
            desktop.MainWindow = new RedundancyServerWindow();

        base.OnFrameworkInitializationCompleted();
    }
}
