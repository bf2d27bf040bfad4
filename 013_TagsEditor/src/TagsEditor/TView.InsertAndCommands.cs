/*
 * Handles the tag editor's path-triggered refresh and save prompt, puts tags into the virtualized
 * tag list, and maps menu command strings to actions. Each insert path wraps the tag object in a
 * TagWrapper, registers UpdateTagIndex and GetItemIndex as its callbacks, and hands it to the
 * list's items provider. The single-tag inserts add the name to tagNames first and skip names
 * already recorded there. ConfirmDiscardChanges saves through MenuCommand, so both reach the same
 * Save routine.
 */
using ConfigSuite.Internationalization;
using Editors.Controls;
using InsertTagMementos;
using Kernel;
using Kernel.Helpers;
using OPCHDAClientEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls.TagsList;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    public partial class TView : Grid, Editors.IView
    {
        /// <summary>
        /// Refreshes with FillView(true) only when the document's partial path matches a, ignoring
        /// case, after tabs become slashes; for example "Area\tTags" matches "area/tags".
        /// </summary>
        void NavigateToPath(string a)
        {
            string c = Paths.GetParcialPath(Document.FullName);
            if (string.IsNullOrEmpty(c)) return;
            c = c.Replace("\t", "/");
            if (!c.Equals(a, StringComparison.CurrentCultureIgnoreCase)) return;
            FillView(true);
        }
        void ConfirmDiscardChanges(string a)
        {
            string c = Paths.GetParcialPath(Document.FullName);
            if (string.IsNullOrEmpty(c)) return;
            c = c.Replace("\t", "/");
            if (!c.Equals(a, StringComparison.CurrentCultureIgnoreCase)) return;
            // Prompts only when there are unsaved changes.
            if (!Document.IsDirty || document == null) return;

            MessageBoxResult z = CustomMessageBox.Show(string.Format(StringTable.TagDirty_Question, document.Name),
                StringTable.Notification, MessageBoxButton.YesNo, MessageBoxImage.Question);

            // Yes saves as the Save menu command would; No throws NewTagException so the caller
            // stops; any other result returns normally.
            if (z == MessageBoxResult.Yes) MenuCommand("Save");
            else if (z == MessageBoxResult.No) throw new Editors.Controls.NewTagException();
        }
        /// <summary>
        /// Both arguments are ignored; the selection is refreshed through SelectedTag.
        /// </summary>
        void OnTagSelected(TagWrapper a, string c)
        {
            SelectedTag();
            TryFindResource("tale");
        }

        public WPFHelpers.DataVirtualization.VirtualizingCollection<TagWrapper> Items => (WPFHelpers.DataVirtualization.VirtualizingCollection<TagWrapper>)TagList.DataContext;

        public List<IndexTagWrapper> ListChangedTags => indexTagWrappers;

        /// <summary>
        /// Null entries are skipped without using a position, so positions stay contiguous:
        /// startIndex 5 with [a, null, b] puts a at 5 and b at 6. All wrappers go in as one batch,
        /// and then the whole collection is renumbered.
        /// </summary>
        public List<TagWrapper> InsertTags(List<object> newTags, int startIndex)
        {
            List<int> indexes = new List<int>();
            List<TagWrapper> result = new List<TagWrapper>();
            foreach (var item in newTags)
            {
                if (item == null) continue;
                var twItem = new TagWrapper(this, item, false);
                twItem.RegisterOnCloneTag(UpdateTagIndex);
                twItem.RegisterGetItemIndex(GetItemIndex);
                // Only the getter is evaluated; its value is unused.
                var z = twItem.TagObject;
                indexes.Add(startIndex);
                result.Add(twItem);
                startIndex++;
            }
            var vc = TagList.GetVirtualizingCollection();
            vc.ItemsProvider.InsertManyElements(indexes, result);
            RenumberTags(vc);
            return result;
        }

        /// <summary>
        /// Returns null for a null tag. A new name is appended. With a duplicate name, the wrapper
        /// is returned without being inserted, unless overwriting is on and an entry with that name
        /// is found. The same happens when there is no collection.
        /// </summary>
        public TagWrapper Insert(object newTag)
        {
            if (newTag == null) return null;
            TagWrapper z = new TagWrapper(this, newTag, false);
            z.RegisterOnCloneTag(UpdateTagIndex);
            z.RegisterGetItemIndex(GetItemIndex);
            _ = z.TagObject;
            var vc = TagList.GetVirtualizingCollection();
            if (vc == null) return z;
            // Add succeeds only for a name not yet recorded, which keeps names unique in the list.
            if (tagNames.Add(z.Name))
            {
                vc.ItemsProvider.AddElement(z);
                return z;
            }
            if (!ImportExport.toOverWrite) return z;
            int d = -1;
            DataWrapper<TagWrapper> em = vc.FirstOrDefault(w => w != null && w.Data != null && w.Data.Name == z.Name);
            if (em != null) d = vc.IndexOf(em);
            if (d > -1)
            {
                // The old entry and its position are saved before removal, so an undo can put it
                // back, and the replacement takes the same position.
                PushTagMemento(new InsertTagMemento(d, vc[d]));
                vc.RemoveAt(d);
                vc.ItemsProvider.InsertElement(d, z);
            }
            return z;
        }
        /// <summary>
        /// Runs when the wrapper clones its tag. If c is at position p in selectedItems, the
        /// wrapper takes the index of the first indexTagWrappers entry whose Index is at least p,
        /// and that entry is pointed at the wrapper. For p = 2 and Index values [0, 3, 4], it gets
        /// 1. Otherwise it takes the last position. It unregisters itself, so it runs once per
        /// wrapper.
        /// </summary>
        void UpdateTagIndex(TagWrapper a, object c)
        {
            if (a == null) throw new ArgumentException();
            if (c == null) throw new ArgumentException();
            int index = selectedItems.IndexOf(c);
            if (index >= 0)
            {
                int z = indexTagWrappers.FindIndex(w => w.Index >= index);
                if (z >= 0 && indexTagWrappers[z] != null)
                {
                    a.Index = z;
                    indexTagWrappers[z].Wrapper = a;
                }
            }
            else a.Index = indexTagWrappers.Count - 1;
            a.UnregisterOnCloneTag(UpdateTagIndex);
        }

        /// <summary>
        /// When tag is null and sTagName is unknown, a new "Integer" tag with that name is created
        /// and marked new. Returns null when tag is null and the name is known, or when the name is
        /// a duplicate.
        /// </summary>
        public DataWrapper<TagWrapper> Insert(object tag, string sTagName)
        {
            object newTag = tag;
            bool isNew = false;
            if (newTag == null && !tagNames.Contains(sTagName))
            {
                newTag = TagWrapper.Allocator.alloc("Integer");
                ((Kernel.Tag.ITypeString)newTag).SetName(document.Manager, sTagName);
                isNew = true;
            }
            if (newTag != null)
            {
                TagWrapper z = new TagWrapper(this, newTag, isNew);
                z.RegisterOnCloneTag(UpdateTagIndex);
                z.RegisterGetItemIndex(GetItemIndex);
                z.IsNew = isNew;
                if (tagNames.Add(z.Name))
                {
                    // The entry is created with index 0 and appended to the collection.
                    DataWrapper<TagWrapper> rDw = new DataWrapper<TagWrapper>(0, z);
                    TagList.GetVirtualizingCollection()?.Add(rDw);
                    return rDw;
                }
            }
            return null;
        }

        public Editors.IDocument Document { get => document; 
            set
            {
                document = (TDocument)value; 
            }
        }

        /// <summary>
        /// Unknown commands are ignored. SaveAs runs only when validation passes, and Save and
        /// SaveAll share one routine.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "SaveAs":
                    if (ValidateTags()) document.SaveAs(indexTagWrappers, selectedItems);
                    return;
                case "Save":
                case "SaveAll":
                    Save();
                    return;
                case "InsertTag":
                    InsertTag();
                    return;
                case "RemoveTag":
                    RemoveTag();
                    return;
                case "Import":
                    Import();
                    return;
                case "Export":
                    Export();
                    return;
                case "SetTagIndexToZero":
                    SetTagIndexToZero();
                    return;
                case "SetTagIndexToMax":
                    SetTagIndexToMax();
                    return;
                case "IncreaseTagIndex":
                    IncreaseTagIndex();
                    return;
                case "DecreaseTagIndex":
                    DecreaseTagIndex();
                    return;
                default:
                    return;
            }
        }
    }
}
