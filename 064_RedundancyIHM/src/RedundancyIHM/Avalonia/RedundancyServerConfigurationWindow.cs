using Avalonia.Controls;
using ConfigSuite.Internationalization;

namespace RedundancyIHM.Avalonia;

/// <summary>
/// The redundancy server's configuration dialog, shown modally over the server window.
/// </summary>
public class RedundancyServerConfigurationWindow : Window
{
    public RedundancyServerConfigurationWindow()
    {
        Title = StringTable.Main_ProjectSettings_Redundancy_Title;
        Width = 400;
        Height = 200;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }
}
