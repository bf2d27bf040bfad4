/*
 * Keeps one shared list of tag picker entries, each a name, a type and a document, in step with
 * tag managers. The list is filled in bulk, either from the running viewer tag manager or from a
 * set of tag managers, with optional type filters and blocked documents. It is then patched in
 * place when a manager's tags change, when a document is renamed or closed, or when a single tag
 * is added or removed. The single instance registers a callback with TagManager on first access,
 * so new tags are appended automatically, and Dispose unregisters it. Callers read and change the
 * same list through Feeder.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Kernel;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Editors.Controls
{
    public class TagPickerFeeder
    {
        /// <summary>
        /// Created lazily by Instance and reset to null by Dispose.
        /// </summary>
        private static TagPickerFeeder instance;
        /// <summary>
        /// The viewer paths replace this list rather than refill it, so a list taken earlier from
        /// Feeder may no longer be the live one.
        /// </summary>
        private List<TagPickerFeederItem> feeder;

        private TagPickerFeeder()
        {
            feeder = new List<TagPickerFeederItem>();
        }

        public static TagPickerFeeder Instance
        {
            get
            {
                // First access builds the feeder and registers its callback. After Dispose, the
                // next access builds a fresh, empty feeder and registers again.
                if (instance == null)
                {
                    instance = new TagPickerFeeder();
                    instance.RegisterToTagManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Called by TagManager for each tag it reports. The entry is appended as is, without
        /// sorting or a duplicate check.
        /// </summary>
        private void RunUpdateTagPickerFeeder(string name, string type, string document)
        {
            UpdateTagsPickerAddTag(name, type, document);
        }

        private void RegisterToTagManager()
        {
            Kernel.Tag.TagManager.RegisterOnUpdateTagPickerFeeder(RunUpdateTagPickerFeeder);
        }

        private void UnregisterToTagManager()
        {
            Kernel.Tag.TagManager.UnregisterOnUpdateTagPickerFeeder(RunUpdateTagPickerFeeder);
        }

        public List<TagPickerFeederItem> Feeder
        {
            get { return feeder; }
        }

        public void AddTagsToTagsPickerFeeder(
            Dictionary<string, Kernel.Tag.TagManager> managers,
            HashSet<string> filters = null,
            List<string> blockedTagDocuments = null)
        {
            feeder.Clear();
            // While the viewer tag manager runs, its items are used and managers is ignored.
            // Otherwise entries are built from every manager's tags, with the manager's name as
            // their document.
            if (ViewerTagManager.IsRunning)
            {
                var feederItems = ViewerTagManager.RetrieveFeederItems();
                var feeder = new List<TagPickerFeederItem>();
                if (filters != null || blockedTagDocuments != null)
                {
                    for (int i = 0; i < feederItems.Count; i++)
                    {
                        if (filters != null && filters.Contains(feederItems[i].Type))
                            continue;
                        // The document is normalised before lookup, so "docs/a.x" is checked as
                        // "DOCS\A.X". blockedTagDocuments must hold names in that form.
                        if (blockedTagDocuments != null && blockedTagDocuments.Contains(feederItems[i].Document.Replace("/", "\\").ToUpper()))
                            continue;
                        feeder.Add(feederItems[i]);
                    }
                    this.feeder = feeder;
                }
                else
                    this.feeder = feederItems;
            }
            else
            {
                foreach (var manager in managers.Values)
                {
                    var tags = manager.Tags;
                    // With no filters, every tag is added. With filters, because && binds tighter
                    // than ||, ITag and AbstractVector items are kept only when their type is
                    // unfiltered, while nested TagManager items are always kept.
                    if (filters == null || filters.Count == 0)
                        foreach (var item in tags)
                            feeder.Add(new TagPickerFeederItem(
                                ((ITypeString)item).AtomicName,
                                ((ITypeString)item).StringType,
                                manager.Name));
                    else
                        foreach (var item in tags)
                            if (item is ITag && !filters.Contains((item as ITag).StringType) ||
                                item is TagManager || item is AbstractVector && !filters.Contains((item as AbstractVector).StringType))
                                feeder.Add(new TagPickerFeederItem(
                                    ((ITypeString)item).AtomicName,
                                    ((ITypeString)item).StringType,
                                    manager.Name));
                }
            }
        }

        public void RetrieveTagsToTagsPickerFeeder()
        {
            this.feeder.Clear();
            // Clear empties the old list object before the field is pointed at the viewer's items,
            // which also affects anyone still holding that old list.
            this.feeder = ViewerTagManager.RetrieveFeederItems();
        }

        /// <summary>
        /// Update tag picker feeder considering a tag manager.
        /// </summary>
        public void UpdateTagsPickerFeeder(Kernel.Tag.TagManager manager)
        {
            // Only entries whose Document equals manager.Name are touched. Entries from other
            // documents keep their place.
            if (manager == null)
                return;

            int i = 0;
            bool deleteTag = false;

            var tags = manager.Tags;

            /*
                * Update and/or delete feeder items:
                * - For each tag of tag manager, check if a feeder item needs to be updated;
                * - For each feeder item, check if the tag contained has been deleted.
                * */
            for (i = 0; i < feeder.Count; ++i)
            {
                // An entry starts as a deletion candidate only if it belongs to this manager. A
                // tag with the same name clears the flag.
                deleteTag = feeder[i].Document == manager.Name;
                for (int j = 0; j < tags.Count; ++j)
                {
                    // Update feeder item UPDATE
                    if (
                        ((ITypeString)tags[j]).AtomicName == feeder[i].Name &&
                        feeder[i].Document == manager.Name
                        )
                    {
                        feeder[i].Name = ((ITypeString)tags[j]).AtomicName;
                        deleteTag = false;
                        break;
                    }
                }

                if (deleteTag)
                {
                    // Stepping i back makes the loop revisit the entry that shifts into the
                    // removed slot.
                    feeder.RemoveAt(i);
                    --i;
                    deleteTag = false;
                }
            }

            /*
                * Add new tag to the feeder:
                * - For each tag check if it is present in the feeder.
                * */
            for (int j = 0; j < tags.Count; ++j)
            {
                var s = tags[j] as ITypeString;

                // Adjust feeder type UPDATE
                for (i = 0; i < feeder.Count; ++i)
                    if (feeder[i].Name == s.AtomicName && feeder[i].Document == manager.Name)
                    {
                        // The first same-name entry of this document takes the tag's current type.
                        // The presence check below compares type too, so it then finds that entry.
                        feeder[i].Type = s.StringType;
                        break;
                    }

                bool tagAlreadyPresent = false;

                // An entry counts as present only when document, type and name all match.
                for (i = 0; i < feeder.Count; ++i)
                {
                    if (feeder[i].Document == manager.Name)
                        if (s.StringType == feeder[i].Type)
                        {
                            if (s.AtomicName.Equals(feeder[i].Name))
                            {
                                tagAlreadyPresent = true;
                                break;
                            }
                        }
                }

                if (!tagAlreadyPresent)
                {
                    // The insert index is the first entry of this document whose name sorts after
                    // the tag, or the end of the list if there is none. With "b" and "d" at
                    // indexes 0 and 1, "c" breaks at 1 and goes between them.
                    for (i = 0; i < feeder.Count; ++i)
                    {
                        if (feeder[i].Document == manager.Name)
                            if (string.Compare(s.AtomicName, feeder[i].Name) < 0)
                                break;
                    }
                    feeder.Insert(i, new TagPickerFeederItem(
                        s.AtomicName,
                        s.StringType,
                        manager.Name));
                }
            }
        }

        /// <summary>
        /// Update tag picker feeder considering a rename document.
        /// </summary>
        /// <param name="manager">TagManager</param>
        /// <param name="oldName">Vecchio nome del documento</param>
        public void UpdateTagsPickerFeederOnRenameDocument(TagManager manager, string oldName)
        {
            bool add = false;

            // Renames every matching entry, whether or not one document's entries are
            // contiguous.
            foreach (var item in Feeder)
                if (item.Document == oldName)
                {
                    item.Document = manager.Name;
                    add = true;
                }
                else if (add)
                    continue;
        }

        /// <summary>
        /// Update tag picker feeder on close document.
        /// </summary>
        /// <param name="document">Document's name</param>
        public void UpdateTagsPickerFeederOnDeleteDocument(string document)
        {
            // Every entry of the document is removed, and i steps back after each removal so the
            // next entry is not skipped.
            for (var i = 0; i < Feeder.Count; ++i)
            {
                var feeder = Feeder[i];

                if (feeder.Document == document)
                {
                    Feeder.Remove(feeder);
                    --i;
                }
            }
        }

        /// <summary>
        /// Update tag picker feeder on add tag.
        /// </summary>
        /// <param name="name">Tag's name</param>
        /// <param name="type">Tag's type</param>
        /// <param name="document">Tag's document</param>
        public void UpdateTagsPickerAddTag(string name, string type, string document)
        {
            Feeder.Add(new TagPickerFeederItem(name, type, document));
        }

        /// <summary>
        /// Update tag picker feeder on remove tag.
        /// </summary>
        /// <param name="name">Tag's name</param>
        public void UpdateTagsPickerRemoveTag(string name)
        {
            // Only the first entry with this name is removed, whatever its document. A name that
            // is not found leaves the list unchanged.
            var index = Feeder.FindIndex(oItem => oItem.Name == name);

            if (index < 0)
                return;

            Feeder.RemoveAt(index);
        }

        public static void Dispose()
        {
            if (instance != null)
            {
                // Unregistering stops TagManager from calling into this instance before it is
                // dropped.
                instance.UnregisterToTagManager();
                instance = null;
            }
        }
    }
}
