namespace Kernel.Helpers
{
    /// <summary>
    /// A tag recorded in history (the history editor's items): its save trigger, its deadband and
    /// the last value and quality recorded, which HistoryEngItem.WriteItemDeadBand compares with.
    /// </summary>
    public interface IHistoryItem
    {
        string Tag { get; }

        double TagChangeDeadBand { get; }

        string LastValue { get; set; }

        int LastQuality { get; set; }

        bool EvaluateSaveTrigger();
    }
}
