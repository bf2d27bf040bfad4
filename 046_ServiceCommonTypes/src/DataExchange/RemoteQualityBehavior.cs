namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// What a consumed tag shows when its remote value arrives with bad quality or not at all.
    /// PassThrough, the zero value, takes the remote value and quality as they come.
    /// </summary>
    public enum RemoteQualityBehavior
    {
        PassThrough,
        Normalize,
        HoldLastValue,
        UseFallbackValue,
        MarkBad,

        // Other spellings the callers use.
        UseCurrentValue = HoldLastValue,
        UseFallback = UseFallbackValue,
        Override = UseFallbackValue
    }
}
