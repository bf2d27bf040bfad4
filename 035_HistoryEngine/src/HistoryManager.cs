/*
 * Keeps registries of history items and history documents. Items are keyed by upper-cased tag
 * name, and items with a time frequency are also added to a second map that is guarded by a
 * monitor on that map. Documents passed to LoadSaveIsEnabled have their save expression bound to
 * an engine and are tracked, so UnloadSaveTriggers can later unbind them and GetCurrentDocument
 * can find them by full name. A static active-document list is shared by all instances, and
 * UpdateActiveHistoryDocuments replaces any entry that has the same full name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigSuite;
using HistoryEditor;
using HistoryItem = HistoryEditor.HistoryItem;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Engine;
using Kernel.History;
using Kernel.Tag;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        private Dictionary<string, HistoryItem> HistoryItemsByName = new();
        private ConcurrentDictionary<HistoryDocument, List<ITag>> TagsByDocument = new();
        private ConcurrentDictionary<string, HistoryDocument?> documentsByName = new();
        private ConcurrentDictionary<string, DatabaseManager> databaseManagers = new();
        public Dictionary<string, HistoryItem> m_timedHistoryItems = new();
        private List<HistoryDocument> loadedDocuments = new();
        public const string HistoryFilesFolder = "History";
        private string BasePath = "";
        private Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> frontBuffer = new();
        private Dictionary<HistoryItem, Dictionary<string, List<HistoryEngItem>>> backBuffer = new();
        private Mutex fileLock = new();
        /// <summary>
        /// Static, so every HistoryManager instance reads and writes the same list.
        /// </summary>
        private static List<HistoryDocument> activeDocuments = new();
        private static List<DateTime> lastUpdateTimes = new();
        private static Thread? processingThread;
        private static CancellationToken cancelToken;
        private static CancellationTokenSource? cancelSource;
        private static int pendingWriteCount;
        private static int pendingTagCount;
        private static ConcurrentQueue<KeyValuePair<HistoryItem, Dictionary<string, List<HistoryEngItem>>>>
            historyQueue;
        private static ConcurrentQueue<(HistoryDocument doc, List<DataBaseItems>)> documentQueue;
        private static int itemCount;
        private Dictionary<string, Dictionary<string, List<HistoryEngItem>>> dailyCache = new();
        private Timer saveTimer;
        private int pendingWorkers;
        private bool isBackBufferActive;
        private BackgroundWorker historyWorker;
        private readonly string[] excludedNames = { "B1TUUA==", "W1czAg==" };
        public bool _isUndoRedo;
        private int ProcessedCount;
        private static HistoryManager instance;

        /// <summary>
        /// Turns slashes into the platform separator, takes the part after the last separator, and
        /// returns the text before its last underscore. For example, "History/Pump_01.dat" gives
        /// "Pump". A name with no underscore makes LastIndexOf return -1, and Substring then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string ExtractHistoryName(string fileName)
        {
            fileName = fileName.Replace("/", Path.DirectorySeparatorChar.ToString());

            int LastIndex = fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1;
            int next_ = fileName.Substring(LastIndex).LastIndexOf("_");
            return fileName.Substring(LastIndex, next_);
        }

        /// <summary>
        /// Keys are upper-cased, so names that differ only in case map to one entry. If a name is
        /// already present, the first item stays and the new one is ignored.
        /// </summary>
        public void AddHistoryItem(string sTagName, HistoryItem item)
        {
            if (string.IsNullOrEmpty(sTagName) || item == null)
                return;

            if (!HistoryItemsByName.ContainsKey(sTagName.ToUpper()))
                HistoryItemsByName.Add(sTagName.ToUpper(), item);

            // Only HistoryItemsByName is updated without a lock. The timed map is changed only
            // while its monitor is held.
            if (item.IsTimeFrequency)
            {
                Dictionary<string, HistoryItem> lockObject = m_timedHistoryItems;

                bool lockTaken = false;
                try
                {
                    // Passing lockTaken means the finally block releases the monitor only if it
                    // was actually acquired.
                    Monitor.Enter(lockObject, ref lockTaken);

                    {
                        if (!m_timedHistoryItems.ContainsKey(sTagName.ToUpper()))
                            m_timedHistoryItems.Add(sTagName.ToUpper(), item);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// Removes whatever item is stored under the name, even if it is not the item passed in.
        /// The item is used only for the null guard and the IsTimeFrequency check.
        /// </summary>
        public void RemoveHistoryItem(string sTagName, HistoryItem item)
        {
            if (string.IsNullOrEmpty(sTagName) || item == null)
                return;

            if (HistoryItemsByName.ContainsKey(sTagName.ToUpper()))
                HistoryItemsByName.Remove(sTagName.ToUpper());

            if (!item.IsTimeFrequency)
                return;

            Dictionary<string, HistoryItem> lockObject = m_timedHistoryItems;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);

                {
                    // Returning here still runs the finally block, so the monitor is released.
                    if (!m_timedHistoryItems.ContainsKey(sTagName.ToUpper()))
                        return;

                    m_timedHistoryItems.Remove(sTagName.ToUpper());
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(lockObject);
            }
        }

        public void LoadSaveIsEnabled(HistoryDocument doc, IEngine eng)
        {
            if (doc == null)
                return;

            // The expression is bound before the document is tracked. If binding throws, the
            // document is not added. Adding the same document twice stores it twice.
            doc.LoadSaveExpression(eng);
            loadedDocuments.Add(doc);
        }

        public void RemoveDocumentLis(HistoryDocument doc)
        {
            if (doc != null)
            {
                // List.Remove drops only the first matching entry, so a document added twice stays
                // tracked once.
                if (loadedDocuments != null)
                    loadedDocuments.Remove(doc);
            }
        }

        public HistoryDocument GetCurrentDocument(string docName)
        {
            if (string.IsNullOrEmpty(docName))
            {
                return null;
            }

            // Uses exact, case-sensitive string equality on FullName and returns null when nothing
            // matches.
            return loadedDocuments?.FirstOrDefault(X => X.FullName == docName);
        }

        public void UnloadSaveTriggers(IEngine eng)
        {
            // The save expressions are unbound, but the documents stay in loadedDocuments.
            foreach (HistoryDocument doc in loadedDocuments)
                doc.UnloadSaveExpression(eng);
        }

        public void UpdateActiveHistoryDocuments(HistoryDocument doc)
        {
            if (doc == null || activeDocuments == null)
                return;

            List<HistoryDocument> lockObject = activeDocuments;

            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockObject, ref lockTaken);

                {
                    // The older entry with the same full name is removed before the new one is
                    // appended, so the newest document always ends up last.
                    HistoryDocument? prevDoc =
                        activeDocuments.FirstOrDefault(X => X.FullName == doc.FullName);
                    if (prevDoc != null)
                        activeDocuments.Remove(prevDoc);

                    activeDocuments.Add(doc);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(lockObject);
            }
        }
    }
}
