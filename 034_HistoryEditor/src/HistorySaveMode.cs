namespace HistoryEditor
{
    /// <summary>
    /// How a history item records its tag (HistoryItem.SaveMode, kept by name in the document and in
    /// old export files): not set, on each change of the tag, or at a time frequency.
    /// </summary>
    public enum HistorySaveMode
    {
        Null,
        OnTagChange,
        TimeFrequency
    }
}
