/*
 * Nested helper classes of HistoryManager hold captured state for predicates and background work.
 * Matchers compare documents by full name or by name, and compare items or tags by tag name
 * ignoring case. A background worker locks the shared active document list about every 100 ms and
 * passes each index to a save job. The job writes a document once its due time in lastUpdateTimes
 * has passed, then moves that time forward by the item's frequency in seconds, logging a warning
 * when intervals were skipped. A connector looks up a database manager by name and tries to
 * connect with a timeout.
 */
using Editors;
using GrpcService;
using HistoryEditor;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using System;
using ConfigSuite;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace HistoryEngine
{
    public partial class HistoryManager
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Matches regardless of case, so "Pump1_Value" and "PUMP1_QUALITY" both count as data
            /// tags.
            /// </summary>
            internal bool IsDataTag(string c)
            {
                string lowered = c.ToLower();
                return lowered.EndsWith("_value") || lowered.EndsWith("_quality");
            }

            /// <summary>
            /// The file sits in HistoryFilesFolder under the project path and is named by the
            /// uppercased tag, so "tank" becomes "TANK.HF".
            /// </summary>
            internal string GetHistoryFilePath(string tagName)
            {
                string folder = Paths.AppendProjectPath(HistoryFilesFolder);
                string fileName = tagName.ToUpper() + ".HF";
                return Path.Combine(folder, fileName);
            }
        }

        /// <summary>
        /// Predicate matching documents whose FullName equals the captured path exactly.
        /// </summary>
        private sealed class DocumentPathMatcher
        {
            public string documentPath;

            internal bool MatchesPath(HistoryDocument d)
            {
                return d.FullName == documentPath;
            }
        }

        /// <summary>
        /// Matches on Name only, so documents with the same name in different locations all match.
        /// </summary>
        private sealed class DocumentNameMatcher
        {
            public HistoryDocument targetDocument;

            internal bool MatchesName(HistoryDocument d)
            {
                return d.Name == targetDocument.Name;
            }
        }

        private sealed class BackgroundSaveWorker
        {
            public HistoryManager owner;
            public Kernel.Engine.IEngine engine;

            /// <summary>
            /// Runs until cancelled, on a fixed 100 ms schedule measured from the first run rather
            /// than from the end of each pass.
            /// </summary>
            internal void RunSaveLoop()
            {
                DateTime nextRun = DateTime.Now;
                while (true)
                {
                    List<HistoryDocument> documents = HistoryManager.activeDocuments;
                    bool lockTaken = false;
                    try
                    {
                        // The lock is held for the whole pass so the list cannot change while
                        // indexes into it, and into lastUpdateTimes, are in use.
                        Monitor.Enter(documents, ref lockTaken);
                        DocumentSaveJob job = new DocumentSaveJob();
                        job.worker = this;
                        // One start time is shared by every document in a pass, so all due checks
                        // compare against the same instant.
                        job.startTime = DateTime.Now;
                        Action<int> saveAt = job.SaveDocumentAt;
                        // Above 2000 items the documents are saved in parallel; otherwise they are
                        // saved one by one on this thread.
                        if (HistoryManager.itemCount > 2000)
                        {
                            Parallel.For(0, HistoryManager.activeDocuments.Count, saveAt);
                        }
                        else
                        {
                            for (int index = 0; index < HistoryManager.activeDocuments.Count; index++)
                            {
                                saveAt(index);
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(documents);
                        }
                    }

                    // Adding to the previous scheduled time, not to now, keeps slow passes from
                    // adding drift.
                    nextRun += TimeSpan.FromMilliseconds(100d);
                    DateTime now = DateTime.Now;
                    TimeSpan remaining = nextRun - now;
                    int waitMilliseconds = (int)remaining.TotalMilliseconds;
                    if (HistoryManager.cancelToken.IsCancellationRequested)
                    {
                        return;
                    }

                    if (waitMilliseconds > 0)
                    {
                        // WaitOne returns true when cancellation is signalled, ending the loop
                        // early.
                        if (HistoryManager.cancelToken.WaitHandle.WaitOne(waitMilliseconds))
                        {
                            return;
                        }
                    }
                    else
                    {
                        // A late pass drops missed slots instead of running them back to back.
                        // With nextRun at 100 and now at 250, this steps to 300, then back to 200,
                        // so the next pass targets 300.
                        while (nextRun < now)
                        {
                            nextRun += TimeSpan.FromMilliseconds(100d);
                        }
                        nextRun -= TimeSpan.FromMilliseconds(100d);
                    }
                }
            }
        }

        private sealed class DocumentSaveJob
        {
            public DateTime startTime;
            public BackgroundSaveWorker worker;

            internal void SaveDocumentAt(int i)
            {
                HistoryDocument document = HistoryManager.activeDocuments[i];
                if (document.DefaultItem == null)
                {
                    return;
                }

                // TimeFrequency is read as whole seconds; a value that does not parse means the
                // document is never saved here.
                if (!int.TryParse(document.DefaultItem.TimeFrequency, out int frequency))
                {
                    return;
                }

                DateTime nextSave = HistoryManager.lastUpdateTimes[i];
                // The document is not yet due at this pass's start time.
                if (startTime < nextSave)
                {
                    return;
                }

                if (!document.EvaluateSaveTrigger())
                {
                    return;
                }

                // DefaultItem is checked again after the trigger is evaluated and before writing.
                if (document.DefaultItem == null)
                {
                    return;
                }

                worker.owner.WriteDocument(document, worker.engine);
                // The next due time advances from the previous due time, not from the write time.
                nextSave += TimeSpan.FromSeconds(frequency);

                bool skipped = false;
                // Requiring frequency above zero stops this loop from running forever. Example:
                // due 10:00:00, frequency 5 s, start 10:00:12 gives 10:00:05, then 10:00:10
                // (skipped), then 10:00:15, and a warning is logged.
                while (frequency > 0 && nextSave < startTime)
                {
                    nextSave += TimeSpan.FromSeconds(frequency);
                    skipped = true;
                }

                if (skipped)
                {
                    string message = string.Format(ConfigSuite.Internationalization.StringTable.HistoryManager_OverloadSkip, document.Name);
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.History, message);
                }

                HistoryManager.lastUpdateTimes[i] = nextSave;
            }
        }

        private sealed class TagItemMatcher
        {
            public string expectedTagName;

            /// <summary>
            /// Items with a null or empty tag never match; other tags match by ordinal comparison
            /// ignoring case.
            /// </summary>
            internal bool MatchesTag(HistoryItem item)
            {
                if (string.IsNullOrEmpty(item.TagName))
                {
                    return false;
                }
                return string.Equals(item.TagName, expectedTagName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class TagNameMatcher
        {
            public string expectedTagName;

            internal bool MatchesTagName(HistoryItem item)
            {
                if (string.IsNullOrEmpty(item.TagName))
                {
                    return false;
                }
                return string.Equals(item.TagName, expectedTagName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private sealed class DatabaseConnector
        {
            public string databaseName;
            public HistoryManager owner;
            public int timeoutSeconds;

            /// <summary>
            /// Does nothing when no database name is set or no manager is found for it.
            /// </summary>
            internal void TryConnectDatabase()
            {
                if (string.IsNullOrEmpty(databaseName))
                {
                    return;
                }

                DatabaseManager manager = owner.GetDatabaseManager(databaseName);
                if (manager == null)
                {
                    return;
                }

                manager.TryConnect(timeoutSeconds);
            }
        }

        private sealed class DocumentMatcher
        {
            public HistoryDocument referenceDocument;
            public HistoryDocument lastDocument;

            internal bool MatchesFullName(HistoryDocument keyDoc)
            {
                return keyDoc.FullName == referenceDocument.FullName;
            }

            /// <summary>
            /// Compares by reference, so another document with the same name does not match.
            /// </summary>
            internal bool ValueIsLastDocument(KeyValuePair<string, HistoryDocument> i)
            {
                return ReferenceEquals(i.Value, lastDocument);
            }
        }

        private sealed class TagEqualityChecker
        {
            public string expectedTag;

            /// <summary>
            /// Both sides are lowercased before comparing, giving a match that ignores case.
            /// </summary>
            internal bool EqualsIgnoreCase(string tag)
            {
                return tag.ToLower() == expectedTag.ToLower();
            }
        }

        private sealed partial class KeyBuilder
        {
            public string Suffix;
            private static KeyBuilder Instance;
        }
    }

}
