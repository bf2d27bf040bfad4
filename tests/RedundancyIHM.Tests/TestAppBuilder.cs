using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(RedundancyIHM.Tests.TestAppBuilder))]

namespace RedundancyIHM.Tests;

/// <summary>
/// The tests run the program's own App (its App.axaml styles) on Avalonia's headless platform.
/// </summary>
public class TestAppBuilder
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<RedundancyIHM.Avalonia.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
