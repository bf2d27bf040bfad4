namespace HistoryEditor.Utils
{
    /// <summary>
    /// The save mode the scripts pass as int to HistoryUtil.AddSaveMode/RemoveSaveMode and the engine
    /// receives back through UpdateSaveMode (035 HistoryEngine.SettingsUpdates.cs ApplyTagHistory: 0 each item on its
    /// tag's change, 1 the timer, above 1 the trigger).
    /// </summary>
    public enum SaveModeType
    {
        OnTagChanged = 0,
        TimeFrequency = 1,
        Trigger = 2
    }
}
