/*
 * Manages a virtualized list of tag wrappers for an open tag document. Raw tag objects are wrapped
 * in TagWrapper instances with clone and index callbacks registered, then added to or inserted
 * into the collection behind TagList, with TagNames used to reject duplicate names. When overwrite
 * is enabled, a tag whose name already exists replaces the existing entry in place, after that
 * entry is recorded as a memento. HandleTagClone links a cloned wrapper to its entry in
 * indexTagWrappers through the tag object's position in tagObjects, and MenuCommand routes menu
 * strings to export, import, insert, remove and save actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Editors;
using Editors.Controls;
using WPFHelpers.DataVirtualization;
using System.Windows;
using Microsoft.Win32;
using TagsEditor.Controls.TagsList;
using Editors.Filters;
using Editors.Controls.ValidationRules;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using ConfigSuite.Internationalization;

namespace TagsEditor
{
    /// <summary>
    /// Логика взаимодействия для TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Compares the document's partial path with name, ignoring case; when the path is empty,
        /// name with tabs replaced by slashes is used instead. Only a match on a dirty document
        /// leads to the Yes/No/Cancel prompt.
        /// </summary>
        private void PromptSaveIfDirty(string name)
        {
            string sPath;
            sPath = Paths.GetParcialPath(Document.FullName);
            if (String.IsNullOrEmpty(sPath))
            {
                sPath = name.Replace('\t', '/');
            }
            if (!String.IsNullOrEmpty(sPath))
            {
                // A different name means the prompt concerns another document, so nothing is
                // asked.
                if (!sPath.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }                              
                if (Document.IsDirty)
                {
                    if (document != null)
                    {
                        MessageBoxResult result = WPFHelpers.Dialogs.CustomMessageBox.Show(
                            String.Format(StringTable.TagDirty_Question, document.Name), StringTable.Notification, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.No)
                            return;
                        // Cancel throws NewTagException so that the caller's operation is aborted
                        // rather than continued.
                        if (result == MessageBoxResult.Cancel)
                            throw new NewTagException();
                        // Yes goes through MenuCommand, so saving follows the same route as the
                        // Save menu item.
                        if (result == MessageBoxResult.Yes)
                            MenuCommand("Save");
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события выделения группы тегов
        /// </summary>
        private void RefreshSelectedTag(Controls.TagsList.TagWrapper sender, string sError)
        {
            SelectedTag();
            FindResource("tale");
        }
        /// <summary>
        /// The getter casts TagList.DataContext, so a DataContext of any other type makes the
        /// property throw.
        /// </summary>
        public WPFHelpers.DataVirtualization.VirtualizingCollection<Controls.TagsList.TagWrapper> Items
        {
            get
            {
                return ((VirtualizingCollection<Controls.TagsList.TagWrapper>)TagList.DataContext);
            }
        }

        /// <summary>
        /// Returns the field itself, so changes made by callers change the view's tracking list.
        /// </summary>
        public List<IndexTagWrapper> ListChangedTags
        {
            get
            {                
                return indexTagWrappers;
            }
        }

        /// <summary>
        /// Wraps each non-null object and gives it the next index counting from startIndex, so
        /// nulls use up no index. For example, objects A, null, B with startIndex 5 get indexes 5
        /// and 6. All wrappers go into the list in one InsertManyElements call, and TagNames is
        /// neither checked nor updated.
        /// </summary>
        public List<Controls.TagsList.TagWrapper> InsertTags(List<object> newTags, int startIndex)
        {
            List<int> indexes = new List<int>();
            List<Controls.TagsList.TagWrapper> tags = new List<Controls.TagsList.TagWrapper>();
            foreach(var tag in newTags)
            {
                if (tag != null)
                {
                    Controls.TagsList.TagWrapper nTag = new Controls.TagsList.TagWrapper(this, tag, false);
                    nTag.RegisterOnCloneTag(HandleTagClone);
                    nTag.RegisterGetItemIndex(GetItemIndex);                    
                    // The discard reads TagObject after both callbacks are registered, so whatever
                    // the getter does happens before the wrapper enters the list.
                    _ = nTag.TagObject;                                    
                    indexes.Add(startIndex);
                    tags.Add(nTag);
                    startIndex += 1;
                }
            }            
            TagList.GetVirtualizingCollection().ItemsProvider.InsertManyElements(indexes, tags);
            return tags;
        }

        /// <summary>
        /// Вставка тега в список
        /// </summary>
        /// <param name="newTag">тег с номером вкладки</param>
        public Controls.TagsList.TagWrapper Insert(object newTag)
        {
            Controls.TagsList.TagWrapper nulltag = null;

            if (newTag != null)
            {
                int dstPos;
                Controls.TagsList.TagWrapper nTag = new Controls.TagsList.TagWrapper(this, newTag, false);
                nTag.RegisterOnCloneTag(HandleTagClone);
                nTag.RegisterGetItemIndex(GetItemIndex);
                _ = nTag.TagObject;
                VirtualizingCollection<Controls.TagsList.TagWrapper> _list = TagList.GetVirtualizingCollection();
                // Without a collection, the wrapper is returned unlisted and TagNames stays
                // unchanged.
                if (_list == null)
                {
                    return nTag;
                }
                // Add returns true only for a name not yet present, and in that case the tag is
                // appended to the end of the list.
                if (TagNames.Add(nTag.Name))
                {
                    _list.ItemsProvider.AddElement(nTag);
                    return nTag;
                }
                // With a duplicate name and overwrite off, the list is left as it was, but a new
                // wrapper is still returned, so the result does not show whether anything was
                // added.
                if (!ImportExport.toOverWrite)
                {
                    return nTag;
                }
                // The match ignores case and skips entries whose Data is not loaded.
                var element = _list.FirstOrDefault((DataWrapper<Controls.TagsList.TagWrapper> x) =>
                    x != null && x.Data != null && string.Equals(x.Data.Name, nTag.Name, StringComparison.CurrentCultureIgnoreCase)); 
                if (element != null)
                {
                    dstPos = _list.IndexOf(element);
                    if (dstPos > -1)
                    {
                        // The old entry and its position are recorded before it is removed.
                        PushTagMemento(new TagMemento2(dstPos, _list[dstPos]));
                        _list.RemoveAt(dstPos);
                        // Inserting at the same position keeps the list order intact.
                        _list.ItemsProvider.InsertElement(dstPos, nTag);
                        return nTag;
                    }
                }
                return nTag;
            }
            return nulltag;
        }

        /// <summary>
        /// Finds the cloned object's position in tagObjects, then the indexTagWrappers entry with
        /// that Index, and points that entry at sender. For example, hTag at tagObjects[4] and the
        /// entry with Index 4 at indexTagWrappers[2] give sender.Index = 2.
        /// </summary>
        private void HandleTagClone(Controls.TagsList.TagWrapper sender, object hTag)
        {
            if ((sender == null) || (hTag == null))
            {
                throw new ArgumentException();
            }
           
            // Unregistering comes before the lookups, so the handler stops firing for this wrapper
            // even when nothing matches.
            sender.UnregisterOnCloneTag(HandleTagClone);
  
            int index = tagObjects.IndexOf(hTag);  
            if(index < 0)
            {
                return;
            }
            int pos = indexTagWrappers.FindIndex((x) => x != null && x.Index == index);
            if((pos < 0) || (indexTagWrappers[pos] == null))
            {
                return;
            }
            indexTagWrappers[pos].Wrapper = sender;
            sender.Index = pos;

            return;
        }

        /// <summary>
        /// Вставка тега в список
        /// </summary>
        /// <param name="tag">тег с номером вкладки</param>
        public WPFHelpers.DataVirtualization.DataWrapper<Controls.TagsList.TagWrapper> Insert(object tag, string sTagName)
        {
            object newTag = tag;
            bool bIsNewTag = false;
            if ((newTag == null) && (!TagNames.Contains(sTagName)))
            {
                newTag = Controls.TagsList.TagWrapper.Allocator.alloc("Integer");
                ((ITypeString)newTag).SetName(document.Manager, sTagName);
                bIsNewTag = true;
            }
            if (newTag != null)
            {
                Controls.TagsList.TagWrapper nTag = new Controls.TagsList.TagWrapper(this, newTag, bIsNewTag);
                nTag.RegisterOnCloneTag(HandleTagClone);
                nTag.RegisterGetItemIndex(GetItemIndex);
                nTag.IsNew = bIsNewTag;
                if (TagNames.Add(nTag.Name))
                {
                    // The wrapper is added at position 0 of a DataWrapper, and the name has
                    // already been added to TagNames at this point.
                    DataWrapper<Controls.TagsList.TagWrapper> p = new DataWrapper<Controls.TagsList.TagWrapper>(0, nTag);                    
                    // When there is no collection, p is still returned and the name remains in
                    // TagNames.
                    TagList.GetVirtualizingCollection()?.Add(p);
                    return p;
                }
            }
            return null;
        }

        public IDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                // The cast means a document that is not a TDocument makes the setter throw.
                document = (TDocument)value;
            }
        }

        /// <summary>
        /// Unknown command strings do nothing, and SaveAll is handled the same way as Save.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            switch (cmd)
            {
                case "Export":
                    Export();
                    break;
                case "Import":
                    Import();
                    break;
                case "InsertTag":
                    InsertTag();
                    break;
                case "RemoveTag":
                    RemoveTag();
                    break;
                case "SaveAs":
                    // Writes only when ValidateTags passes, and hands over both tracking lists.
                    if (ValidateTags())//сохранить как...
                    {
                        document.SaveAs(indexTagWrappers, tagObjects);
                    }
                    break;
                case "SaveAll":
                case "Save":
                    Save();
                    break;
            }
        }
    }
}
