/*
 * Handles the tag grid's events and editing. When the selection changes, the current row is
 * snapshotted into itemOldValue and becomes the editing item. If logical-tree updates are enabled,
 * the row's tag is resolved and sent to UpdateLogicalTreeEvent. Hosts connect through the
 * delegate-typed events for view updates, saving and document-existence checks. OnUpdateView can
 * first clean and sort oTagsList. Editing a cell focuses its embedded tag picker or text box, and
 * scrolling near the bottom pulls in cached items.
 */
using Kernel;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using WPFHelpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.ProjectSettings;
using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
using WPFHelpers.Controls;
using Keys = System.Windows.Input.Key;
using System.Windows.Shell;

namespace Editors.Controls
{
    /// <summary>
    ///     TagsGrid class
    /// </summary>
    public partial class TagsGrid : WPFHelpers.Controls.DataGridFix, IDisposable
    {
        /// <summary>
        /// UpdateView receives the tag and the previous group name that were passed to
        /// OnUpdateView.
        /// </summary>
        public delegate void UpdateView(ITag tag, string oldGroupName);
        public delegate void SaveDocument();
        public delegate bool DocumentExists(string name);
        public delegate void UpdateLogicalTree(string hostName, ITag item);

        public bool CanOrderCollection
        {
            get
            {
                return canOrder;
            }
            set
            {
                canOrder = value;
            }
        }

        public void OnUpdateView(ITag oTag, string oldGroup)
        {
            // Sorting runs before the event is raised, so the listener sees the reordered list.
            if (canOrder)
                OrderCollection();

            if (updateViewEvent != null)
                updateViewEvent(oTag, oldGroup);
        }

        public void RemoveEmptyTags()
        {
            // Iterating backwards keeps RemoveAt from shifting the indices of items not yet
            // visited. With three items where 0 and 1 are empty, index 1 goes first, then index 0,
            // leaving the third item.
            for (int i = oTagsList.Count - 1; i >= 0; --i)
            {
                if (oTagsList[i].IsEmpty)
                    oTagsList.RemoveAt(i);
            }
        }

        public void OrderCollection()
        {
            RemoveEmptyTags();

            // ToList materializes the sorted items before Clear, because OrderBy is deferred and
            // would otherwise enumerate the emptied collection. Refilling in place keeps the same
            // collection object.
            var sortableList = oTagsList.OrderBy(p => p.Tag).ToList();

            oTagsList.Clear();

            foreach (var item in sortableList)
            {
                oTagsList.Add(item);
            }
        }

        public void OnSaveDocument()
        {
            if (SaveDocumentEvent != null)
                SaveDocumentEvent();
        }

        public bool OnDocumentExists(string docName)
        {
            if (DocumentExistsEvent != null)
                return DocumentExistsEvent(docName);

            // With no subscriber, every document name is reported as existing.
            return true;
        }

        public void browse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var ea = new TGRoutedEventArgs(BrowseItemEvent))
                {
                    // Handlers get the row's Item value and may set NewItem, which is written back
                    // only when it differs and is not empty. A non-TagsListItem CurrentItem throws
                    // in the cast, and the exception is logged rather than rethrown.
                    ea.CurrentItem = ((TagsListItem)CurrentItem).Item;

                    RaiseEvent(ea);

                    if (ea.NewItem != ((TagsListItem)CurrentItem).Item && ea.NewItem != "")
                        ((TagsListItem)CurrentItem).Item = ea.NewItem;
                }
            }
            catch (Exception ex)
            {
                var message = new MessageData(ex, "TagsGrid");
                Logger.Log(LogLevel.MessageSeverity.error, message);
            }
        }

        void RaiseUpdateLogicalTree()
        {
            if (UpdateLogicalTreeEvent == null)
                return;

            if (!updateTreeOnSelection)
                return;

            if (CurrentItem == null)
                return;

            if (string.IsNullOrEmpty(((TagsListItem)CurrentItem).Tag))
                return;

            // Names are upper-cased before lookup. A name containing '[' is resolved as a vector
            // element, and any other name is looked up in TagsMap. If neither matches, the event
            // still fires with a null tag.
            string name = ((TagsListItem)CurrentItem).Tag.ToUpper();
            ITag tag = null;
            if (name.Contains('['))
            {
                tag = TagManager.GetITagFromVector(name);
            }
            else if (TagManager.TagsMap.ContainsKey(name))
            {
                tag = TagManager.TagsMap[name] as ITag;
            }

            UpdateLogicalTreeEvent(HostName, tag);
        }

        void TGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(CurrentItem is TagsListItem))
            {
                itemOldValue.Tag = "";
                itemOldValue.Item = "";
                return;
            }

            // A clone is stored so that later edits to the row leave the saved old value
            // unchanged.
            itemOldValue = (TagsListItem)((TagsListItem)CurrentItem).Clone();
            EditingItem = CurrentItem as TagsListItem;

            RaiseUpdateLogicalTree();
        }

        void BeginEditCell(DataGridCell cell, string columnName)
        {
            // The cell must be editing, with its template applied and laid out, before
            // FindVisualChild can find the picker or text box.
            cell.IsEditing = true;

            var presenter = cell.Content as ContentPresenter;

            presenter.ApplyTemplate();
            presenter.UpdateLayout();
            var picker = WPFHelper.FindVisualChild<TagPicker>(presenter);

            if (picker != null)
            {
                if (presenter.DataContext is TagsListItem)
                {
                    // The picker gets the row's tag name before focus. Its text is then selected
                    // so that typing replaces it.
                    picker.NameTag = ((TagsListItem)presenter.DataContext).Tag;
                }

                picker.GetFocus();
                picker.SelectAllText();
            }
            else
            {
                var textBox = WPFHelper.FindVisualChild<PhiTextBox>(presenter);

                if (textBox != null)
                {
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }

            isEditingCell = true;
        }

        public static List<String> SearchTagsGrid(string type, string serverName)
        {
            List<string> output = new List<string>();

            foreach (var tag in TagManager.RetrieveAllTags(true))
            {
                if (tag.CommUri.Server == type && tag.CommUri.Group == serverName)
                {
                    string newtag = tag.Name.ValueString;
                    // Only names containing '/' are kept, reduced to the part after the last
                    // slash, so "a/b/c" yields "c". Names without a slash are skipped.
                    if (newtag.Contains("/"))
                    {
                        newtag = newtag.Split('/')[newtag.Split('/').Count() - 1];
                        output.Add(newtag);
                    }
                }
            }

            return output;
        }

        void TGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Near the bottom of the list, meaning within 30 units of the extent, CachItemsToList runs
            // only on a vertical scroll and only while cachedItems is not empty.
            if (e.VerticalChange != 0 && cachedItems.Count > 0)
                if (e.VerticalOffset + e.ViewportHeight > e.ExtentHeight - 30)
                {
                    CachItemsToList();
                }
        }

        public void Dispose()
        {
            // Dispose(true) releases resources, and SuppressFinalize then stops the finalizer from
            // running for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
