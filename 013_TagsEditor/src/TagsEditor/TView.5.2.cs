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
        /// Clears undo history, names, index entries and raw tag objects together, so no index
        /// entry survives pointing into an emptied tagObjects.
        /// </summary>
        private void ClearCaches(object sender, EventArgs e)
        {

            undoHistory.Clear();

            TagNames.Clear();

            indexTagWrappers.Clear();

            tagObjects.Clear();

        }

        /// <summary>
        /// Undoes GetTagWrapperRange for a page. Wrappers that became cloned while shown are stored
        /// back on their index entry so their state is not lost; others are left to be rebuilt from
        /// tagObjects.
        /// </summary>
        private void ReleaseTagWrappers(int start, IList<TagWrapper> wrappers)
        {
            for (int i = 0; i < wrappers.Count; i++)
            {
                TagWrapper wrapper = wrappers[i];
                if (wrapper != null)
                {
                    wrapper.UnregisterOnPropertyChanged(OnPropertyChangedEvent);

                    if (wrapper.IsCloned)
                    {
                        // Assumes wrappers[i] still sits at position start + i; the bounds check
                        // skips entries that have since been removed.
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
        /// Adds the name and the index entry in one step; RemoveIndexedWrapper undoes both, so the
        /// two stay in step.
        /// </summary>
        private void InsertIndexedWrapper(int index, TagWrapper wrapper)
        {

            TagNames.Add(wrapper.Name);


            indexTagWrappers.Insert(index, new IndexTagWrapper(index, wrapper));

        }

        private void RemoveIndexedWrapper(int index, TagWrapper wrapper)
        {
            TagNames.Remove(wrapper.Name);
            indexTagWrappers.RemoveAt(index);
        }

        private bool UpdateWrapperTags(TagWrapper tagWrapper, Dictionary<string, string> dChangedTypes, Dictionary<string, string> changedTags = null)
        {
            if (!tagWrapper.IsCloned)
            {
                tagWrapper.UpdateTagWrapperObject(dChangedTypes);
            }
            else
            {
                // For a cloned wrapper the parked copy, found by index, is updated as well, so
                // both copies carry the new types.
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

            // Raised for every wrapper visited, whichever branch ran, so bindings on TagTypes
            // refresh.
            tagWrapper.SetChanged("TagTypes");
            return true;
        }
    }
}
