namespace OPCHDAClientEditor.Controls
{
    /// <summary>
    /// What an item reads from the HDA server (OPCHDAItemWrapper.ItemTypes, the item type combo
    /// box): Raw values, or the values of one of the standard OPC HDA aggregates. The engine (040)
    /// reads a Raw item with ReadRaw and any other through ReadProcessed with the aggregate its name
    /// gives (SvOpcHDA's GetAggregatesIndex: "OPCHDA_" and the name in upper case).
    /// </summary>
    public enum TagType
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
