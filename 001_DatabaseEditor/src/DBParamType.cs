namespace DatabaseEditor
{
    /// <summary>
    /// The "$$" markers of a query's SQL text: $$key, $$val, $$qual, $$ts name the configured columns,
    /// $$valkey, $$valval, $$valqual, $$valts their values, $$tb the table; None is text with no marker.
    /// </summary>
    public enum DBParamType
    {
        None,
        Key,
        Value,
        Quality,
        TimeStamp,
        ValueValue,
        TimeStampValue,
        KeyValue,
        QualityValue,
        Table
    }
}
