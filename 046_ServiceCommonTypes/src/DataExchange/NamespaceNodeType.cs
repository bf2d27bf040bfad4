namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Kind of node in a broker's namespace: a folder holds other nodes, a variable carries a value.
    /// </summary>
    public enum NamespaceNodeType
    {
        Folder,
        Variable,

        // Other spelling the callers use.
        Leaf = Variable
    }
}
