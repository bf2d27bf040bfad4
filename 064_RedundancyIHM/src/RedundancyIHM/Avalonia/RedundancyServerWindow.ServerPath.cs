using System.Collections.Generic;

namespace RedundancyIHM.Avalonia;

public partial class RedundancyServerWindow
{
    private string serverPath;
    private List<string> comboDriveList;

    /// <summary>
    /// The server folder chosen in the folder picker.
    /// </summary>
    public string ServerPath
    {
        get => serverPath;
        set
        {
            serverPath = value;
            RaisePropertyChanged(nameof(ServerPath));
        }
    }

    /// <summary>
    /// The drive root of the chosen server folder followed by the folder itself.
    /// </summary>
    public List<string> ComboDriveList
    {
        get => comboDriveList;
        set
        {
            comboDriveList = value;
            RaisePropertyChanged(nameof(ComboDriveList));
        }
    }
}
