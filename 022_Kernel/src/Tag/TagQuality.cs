namespace Kernel.Tag
{
    /// <summary>
    /// Quality of a tag value (the OPC quality codes): a value held at a limit is uncertain,
    /// low-limited or high-limited.
    /// </summary>
    public enum TagQuality : byte
    {
        Bad = 0,
        UncertainLowLimited = 65,
        UncertainHighLimited = 66,
        Good = 192,
    }
}
