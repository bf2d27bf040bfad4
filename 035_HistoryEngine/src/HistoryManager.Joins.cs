using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Kernel.DataBaseHelper;
using Kernel.History;
using HistoryItem = HistoryEditor.HistoryItem;

namespace HistoryEngine
{
    // Written from their callers: the names HistoryManager's pieces use and none declares.
    public partial class HistoryManager
    {
        // A tag's history file of one day, "<NAME>_<yyyyMMdd>.HF" in the project's History folder: the name
        // the writers (BuildHistoryEntry, WriteHistoryItemOnDisk) and the reader (ReadHistoryFromFile) use.
        private string getHistoryFullPath(string tagName, DateTime date) => getLogFileName(tagName, date);

        private string getHistFileName(string tagName, DateTime date) => getLogFileName(tagName, date);

        private string GetHistoryFileName(string tagName, DateTime date) => getLogFileName(tagName, date);

        // The key WriteHistoryWork groups a tag's samples under: the tag, '_' and the day, cut back to the tag
        // at its last '_'.
        private string GetHdTableName(string tagName, DateTime timestamp) => string.Format("{0}_{1:yyyyMMdd}", tagName, timestamp);

        // A tag name as its history table names it (GetFirstHistoricDate, WriteHistoryItemOnDatabase).
        private static string NormalizeTagName(string tagName) =>
            DatabaseManager.ValidateTableName(tagName) ? tagName : DatabaseManager.TagNameToTableName(tagName);

        /// <summary>
        /// Hands a sample that passed the dead band to the writers: queued for a pool task, as WriteDocument
        /// queues its samples, or written at once on the caller's thread.
        /// </summary>
        private void EnqueHistoryHelper(KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>> element, bool enqueue)
        {
            if (!enqueue)
            {
                SaveHistoryBuffer(element, false);
                return;
            }

            if (historyQueue.Count < maxqueue)
                historyQueue.Enqueue(element);

            if (pendingWriteCount < maxvalue)
            {
                pendingWriteCount++;
                Task.Run(ShutdownResources);
            }
        }

        private sealed partial class DelegateCache
        {
            internal static readonly DelegateCache Instance = new DelegateCache();
        }
    }

    /// <summary>
    /// The history settings TryConnect reads: the minutes between two writes of the sample buffers (the write
    /// timer's period, StartWriteFilesTimer) and how many connection tries a database gets (-1: no limit).
    /// </summary>
    public static class HistoryTable
    {
        public static double GetInternalIntervalOfSaveData => 1;

        public static int GetNumberOfTriesForReconnect => 10;
    }

    /// <summary>
    /// The ids of the events the engine subscribes for a document's tags: its save trigger (3) and its
    /// frequency tag (5), as SubscribeTriggerEvents and freqTagEvent set them.
    /// </summary>
    public enum EventReservedId
    {
        InfoModified = 3,
        TagValue = 5,
    }
}
