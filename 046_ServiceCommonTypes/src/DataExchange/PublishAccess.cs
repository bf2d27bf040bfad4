namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// What a remote client may do with a published value: only read it, or also write it.
    /// </summary>
    public enum PublishAccess
    {
        ReadOnly,
        ReadWrite,

        // Other spellings the callers use.
        Read = ReadOnly,
        Inform = ReadOnly,
        Write = ReadWrite,
        Subscribe = ReadWrite
    }
}
