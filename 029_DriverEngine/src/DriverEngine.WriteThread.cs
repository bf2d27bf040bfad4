/*
 * Sends runtime tag values to an externally loaded driver DLL, reached by reflection through a
 * connection point looked up by the document's driver key. WriteThread queues the calling thread's
 * id against each item and checks the driver's connection state. It builds a values list per item,
 * either from plain tags or from structure tag managers, and waits for its queue turn before
 * passing all items to the DLL's Write method in one call. For a single structure member write,
 * properties on the item are changed for the call and put back afterwards.
 * CombineWriteStructuresName, FormatNestedList and CollectTagValues help with addresses, logging
 * and nested values, and EnqueueThread/DequeueThread keep the per-item thread queues in
 * F33NHVYERES.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Reflection;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using Kernel;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Writes the current values of the tags behind each item in one driver call. When
        /// singleTagName is non-empty, structure items are written for that one member only. Errors
        /// are caught here and logged, not thrown, and the finally block always removes this
        /// thread's id from every item's queue.
        /// </summary>
        public void WriteThread(DriverDocument doc, List<object> items, string singleTagName)
        {
            // The managed thread id is the key this call uses in the per-item queues, so enqueue,
            // the wait and dequeue must all run on this same thread.
            var tid = Thread.CurrentThread.ManagedThreadId;
            try
            {
                // A document that is finishing, or an active filter, drops the write.
                if (doc == null || doc.IsFinishing || isFilterActive) return;

                // Thread ids are queued (Write queued them already) before any return path below.
                // Ids still queued when the method leaves, by any path, are removed at the end.
                foreach (var item in items) EnqueueThread(tid, item);

                // Only drivers registered in externDlls are handled; any other key falls through
                // and the method does nothing beyond queue cleanup.
                string key = doc.GetDriverKey();
                if (externDlls != null && externDlls.ContainsKey(key))
                {
                    var connectionPoint = externDlls[key];
                    if (connectionPoint.RuntimeInstance == null || items == null) return;

                    // IsConnected is an optional cached method; when it is null the connection
                    // check is skipped and the write goes ahead.
                    var dllConnectMethod = connectionPoint.IsConnected;
                    if (dllConnectMethod != null)
                    {
                        var connected = dllConnectMethod.Invoke(connectionPoint.RuntimeInstance, null);

                        // The result is compared as text, so a bool false or a string "false" in
                        // any case both count as disconnected; null or any other value lets the
                        // write continue.
                        if (connected != null && connected.ToString().ToUpper() == "FALSE")
                        {
                            foreach (var item in items)
                            {
                                if (tagsByItem.TryGetValue(item, out var value))
                                    foreach (var tag in value) SetToDisconectedValue(tag, 0);
                                else if (itemTagManagers.TryGetValue(item, out var manager))
                                    foreach (var tag in manager) foreach (var t in tag.FlatTags) SetToDisconectedValue(t, 0);
                            }

                            // Log messages are written only for supported documents. A batch of
                            // several items gets one document-level message, while a single item
                            // gets one message per tag or tag manager, so the operator can see
                            // which member failed.
                            if (IsDocumentDriverSupported(doc))
                                if (items.Count > 1)
                                    RuntimeLogger.Log(MessageSeverity.Critical, RuntimeSource.DriverEnfine, string.Format("Document: '{0}' write error - Not Connected", doc.Name));
                                else
                                {
                                    // Both lookups run here, unlike the else-if above, so an item
                                    // found in both maps logs for both.
                                    if (tagsByItem.TryGetValue(items[0], out var value))
                                        foreach (var tag in value)
                                        {
                                            // For a name like "Group/Tag" the part after the first
                                            // slash is used ("Tag"); "A/B/C" gives "B". Names
                                            // without a slash fall back to the atomic name.
                                            var itemName = tag.Name.ValueString.Contains("/") ? tag.Name.ValueString.Split('/')[1] : tag.AtomicName;
                                            RuntimeLogger.Log(MessageSeverity.Critical, RuntimeSource.DriverEnfine, string.Format("Document: '{0}' | Item: '{1}' write error - Not Connected", doc.Name, itemName));
                                        }
                                    if (itemTagManagers.TryGetValue(items[0], out var manager))
                                        foreach (var tag in manager)
                                        {
                                            var itemName = Paths.GetParcialPath(tag.Name);
                                            RuntimeLogger.Log(MessageSeverity.Critical, RuntimeSource.DriverEnfine, string.Format("Document: '{0}' | Item: '{1}' write error - Not Connected", doc.Name, itemName));
                                        }
                                }

                            // Disconnected writes stop here without calling the DLL; the outer
                            // finally still dequeues the thread ids.
                            return;
                        }
                    }

                    // The Write method is found by name once and cached on the connection point,
                    // so later calls skip the reflection lookup.
                    var dllMethod = connectionPoint.WriteMethod;
                    if (dllMethod == null)
                    {
                        dllMethod = connectionPoint.RuntimeInstance.GetType().GetMethod("Write");
                        connectionPoint.WriteMethod = dllMethod;
                    }

                    // Locking the connection point means only one write at a time reaches a given
                    // DLL, and the cached reflection members are set under the same lock.
                    if (dllMethod != null)
                        lock (connectionPoint)
                        {
                            // The collection passed to the DLL is created from the type of Write's
                            // second parameter, so it matches the DLL's own signature whatever
                            // list type it declares.
                            var driverValueCollectionArray = (IList)Activator.CreateInstance(dllMethod.GetParameters()[1].ParameterType);

                            // Holds, for each item changed in the single-tag path, the property
                            // names and original values that the finally block below puts back
                            // after the DLL call.
                            Dictionary<object, (
                                (string propertyName, object orgValue) address,
                                (string propertyName, object orgValue) structName,
                                (string propertyName, object orgValue) tagLength
                                )> mateNamesported = null;

                            // The Values property is cached on the connection point the same way
                            // as the Write method, using the first item's type.
                            var dllValueArrayProperty = connectionPoint.ValuesProperty;
                            foreach (var item in items)
                            {
                                // valueIsArray is overwritten for each tag, so the group of the
                                // last tag read decides whether this item's values are logged.
                                var valueIsArray = false;
                                var keyValue = new Dictionary<string, object>();
                                if (tagsByItem.TryGetValue(item, out var tags))
                                {
                                    foreach (ITag tag in tags)
                                    {
                                        // Each plain tag value goes through an optional offset and
                                        // then an optional scale before it is sent.
                                        var value = tag.Value.Value;

                                        // With an offset of 10, a value of 50 becomes 40. Values
                                        // that do not parse as double are sent unchanged.
                                        if (tagOffsets.TryGetValue(tag, out var rawLow))
                                            if (double.TryParse(value.ToString(), out var arg1))
                                                value = arg1 - rawLow;

                                        // A positive factor multiplies and a negative factor
                                        // divides by its absolute value. For example, 40 with 2
                                        // gives 80, and 40 with -4 gives 10. A factor of zero
                                        // leaves the value as it is.
                                        if (previousTagValues.TryGetValue(tag, out var rawScale) && double.TryParse(value.ToString(), out var rawValue) && rawScale != 0)
                                        {
                                            if (rawScale > 0)
                                                value = rawValue * rawScale;
                                            else
                                            {
                                                rawScale = Math.Abs(rawScale);
                                                value = rawValue / rawScale;
                                            }

                                            // Integer tags are rounded after scaling, so 10
                                            // divided by 4 (2.5) becomes 2 under Math.Round's
                                            // default banker's rounding.
                                            if (tag.Type == EnumTagType.Integer && double.TryParse(value.ToString(), out var arg2)) value = Math.Round(arg2, 0);
                                        }

                                        // Two tags that map to the same name make Add throw; the
                                        // outer catch then logs it and no write is sent.
                                        var name = tag.Name.ValueString.Contains("/") ? tag.Name.ValueString.Split('/')[1] : tag.AtomicName;
                                        keyValue.Add(name, value);
                                        // IsGroupConfigured on the tag's communication group
                                        // decides whether the values are logged at Info level
                                        // below.
                                        valueIsArray = IsGroupConfigured(tag.CommUri.Group);
                                    }
                                }
                                else if (itemTagManagers.TryGetValue(item, out var structureTags))
                                    foreach (TagManager tag in structureTags)
                                    {
                                        // With no single tag name, each tag manager is sent whole
                                        // as a nested list of its members' values.
                                        if (string.IsNullOrEmpty(singleTagName))
                                        {
                                            valueIsArray = IsGroupConfigured(tag.CommUri.Group);
                                            var name = Paths.GetParcialPath(tag.Name);
                                            keyValue.Add(name, CollectTagValues(tag));
                                        }
                                        else
                                        {
                                            // From here on, only one member of the structure is
                                            // written. The item is changed for the call through
                                            // property names reported by the DLL.
                                            if (mateNamesported == null)
                                                mateNamesported = new Dictionary<object, ((string propertyName, object orgValue) address, (string propertyName, object orgValue) structName, (string propertyName, object orgValue) tagLength)>();

                                            var addressPropertyName = "";
                                            var strucPropertyName = "";
                                            var tagLengthPropertyName = "";

                                            object addressOriginalValue = null;
                                            object structNameValue = null;
                                            object tagLengthOriginalValue = null;

                                            // GetStructureInfo is found once and cached; if the
                                            // DLL has none, the loop breaks and this item keeps an
                                            // empty value set.
                                            var structGetInfoMethod = connectionPoint.GetStructureInfoMethod;
                                            if (structGetInfoMethod == null)
                                            {
                                                structGetInfoMethod = connectionPoint.RuntimeInstance.GetType().GetMethod("GetStructureInfo");
                                                connectionPoint.GetStructureInfoMethod = structGetInfoMethod;
                                            }

                                            if (structGetInfoMethod != null)
                                            {
                                                // The returned names are used by position: index 0
                                                // is the address property, index 1 is the
                                                // structure-name property and index 2 is the length
                                                // property.
                                                string[] pNames = structGetInfoMethod.Invoke(connectionPoint.RuntimeInstance, null) as string[];
                                                if (pNames != null)
                                                {
                                                    if (pNames.Length > 0)
                                                    {
                                                        // The item's address property is read and replaced
                                                        // with the member's combined address, and the
                                                        // original is kept for putting back.
                                                        addressPropertyName = pNames[0];
                                                        var info = item.GetType().GetProperty(addressPropertyName);
                                                        if (info != null)
                                                        {
                                                            addressOriginalValue = info.GetValue(item);

                                                            if (addressOriginalValue != null)
                                                            {
                                                                // Length defaults to 1 when the property value is
                                                                // null or not an integer, and a length of 1 keeps
                                                                // CombineWriteStructuresName from adding a vector
                                                                // index.
                                                                var tagLengtObjInfo = item.GetType().GetProperty("Length");
                                                                var tagLengtObjValue = tagLengtObjInfo.GetValue(item);
                                                                var tagLength = 1;

                                                                if (tagLengtObjValue != null)
                                                                    int.TryParse(tagLengtObjValue.ToString(), out tagLength);

                                                                // For example, an address "DB1" with tag
                                                                // "Motor[3].Speed" and length 5 becomes
                                                                // "DB1[3].Speed".
                                                                var tagAddress = CombineWriteStructuresName(addressOriginalValue.ToString(), singleTagName, tagLength);
                                                                info.SetValue(item, tagAddress);
                                                            }
                                                        }

                                                        // Only the value of the named runtime tag is sent,
                                                        // under its partial path; if the name does not
                                                        // resolve to an ITag, the item gets no values.
                                                        var singleTag = TagManager.GetRuntimeTagFromTagName(singleTagName) as ITag;
                                                        if (singleTag != null)
                                                        {
                                                            valueIsArray = IsGroupConfigured(singleTag.CommUri.Group);
                                                            var name = Paths.GetParcialPath(singleTag.Name.ValueString);
                                                            keyValue.Add(name, singleTag.Value.Value);
                                                        }
                                                    }

                                                    if (pNames.Length > 1)
                                                    {
                                                        // The structure-name property is replaced only when
                                                        // the tag's type has a known driver structure and
                                                        // GetStructureName returns a non-empty name.
                                                        strucPropertyName = pNames[1];
                                                        var structInfo = item.GetType().GetProperty(strucPropertyName);
                                                        if (structInfo != null)
                                                            if (driverStructures.TryGetValue(tag.StringType, out var driverStructure))
                                                            {
                                                                structNameValue = structInfo.GetValue(item);
                                                                // The first segment of the dotted name is dropped,
                                                                // so "Motor.Pos.X" looks up the path "Pos", "X"
                                                                // inside the structure.
                                                                var nameWithoutReferencedStruct = singleTagName.Split('.');
                                                                var structSelfReferenciedTypeName = GetStructureName(driverStructure, nameWithoutReferencedStruct.Skip(1).ToArray());
                                                                if (!string.IsNullOrEmpty(structSelfReferenciedTypeName)) structInfo.SetValue(item, structSelfReferenciedTypeName);
                                                            }
                                                    }

                                                    if (pNames.Length > 2)
                                                    {
                                                        // The length property is forced to 1 so the driver
                                                        // writes a single element.
                                                        tagLengthPropertyName = pNames[2];
                                                        var tagLengthInfo = item.GetType().GetProperty(tagLengthPropertyName);
                                                        if (tagLengthInfo != null)
                                                        {
                                                            tagLengthOriginalValue = tagLengthInfo.GetValue(item);
                                                            // The original length is kept only to be put back,
                                                            // and the finally block restores it only when it was
                                                            // an int.
                                                            tagLengthInfo.SetValue(item, 1);
                                                        }
                                                    }
                                                }
                                                else
                                                    break;
                                            }
                                            else
                                                break;

                                            // Recorded entries are restored in the finally block
                                            // below; Add throws if the same item appears twice in
                                            // items.
                                            mateNamesported.Add(item, ((addressPropertyName, addressOriginalValue), (strucPropertyName, structNameValue), (tagLengthPropertyName, tagLengthOriginalValue)));
                                            // objectNames links the item to the member name
                                            // written last, and it is locked because other threads
                                            // share it.
                                            lock (objectNames)
                                            {
                                                if (objectNames.ContainsKey(item))
                                                    objectNames[item] = singleTagName;
                                                else
                                                    objectNames.Add(item, singleTagName);
                                            }

                                            // Only the first tag manager of the item is used in
                                            // single-tag mode.
                                            break;
                                        }
                                    }

                                // The wait budget is the document timeout plus one polling step; a
                                // Timeout of 1000 gives 1010 ms, or about 101 sleeps of 10 ms.
                                var waitingMiliseconds = 10;
                                var timeoutMs = doc.Timeout + waitingMiliseconds;
                                //only one task is alocated
                                var waitMustRun = HasQueuedItem(tid, item);
                                // The loop polls HasQueuedItem for this thread and item every 10
                                // ms and moves on when it returns false or when the budget reaches
                                // zero, so a stuck queue delays the write but does not block it.
                                while (waitMustRun)
                                {
                                    Thread.Sleep(waitingMiliseconds);
                                    timeoutMs -= waitingMiliseconds;
                                    if (timeoutMs <= 0) break;
                                    waitMustRun = HasQueuedItem(tid, item);
                                }

                                // The last write time is replaced with now, and this thread's id
                                // leaves the item's queue under the same lock.
                                lock (lastWriteTimes)
                                {
                                    if (!lastWriteTimes.ContainsKey(item))
                                        lastWriteTimes.Add(item, DateTime.Now);
                                    else
                                    {
                                        lastWriteTimes.Remove(item);
                                        lastWriteTimes.Add(item, DateTime.Now);
                                    }

                                    // Dequeuing here, before the DLL call, lets the next queued
                                    // thread for this item stop waiting.
                                    DequeueThread(tid, item);
                                }

                                // Without a Values property on the item type, the item is left out
                                // of the collection and so is not written.
                                if (dllValueArrayProperty == null)
                                {
                                    dllValueArrayProperty = item.GetType().GetProperty("Values");
                                    connectionPoint.ValuesProperty = dllValueArrayProperty;
                                }

                                if (dllValueArrayProperty != null)
                                {
                                    // Values are sent in dictionary order as a plain list, so the
                                    // driver receives them by position and the names are used only
                                    // in logs.
                                    var root = new List<object>();
                                    foreach (var i in keyValue)
                                    {
                                        root.Add(i.Value);

                                        // Nested list values are shown as braces by
                                        // FormatNestedList, for example {1, {2, 3}}.
                                        if (valueIsArray)
                                        {
                                            string log;
                                            if (i.Value is List<object> obj)
                                                log = FormatNestedList(obj);
                                            else
                                                log = i.Value.ToString();
                                            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.DriverEnfine, string.Format(StringTable.DriverExternDll_Write, doc.Name, i.Key, log));
                                        }
                                    }

                                    // The values go on the item itself, and the item is then added
                                    // to the batch for the single Write call.
                                    dllValueArrayProperty.SetValue(item, root, null);
                                    driverValueCollectionArray.Add(item);
                                }
                            }

                            try
                            {
                                // The DLL is called only when at least one item was collected and
                                // a configuration object exists under this document's name.
                                if (driverValueCollectionArray.Count > 0 && connectionPoint.ConfigurationInstance.ContainsKey(doc.Name))
                                {
                                    var parameters = new object[] { connectionPoint.ConfigurationInstance[doc.Name], driverValueCollectionArray };
                                    dllMethod.Invoke(connectionPoint.RuntimeInstance, parameters);
                                }
                            }
                            finally
                            {
                                // Items changed in single-tag mode get their original property
                                // values back, so later reads or writes of the same item see the
                                // configured address.
                                if (mateNamesported != null)
                                    foreach (var i in mateNamesported)
                                    {
                                        var tag = i.Key;
                                        // Address and structure name are put back only when their
                                        // original was a string, and length only when it was an
                                        // int, so nulls and other types stay changed. This runs
                                        // whether or not Invoke was reached or threw.
                                        if (i.Value.address.orgValue is string)
                                        {
                                            var tp = tag.GetType().GetProperty(i.Value.address.propertyName);
                                            if (tp != null)
                                                if (i.Value.address.orgValue is string txt)
                                                    tp.SetValue(tag, txt);
                                        }

                                        if (i.Value.structName.orgValue is string)
                                        {
                                            var tp = tag.GetType().GetProperty(i.Value.structName.propertyName);
                                            if (tp != null)
                                                if (i.Value.structName.orgValue is string txt)
                                                    tp.SetValue(tag, txt);
                                        }

                                        // The original length is put back only when it was boxed
                                        // as an int; for other types the length stays at 1.
                                        var orgTagLengt = i.Value.tagLength.orgValue;
                                        if (orgTagLengt is int number)
                                        {
                                            var tp = tag.GetType().GetProperty(i.Value.tagLength.propertyName);
                                            if (tp != null)
                                                tp.SetValue(tag, number);
                                        }

                                    }
                            }
                        }
                }
            }
            catch (Exception e)
            {
                // Exceptions from reflection, the DLL or the value building are logged as critical
                // only for supported documents; for other documents they are dropped.
                if (IsDocumentDriverSupported(doc))
                    RuntimeLogger.Log(MessageSeverity.Critical, RuntimeSource.DriverEnfine, e);
            }
            finally
            {
                // This clears this thread's id from every item on each exit path, including early
                // returns and exceptions.
                if (items != null)
                    foreach (var item in items) DequeueThread(tid, item);
            }
        }

        /// <summary>
        /// Builds the address used for one member of a structure. It takes the member path after
        /// the first dot of tagName and appends it to the item's address, carrying an array index
        /// from the tag's root name when length is above 1.
        /// </summary>
        public string CombineWriteStructuresName(string address, string tagName, int length)
        {
            // An empty address returns the tag name, or "" when that is null too.
            if (string.IsNullOrEmpty(address))
                return tagName ?? "";

            if (string.IsNullOrEmpty(tagName))
                return address;

            // A name without a dot, or one ending in a dot, is returned whole instead of an
            // address.
            var index = tagName.IndexOf('.');
            if (index < 0)
                return tagName;

            var name = tagName.Substring(index + 1);
            if (string.IsNullOrEmpty(name))
                return tagName;

            // With length 1 or less the index is ignored, so "DB1" and "Motor[3].Speed" give
            // "DB1.Speed".
            if (length > 1)
            {
                var rootName = tagName.Substring(0, index);
                string vectorIndex = null;

                // A trailing bracket group on the root name, as in "Motor[3]", supplies the index
                // "3".
                var match = Regex.Match(rootName, @"\[(.*?)\]$");

                if (match.Success) vectorIndex = match.Groups[1].Value;

                // An address that already ends in brackets has its index replaced, so "Arr[0]"
                // becomes "Arr[3]"; otherwise the index is appended, so "DB1" becomes "DB1[3]".
                if (!string.IsNullOrEmpty(vectorIndex)) //vector
                {
                    var isVector = Regex.IsMatch(address, @"\[(.*?)\]$");
                    if (isVector)
                        address = Regex.Replace(address, @"\[(.*?)\]$", $"[{vectorIndex}]");
                    else
                        address = $"{address}[{vectorIndex}]";
                }
            }

            // Everything after the first dot is kept, so "Motor[3].Pos.X" gives a suffix of
            // "Pos.X".
            return $"{address}.{name}";
        }

        /// <summary>
        /// Renders nested lists recursively for the log, for example {1, {a, b}, 2}. Null elements
        /// print as nothing between the commas.
        /// </summary>
        private static string FormatNestedList(List<object> values)
        {
            var sb = new StringBuilder();
            sb.Append("{");
            for (var i = 0; i < values.Count; i++)
            {
                if (values[i] is string str)
                {
                    sb.Append(str);
                }
                else if (values[i] is List<object> subList)
                {
                    sb.Append(FormatNestedList(subList));
                }
                else
                {
                    sb.Append(values[i]?.ToString());
                }

                // A separator is added between elements only, so an empty list prints as {}.
                if (i < values.Count - 1)
                    sb.Append(", ");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the value tree sent for a tag manager. Plain tags add their value and child tag
        /// managers add a nested list. Vector elements are added one by one into the same list
        /// instead of as a sublist, so a vector of three values adds three entries.
        /// </summary>
        private List<object> CollectTagValues(TagManager tag)
        {
            if (tag == null) return new List<object>();

            var result = new List<object>();
            foreach (var t in tag.Tags)
                if (t is ITag m)
                {
                    //Send direct value
                    result.Add(m.Value.Value);
                }
                else if (t is TagManager i)
                {
                    //Send list of value (structure)
                    result.Add(CollectTagValues(i));
                }
                else if (t is AbstractVector l)
                {
                    //Send list of values (array)
                    foreach (var tagPath in l.GetTags())
                        if (tagPath is ITag itemTag)
                            result.Add(itemTag.Value.Value);
                        else if (tagPath is TagManager tagManager) result.Add(CollectTagValues(tagManager));
                }

            return result;
        }

        /// <summary>
        /// Adds this thread's id to the end of the item's queue, creating the queue on first use; a
        /// thread already queued for the item is not added again.
        /// </summary>
        private void EnqueueThread(int tid, object item)
        {
            Queue queue;

            var enqueued = false;
            try
            {
                Monitor.Enter(F33NHVYERES, ref enqueued);
                // Each item gets its own FIFO of managed thread ids; creating or finding the queue
                // and the enqueue itself both happen under the dictionary lock.
                if (!F33NHVYERES.TryGetValue(item, out queue)) //gets your spot in the timeline
                {
                    queue = new Queue();
                    F33NHVYERES.Add(item, queue);
                }

                // Because of the Contains check, repeated calls by one thread for one item keep a
                // single place in the queue.
                if (!queue.Contains(tid)) queue.Enqueue(tid);
            }
            finally
            {
                if (enqueued) Monitor.Exit(F33NHVYERES);
            }
        }

        /// <summary>
        /// Removes this thread's id from the item's queue by rotating the queue once around its
        /// length. Ids that are not equal to tid are enqueued again in their original order, and
        /// every copy of tid is dropped.
        /// </summary>
        private void DequeueThread(int tid, object item)
        {
            Queue queue;

            var enqueued = false;
            try
            {
                Monitor.Enter(F33NHVYERES, ref enqueued);
                // A missing queue is created empty here, so after any dequeue the item keeps an
                // entry in F33NHVYERES.
                if (!F33NHVYERES.TryGetValue(item, out queue))
                {
                    queue = new Queue();
                    F33NHVYERES.Add(item, queue);
                }

                // Only this thread's id is removed; the other ids keep their order.
                for (var n = queue.Count; n > 0; n--)
                {
                    var head = queue.Dequeue();
                    if (!tid.Equals(head)) queue.Enqueue(head);
                }
            }
            finally
            {
                if (enqueued) Monitor.Exit(F33NHVYERES);
            }
        }
    }
}
