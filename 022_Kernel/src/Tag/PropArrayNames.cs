namespace Kernel.Tag
{
    /// <summary>
    /// Property keys of a tag by name, as a script or a screen writes them after the tag name
    /// ("Pump1.Quality"): the keys AbstractTag.Init and TagNumeric add (GetPropertyName gives the
    /// same keys in capitals). Value, key 0, is the default.
    /// </summary>
    public enum PropArrayNames : byte
    {
        Value = 0,
        Name = 1,
        Description = 2,
        TimeStamp = 3,
        Quality = 4,
        RetentiveValue = 5,
        Comm = 6,
        InitialValue = 7,
        OpcAccess = 8,
        MinValue = 9,
        MaxValue = 10,
        EngUnits = 11,
        SetPoint = 115,
        ValueOnBadQuality = 116
    }
}
