using System.Windows.Controls;

namespace OutputTabs
{
    /// <summary>
    /// The output panes gathered as tabs in one dockable content. Written from its one caller, the studio's
    /// CanExecuteActivateDockable (005 Main.CanExecute.cs), which looks for a dockable whose content is a TabGroup.
    /// </summary>
    public class TabGroup : TabControl
    {
    }
}
