using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using AlarmsEditor;
using AlarmsEditor.Util;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls.TagsList;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;
using WPFHelpers.DataVirtualization;

namespace TagsEditor
{
    /// <summary>
    /// The members of the view that its pieces, its dock and the property pages call and no piece
    /// declares: filling the grid from the document, the property page of a tag, the handlers the
    /// view registers, undo counts, highlight and the refresh around a document's deletion.
    /// </summary>
    public partial class TView
    {
        private bool contentLoaded;

        public int UndoCount
        {
            get { return undoRedoHistory == null ? 0 : undoRedoHistory.UndoCount; }
        }

        public int RedoCount
        {
            get { return undoRedoHistory == null ? 0 : undoRedoHistory.RedoCount; }
        }

        public void FillView()
        {
            FillView(false);
        }

        public void FillView(bool keepSelection)
        {
            FillView(document.Manager, keepSelection);
        }

        /// <summary>
        /// Shows the tags of the manager: one row a tag (the wrappers built page by page through
        /// GetTagWrapperRange), the names known to the name checks, a new undo history, and the
        /// alarms of the tags in the alarm view. With keepSelection the selected row stays selected.
        /// </summary>
        public void FillView(TagManager manager, bool keepSelection)
        {
            if (manager == null)
                return;
            int previousIndex = keepSelection && TagList != null ? TagList.SelectedIndex : -1;

            selectedItems = new List<object>(manager.Tags);
            indexTagWrappers = Enumerable.Range(0, selectedItems.Count).Select(i => new IndexTagWrapper(i)).ToList();
            tagNames.Clear();
            foreach (ITypeString tag in selectedItems.OfType<ITypeString>())
                tagNames.Add(tag.AtomicName);
            reservedNames.Clear();
            foreach (string name in TagManager.RetrieveOtherTagsMap(manager.Name).Keys)
                reservedNames.Add(name);

            TagWrapperItemProvider provider = new TagWrapperItemProvider(selectedItems.Count, GetTagWrapperRange, UnregisterWrapperHandlers, AddClonedTagToList, InsertIndexWrapper, RemoveIndexWrapper);
            VirtualizingCollection<TagWrapper> collection = new VirtualizingCollection<TagWrapper>(provider);
            undoRedoHistory = new UndoRedoHistory<VirtualizingCollection<TagWrapper>>(collection);
            TagList.DataContext = collection;

            if (AlarmView != null && !document.IsDTE)
            {
                ADocument alarms = AlarmsUtil.GetAlarmDocument(manager.Name);
                AlarmView.FillView(manager.Tags, alarms == null ? new List<AlarmItem>() : alarms.Alarms);
                AlarmView.RegisterItemsPropertyChanging(AlarmsPropertyChanging);
                AlarmView.RegisterItemsPropertyChanged(AlarmsPropertyChanged);
            }

            if (previousIndex >= 0 && previousIndex < selectedItems.Count)
                SetSelectedIndex(previousIndex);
        }

        /// <summary>
        /// The property page of a tag object by its kind: structure, vector of 1, 2 or 3
        /// dimensions, numeric, boolean or other tag; null for anything else.
        /// </summary>
        public static TProperty getPropertyForTagObject(object tagObject, bool isUDT)
        {
            ITypeString typeString = tagObject as ITypeString;
            return getPropertyForTagObject(typeString == null ? "" : typeString.AtomicName, tagObject, isUDT);
        }

        public static TProperty getPropertyForTagObject(string name, object tagObject, bool isUDT)
        {
            if (tagObject is TagManager manager)
                return new TPropertyTagManager(name, manager, isUDT);
            if (tagObject is Vector3Dim vector3)
                return new TPropertyTagArray3Dim(name, vector3, isUDT);
            if (tagObject is Vector2Dim vector2)
                return new TPropertyTagArray2Dim(name, vector2, isUDT);
            if (tagObject is Vector1Dim vector1)
                return new TPropertyTagArray1Dim(name, vector1, isUDT);
            if (tagObject is ITagNumeric numeric)
                return new TPropertyTagNumeric(name, numeric, isUDT);
            if (tagObject is ITagBool boolean)
                return new TPropertyBool(name, boolean, isUDT);
            if (tagObject is ITag tag)
                return new TPropertyTag(name, tag, isUDT);
            return null;
        }

        /// <summary>
        /// A row's tag changed (its own setters have pushed the undo step): the document is dirty
        /// and a new name joins the names the checks know.
        /// </summary>
        private void TagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TagWrapper wrapper = sender as TagWrapper;
            if (wrapper == null || !allowUndoRedo)
                return;
            document.IsDirty = true;
            if (e.PropertyName == "Name" && !string.IsNullOrEmpty(wrapper.Name))
                tagNames.Add(wrapper.Name);
        }

        /// <summary>
        /// A property page changed other properties of its tag: the page is shown again.
        /// </summary>
        private void OnPropertyUpdated(TProperty property)
        {
            TDock parentWindow = (Parent as Grid)?.Parent as TDock;
            if (parentWindow != null && currentProperty != null)
                parentWindow.OnSelected(currentProperty);
        }

        /// <summary>
        /// The document's manager was read again from its file (TagManager.ReloadPersistent).
        /// </summary>
        private void OnTagManagerReloaded(string name)
        {
            if (document == null || document.Manager == null || string.Compare(name, document.Manager.Name, true) != 0)
                return;
            if (!CanReloadExternalChanges())
                return;
            document.ReloadManager();
            FillView(document.Manager, true);
        }

        /// <summary>
        /// Other tags documents changed: the selected tag's page is built again.
        /// </summary>
        private void OnUpdateMetaClient()
        {
            TagWrapper selected = SelectedTag();
            if (selected != null)
                SetSelectedProperty(selected, true);
        }

        /// <summary>
        /// Changes made outside are taken only while this view has none of its own unsaved.
        /// </summary>
        public bool CanReloadExternalChanges()
        {
            return document != null && !document.IsDirty;
        }

        /// <summary>
        /// Commits the edits still open in the grids, so a save sees them.
        /// </summary>
        public void UpdateData()
        {
            if (TagList != null && TagList.dgTags != null)
            {
                TagList.dgTags.CommitEdit(DataGridEditingUnit.Cell, true);
                TagList.dgTags.CommitEdit(DataGridEditingUnit.Row, true);
            }
            if (AlarmView != null)
                AlarmView.CommitPendingEdit();
        }

        /// <summary>
        /// Selects the tag a reference names (a search result, a message); kept for later while
        /// the list is not filled yet.
        /// </summary>
        public void Highlight(EditorReference reference)
        {
            TagEditorReference tagReference = reference as TagEditorReference;
            if (tagReference == null)
                return;
            VirtualizingCollection<TagWrapper> collection = TagList == null ? null : TagList.GetVirtualizingCollection();
            if (collection == null)
            {
                lateHighlightTarget = tagReference;
                return;
            }
            string name = tagReference.m_sName ?? "";
            string atomic = name.Contains("/") ? name.Substring(name.IndexOf('/') + 1) : name;
            for (int i = 0; i < selectedItems.Count; i++)
            {
                ITypeString tag = selectedItems[i] as ITypeString;
                if (tag != null && string.Compare(tag.AtomicName, atomic.Split('.', '[')[0], true) == 0)
                {
                    SetSelectedIndex(i);
                    TagList.SetFocusTagName(i, false);
                    break;
                }
            }
            lateHighlightTarget = null;
        }

        /// <summary>
        /// Before the document is deleted or written again by a migration: the undo steps of the
        /// old content go, and with clearOriginalTags the rows are built again from the manager.
        /// The document is marked changed, so the save that follows writes it.
        /// </summary>
        public void RefreshOnDocumentDeleting(bool clearOriginalTags = true)
        {
            if (undoRedoHistory != null)
                undoRedoHistory.Clear();
            if (clearOriginalTags)
                FillView(false);
            document.IsDirty = true;
        }

        /// <summary>
        /// The document's file is gone: the view shows the document's new, empty manager.
        /// </summary>
        public void RefreshOnDocumentDeleted()
        {
            document.RefreshOnDocumentDeleted();
            FillView(false);
        }

        /// <summary>
        /// A pasted line that does not hold a whole row (7 fields) takes the fields before the
        /// pasted column from the row it replaces, so the tag keeps its name and shape.
        /// </summary>
        private string checkPastedTag(int column, string pastedTag, TagWrapper replaced)
        {
            if (pastedTag == null || replaced == null)
                return pastedTag;
            string[] pasted = pastedTag.Split('\t');
            if (pasted.Length == 7)
                return pastedTag;
            string[] row = { replaced.Name, replaced.Type, replaced.Dimension.ToString(), replaced.Size1.ToString(), replaced.Size2.ToString(), replaced.Size3.ToString(), replaced.Dynamic.ToString() };
            for (int i = 0; i < pasted.Length && column + i < row.Length; i++)
                row[column + i] = pasted[i];
            return string.Join("\t", row);
        }

        /// <summary>
        /// The row edits a copy of its tag from now on.
        /// </summary>
        private bool ForceClone(TagWrapper wrapper)
        {
            if (wrapper == null)
                return false;
            wrapper.CloneTagObject();
            return wrapper.IsCloned;
        }
    }
}
