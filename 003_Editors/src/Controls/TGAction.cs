namespace Editors.Controls
{
    /// <summary>
    /// What was done to a row of a tags grid.
    /// </summary>
    public enum TGAction
    {
        Add,
        AddTag,
        Added,
        Changed,
        Delete,
        DeleteTag,
        Deleted,
        Edit,
        Insert,
        New,
        Reload,
        Remove,
        Removed,
        Rename,
        Replace,
        Replaced,
        UpdateTag,
    }
}
