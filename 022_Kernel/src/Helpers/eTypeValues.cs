namespace Kernel.Helpers
{
    /// <summary>
    /// Kind of values an OPC HDA item reads (HdaURI.ItemType holds the name; Raw when empty; the
    /// OPC HDA client editor's item type list, OPCHDAItemWrapper.ItemTypes): Raw values, or those of
    /// one of the standard OPC HDA aggregates. The engine (040) reads a Raw item with ReadRaw and any
    /// other through ReadProcessed with the aggregate its name gives (SvOpcHDA's GetAggregatesIndex:
    /// "OPCHDA_" and the name in upper case).
    /// </summary>
    public enum eTypeValues
    {
        Raw,
        Interpolative,
        Total,
        Average,
        TimeAverage,
        Count,
        StDev,
        MinimumActualTime,
        Minimum,
        MaximumActualTime,
        Maximum,
        Start,
        End,
        Delta,
        RegSlope,
        RegConst,
        RegDev,
        Variance,
        Range,
        DurationGood,
        DurationBad,
        PercentGood,
        PercentBad,
        WorstQuality,
        Annotations
    }
}
