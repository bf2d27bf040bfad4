namespace AlarmsEditor.Logic
{
    /// <summary>
    /// Finds the entry of the view's wrapper list that stands for the alarm at TargetIndex.
    /// </summary>
    internal class IndexMatcher
    {
        public int TargetIndex { get; set; }

        public bool MatchesIndex(IndexAlarmWrapper wrapper)
        {
            return wrapper != null && wrapper.Index == TargetIndex;
        }
    }
}
