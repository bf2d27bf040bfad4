/*
 * Runs the engine's lifetime on its own thread: it applies the project's date and time formats to
 * the thread culture, marks the engine as running, and calls Starting. It then starts a worker
 * thread on EngineLoop.Run and blocks until _signal is raised, then cancels and joins that worker
 * when _thread is set, and finally calls Stopping. The nested classes hold captured state for
 * selectors, filters and cleanup callbacks, each reached through one small instance method.
 */
using Kernel.Engine;
using Kernel.DataBaseHelper;
using System;
using System.Linq;
using System.Threading;
using Kernel.History;
using System.Globalization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using HistoryEditor;
using GrpcService;

namespace HistoryEngine
{
    public partial class HistoryEngine : AbstractEngine
    {
        protected override void ThreadFunc(object param)
        {
            EngineLoop oLoop = new EngineLoop();
            oLoop.engine = this;

            // The culture is changed only when both this culture and the current project setting
            // exist; otherwise the thread keeps its existing culture.
            CultureInfo oCulture = InternationalizationHelper.GetCulture();

            if (oCulture != null && ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                // An empty or null setting leaves the culture's own pattern in place, so each of
                // the three formats is overridden independently.
                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat))
                {
                    oCulture.DateTimeFormat.ShortDatePattern = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat;
                }

                if (!string.IsNullOrEmpty(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator))
                {
                    oCulture.DateTimeFormat.DateSeparator = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateSeparator;
                }

                if (!string.IsNullOrEmpty(ProjectSettingsHandler.TimeFormat))
                {
                    oCulture.DateTimeFormat.LongTimePattern = ProjectSettingsHandler.TimeFormat;
                }

                // Both the UI culture and the formatting culture are set, and only for this
                // thread.
                Thread.CurrentThread.CurrentUICulture = oCulture;
                Thread.CurrentThread.CurrentCulture = oCulture;
            }

            // Both flags are set before Starting runs, so Starting already sees the engine as
            // running and starting.
            m_bIsRunning = true;

            m_bIsStarting = true;

            Starting();

            _started = true;

            // A fresh token source is attached before the worker starts, so Run has a valid source
            // from its first moment and Cancel below reaches the same instance.
            oLoop.cancellationSource = new CancellationTokenSource();
            workerThread = new Thread(new ThreadStart(oLoop.Run));
            workerThread.Start();

            // Blocks here for the whole active life of the engine, until _signal is set.
            _signal.WaitOne();

            // When _thread is null, the loop is neither cancelled nor joined, and Stopping runs
            // without waiting for the worker.
            if (_thread != null)
            {
                oLoop.cancellationSource.Cancel();
                workerThread.Join();
            }

            Stopping();
        }

        private void RunRedundancyMerge()
        {
            historyManager.ProcessHistoryRedundancyFileMerge();
        }

        /// <summary>
        /// Only the two instance methods have bodies; the static delegate fields are declared but
        /// never assigned here.
        /// </summary>
        [Serializable]
        private sealed class DateKeySelectors
        {
            public static readonly DateKeySelectors Instance = new DateKeySelectors();
            public static Func<HistoryEngItem, long> TimestampSelector;
            public static Func<HistoryEngItem, DateTime> TimeFormattedSelector;

            internal long GetTimestamp(HistoryEngItem item)
            {
                return item.Timestamp;
            }

            internal DateTime GetTimeFormatted(HistoryEngItem oItem)
            {
                return oItem.TimeFormatted;
            }
        }

        private sealed class TagFilter
        {
            public string tagName;

            internal bool Matches(Kernel.History.HistoryItem i)
            {
                return i.TagName == tagName;
            }
        }

        private sealed class TagNameFilter
        {
            public string tagName;

            internal bool Matches(Kernel.History.HistoryItem i)
            {
                return i.TagName == tagName;
            }
        }

        /// <summary>
        /// Half-open range compared in ticks: an item whose Timestamp equals rangeStart.Ticks
        /// matches, and one equal to rangeEnd.Ticks does not.
        /// </summary>
        private sealed class TimestampRangeFilter
        {
            public DateTime rangeStart;
            public DateTime rangeEnd;

            internal bool IsWithinRange(HistoryEngItem item)
            {
                return item.Timestamp >= rangeStart.Ticks && item.Timestamp < rangeEnd.Ticks;
            }
        }

        private sealed class DateOffset
        {
            public DateTime baseDate;

            internal DateTime AddDays(int d)
            {
                return baseDate.AddDays(d);
            }
        }

        /// <summary>
        /// Both bounds are exclusive, so an item at exactly rangeStart or rangeEnd fails; the
        /// predicate field is not read by IsInTimeRange.
        /// </summary>
        private sealed class TimeRangeFilter
        {
            public DateTime rangeStart;
            public DateTime rangeEnd;
            public Func<HistoryEngItem, bool> predicate;

            internal bool IsInTimeRange(HistoryEngItem dataItem)
            {
                return dataItem.TimeFormatted > rangeStart && dataItem.TimeFormatted < rangeEnd;
            }
        }

        /// <summary>
        /// Forwards each call to the owner's tagRemover; only AddFile passes databaseId.
        /// </summary>
        private sealed class CleanupContext
        {
            public HistoryEngine owner;
            public int databaseId;

            internal void RemoveTable(string table)
            {
                owner.tagRemover.RemoveDatabaseItem(table);
            }

            internal void RemoveFile(string file)
            {
                owner.tagRemover.RemoveProprietaryFile(file);
            }

            internal void AddFile(string file)
            {
                owner.tagRemover.AddProprietaryFile(file, databaseId);
            }
        }

        /// <summary>
        /// Adds a table through the shared context's owner and databaseId, passing its own
        /// databaseManager and null as the last argument.
        /// </summary>
        private sealed class CleanupState
        {
            public DatabaseManager databaseManager;
            public CleanupContext operations;

            internal void AddTable(string table)
            {
                operations.owner.tagRemover.AddDatabaseItem(table, operations.databaseId, databaseManager, null);
            }
        }

        /// <summary>
        /// Documents match on exact, case-sensitive FullName equality.
        /// </summary>
        private sealed class DocumentMatcher
        {
            public HistoryDocument document;

            internal bool IsSameDocument(HistoryDocument d)
            {
                return d.FullName == document.FullName;
            }
        }

        private sealed class DocumentFullNameMatcher
        {
            public HistoryDocument document;

            internal bool IsSameDocument(HistoryDocument d)
            {
                return d.FullName == document.FullName;
            }
        }

        private sealed class HistoryItemMatcher
        {
            public HistoryEditor.HistoryItem item;

            /// <summary>
            /// Compares the tag names case-insensitively by upper-casing both sides; it throws if
            /// either name is null.
            /// </summary>
            internal bool MatchesTag(string t)
            {
                return t.ToUpper() == item.TagName.ToUpper();
            }
        }

        private sealed partial class EngineLoop
        {
            /// <summary>
            /// ThreadFunc assigns both fields before the worker thread runs Run.
            /// </summary>
            public HistoryEngine engine;
            public CancellationTokenSource cancellationSource;
        }
    }
}
