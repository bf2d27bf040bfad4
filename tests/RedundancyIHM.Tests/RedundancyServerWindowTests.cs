/*
 * Drives RedundancyServerWindow in a headless Avalonia session. OpenWindow shows the window and
 * runs queued dispatcher jobs so its controls are in place. It then empties the logger path and
 * points the projects folder at a new temp folder. The tests find controls by name, click buttons
 * by raising the click event, and run the dispatcher after each action so queued UI updates land
 * before the asserts.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using RedundancyIHM.Avalonia;
using Xunit;

namespace RedundancyIHM.Tests;

public class RedundancyServerWindowTests
{
    /// <summary>
    /// The null-forgiving ! lets a missing control fail later as a null reference rather than here.
    /// </summary>
    private static T Find<T>(Window window, string name) where T : Control => window.FindControl<T>(name)!;

    /// <summary>
    /// Raises Click directly, so the window's click handling runs without any pointer input.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static RedundancyServerWindow OpenWindow()
    {
        var window = new RedundancyServerWindow();
        window.Show();
        // Lets the work queued by Show finish before controls are looked up.
        Dispatcher.UIThread.RunJobs();
        // Log lines stay in the grid only, and the projects folder is one that can be made.
        Find<TextBox>(window, "LoggerPathBox").Text = string.Empty;
        window.RedundancyProjectsPath = Directory.CreateTempSubdirectory().FullName;
        return window;
    }

    [AvaloniaFact]
    public void Window_opens_from_the_programs_App_with_its_controls()
    {
        // Asserts that the running application is the program's own App, whose DataGrid theme the
        // window needs.
        Assert.IsType<RedundancyIHM.Avalonia.App>(global::Avalonia.Application.Current);

        var window = OpenWindow();

        Assert.True(window.IsVisible);
        // The grid's template comes from App.axaml's DataGrid theme: without it the grid draws nothing.
        Assert.NotEmpty(Find<DataGrid>(window, "LoggerGrid").GetVisualChildren());
        Assert.Equal(StringTable.RedundancyServer_btnRun, Find<Button>(window, "RunStopButton").Content);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Run_without_the_runtime_program_logs_the_failure()
    {
        var window = OpenWindow();

        Click(Find<Button>(window, "RunStopButton"));
        // Run logs asynchronously, so the loop polls up to 50 times at 100 ms, about five seconds,
        // running dispatcher jobs so the log line can be added.
        for (var i = 0; i < 50 && window.lLoggerItems.Count == 0; i++)
        {
            await Task.Delay(100);
            Dispatcher.UIThread.RunJobs();
        }

        var line = Assert.Single(window.lLoggerItems);
        // The message nests FileNotFound for RunTimeLnx inside the general failure text.
        Assert.Equal(string.Format(StringTable.RedundancyServer_Failed, string.Format(StringTable.FileNotFound, "RunTimeLnx")), line.Message);
        window.Close();
    }

    [AvaloniaFact]
    public void Log_grid_shows_a_logged_line_and_empties_on_Clear()
    {
        var window = OpenWindow();

        window.SendLog("server line");
        // The line from SendLog reaches the grid only after the dispatcher runs.
        Dispatcher.UIThread.RunJobs();

        var items = Find<DataGrid>(window, "LoggerGrid").ItemsSource!.Cast<RedundancyLoggerItem>();
        Assert.Equal("server line", Assert.Single(items).Message);

        Click(Find<Button>(window, "ClearButton"));
        Assert.Empty(window.lLoggerItems);
        window.Close();
    }

    [AvaloniaFact]
    public void Closing_keeps_the_stored_port_when_the_typed_port_is_not_a_number()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Opens a new project in a temp folder to hold the port; finally closes it and deletes the
        // folder.
        ProjectSettingsHandler.newProjectSettings(Path.Combine(dir, "project.xml"));
        try
        {
            ProjectSettingsHandler.RedundancyPort = 7000;

            var window = OpenWindow();
            // Closing the window writes the typed port back only when it parses, so "70x" leaves
            // 7000 and "7100" replaces it.
            Find<TextBox>(window, "RedundancyPortBox").Text = "70x";
            window.Close();
            Assert.Equal(7000, ProjectSettingsHandler.RedundancyPort);

            window = OpenWindow();
            Find<TextBox>(window, "RedundancyPortBox").Text = "7100";
            window.Close();
            Assert.Equal(7100, ProjectSettingsHandler.RedundancyPort);
        }
        finally
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            Directory.Delete(dir, true);
        }
    }
}
