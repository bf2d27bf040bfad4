/*
 * Keeps a driver's status tags in three groups that callers pick with an integer type: a general
 * list (type 0) whose tags all get the same value, and read (type 1) and write (type 2) maps with
 * one tag per IDriverAsDeviceDocument. Tags are registered either by name, resolved through
 * TagManager, or directly as ITag objects, and are removed per type. Updates write the integer
 * into each chosen tag's Value.Value. UpdateStatusTagByDocFullNameDocument first finds the
 * document by its FullNameDocument and then hands off to UpdateStatusTag.
 */
using Kernel.Tag;
using System.Collections.Generic;
using System.Linq;

namespace Kernel.Helpers.Drivers
{
    public class DriverStatus
    {
        /// <summary>
        /// Type 0 tags; a single update sets every tag in this list.
        /// </summary>
        List<ITag> status;
        /// <summary>
        /// Type 1 tags; dictionary keys allow at most one read status tag per document.
        /// </summary>
        Dictionary<IDriverAsDeviceDocument, ITag> statusReadDic;
        Dictionary<IDriverAsDeviceDocument, ITag> statusWriteDic;

        public DriverStatus()
        {
            Status = new List<ITag>();
            StatusReadDic = new Dictionary<IDriverAsDeviceDocument, ITag>();
            StatusWriteDic = new Dictionary<IDriverAsDeviceDocument, ITag>();
        }

        public List<ITag> Status { get => status; set => status = value; }
        public Dictionary<IDriverAsDeviceDocument, ITag> StatusReadDic { get => statusReadDic; set => statusReadDic = value; }
        public Dictionary<IDriverAsDeviceDocument, ITag> StatusWriteDic { get => statusWriteDic; set => statusWriteDic = value; }

        /// <summary>
        /// Type 0 ignores fullNameDocument and updates the whole list. Type 1 searches the read
        /// map, and any other type searches the write map. If no document has a matching name,
        /// nothing is updated.
        /// </summary>
        public void UpdateStatusTagByDocFullNameDocument(int newStatus, int type, string fullNameDocument)
        {
            if (type == 0)
            {
                UpdateStatusTag(newStatus, type, null);
                return;
            }

            if (type == 1)
            {
                // FirstOrDefault on a dictionary returns a default pair with a null Key when
                // nothing matches, so the Key check below tests for "not found". If several
                // documents share the name, the first one in enumeration order is used.
                var d6Read = StatusReadDic.FirstOrDefault(d => (d.Key != null) && (d.Key.FullNameDocument == fullNameDocument));
                if (d6Read.Key == null)
                {
                    return;
                }
                UpdateStatusTag(newStatus, type, d6Read.Key);
            }
            else
            {
                var d6Write = StatusWriteDic.FirstOrDefault(d => (d.Key != null) && (d.Key.FullNameDocument == fullNameDocument));
                if (d6Write.Key == null)
                {
                    return;
                }
                UpdateStatusTag(newStatus, type, d6Write.Key);
            }
        }
        /// <summary>
        /// Type 0 sets every non-null tag in the list. Types 1 and 2 set only the tag mapped to
        /// doc. A null doc, an unknown doc or any other type changes nothing.
        /// </summary>
        public void UpdateStatusTag(int newStatus, int type, IDriverAsDeviceDocument doc)
        {
            if (type == 0)
            {
                if (Status == null)
                    return;

                foreach (var item in Status)
                {
                    if (item == null)
                        continue;
                    item.Value.Value = newStatus;
                }
                return;
            }
            if (type == 1)
            {
                if (doc == null)
                    return;

                 // TryGetValue leaves readVariable null when doc is absent, so the null check
                 // covers both an absent key and a stored null tag.
                 StatusReadDic.TryGetValue(doc, out var readVariable);
                if (readVariable == null)
                    return;
                readVariable.Value.Value = newStatus;
            }
            if(type == 2)
            {
                if (doc == null)
                    return;

                StatusWriteDic.TryGetValue(doc, out var writeVariable);
                if (writeVariable == null)
                    return;
                writeVariable.Value.Value = newStatus;
            }
        }
        /// <summary>
        /// The status name feeds the general list, and doc.StatusRead and doc.StatusWrite feed the
        /// two maps, so doc must be non-null. Null or empty names, and names that do not resolve to
        /// an ITag, are skipped. An existing map entry for doc is overwritten. Collections set to
        /// null through the properties are recreated here.
        /// </summary>
        public void AddStatusTag(string status, IDriverAsDeviceDocument doc)
        {
            var statusRead = doc.StatusRead;
            var statusWrite = doc.StatusWrite;
            var value = string.IsNullOrEmpty(status) ? null : (TagManager.GetRuntimeTagFromTagName(status) as Kernel.Tag.ITag);
            var read = string.IsNullOrEmpty(statusRead) ? null : (TagManager.GetRuntimeTagFromTagName(statusRead) as Kernel.Tag.ITag);
            var write = string.IsNullOrEmpty(statusWrite) ? null : (TagManager.GetRuntimeTagFromTagName(statusWrite) as Kernel.Tag.ITag);
            if (value != null)
            {
                if (Status == null)
                {
                    Status = new List<ITag>();
                }
                // Contains stops the same tag from being added to the list twice.
                if (!Status.Contains(value))
                {
                    Status.Add(value);
                }
            }
            if (read != null)
            {
                if (StatusReadDic == null)
                {
                    StatusReadDic = new Dictionary<IDriverAsDeviceDocument, ITag>();
                }
                if (StatusReadDic.ContainsKey(doc))
                {
                    StatusReadDic[doc] = read;
                }
                else
                {
                    StatusReadDic.Add(doc, read);
                }
            }
            if(write == null)
            {
                return;
            }
            if (StatusWriteDic == null)
            {
                StatusWriteDic = new Dictionary<IDriverAsDeviceDocument, ITag>();
            }
            if (!StatusWriteDic.ContainsKey(doc))
            {
                StatusWriteDic.Add(doc, write);
                return;
            }
            StatusWriteDic[doc] = write;
        }
        /// <summary>
        /// Registers an already resolved tag without any name lookup. Type 0 adds the tag only if
        /// it is not already in the list. Types 1 and 2 add or replace doc's entry. Each branch
        /// locks the collection it changes, and other types are ignored.
        /// </summary>
        public void AddStatusTag(ITag tag, int type, IDriverAsDeviceDocument doc)
        {
            if (type==0)
            {
                if (Status.Contains(tag))
                    return;
                lock (Status)
                {
                    Status.Add(tag);
                }

            }else if (type == 1)
            {
                lock (StatusReadDic)
                {
                    if (!StatusReadDic.ContainsKey(doc))
                    {
                        StatusReadDic.Add(doc, tag);
                        return;
                    }
                    StatusReadDic[doc] = tag;
                }

            }
            else if (type == 2)
            {
                lock (StatusWriteDic)
                {
                    if (!StatusWriteDic.ContainsKey(doc))
                    {
                        StatusWriteDic.Add(doc, tag);
                        return;
                    }
                    StatusWriteDic[doc] = tag;
                }
            }
        }

        /// <summary>
        /// Type 0 removes the first occurrence of tag from the list. Types 1 and 2 remove doc's
        /// whole entry, whichever tag it holds, so tag is not consulted there.
        /// </summary>
        public void RemoveStatusTag(ITag tag, int type, IDriverAsDeviceDocument doc)
        {
            if (type == 0)
            {
                List<ITag> deleteVariableList = Status;
                lock (deleteVariableList)
                {
                    Status.Remove(tag);
                }

            }
            else if (type == 1)
            {
                lock (StatusReadDic)
                {
                    if (StatusReadDic.ContainsKey(doc))
                    {
                        StatusReadDic.Remove(doc);
                    }
                }
            }
            else if (type == 2)
            {
                lock (StatusWriteDic)
                {
                    if (StatusWriteDic.ContainsKey(doc))
                    {
                        StatusWriteDic.Remove(doc);
                    }
                }
            }
        }

        /// <summary>
        /// The copy gets new collections that hold the same tag and document objects. Adding or
        /// removing entries on the copy leaves the original unchanged, but setting a tag value
        /// through either one changes the shared tag.
        /// </summary>
        public DriverStatus Copy()
        {
            var result = new DriverStatus()
            {
                Status = new List<ITag>(Status),
                StatusReadDic = new Dictionary<IDriverAsDeviceDocument, ITag>(StatusReadDic),
                StatusWriteDic = new Dictionary<IDriverAsDeviceDocument, ITag>(StatusWriteDic)
            };
            return result;
        }
    }
}
