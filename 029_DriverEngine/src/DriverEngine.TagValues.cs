/*
 * Pushes driver values into runtime tags and handles the driver's write-completion callbacks.
 * ApplyStructureValues matches a flat list of read values against a driver structure definition,
 * recursing into nested structures and vectors, and either sets each matched tag at once or queues
 * a ReadTagAsync task for it. Driver_WriteFinishEvent finds the tags tied to a finished item
 * through tagsByItem, objectNames or itemTagManagers, reads the item's Status by reflection, and
 * on "0" calls WriteTagValue per tag with an index into the written values, otherwise logging
 * errors. Any resolved item is then dropped from lastWriteTimes under a lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using ProjectSettings = ConfigSuite.ProjectSettings;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// The work runs synchronously and a completed task is returned, so when this is wrapped in
        /// Task.Run the tag is set on a thread-pool thread. ApplyStructureValues always passes
        /// syncRead as false, so UpdateTagState is not called on that path.
        /// </summary>
        private Task ReadTagAsync(ITag tag, object? root, EngineInfo engine, bool logEnabled, bool syncRead)
        {
            if (tag == null) return Task.CompletedTask;
            tag.SetValueWithEngineInfo(root, engine);
            if (syncRead)
            {
                UpdateTagState(tag, 0, true);
            }
            if (logEnabled)
            {
                // The display name is the segment after the first slash, so "Device/Temp" gives
                // "Temp" and "A/B/C" gives "B"; names without a slash use AtomicName.
                string name = tag.Name.ValueString.Contains("/") ? tag.Name.ValueString.Split('/')[1] : tag.AtomicName;
                RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.DETAIL, Kernel.Messages.RuntimeSource.DRIVER, string.Format(ConfigSuite.Internationalization.StringTable.DriverExternDll_ReadFinished, name, root));
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Two counters run in parallel: ci walks structure.Items and the child order of tags.Tags,
        /// while i walks the values. They drift apart when a vector member consumes several values,
        /// which is why i is adjusted inside the loop.
        /// </summary>
        private void ApplyStructureValues(object? plcType, object? value, TagManager tags, bool logEnabled, List<Task> readTask)
        {
            if (plcType == null) return;
            string type = plcType.ToString() ?? string.Empty;
            if (driverStructures != null && driverStructures.TryGetValue(type, out DriverStructure structure))
            {
                if (value is List<object> objs)
                {
                    int ci = 0;
                    for (int i = 0; i < objs.Count; i++)
                    {
                        object obj1 = objs[i];
                        // Any values beyond the number of structure items are ignored.
                        if (structure.Items.Count <= ci) break;
                        DriverStructureItem ds = structure.Items[ci];
                        // A member whose PlcType is itself a known structure is matched by
                        // position ci in tags.Tags rather than by name, and children are skipped
                        // when there are fewer than ci + 1.
                        if (driverStructures.TryGetValue(ds.PlcType, out DriverStructure structure2))
                        {
                            if (((IList<object>)tags.Tags).Count > ci)
                            {
                                if (((IList<object>)tags.Tags)[ci] is TagManager tagManager)
                                {
                                    ApplyStructureValues(ds.PlcType, obj1, tagManager, logEnabled, readTask);
                                }
                                else if (((IList<object>)tags.Tags)[ci] is AbstractVector abstractVector)
                                {
                                    // Each vector element takes the next value. i advances for
                                    // every element but the last because the outer loop's i++
                                    // moves past that one; a three-element vector starting at i =
                                    // 4 uses values 4, 5 and 6 and the loop resumes at 7.
                                    List<AbstractTypeString> abstractTags = abstractVector.GetTags();
                                    for (int ai = 0; ai < abstractTags.Count; ai++)
                                    {
                                        AbstractTypeString abstractTag = abstractTags[ai];
                                        object localObj = objs[i];
                                        if (abstractTag is TagManager tagManager1)
                                        {
                                            ApplyStructureValues(ds.PlcType, localObj, tagManager1, logEnabled, readTask);
                                        }
                                        if (ai < (abstractTags.Count - 1))
                                        {
                                            i++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A plain member is matched by name: the first child tag or vector
                            // whose AtomicName equals ds.Member, ignoring case, receives the value
                            // and the search stops.
                            foreach (object obj in tags.Tags)
                            {
                                if (obj is ITag tagComm)
                                {
                                    if (!tagComm.AtomicName.Equals(ds.Member, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }
                                    // A null list means values are applied and logged on the
                                    // calling thread; otherwise each tag update becomes a task
                                    // that the caller collects in readTask.
                                    if (readTask == null)
                                    {
                                        tagComm.SetValueWithEngineInfo(obj1, engineInfo);
                                        if (logEnabled)
                                        {
                                            string smallName = tagComm.Name.ValueString.Contains("/") ? tagComm.Name.ValueString.Split('/')[1] : tagComm.AtomicName;
                                            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.DETAIL, Kernel.Messages.RuntimeSource.DRIVER, string.Format(ConfigSuite.Internationalization.StringTable.DriverExternDll_ReadFinished, smallName, obj1));
                                        }
                                    }
                                    else
                                    {
                                        // tagComm and obj1 are declared inside the loop, so each
                                        // lambda captures its own tag and value.
                                        readTask.Add(Task.Run(() => ReadTagAsync(tagComm, obj1, engineInfo, logEnabled, false)));
                                    }
                                    break;
                                }
                                else if (obj is AbstractVector abstractVector1)
                                {
                                    if (abstractVector1.AtomicName.Equals(ds.Member, StringComparison.OrdinalIgnoreCase))
                                    {
                                        List<AbstractTypeString> abstractVectorTags = abstractVector1.GetTags();
                                        // Every element, tag or not, consumes one value through
                                        // i++, and the single i-- afterwards lets the outer i++
                                        // land on the next unused value. A two-element vector at i
                                        // = 3 takes values 3 and 4, i becomes 5, then 4, then the
                                        // loop continues at 5.
                                        foreach (AbstractTypeString tag in abstractVectorTags)
                                        {
                                            object obj2 = objs[i];
                                            if (tag is ITag tagComm2)
                                            {
                                                if (readTask == null)
                                                {
                                                    tagComm2.SetValueWithEngineInfo(obj2, engineInfo);
                                                    if (logEnabled)
                                                    {
                                                        string smallName = tagComm2.Name.ValueString.Contains("/") ? tagComm2.Name.ValueString.Split('/')[1] : tagComm2.AtomicName;
                                                        RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.DETAIL, Kernel.Messages.RuntimeSource.DRIVER, string.Format(ConfigSuite.Internationalization.StringTable.DriverExternDll_ReadFinished, smallName, obj2));
                                                    }
                                                }
                                                else
                                                {
                                                    readTask.Add(Task.Run(() => ReadTagAsync(tagComm2, obj2, engineInfo, logEnabled, false)));
                                                }
                                            }
                                            i++;
                                        }
                                        if (abstractVectorTags.Count > 0)
                                        {
                                            i--;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        ci++;
                    }
                }
            }
        }

        /// <summary>
        /// Lookups are tried in order: tagsByItem, then objectNames, then itemTagManagers. An item
        /// found in none of them returns early and leaves lastWriteTimes untouched.
        /// </summary>
        public void Driver_WriteFinishEvent(object item)
        {
            List<ITagComm> refAddrs = new List<ITagComm>();
            if (tagsByItem.TryGetValue(item, out List<ITag>? mTags))
            {
                refAddrs.AddRange(mTags);
            }
            else if (objectNames.TryGetValue(item, out string? namer))
            {
                ITagComm? statusTag = TagManager.GetRuntimeTagFromTagName(namer) as ITagComm;
                if (statusTag != null)
                {
                    refAddrs.Add(statusTag);
                }
                // An objectNames entry serves one completion only and is removed here, with the
                // dictionary locked for the removal.
                lock (objectNames)
                {
                    objectNames.Remove(item);
                }
            }
            else if (itemTagManagers.TryGetValue(item, out List<TagManager>? mTagsStructural))
            {
                refAddrs.AddRange(mTagsStructural);
            }
            else
            {
                return;
            }

            // Any item type with a Status property works. Success means its string form is "0".
            // Without the property no tag is updated and no error is logged, but the
            // lastWriteTimes entry is still removed.
            PropertyInfo? memInfo = item.GetType().GetProperty("Status");
            if (memInfo != null)
            {
                object? status = memInfo.GetValue(item);
                if (status != null && status.ToString() == "0")
                {
                    ITag? varRef;
                    TagManager? varManager;
                    // ri is both the position in refAddrs and the value index for a direct tag. A
                    // TagManager at ri = 1 with three flat tags uses indexes 1, 2 and 3.
                    for (int ri = 0; ri < refAddrs.Count; ri++)
                    {
                        varRef = refAddrs[ri] as ITag;
                        if (varRef != null)
                        {
                            WriteTagValue(varRef, item, ri, true);
                            continue;
                        }
                        varManager = refAddrs[ri] as TagManager;
                        if (varManager != null)
                        {
                            int fi = 0;
                            foreach (ITag it in varManager.FlatTags)
                            {
                                if (it != null)
                                {
                                    WriteTagValue(it, item, ri + fi, false);
                                }
                                // fi advances even for null flat tags, so later tags keep their
                                // positional index.
                                fi++;
                            }
                            // Tags of a manager are written with notify false, and the manager's
                            // state is updated once after all its children.
                            UpdateTagState(varManager, 0, false);
                        }
                    }
                }
                else
                {
                    LogTagFinishErrors(item, status, refAddrs, false);
                }
            }

            // The entry is removed whether the write succeeded or failed.
            Dictionary<object, DateTime> itemsLast = lastWriteTimes;
            lock (itemsLast)
            {
                if (itemsLast.ContainsKey(item))
                {
                    itemsLast.Remove(item);
                }
            }
        }

        /// <summary>
        /// A null tag or item causes an early return.
        /// </summary>
        private void WriteTagValue(ITag itag, object fullItem, int indx, bool notify)
        {
            if (itag == null || fullItem == null) return;
            // Quality is set before the group check, so tags in groups that are not configured
            // still get it; only the log line is skipped for them.
            itag.Quality.Value = 192;
            if (notify)
            {
                UpdateTagState(itag, 0, false);
            }
            if (!IsGroupConfigured(itag.CommUri.Group)) return;
            string sname = itag.Name.ValueString.Contains("/") ? itag.Name.ValueString.Split('/')[1] : itag.AtomicName;
            object? name = null;
            // With a ValuesWrited queue, each successful call removes the head of the queue, so
            // successive calls consume values in order; indx serves only in the count check.
            PropertyInfo? valuesWrited = fullItem.GetType().GetProperty("ValuesWrited");
            if (valuesWrited != null)
            {
                Queue<object>? valuesWritted = valuesWrited.GetValue(fullItem) as Queue<object>;
                if (valuesWritted != null && valuesWritted.Count > indx)
                {
                    name = valuesWritted.Dequeue();
                }
            }
            else
            {
                // Without ValuesWrited, the Values list is flattened and read at position indx
                // without changing it.
                PropertyInfo? values = fullItem.GetType().GetProperty("Values");
                if (values != null)
                {
                    List<object>? valuesList = values.GetValue(fullItem) as List<object>;
                    if (valuesList != null)
                    {
                        List<object> flatValues = FlattenList(valuesList);
                        if (flatValues.Count > indx)
                        {
                            name = flatValues[indx];
                        }
                    }
                }
            }
            // When no written value is found, the log shows the tag's current value.
            if (name == null)
            {
                name = itag.Value.Value;
            }
            // Write completions are logged under the EDITOR source, unlike reads, which use
            // DRIVER.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.DETAIL, Kernel.Messages.RuntimeSource.EDITOR, string.Format(ConfigSuite.Internationalization.StringTable.DriverExternDll_WriteFinished, sname, name));
        }
    }
}
