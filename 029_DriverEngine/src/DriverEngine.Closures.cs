/*
 * Small nested classes each hold values set by their creator and expose one method, so that engine
 * work can be started on a thread or task, or a lookup can test entries, with those values already
 * bound. The job classes pass their stored fields straight to DriverEngine methods. The matcher
 * classes compare one stored field against each candidate. AutoReadUpdater polls the engine's
 * auto-read items for its document once a second until that document leaves the engine's table.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DriverEditor;
using DriverEditor.Objects;
using DriverEditor.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        private sealed partial class DriverConnectJob
        {
            internal void Run()
            {
                engine.ConnectDriverSync(document, useSecure, retryOnFail);
            }
        }

        private sealed class AutoReadSelection
        {
            public Tuple<string, List<string>> nameFilter;

            /// <summary>
            /// Compares the upper-cased forms, so a property named "Speed" matches a filter of
            /// "SPEED". A property with no name never matches. Only Item1 of the filter is read.
            /// </summary>
            internal bool MatchesName(DriverDocumentProperty p)
            {
                if (p.Name == null) return false;
                return p.Name.ToUpper() == nameFilter.Item1.ToUpper();
            }
        }

        private sealed class ItemState
        {
            public ITag tag;

            /// <summary>
            /// Matches by reference identity, so a distinct tag object with equal contents does not
            /// count.
            /// </summary>
            internal bool IsTagged(AutoReadOnlyOnScreenItem item)
            {
                return ReferenceEquals(item.Tag, tag);
            }
        }

        private sealed class AutoReadUpdater
        {
            public DriverEngine engine;
            public DriverDocument document;

            /// <summary>
            /// Runs until the engine's table is null or no longer holds this document. When clients
            /// subscribe to an item's tag, CanRead flips from false to true and UpdateAutoRead is
            /// called once. Later passes skip that item until the subscriptions end and the flag
            /// flips back.
            /// </summary>
            internal void UpdateAutoReadItems()
            {
                while (true)
                {
                    if (engine.AutoReadItemsByDocument == null) return;
                    if (!engine.AutoReadItemsByDocument.TryGetValue(document, out var items)) return;
                    foreach (var item in items)
                    {
                        // Items not yet bound to a tag are skipped on this pass.
                        if (item.Tag is null) continue;
                        var canRead = item.Tag.Value.HasEventsSubscribedByClients();
                        if (canRead == item.CanRead) continue;
                        item.CanRead = canRead;
                        engine.UpdateAutoRead(document, item);
                    }
                    // Pauses one second between passes, so a subscription change is picked up
                    // within about a second.
                    Thread.Sleep(1000);
                }
            }
        }

        private sealed class ReadJob
        {
            public DriverEngine engine;
            public DriverDocument document;

            internal void Run()
            {
                engine.ReadThread(document);
            }
        }

        private sealed class DriverKeyMatcher
        {
            public string driverKey;

            internal bool MatchesDriverKey(KeyValuePair<DriverDocument, List<object>> entry)
            {
                // string.Equals here is ordinal and case-sensitive, unlike the name match above.
                return entry.Key.GetDriverKey().Equals(driverKey);
            }
        }

        private sealed class WriteJob
        {
            public DriverEngine engine;
            public DriverDocument document;
            public List<object> values;
            public string target;

            internal void Run()
            {
                engine.WriteThread(document, values, target);
            }
        }

        private sealed class AsyncConnectJob
        {
            public bool useSecure;
            public ITag tag;
            public object payload;
            public DriverEngine engine;
            public object item;

            /// <summary>
            /// When the engine still has queued work for item, no read starts and an already
            /// completed task is returned.
            /// </summary>
            internal Task RunAsync()
            {
                // The final argument is always true for this job. Under the tag's lock, which a change
                // holds until its write is queued, a write asked for since the read finished keeps the
                // tag's value (Driver_ReadFinishEvent); ReadTagAsync completes inside it.
                lock (tag.Value)
                    return engine.IsQueueEmpty(item) ? engine.ReadTagAsync(tag, payload, engine.engineInfo, useSecure, true) : Task.CompletedTask;
            }
        }

        private sealed class EngineContext
        {
            public DriverEngine engine;
            public bool isActive;
        }

        private sealed class ContextHolder
        {
            public object payload;
            public EngineContext context;
        }
    }
}
