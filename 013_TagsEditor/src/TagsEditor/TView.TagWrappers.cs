/*
 * Adapts the tags grid view to its editor host, translating between the virtualized list's rows
 * and the view's own tag storage. indexTagWrappers holds one entry per row: either a cached
 * wrapper or a position in selectedItems, whose raw object gets wrapped when the row is fetched.
 * GetTagWrapperRange builds wrappers for a page of rows and hooks their handlers.
 * UnregisterWrapperHandlers releases a page and keeps cloned wrappers so a later fetch reuses
 * them. InsertIndexWrapper and RemoveIndexWrapper keep tagNames in step with those entries.
 */
using AlarmsEditor;
using AvalonDock;
using Kernel;
using Kernel.Messages;
using Memento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;
using WPFHelpers.DataVirtualization;
using TagsList = TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public partial class TView : Grid, Editors.IView, Editors.ISelectable, IDisposable
    {
        public TagsList.TagWrapper GetTag(int index)
        {
            // Returns null when there is no list or collection, when the index falls outside
            // 0..Count-1, or when the row holds no item; otherwise it returns the TagWrapper
            // inside the row.
            var obj = TagList?.GetVirtualizingCollection();
            if (obj != null)
            {
                if (index >= obj.Count)
                    return null;

                if (index < 0)
                    return null;

                var item = obj[index];
                if (null == item)
                    return null;

                return item.Data;
            }

            return null;
        }

        public void SetSelectedItem(TagsList.TagWrapper item, bool forced = false)
        {
            // Unless forced, reselecting the wrapper already shown as the selected row does
            // nothing.
            if (!forced && TagList.SelectedItem is DataWrapper<TagWrapper>)
            {
                if ((TagList.SelectedItem as DataWrapper<TagWrapper>).Data == item)
                    return;
            }

            // A negative Index means the row position is unknown: cloned wrappers are looked up
            // among the row entries, others by their raw object in selectedItems. The result is
            // written back, so it can still be -1 if neither search finds it.
            int index = item.Index;
            if (index < 0)
            {
                if (item.IsCloned)
                {
                    index = indexTagWrappers.IndexOf(new IndexTagWrapper(item));
                }
                else
                {
                    index = selectedItems.IndexOf(item.GetTagObjectRaw());
                }

                item.Index = index;
            }

            try
            {
                // Focus only moves outside undo/redo replay, and only when the alarm view is
                // active or a focus request is pending; any exception ends the call with no focus
                // change.
                if (!undoRedoHistory.InUndoRedo)
                {
                    if (isAlarmViewActive || isFocusPending)
                    {
                        TagList.SetFocusTagName(item.Index, true);
                    }
                }
            }
            catch (Exception e) { return; }

        }

        private void OnUnload(object a, System.EventArgs c)
        {
            // Drops undo history and all row bookkeeping when the view unloads.
            undoRedoHistory.Clear();
            selectedItems.Clear();
            indexTagWrappers.Clear();
            tagNames.Clear();
        }

        private IList<TagsList.TagWrapper> GetTagWrapperRange(int nIndex, int nCount)
        {
            IList<TagsList.TagWrapper> tagWrapper = new List<TagsList.TagWrapper>();

            int index = 0;

            // Rows past the end of indexTagWrappers, null entries, and entries with neither a
            // wrapper nor a valid selectedItems position are skipped, so the result can be shorter
            // than nCount. For example nIndex=10, nCount=3 with 11 entries checks only row 10 and
            // returns at most one wrapper.
            for (int m_i = 0; m_i < nCount; ++m_i)
            {
                TagsList.TagWrapper oWrapper = null;
                object oObjInCollection = null;

                index = nIndex + m_i;

                if (indexTagWrappers.Count > index)
                {
                    IndexTagWrapper idxTagWrapper = indexTagWrappers[index];

                    if (idxTagWrapper != null)
                    {
                        if (idxTagWrapper.Wrapper != null)
                        {
                            oObjInCollection = idxTagWrapper.Wrapper;
                        }
                        else if (idxTagWrapper.Index >= 0 && idxTagWrapper.Index < selectedItems.Count)
                        {
                            oObjInCollection = selectedItems[idxTagWrapper.Index];
                        }
                    }
                }

                if (oObjInCollection != null)
                {
                    // A stored wrapper is reused and its IsCloned flag cleared; a raw object gets
                    // a new non-cloned wrapper with the clone and index callbacks attached.
                    if (oObjInCollection is TagsList.TagWrapper)
                    {
                        TagsList.TagWrapper cloneTag = (TagsList.TagWrapper)oObjInCollection;
                        cloneTag.IsCloned = false;
                        oWrapper = cloneTag;
                    }
                    else
                    {
                        bool asClone = false;

                        oWrapper = new TagsList.TagWrapper(this, oObjInCollection, asClone);
                        oWrapper.RegisterOnCloneTag(UpdateTagIndex);
                        oWrapper.RegisterGetItemIndex(GetItemIndex);
                    }
                    // Each returned wrapper gets the property-changed handler, which
                    // UnregisterWrapperHandlers removes again.
                    oWrapper.RegisterOnPropertyChanged(TagPropertyChanged);
                    tagWrapper.Add(oWrapper);
                }
            }

            return tagWrapper;
        }

        private void UnregisterWrapperHandlers(int index, IList<TagWrapper> data)
        {
            // data[i] is the wrapper for row index + i, matching the range given to
            // GetTagWrapperRange.
            for (int i = 0; i < data.Count; ++i)
            {
                if (data[i] != null)
                {
                    data[i].UnregisterOnPropertyChanged(TagPropertyChanged);

                    // A cloned wrapper is stored in its row entry so a later GetTagWrapperRange
                    // returns it instead of rebuilding one from selectedItems; rows beyond the
                    // entry list are left alone.
                    if (data[i].IsCloned)
                    {
                        if (indexTagWrappers.Count > index + i && index + i < indexTagWrappers.Count)
                        {
                            indexTagWrappers[index + i].Wrapper = data[i];
                        }
                    }
                }
            }
        }

        private void AddClonedTagToList(TagWrapper tag)
        {
            indexTagWrappers.Add(new IndexTagWrapper(tag));
        }

        private void InsertIndexWrapper(int nIndex, TagWrapper tag)
        {
            // tagNames gains the name while the entry is placed at nIndex, shifting later rows
            // down by one.
            tagNames.Add(tag.Name);

            indexTagWrappers.Insert(nIndex, new IndexTagWrapper(nIndex, tag));
        }


        private void RemoveIndexWrapper(int nIndex, TagWrapper tag)
        {
            // The name is removed by value and the entry by position, so tag must be the wrapper
            // at nIndex for the two collections to stay matched.
            tagNames.Remove(tag.Name);

            indexTagWrappers.RemoveAt(nIndex);
        }

        public System.Windows.FrameworkElement Container
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// Empty accessors: handlers added to this event are discarded and never called.
        /// </summary>
        public event EventHandler Saved
        {
            add { }
            remove { }
        }

        public event EventHandler Loaded
        {
            add { }
            remove { }
        }

        public EditorReference LateHighlight
        {
            set
            {
                // Any reference that is not a TagEditorReference is stored as null.
                lateHighlightTarget = value as TagEditorReference;
            }
            get
            {
               return lateHighlightTarget;
            }
        }

        public void OnSelected()
        {
        }

        public Editors.IPropertyContainer getPropertyForDoc()
        {
            // In property mode the alarm history property is returned, created on first use.
            if (isPropertyMode)
            {
                if (null == m_oAlarmHistoryProperty)
                {
                    InitAlarmHistory();
                }

                return m_oAlarmHistoryProperty;
            }

            // The document property is built once and cached, so IsDTE is only read on the first
            // call; only the TDocProperty branch registers TPropertyChanged.
            if (null == docProperty)
            {
                if (((TDocument)Document).IsDTE)
                {
                    docProperty = new DTDocProperty((TDocument)Document);
                }
                else
                {
                    docProperty = new TDocProperty((TDocument)Document);
                    docProperty.RegisterOnPropertyChanged(TPropertyChanged);
                }
            }

            return docProperty;
        }

        public void UpdateTagWrapperObjects(Dictionary<string, string> dChangedTypes, bool applyToAllMembers, Dictionary<string, string> changedTags = null)
        {
            // Undo/redo recording is switched off for the whole bulk update and switched back on
            // afterwards.
            allowUndoRedo = false;

            if (applyToAllMembers)
            {
                if (null != changedTags)
                {
                    Items.ApplyToAllMembers((a) => UpdateTagWrapper(a, dChangedTypes, changedTags));
                }
                else
                {
                    Items.ApplyToAllMembers((a) => UpdateTagWrapper(a, dChangedTypes));
                }
            }
            else
            {
                // The in-use path never passes changedTags, so tag renames apply only when
                // applyToAllMembers is true.
                Items.ApplyToInUseMembers((a) => UpdateTagWrapper(a, dChangedTypes));
            }

            allowUndoRedo = true;

        }

        private bool UpdateTagWrapper(TagsList.TagWrapper tag, Dictionary<string, string> changedTypes, Dictionary<string, string> tpmu = null)
        {
            IndexTagWrapper item;
            // Non-cloned wrappers take only the type changes.
            if (tag.IsCloned == false)
            {
                tag.UpdateTagWrapperObject(changedTypes);
            }
            else
            {
                // Cloned wrappers look up the row entry holding this wrapper; when tpmu is given,
                // both the entry's wrapper and tag receive the type and tag maps.
                int nIndex = indexTagWrappers.FindIndex(x => x.Wrapper == tag);
                if (nIndex >= 0)
                {
                    item = indexTagWrappers[nIndex];
                    if (item != null)
                    {
                        if (null != tpmu)
                        {
                            if (item.Wrapper != null)
                            {
                                item.Wrapper.UpdateTagWrapperObject(changedTypes, tpmu);
                            }

                            tag.UpdateTagWrapperObject(changedTypes, tpmu);
                        }
                        else
                        {
                            if (item.Wrapper != null)
                            {
                                item.Wrapper.UpdateTagWrapperObject(changedTypes, null);
                            }
                            tag.UpdateTagWrapperObject(changedTypes);
                        }
                    }
                    else
                    {
                        tag.UpdateTagWrapperObject(changedTypes, tpmu);
                    }
                }
                else
                {
                    // With no matching entry, only the type changes are applied and tpmu is
                    // ignored.
                    tag.UpdateTagWrapperObject(changedTypes);
                }
            }
            // Every path raises a TagTypes change and returns true.
            tag.SetChanged("TagTypes");

            return true;
        }


        public void Dispose() {
            // Releases resources through Dispose(bool) and stops the finalizer from running again.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public event MouseButtonEventHandler Selected {
            add {}
            remove {}
        }

        public void OnSelected(Editors.BoolEventArgs e) {

            // A view change in property mode shows the alarm history property through the hosting
            // TDock, reached as the parent Grid's parent; without that Grid nothing is shown.
            if (e.ViewChanged)
            {
                if (isPropertyMode)
                {
                    if (m_oAlarmHistoryProperty == null)
                    {
                        InitAlarmHistory();
                    }

                    currentProperty = m_oAlarmHistoryProperty;

                    var container = this.Parent as Grid;
                    if (container == null)
                        return;

                    TDock parentWindow = container.Parent as TDock;
                    if (parentWindow != null)
                    {
                        parentWindow.OnSelected(currentProperty);
                    }
                }
                else if (SelectedTag() != null)
                {
                    // Otherwise the selected tag's properties are shown and OnUpdateMetaClient is
                    // registered for tag document updates.
                    SetSelectedProperty(SelectedTag(), true);
                    Editors.AbstractEditor.RegisterUpdatedTagsDocument(new Editors.AbstractEditor.UpdatedTagsDocument(OnUpdateMetaClient));
                }
            }
            else 
            {
                // When the view is not the one changing, the list selection is cleared.
                TagList.SelectedIndex = -1;
            }
        }

    }
}
