/*
 * Drives periodic reads of driver documents and keeps the engine's lookup caches. ScheduleRefresh
 * checks the document's read properties, auto-read setting, refresh flags and interval. If refresh
 * applies, it creates or replaces a System.Threading.Timer stored in refreshTimers under the
 * document's FullName. Each tick runs OnRefreshTimer, which hands the document to Read.
 * StopRefresh disposes and forgets that timer. InitializeCaches resets the shared dictionaries
 * that FindOwnerKey and TryAddDocument search or fill.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Looks for driverComm in tagsByItem first, then in itemTagManagers. A match in tagsByItem
        /// wins. Returns null when driverComm is null or nothing matches.
        /// </summary>
        private object FindOwnerKey(ITagComm driverComm, DriverDocument driver)
        {
            if (driverComm == null)
            {
                return null;
            }

            foreach (var item in tagsByItem)
            {
                if (item.Value.Contains<ITagComm>(driverComm))
                {
                    return item.Key;
                }
            }

            foreach (var item in itemTagManagers)
            {
                foreach (var _item in item.Value)
                {
                    if (driverComm.Equals(_item))
                    {
                        return item.Key;
                    }
                }
            }

            return null;
        }

        private void ScheduleRefresh(DriverDocument document)
        {
            // A configuration item whose Show is false stops scheduling. A null item lets the
            // remaining checks decide.
            ConfigurationItem item = JsonHelper.GetReadProperties(document.FullName);
            if (item != null)
            {
                if (!item.Show)
                {
                    return;
                }
            }

            if (IsAutoReadEnabled(document))
            {
                return;
            }

            if (!document.IsRefreshTimeRead)
            {
                return;
            }

            if (document.RefreshTime <= 0)
            {
                return;
            }

            // The delay and RefreshTime become the timer's due time and period in milliseconds.
            // For example, FirstReadDelay 500 and RefreshTime 1000 give a first read at 500 ms,
            // then one every 1000 ms. Unless both delay flags are set, the first read fires at
            // once.
            var delay = 0;
            if (document.IsFirstReadDelayEnabled && document.IsFirstReadDelayed)
            {
                delay = document.FirstReadDelay;
            }

            Timer timer;
            // A document without a timer gets one only when enabled. A disabled one stays untimed.
            if (!refreshTimers.ContainsKey(document.FullName))
            {
                if (document.IsEnable)
                {
                    timer = new Timer(OnRefreshTimer, document, delay, document.RefreshTime);
                    refreshTimers.Add(document.FullName, timer);
                }

                return;
            }

            timer = refreshTimers[document.FullName];
            if (document.IsEnable)
            {
                if (timer != null)
                {
                    // The old timer is disposed before its replacement is stored, so two timers do
                    // not keep firing reads for the same document.
                    timer.Dispose();
                }

                timer = new Timer(OnRefreshTimer, document, delay, document.RefreshTime);
                refreshTimers[document.FullName] = timer;
                return;
            }

            if (timer != null)
            {
                timer.Dispose();
            }
        }

        private void StopRefresh(DriverDocument document)
        {
            // A document with no timer is ignored. Otherwise the timer is disposed first so it
            // stops scheduling callbacks, and then its entry is removed.
            switch (refreshTimers.ContainsKey(document.FullName))
            {
                case false:
                    break;
                case true:
                    refreshTimers[document.FullName].Dispose();
                    refreshTimers.Remove(document.FullName);
                    break;
            }
        }

        private void InitializeCaches()
        {
            // Every call discards all cached entries by assigning fresh empty collections.
            // Failures are logged at critical severity instead of thrown.
            try
            {
                DocumentTypeStrings = new Dictionary<DriverDocument, List<Kernel.Tag.ITypeString>>();
                documentTagManagers = new Dictionary<DriverDocument, List<TagManager>>();
                externDlls = new Dictionary<string, DriverExternDll>();
                tagsByItem = new Dictionary<object, List<ITag>>();
                itemTagManagers = new Dictionary<object, List<TagManager>>();
                objectNames = new Dictionary<object, string>();
                lastWriteTimes = new Dictionary<object, DateTime>();
                lastReadTimes = new Dictionary<object, DateTime>();
                previousTagValues = new Dictionary<ITag, double>();
                tagOffsets = new Dictionary<Kernel.Tag.ITag, double>();
                blockedKeys = new List<string>();
                LoadedDriverKeys = new List<string>();
                driverStatuses = new Dictionary<string, DriverStatus>();
                driverStructures = new Dictionary<string, DriverStructure>();
                readPropertyMap = new Dictionary<string, string>();
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.critical, RuntimeSource.EngineCore, ex.Message, ex);
            }
        }

        private void OnRefreshTimer(object driver)
        {
            if (!isClosing)
            {
                return;
            }

            // The state object is the document passed when ScheduleRefresh built the timer. Ticks
            // run on thread-pool threads.
            DriverDocument document = driver as DriverDocument;
            if (document != null)
            {
                Read(document, true, false);
            }
        }

        private object AsObject(DriverDocument document)
        {
            // Returns the same document instance typed as object.
            return document;
        }

        private bool TryAddDocument(string key, DriverDocument document)
        {
            // A null or empty key or a null document is rejected with false before documentsByName
            // is created.
            if (string.IsNullOrEmpty(key) || document == null)
            {
                return false;
            }

            if (documentsByName == null)
            {
                documentsByName = new Dictionary<string, List<DriverDocument>>();
            }

            List<DriverDocument> value;
            if (!documentsByName.TryGetValue(key, out value))
            {
                value = new List<DriverDocument>();
                documentsByName.Add(key, value);
            }

            // The same document added twice under one key is kept once.
            if (!value.Contains(document))
            {
                value.Add(document);
            }

            // The result tells whether any document under this key satisfies
            // DelegateCache.Instance.MatchesDocument, not whether this call added the document.
            return value.FirstOrDefault(DelegateCache.Instance.MatchesDocument) != null;
        }
    }
}
