/*
 * Tears down a tag editor view and works out which tag name the alarm view should show. Dispose
 * removes every handler the view registered on services, property objects, the alarm view, the tag
 * list and each tag wrapper, then disposes, clears and nulls the objects it holds. GetItemIndex
 * finds a wrapper's position in one of two backing lists, depending on whether the wrapper is
 * cloned. OnTagButtonClick reads the alarm tag name before switching views, then either refreshes
 * the tag selection or selects that name in the alarm view.
 */
using System.Linq;
using System.Windows;
using Editors;
using Editors.Controls;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
    public partial class TView
    {
        protected virtual void Dispose(bool disposing)
        {
            // Teardown runs once. The flag is set at the end even when disposing is false, and in
            // that case setting the flag is the only effect.
            if (isDisposed) return;

            if (disposing)
            {
                // Removes the handlers registered on the tag manager, grids, editor, new-tag and
                // wrapper sources, so they no longer call into this view after disposal.
                TagManager.UnregisterOnTagManagerReloaded(OnTagManagerReloaded);
                TagsGrid.UnregisterUpdateView(TagsGridUpdateView);
                AbstractEditor.UnregisterUpdatedTagsDocument(OnUpdatedTagsDocument);
                TagsGrid.UnregisterInsertNewTag(TagsGrid_InsertNewTag);
                TagViewer.UnregisterUpdateView(TagViewerUpdateView);
                // TagsGridUpdateView is registered with both TagsGrid and ViewUpdater, so it has
                // to be removed from each.
                ViewUpdater.UnregisterUpdateView(TagsGridUpdateView);
                NewTag.UnregisterCanSaveNewTag(PromptSaveIfDirty);
                NewTag.UnregisterUpdateNewTag(OnNewTagUpdated);
                TagWrapper.SelectTagType -= RefreshSelectedTag;
                PreviewKeyDown -= HandleTagListKeyDown;
                PreviewMouseDown -= OnPreviewMouseDown;
                PreviewMouseRightButtonDown -= OnPreviewMouseRightButtonDown;

                // currentProperty and alarmProperty share the same three handlers. Each one is
                // unhooked before it is disposed and nulled.
                if (currentProperty != null)
                {
                    currentProperty.UnregisterOnPropertyChanged(TPropertyChanged);
                    currentProperty.UnregisterOnPropertyChanging(HandlePropertyChanging);
                    currentProperty.UnregisterOnUpdateProperty(OnUpdateProperty);
                    currentProperty.Dispose();
                    currentProperty = null;
                }

                if (alarmProperty != null)
                {
                    alarmProperty.UnregisterOnPropertyChanged(TPropertyChanged);
                    alarmProperty.UnregisterOnPropertyChanging(HandlePropertyChanging);
                    alarmProperty.UnregisterOnUpdateProperty(OnUpdateProperty);
                    alarmProperty.Dispose();
                    alarmProperty = null;
                }

                // DocProperty only has its property-changed handler removed before disposal.
                if (DocProperty != null)
                {
                    DocProperty.UnregisterOnPropertyChanged(TPropertyChanged);
                    DocProperty.Dispose();
                    DocProperty = null;
                }

                if (undoHistory != null)
                {
                    undoHistory.Clear();
                    undoHistory = null;
                }

                if (document != null)
                {
                    document.Dispose();
                    document = null;
                }

                if (TagNames != null)
                {
                    TagNames.Clear();
                    TagNames = null;
                }

                // AlarmView is disposed but its reference is kept, unlike TagList, which is nulled
                // after its wrappers are unhooked.
                if (AlarmView != null)
                {
                    AlarmView.UnregisterUndoRedoPaste(HandleUndoRedoPaste);
                    AlarmView.Dispose();
                }

                if (TagList != null)
                {
                    var tagsCollection = TagList.GetVirtualizingCollection();
                    if (tagsCollection != null)
                    {
                        // Walks the virtualizing collection by index and skips null entries. Each
                        // remaining wrapper's data has its clone, index and property-changed
                        // handlers removed.
                        for (int index = 0; index < tagsCollection.Count; index++)
                        {
                            var wrapper = tagsCollection.ElementAtOrDefault(index);
                            if (wrapper == null) continue;

                            wrapper.Data.UnregisterOnCloneTag(HandleTagClone);
                            wrapper.Data.UnregisterGetItemIndex(GetItemIndex);
                            wrapper.Data.UnregisterOnPropertyChanged(OnTagWrapperPropertyChanged);
                        }
                    }

                    TagList.UnregisterPasteNewTag(PasteTags);
                    TagList.UnregisterInsertTag(InsertTag);
                    TagList.UnregisterDataGridSelectionChanged(ApplySelection);
                    TagList.UnregisterUndoRedoPaste(HandleUndoRedoPaste);
                    TagList.Dispose();
                }

                if (indexTagWrappers != null)
                {
                    indexTagWrappers.Clear();
                    indexTagWrappers = null;
                }

                if (tagObjects != null)
                {
                    tagObjects.Clear();
                    tagObjects = null;
                }

                TagList = null;
            }

            isDisposed = true;
        }

        public int GetItemIndex(TagWrapper item)
        {
            // A cloned wrapper is looked up in indexTagWrappers through a new IndexTagWrapper
            // built from the item, so a match relies on IndexTagWrapper equality. Any other
            // wrapper is looked up by its raw tag object in tagObjects.
            if (item.IsCloned)
            {
                return indexTagWrappers.IndexOf(new IndexTagWrapper(item));
            }
            return tagObjects.IndexOf(item.GetRawTagObject());
        }
        
        public int GetSelectedIndex() { return TagList.SelectedIndex; }
        public void SetSelectedIndex(int newIndex) { TagList.SelectedIndex = newIndex; }

        private void OnTagButtonClick(object sender, RoutedEventArgs e)
        {
            // Only the button named "btTag" selects the tag view. Any other sender selects the
            // alarm view.
            var isTagView = ((FrameworkElement)sender).Name == "btTag";

            // The name is read before SelectView runs, so it reflects the selection as it was
            // before the view switch.
            string alarmTagName = getAlarmTagName();

            SelectView(isTagView);

            if (isTagView)
            {
                RefreshTagSelection();
                return;
            }

            AlarmView.SelectItem(alarmTagName);
        }

        private string getAlarmTagName()
        {
            // The member-based lookup takes precedence. The simple-type lookup only runs when the
            // member-based one yields null.
            var res = getAlarmTagNameFromWithMembers();
            if (res != null) return res;

            return getAlarmTagNameFromSimple();
        }

        private string getAlarmTagNameFromSimple()
        {
            // Array (one to three dimensions), tag manager and sample tag properties supply their
            // alarm settings name. Any other property type gives null.
            if (SelectedTProperty is TPropertyTagArray1Dim array)
                return array.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagArray2Dim array2D)
                return array2D.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagArray3Dim array3D)
                return array3D.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagManager tagManager)
                return tagManager.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertySampleTag sampleTag)
                return sampleTag.GetAlarmsSettingsName();

            return null;
        }

        private string getAlarmTagNameFromWithMembers()
        {
            // A plain tag returns its own name. A property with members returns its selected
            // member's name, but only when that member is a TPropertyTag; otherwise the result is
            // null.
            if (SelectedTProperty is TPropertyTag selectedTag) return selectedTag.TagName.Text;

            if (!(SelectedTProperty is ITPropertyWithMembers tPropertyWithMembers)) return null;

            var tag = tPropertyWithMembers.SelectedMember as TPropertyTag;
            if (tag == null) return null;

            return tag.TagName.Text;
        }
    }
}
