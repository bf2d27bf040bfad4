namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// What a consumed tag shows when its remote value arrives with bad quality: the last good
    /// value, the value marked bad, or the tag's fallback value. The tags editor picks the value
    /// by its index in that order, so keep it.
    /// </summary>
    public enum RemoteQualityBehavior
    {
        HoldLastValue,
        MarkBad,
        UseFallbackValue,

        // Other spellings the callers use.
        UseCurrentValue = HoldLastValue,
        PassThrough = MarkBad,
        Normalize = MarkBad,
        UseFallback = UseFallbackValue,
        Override = UseFallbackValue
    }
}
