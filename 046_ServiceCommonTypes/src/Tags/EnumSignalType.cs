namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// The alarm signals of a tag that a viewer subscribes to, by the key of the alarm's STATE
    /// property (TagNumeric's limit, watchdog, freeze and deviation alarms; TagBool's true and
    /// false alarms).
    /// </summary>
    public enum EnumSignalType : byte
    {
        LoLo = 16,
        Lo = 27,
        Hi = 38,
        HiHi = 49,
        WatchDog = 61,
        Freeze = 74,
        Deviation = 86,
        True = 97,
        False = 107
    }
}
