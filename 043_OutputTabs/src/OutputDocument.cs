namespace OutputTabs
{
    /// <summary>
    /// Written from its one caller, 005 StudioTreeView.7.cs, which names OutputDocument.DockStateEnum in a using
    /// alias (DockState) and uses none of its values: the enum holds none.
    /// </summary>
    public class OutputDocument
    {
        public enum DockStateEnum
        {
        }
    }
}
