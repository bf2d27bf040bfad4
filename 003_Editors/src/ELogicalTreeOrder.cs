namespace Editors
{
    /// <summary>
    /// How an editor sorts its nodes in the project tree.
    /// </summary>
    public enum ELogicalTreeOrder
    {
        AfterConfigAndDB,
        AfterWithScript,
        Asc,
        ByServerEndingSubOrder,
        Channel,
        Custom,
        DataTypes,
        DocsBeforeDir,
        Driver,
        Drivers,
        FirstAfterTagEditor,
        IdAsc,
        Internal,
        Name,
        None,
        OTHERS,
        Reverse,
        Root,
        Type,
        TypeAsc,
        first,
        itemsThanDirs,
    }
}
