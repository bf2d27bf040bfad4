namespace Graphics.Objects
{
    /// <summary>
    /// The members GTrendDefinitions' pieces use and none declares: the scrambled name of a field of
    /// GTrendDefinitions.cs, bound to it.
    /// </summary>
    public partial class GTrendDefinitions
    {
        private ref bool y2ZUsyd19q => ref _ShowTagValueInLegend;
    }
}
