/*
 * Applies the result of a finished driver read for one item to the tags bound to that item. The
 * item's tags are looked up first. Then either the read is set aside because a write is pending,
 * or the item's Status and Values properties are checked by reflection and each value is scaled,
 * offset and written to its tag or unpacked into a tag manager's structure. The lastWriteTimes and
 * lastReadTimes dictionaries are locked before use, and the write queue is checked again under
 * each tag's value lock. With asyncReads set, per-tag work runs as tasks that the method waits on
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime;
using Kernel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Runtime.Loader;
using DriverEditor;
using Kernel.Engine;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        /// <summary>
        /// Receives the driver item whose read finished; its type is not known here, so its Status,
        /// Values and structure properties are reached through reflection.
        /// </summary>
        public void Driver_ReadFinishEvent(object item)
        {
            // Plain tags and tag managers go into one list in their stored order, because read
            // values are later matched to it by position.
            List<ITagComm> tagList = new List<ITagComm>();

            List<ITag> itemTagList;
            List<TagManager> managerList;
            // An item found in neither map has no tags, and the read is ignored. When this first
            // lookup fails, itemTagList is left null, which turns off scaling and offsets for
            // manager items further down.
            if (itemTags.TryGetValue(item, out itemTagList))
            {
                tagList.AddRange(itemTagList);
            }
            else if (itemTagManagers.TryGetValue(item, out managerList))
            {
                tagList.AddRange(managerList);
            }
            else
            {
                return;
            }

            // A write is pending for this item (queued or under way), so the read result is not
            // applied to the tags. The current tag values are handed back to the item instead, which
            // keeps a read from overwriting values that are being written.
            lock (lastWriteTimes)
            {
                if (lastWriteTimes.ContainsKey(item) || !IsQueueEmpty(item))
                {
                    // The pending read time is dropped, since this read will not be applied.
                    lock (lastReadTimes)
                    {
                        if (lastReadTimes.ContainsKey(item))
                        {
                            lastReadTimes.Remove(item);
                        }
                    }

                    List<object> values = new List<object>();
                    string driverKey = null;
                    bool supported = false;

                    foreach (ITagComm tagComm in tagList)
                    {
                        ITypeString typeString = tagComm as ITypeString;
                        if (typeString == null)
                        {
                            continue;
                        }

                        // The driver key and the supported flag come from the first tag whose
                        // document is found and are reused for every following tag.
                        if (driverKey == null)
                        {
                            DriverDocument document = FindDocumentOfTypeString(typeString);
                            if (document != null)
                            {
                                driverKey = document.GetDriverKey();
                                supported = IsDocumentDriverSupported(document);
                            }
                        }

                        if (supported)
                        {
                            string tagPath = null;
                            ITag namedTag = tagComm as ITag;
                            if (namedTag != null)
                            {
                                // A name with a slash yields the segment after the first slash,
                                // e.g. "Plc1/Speed" gives "Speed" and "A/B/C" gives "B".
                                if (namedTag.Name.ValueString.Contains("/"))
                                {
                                    tagPath = namedTag.Name.ValueString.Split('/')[1];
                                }
                                else
                                {
                                    tagPath = namedTag.AtomicName;
                                }
                            }
                            else
                            {
                                TagManager manager = tagComm as TagManager;
                                if (manager != null)
                                {
                                    tagPath = Paths.GetParcialPath(manager.Name);
                                }
                            }

                            if (string.IsNullOrEmpty(tagPath))
                            {
                                continue;
                            }

                            // One warning per tag reports that its read result was dropped because
                            // of the write.
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Driver, string.Format(StringTable.Driver_Read_Error_Writing, tagPath));
                        }

                        // Only tags that are also ITag contribute a value, so this list can be
                        // shorter than tagList.
                        ITag valueTag = typeString as ITag;
                        if (valueTag != null)
                        {
                            values.Add(valueTag.Value.Value);
                        }
                    }

                    if (driverKey != null)
                    {
                        // A driver whose entry has no values property gets no values handed back.
                        PropertyInfo valuesProperty = externDlls[driverKey].ValuesProperty;
                        if (valuesProperty != null)
                        {
                            valuesProperty.SetValue(item, values, null);
                        }
                    }

                    return;
                }
            }

            // A null Status, or any Status whose text is not "0", counts as a failed read that is
            // logged per tag instead of applied. Items without a Status property skip this check.
            PropertyInfo statusProperty = item.GetType().GetProperty("Status");
            if (statusProperty != null)
            {
                object status = statusProperty.GetValue(item);
                if (status == null || status.ToString() != "0")
                {
                    LogTagFinishErrors(item, status, tagList, true);
                    return;
                }
            }

            // Without a Values property holding a List<object> there is nothing to apply.
            PropertyInfo readValuesProperty = item.GetType().GetProperty("Values");
            if (readValuesProperty == null)
            {
                return;
            }

            List<object> readValues = readValuesProperty.GetValue(item) as List<object>;
            if (readValues == null)
            {
                return;
            }

            List<Task> tasks = null;
            if (asyncReads)
            {
                tasks = new List<Task>();
            }

            // Values are matched to tagList by index, so the driver's value order must follow the
            // tag order built above.
            for (int index = 0; index < readValues.Count; index++)
            {
                AsyncConnectJob job = new AsyncConnectJob();
                job.engine = this;
                job.item = item;
                ITagComm tagComm = tagList[index];
                if (tagComm == null)
                {
                    continue;
                }
                // When IsGroupConfigured is true for the tag's group, a log line follows the value
                // update, and the flag is passed on to structure updates.
                job.useSecure = IsGroupConfigured(tagComm.CommUri.Group);

                lock (lastReadTimes)
                {
                    // The read time entry is removed on first use, so only the first tag reaching
                    // this point is compared against it. If that tag's timestamp is newer than the
                    // read time, the tag changed after the read began and keeps its value.
                    if (lastReadTimes.ContainsKey(item))
                    {
                        DateTime lastRead = lastReadTimes[item];
                        lastReadTimes.Remove(item);
                        AbstractTag abstractTag = tagComm as AbstractTag;
                        if (abstractTag != null && abstractTag.Timestamp != null && lastRead < abstractTag.Timestamp.ValueDateTime)
                        {
                            continue;
                        }
                    }
                }

                job.payload = readValues[index];

                if (itemTagList != null)
                {
                    double scale;
                    double rawValue;
                    // A positive scale divides and a negative one multiplies by its absolute
                    // value. Raw 200 with scale 10 gives 20, and with scale -10 gives 2000. A zero
                    // scale, or a payload that does not parse as a double, leaves the value
                    // unchanged.
                    if (previousTagValues != null
                        && previousTagValues.TryGetValue(itemTagList[index], out scale)
                        && double.TryParse(job.payload.ToString(), out rawValue)
                        && scale != 0d)
                    {
                        if (scale > 0d)
                        {
                            job.payload = rawValue / scale;
                        }
                        else
                        {
                            scale = Math.Abs(scale);
                            job.payload = rawValue * scale;
                        }
                    }

                    double offset;
                    double scaledValue;
                    // The offset is added after scaling, so 20 with offset 5 gives 25. Scaled or
                    // offset payloads become doubles, while others keep the type the driver
                    // returned.
                    if (tagOffsets != null
                        && tagOffsets.TryGetValue(itemTagList[index], out offset)
                        && double.TryParse(job.payload.ToString(), out scaledValue))
                    {
                        job.payload = scaledValue + offset;
                    }
                }

                // engineInfo is created once and reused. Each tag overwrites its Info with server
                // and group joined by an underscore, e.g. "Srv_G1".
                if (engineInfo == null)
                {
                    engineInfo = new EngineInfo(this);
                }

                engineInfo.Info = tagComm.CommUri.Server + "_" + tagComm.CommUri.Group;
                job.tag = tagComm as ITag;

                if (job.tag != null)
                {
                    // Tags without a quality object are skipped entirely.
                    if (job.tag.Quality == null)
                    {
                        continue;
                    }

                    // In async mode the job, which carries the scaled payload, takes over setting
                    // the tag, and the loop moves on.
                    if (asyncReads)
                    {
                        tasks.Add(Task.Run(new Func<Task>(job.RunAsync)));
                        continue;
                    }

                    // Under the tag's lock, which a change holds until its write is queued, a write asked
                    // for since the check above keeps the tag's value.
                    lock (job.tag.Value)
                    {
                        if (!IsQueueEmpty(item))
                            continue;
                        job.tag.SetValueWithEngineInfo(job.payload, engineInfo);
                    }
                    // Reached only when the value was actually set; tags skipped by the queue
                    // check keep their state.
                    UpdateTagState(job.tag, 0, true);

                    if (job.useSecure)
                    {
                        string tagName;
                        if (job.tag.Name.ValueString.Contains("/"))
                        {
                            tagName = job.tag.Name.ValueString.Split('/')[1];
                        }
                        else
                        {
                            tagName = job.tag.AtomicName;
                        }

                        // The log shows the raw read value, not the scaled one.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Driver, string.Format(StringTable.DriverExternDll_ReadFinished, tagName, readValues[index]));
                    }
                }
                else
                {
                    TagManager manager = tagComm as TagManager;
                    if (manager == null)
                    {
                        continue;
                    }

                    // For a tag manager, the driver type of its owning document selects through
                    // readPropertyMap which property of the item holds the structure to unpack. A
                    // missing document, map entry or property skips the manager.
                    DriverDocument document = FindOwningDocument(manager);
                    if (document == null)
                    {
                        continue;
                    }

                    string propertyName;
                    if (!readPropertyMap.TryGetValue(document.DriverType, out propertyName))
                    {
                        continue;
                    }

                    PropertyInfo structureProperty = item.GetType().GetProperty(propertyName);
                    if (structureProperty == null)
                    {
                        continue;
                    }

                    object structure = structureProperty.GetValue(item);
                    // tasks is null when asyncReads is off, so ApplyStructureValues receives null
                    // in synchronous mode.
                    ApplyStructureValues(structure, job.payload, manager, job.useSecure, tasks);
                    UpdateTagState(manager, 0, true);
                }
            }

            if (asyncReads)
            {
                // Blocks the caller until every started task has finished. Task.Run with a
                // Func<Task> returns a task that completes when the inner task does.
                Task.WhenAll(tasks).Wait();
            }
        }
    }
}
