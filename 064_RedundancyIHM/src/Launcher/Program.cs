/*
 * Starts the desktop application by building an Avalonia AppBuilder around RedundancyIHM's App
 * class and running it with the classic desktop lifetime.
 */
using System;
using Avalonia;
using Avalonia.Markup.Xaml.XamlIl;


namespace Launcher;

class Program
{
    // ---------------------------------------------------------------------
    // Main
    // ---------------------------------------------------------------------

    [STAThread]
    public static void Main(string[] args)
    {
        // Runs the UI loop until the application shuts down, and its exit code is discarded.
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<RedundancyIHM.Avalonia.App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
