/*
 * Connects the virtualized tag list to the view's caches and to the property panel.
 * indexTagWrappers holds one entry per row, which either stores a wrapper or points by Index into
 * tagObjects, the raw tag objects. GetTagWrapperRange builds wrappers for a page of rows, and
 * ReleaseTagWrappers unhooks them and keeps cloned ones in their row entry so later pages reuse
 * them. Selection, property and type-update methods read these caches, and ClearCaches empties
 * them together with undo history and names.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;
using WPFHelpers;
using WPFHelpers.DataVirtualization;

namespace TagsEditor
{
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Returns null when the list is absent, when index is at or past Items.Count, or when the
        /// row is not a DataWrapper&lt;TagWrapper&gt;. Otherwise it returns the wrapped tag.
        /// </summary>
        public TagWrapper GetTag(int index)
        {             
            if (TagList == null)
            {
                return null;
            }

            if (TagList.Items.Count <= index)
            {
                return null;
            }

            var item = TagList.Items[index] as DataWrapper<TagWrapper>;

            if (item == null)
            {
                return null;
            }

            return item.Data;
        }

        public void SetSelectedItem(TagWrapper item, bool forced = false)
        {
            int iIndex;
            // Unless forced, selecting the tag that is already selected does nothing, so focus is
            // not moved again.
            if (!forced) 
            {
                if (TagList.SelectedItem is DataWrapper<TagWrapper>)
                {
                    if (((DataWrapper<TagWrapper>)TagList.SelectedItem).Data == item)
                    {
                        return;
                    }
                }
            }

            iIndex = item.Index;
            // A negative Index means the row is not yet known. Cloned tags are looked up among the
            // row entries, and others by their raw object in tagObjects. If neither is found,
            // IndexOf yields -1 and the lookup runs again on the next call.
            if (iIndex < 0)
            {
                if (item.IsCloned)
                {
                    iIndex = indexTagWrappers.IndexOf(new IndexTagWrapper(item));
                }
                else
                {
                    iIndex = tagObjects.IndexOf(item.GetRawTagObject());
                }
                item.Index = iIndex;
            }

            try
            {
                // Focus moves to the tag name only while inserting or while a focus request is
                // pending, and never during undo/redo. Any exception from focusing is swallowed.
                if (!undoHistory.InUndoRedo)
                {
                    if (isInsertingTag || isFocusPending)
                    {
                        TagList.SetFocusTagName(item.Index, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Empties undo history, names, row entries and raw objects together so none of them keeps
        /// pointing at tags the others no longer hold.
        /// </summary>
        private void ClearCaches(object sender, EventArgs e)
        {

            undoHistory.Clear();

            TagNames.Clear();

            indexTagWrappers.Clear();

            tagObjects.Clear();

        }

        /// <param name="start">The start index.</param>
        /// <param name="count">The number of items per page that need to be created.</param>
        private IList<TagWrapper> GetTagWrapperRange(int start, int count)
        {
            // For each row from start to start+count-1, a stored wrapper wins; otherwise the
            // entry's Index selects from tagObjects when in range. Rows with no entry or no object
            // are skipped, so the list can be shorter than count. For example, start=10 and
            // count=5 with 12 entries gives at most 2 items.
            List<TagWrapper> items = new List<TagWrapper>();
            int iActualIndex = 0;
            object tagObject;
            TagWrapper result = null;
            bool bIsCloned = false;

            for (int offset = 0; offset < count; offset++)
            {
                tagObject = null;

                iActualIndex = start + offset;

                if (indexTagWrappers.Count > iActualIndex)
                {
                    IndexTagWrapper indexTagWrapper = indexTagWrappers[iActualIndex];
                    if (indexTagWrapper != null)
                    {
                        if (indexTagWrapper.Wrapper != null)
                        {
                            tagObject = indexTagWrapper.Wrapper;
                        }
                        else if ((indexTagWrapper.Index >= 0) && (indexTagWrapper.Index < tagObjects.Count))
                        {
                            tagObject = tagObjects[indexTagWrapper.Index];
                        }
                    }
                }

                if (tagObject != null)
                {
                    // A reused wrapper is marked not cloned. A new one is built as not cloned and
                    // hooked to the clone and index callbacks.
                    TagWrapper existingWrapper = tagObject as TagWrapper;
                    if (existingWrapper != null)
                    {
                        existingWrapper.IsCloned = false;
                        result = existingWrapper;
                    }
                    else
                    {
                        bIsCloned = false;
                        result = new TagWrapper(this, tagObject, bIsCloned);
                        result.RegisterOnCloneTag(HandleTagClone);
                        result.RegisterGetItemIndex(GetItemIndex);
                    }
                    // Every returned wrapper gets the property-changed handler; ReleaseTagWrappers
                    // removes it when the page is dropped.
                    result.RegisterOnPropertyChanged(OnPropertyChangedEvent);
                    items.Add(result);
                }
            }

            return items;
        }

        /// <summary>
        /// Assumes wrappers[i] belongs to row start+i, matching the order GetTagWrapperRange
        /// produced.
        /// </summary>
        private void ReleaseTagWrappers(int start, IList<TagWrapper> wrappers)
        {
            for (int i = 0; i < wrappers.Count; i++)
            {
                TagWrapper wrapper = wrappers[i];
                if (wrapper != null)
                {
                    wrapper.UnregisterOnPropertyChanged(OnPropertyChangedEvent);

                    // A cloned wrapper is kept in its row entry so the next page load returns it,
                    // with its edits, instead of rebuilding it from tagObjects. Rows past the
                    // cache are skipped.
                    if (wrapper.IsCloned)
                    {
                        if ((indexTagWrappers.Count > start + i) && (start + i < indexTagWrappers.Count))
                          indexTagWrappers[start + i].Wrapper = wrapper;

                    }
                }
            }
        }

        private void AddIndexedWrapper(TagWrapper wrapper)
        {
            indexTagWrappers.Add(new IndexTagWrapper(wrapper));
 
        }

        /// <summary>
        /// Records the name and a row entry carrying its position; RemoveIndexedWrapper undoes
        /// both.
        /// </summary>
        private void InsertIndexedWrapper(int index, TagWrapper wrapper)
        {

            TagNames.Add(wrapper.Name);


            // Entries at and after index shift up one place; the Index values they already hold
            // are left unchanged here.
            indexTagWrappers.Insert(index, new IndexTagWrapper(index, wrapper));

        }

        private void RemoveIndexedWrapper(int index, TagWrapper wrapper)
        {
            TagNames.Remove(wrapper.Name);
            indexTagWrappers.RemoveAt(index);
        }

        public void OnSelected(BoolEventArgs e)
        {
            // When the view itself did not change, the list selection is cleared and nothing else
            // happens.
            if (!e.ViewChanged)
            {
                TagList.SelectedIndex = -1;
                return;
            }

            // In alarm mode the alarm history property is created on first use and passed to the
            // TDock that is the parent of the parent Grid. If that hierarchy is not present, the
            // call stops without notice.
            if (isAlarmMode)
            {
                if (m_oAlarmHistoryProperty == null)
                {
                    CreateAlarmHistory();
                }

                currentProperty = m_oAlarmHistoryProperty;

                Grid parentGrid = Parent as Grid;
                if (parentGrid == null)
                {
                    return;
                }

                TDock dock = parentGrid.Parent as TDock;
                if (dock == null)
                {
                    return;
                }

                dock.OnSelected(currentProperty);
                return;
            }

            // Otherwise the selected tag is shown in the property panel and ChangedTypes is
            // registered as an updated tags document.
            if (SelectedTag() != null)
            {
                SetSelectedProperty(SelectedTag(), true);

                AbstractEditor.RegisterUpdatedTagsDocument(ChangedTypes);
            }

        }

        public void UpdateTagWrapperObjects(Dictionary<string, string> dChangedTypes, bool applyToAllMembers, Dictionary<string, string> changedTags = null)
        {
            // Kept false while wrappers are updated and set back to true afterwards.
            allowUndoRedo = false;
            // Only rows currently in use are updated unless applyToAllMembers is set.
            if (!applyToAllMembers)
            {
                Items.ApplyToInUseMembers(tagWrapper => UpdateWrapperTags(tagWrapper, dChangedTypes, changedTags));
            }
            else
            {
                if (changedTags != null)
                {
                    Items.ApplyToAllMembers(tagWrapper => UpdateWrapperTags(tagWrapper, dChangedTypes, changedTags));
                }
                else
                {
                    Items.ApplyToAllMembers(tagWrapper => UpdateWrapperTags(tagWrapper, dChangedTypes));
                }
            }
            allowUndoRedo = true;
        }

        private bool UpdateWrapperTags(TagWrapper tagWrapper, Dictionary<string, string> dChangedTypes, Dictionary<string, string> changedTags = null)
        {
            // A non-cloned wrapper gets only the type changes, and changedTags is ignored for it.
            if (!tagWrapper.IsCloned)
            {
                tagWrapper.UpdateTagWrapperObject(dChangedTypes);
            }
            else
            {
                // A cloned wrapper is matched to the row entry with the same Index. Both the
                // stored wrapper and the given one are updated, with changedTags when supplied.
                // Without a matching entry, only the type changes are applied.
                var indexTagWrapper = indexTagWrappers.FindIndex(x => x.Index == tagWrapper.Index);
                if (indexTagWrapper >= 0)
                {
                    var item = indexTagWrappers[indexTagWrapper];
                    if (item != null && item.Wrapper != null)
                    {
                        if (changedTags != null)
                        {
                            item.Wrapper.UpdateTagWrapperObject(dChangedTypes, changedTags);
                        }
                        else
                        {
                            item.Wrapper.UpdateTagWrapperObject(dChangedTypes);
                        }
                    }
                    if (changedTags != null)
                    {
                        tagWrapper.UpdateTagWrapperObject(dChangedTypes, changedTags);
                    }
                    else
                    {
                        tagWrapper.UpdateTagWrapperObject(dChangedTypes);
                    }
                }
                else
                {
                    tagWrapper.UpdateTagWrapperObject(dChangedTypes);
                }
            }

            // Every wrapper is flagged as changed on TagTypes. The true result lets the method
            // serve as the per-member callback.
            tagWrapper.SetChanged("TagTypes");
            return true;
        }

        public FrameworkElement Container
        {
            // No container element is exposed.
            get { return null; }
        }

        public event EventHandler Saved
        {
            // Handlers are discarded, so subscribing to Saved, Loaded or Selected has no effect.
            add { ; }
            remove { ; }
        }

        public event EventHandler Loaded
        {
            add { ; }
            remove { ; }
        }

        public Kernel.Messages.EditorReference LateHighlight
        {
            get
            {
                return lateHighlightReference;
            }
            set
            {
                // A reference of any other type is stored as null.
                lateHighlightReference = value as Kernel.Messages.TagEditorReference;
            }
        }

        public void OnSelected()
        {

        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            // Alarm mode always returns the alarm history property, creating it on first use.
            if (isAlarmMode)
            {
                if (m_oAlarmHistoryProperty == null)
                {
                    CreateAlarmHistory();
                }
                return m_oAlarmHistoryProperty;
            }

            // Otherwise the document property is built once and then cached. DTE documents get
            // DTDocProperty; others get TDocProperty with a property-changed handler. The casts
            // throw if Document is not a TDocument.
            if (DocProperty != null)
            {
                return DocProperty;
            }

            if (((TagsEditor.TDocument)Document).IsDTE)
            {
                DocProperty = new TagsEditor.PropertyObjects.DTDocProperty((TDocument)Document);
            }
            else
            {
                DocProperty = new TagsEditor.PropertyObjects.TDocProperty((TDocument)Document);
                ((Editors.AbstractPropertyContainer)DocProperty).RegisterOnPropertyChanged(TPropertyChanged);
            }

            return DocProperty;
        }

        public event MouseButtonEventHandler Selected
        {
            add { }
            remove { }
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose(true) has already done the cleanup.
            GC.SuppressFinalize(this);
        }
    }
}
