/*
 * Connects OPC UA driver wrappers to the engine's registered documents and tags. Documents are
 * stored under an uppercased compiled name, and drivers are matched to them by normalized
 * dictionary names. Each document's device, read and write status tags are added to or removed
 * from a driver. Registering a document also subscribes matching engine tags and adds them to the
 * shared tags list. Tag events are routed here, and string values are written through a driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using LibUA;
using OPCUAClientEditor;

namespace OPCUAClientEngine
{
    public partial class OPCUAClientEngine : AbstractEngine
    {
        #region Interface

        /// <summary>
        /// Built on the first read and cached in listenerRule, using EngineName and the Butano
        /// server type.
        /// </summary>
        public override IListenerRule ListenerRule
        {
            get
            {
                if (listenerRule == null)
                    listenerRule = new CommListenerRule(EngineName, ServerType.Butano.ToString());
                return listenerRule;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// True when any dictionary name reported by the driver maps to a registered document that
        /// evaluates as enabled; a null driver or null name list gives false.
        /// </summary>
        private bool HasMatchingDocument(SVClientUaWrapper driver)
        {
            if (driver == null) 
                return false;

            IList<string> dictionaries;

            dictionaries = driver.GetDocName();
            if (dictionaries == null) 
                return false;

            foreach (var item in dictionaries)
            {
                // Spaces, backslashes, slashes and hyphens become underscores, then the name is
                // uppercased to match the keys RegisterDocument stores, e.g. "My Doc/A-1" becomes
                // "MY_DOC_A_1".
                var corrected_item = (item.Replace(" ", "_").Replace("\\", "_").Replace("/", "_").Replace("-", "_")).ToUpper();

                if (documents.TryGetValue(corrected_item, out var document) && document.EvaluateEnable())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// enableState true adds the document's status tags to the driver and false removes them.
        /// Device tags use slot 0 and the channel read tag uses slot 1. The document must be
        /// non-null, because its channel name is read before any check.
        /// </summary>
        private void UpdateStatusTags(SVClientUaWrapper driver, OPCUADocument document, bool enableState)
        {
            var channelName = document.GetChannelName(false);

            if (driver == null)
                return;
            if (driverStatuses == null) 
                return;

            if (!driverStatuses.TryGetValue(channelName, out var driverStatus))
                return;

            // get or set device status
            var deviceStatusTags = driverStatus.Status.ToList();
            foreach (var tag in deviceStatusTags)
            {
                if (enableState)
                    driver.AddStatusTag(tag, 0, document);
                else
                    driver.RemoveStatusTag(tag, 0, document);
            }

            // get or set channel status read
            if (driverStatus.StatusReadDic != null && driverStatus.StatusReadDic.TryGetValue(document, out var channelStatusRead))
            {
                if (enableState)
                    driver.AddStatusTag(channelStatusRead, 1, document);
                else
                    driver.RemoveStatusTag(channelStatusRead, 1, document);
            }

            // Without a write dictionary, only the device and read steps apply.
            if (driverStatus.StatusWriteDic == null)
                return;

            // get or set channel status write
            if (driverStatus.StatusWriteDic.TryGetValue(document, out var channelStatusWrtie))
            {
                if (enableState)
                    driver.AddStatusTag(channelStatusWrtie, 2, document);
                else
                    driver.RemoveStatusTag(channelStatusWrtie, 1, document);
            }
        }

        /// <summary>
        /// Tag events that are not engine events go to OnEvent and are reported as handled. Engine
        /// tag events and non-tag events fall through to the base class.
        /// </summary>
        public override bool SetEvent(IEvent ev)
        {
            if (!(ev is ITagEvent tagEvent)) 
                return base.SetEvent(ev);

            if (tagEvent.TagEventType != TagEventType.EngineEvent) 
            {
                OnEvent(ev);
                return true;
            }

            return base.SetEvent(ev);
        }

        /// <summary>
        /// A null item is ignored, and a null driver skips the write; otherwise the item's name,
        /// tag, current index and value are passed on.
        /// </summary>
        private void WriteItem(SVClientUaWrapper driver, OPCUAItem item, string value)
        {
            if (item == null) 
                return;

            driver?.Write(item.ItemName, item.Tag, item.CurrentIndex, value);
        }

        /// <summary>
        /// The uppercased key is added only once, so a later document that compiles to the same key
        /// leaves the first one in place. The lock is taken on the documents instance read into
        /// copy.
        /// </summary>
        private void RegisterDocument(OPCUADocument document)
        {
            if (document == null) 
                return;

            var key = Paths.ReturnCompiledGroupName(document.FullName, document.Editor.DocDirectory);

            var copy = documents;
            lock (copy)
            {
                if (!copy.ContainsKey(key.ToUpper()))
                    copy.Add(key.ToUpper(), document);
            }
            // The engine's tags are scanned, and only ITag items whose compiled group equals key
            // are considered. Key is compared here as computed, not uppercased. Tags whose
            // SubscribeItem fails are not added to tags.
            var tgs = TagManager.RetrieveEngineTags(ListenerRule);

            foreach (var item in tgs)
            {
                if (!(item is ITag tag)) 
                    continue;

                if (tag.CommUri.Server != ServerType.Butano.ToString()) 
                    return;

                var db_str = Paths.ReturnCompiledGroupName(tag.CommUri.Group, WatchedDirectory);

                if (key != db_str) 
                    continue;

                if (!SubscribeItem(tag, tag.CommUri))
                    continue;

                var copyTags = tags;
                lock (copyTags)
                {
                    copyTags.Add(tag);
                }
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Same relative folder on every platform, with backslashes turned into forward slashes on
        /// Linux.
        /// </summary>
        protected override string WatchedDirectory
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    return @"Driver\OPC UA Client".Replace("\\", "/");
                }
                else
                {
                    return @"Driver\OPC UA Client";
                }
            }
        }

        /// <summary>
        /// Also passed to CommListenerRule when ListenerRule builds it.
        /// </summary>
        public override string EngineName => "OPC UA Client";

        protected override bool EnableReloadOnTagChange => false;

        public override bool ListensTagManagerChanges => true;

        #endregion
    }
}
