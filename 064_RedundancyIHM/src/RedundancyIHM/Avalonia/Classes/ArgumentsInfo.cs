namespace RedundancyIHM.Avalonia.Classes;

/// <summary>
/// The command-line arguments of the redundancy window: "run", a port, the projects folder and
/// the logger folder. A null value means the argument was not given.
/// </summary>
public class ArgumentsInfo
{
    public bool Run { get; set; }

    public string Port { get; set; }

    public string ProjectPath { get; set; }

    public string LogPath { get; set; }
}
