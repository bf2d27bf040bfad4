namespace DataViewer.Tree
{
    /// <summary>
    /// The shown state a tree row keeps as text (RowStruct.isITag, isDeleted), set by TagTreeModel.
    /// </summary>
    public enum visibility
    {
        Visible,
        Hidden
    }
}
