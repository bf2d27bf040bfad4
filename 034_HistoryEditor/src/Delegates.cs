using System.Collections.Generic;

namespace HistoryEditor
{
    // The notifications HistoryUtil (the scripts' history functions) sends after it changed and saved a
    // history document; the history engine (035 HistoryEngine.Starting.cs) registers its handlers for them.

    /// <summary>
    /// A history document was created (its file name).
    /// </summary>
    public delegate void UpdateHistoryRuntime(string historyName);

    /// <summary>
    /// Tags were added to (adding true) or removed from a history document.
    /// </summary>
    public delegate void UpdateTagsHistory(string historyName, bool adding, List<string> tags);

    /// <summary>
    /// The dead bands of these tags changed.
    /// </summary>
    public delegate void UpdateHistTagsDeadband(Dictionary<string, double> tags);

    /// <summary>
    /// The storage of these tags changed: to the database (isProperty true) through connectionItem, or to files.
    /// </summary>
    public delegate void UpdateHistType(List<string> tagNames, bool isProperty, string connectionItem);

    /// <summary>
    /// The retention settings of these tags changed.
    /// </summary>
    public delegate void UpdateHistSettings(List<string> tagNames, bool neverDelete, int daysToKeep);

    /// <summary>
    /// A save mode (Utils.SaveModeType as int) was added (add true, with its parameter) to or removed from a history.
    /// </summary>
    public delegate void UpdateSaveMode(string historyName, bool add, int type, string param);

    /// <summary>
    /// The table type (0 multi, 1 single), table name or quality storage of a history document changed.
    /// </summary>
    public delegate void UpdateTableType(string docName, int type, string tableName, bool storeQuality);
}
