/*
 * Runs the editor's menu commands for the OPC HDA view and resets its item list. The three save
 * commands share one sequence. CanSaveDocuments first confirms that no open, modified tag grid
 * belongs to a tag manager used by the items. The document's SaveAs then writes the header, the
 * items and the pending itemActions. With the tag-manager reload handler detached, each queued
 * TagManager is saved, other views are told about changed tags, the view is rebuilt and undo
 * history is cleared before the handler is reattached.
 */
using Kernel.Tag;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using OPCHDAClientEditor.Controls;
using OPCHDAClientEditor.OPCHDAKernel;
using WPFHelpers;
using WPFHelpers.Dialogs;
using Editors;
using System.ComponentModel;
using Editors.Controls;
using ConfigSuite.Internationalization;
using System.Windows.Markup;
using WPFHelpers.DataVirtualization;
using System.Security;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Clears the selection, scrolls the list back to the top and asks the virtualizing source
        /// to reload, so the rows reflect current data.
        /// </summary>
        public void UpdateData()
        {
            Keyboard.Focus(this);
            OPCHDAList.SelectedIndex = -1;
            // The list's first visual child is expected to be a Decorator wrapping the
            // ScrollViewer. If the template differs, either cast yields null and scrolling is
            // skipped without an error.
            Decorator dec = VisualTreeHelper.GetChild(OPCHDAList, 0) as Decorator;
            if (dec != null)
            {
                ScrollViewer scroll = dec.Child as ScrollViewer;
                if (scroll != null)
                {
                    scroll.ScrollToVerticalOffset(0.0);
                }
            }
            // Only a VirtualizingCollection source can be refreshed; any other ItemsSource is left
            // untouched.
            VirtualizingCollection<OPCHDAItemWrapper> vc = OPCHDAList.ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;
            if (vc == null)
                return;
            vc.RefreshDataSource();
        }

        /// <summary>
        /// Commands are matched by exact, case-sensitive string comparison. Any string other than
        /// the seven handled here does nothing.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            if (cmd == "Save")
            {
                // If a related tag grid is dirty, the save is refused before anything is written;
                // CanSaveDocuments has already shown the message.
                if (CanSaveDocuments(Document.Editor.Container))
                {
                    // itemActions is passed by reference, so SaveAs can replace the list this
                    // field points to, not just read it.
                    if (m_OPCHDADocument.SaveAs(wrapper.headerProperties, itemList, indexedItems, cachedObjects, cmd, ref itemActions))
                    {
                        // From here until the re-registration at the end, tag manager reload
                        // notifications do not reach InvokeOnDispatcher. This covers the manager
                        // saves and the FillView rebuild below.
                        TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(InvokeOnDispatcher));
                        this.UpdateCommTags();
                        this.itemActions.Clear();

                        foreach (KeyValuePair<string, TagManager> item in managersToSave)
                        {
                            TagManager manager = item.Value;
                            // Each manager is locked while it saves, so other code locking the
                            // same instance cannot run against it mid-save.
                            lock (manager)
                            {
                                manager.Save();
                            }
                        }
                        // Emptied after saving, so the next save writes only the managers queued
                        // since then.
                        this.managersToSave.Clear();
                        foreach (KeyValuePair<ITypeString, string> detail in this.tagsToUpdateView)
                        {
                            ViewUpdater.OnUpdateView(detail.Key, detail.Value);
                            // The tag path keeps only the second slash-separated segment. For
                            // example, "Group/Tag" becomes "Tag" and "A/B/C" becomes "B". Names
                            // without a slash pass unchanged, and a key that is neither an ITag
                            // nor a DynamicVector leaves an empty string.
                            string tagPath = "";
                            if (detail.Key is ITag)
                                tagPath = (detail.Key as ITag).Name.ValueString;
                            else if (detail.Key is DynamicVector)
                                tagPath = TagManager.GetVectorFullName(detail.Key as DynamicVector);
                            if (tagPath.Contains('/'))
                                tagPath = tagPath.Split('/')[1];
                            // The document's full name has its forward slashes turned into
                            // backslashes, so "Folder/Doc" is passed as "Folder\Doc".
                            ViewUpdater.OnUpdateOpenedViewGrid(tagPath, m_OPCHDADocument.FullNameDocument.Replace("/", "\\"));
                        }
                        this.tagsToUpdateView.Clear();
                        // The view is rebuilt from the just-saved document, and undo history is
                        // dropped because the earlier edits are now persisted.
                        FillView(Document as OPCHDADocument, true);
                        this.undoHistory.Clear();
                        TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(InvokeOnDispatcher));
                    }
                    else
                    {
                        // After a failed save, pending item actions and view notifications are
                        // discarded, while queued tag managers stay in managersToSave.
                        itemActions.Clear();
                        tagsToUpdateView.Clear();
                    }
                }
            }
            else if (cmd == "SaveAll")
            {
                // Follows the same sequence as Save, except that a failed save returns early.
                // Otherwise it ends with RefreshView, which also runs when CanSaveDocuments
                // refuses.
                if (CanSaveDocuments(Document.Editor.Container))
                {
                    if (m_OPCHDADocument.SaveAs(this.wrapper.headerProperties, this.itemList, this.indexedItems, this.cachedObjects, cmd, ref this.itemActions))
                    {
                        TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(InvokeOnDispatcher));
                        this.UpdateCommTags();
                        this.itemActions.Clear();
                        foreach (KeyValuePair<string, TagManager> item in managersToSave)
                        {
                            TagManager manager = item.Value;
                            lock (manager)
                            {
                                manager.Save();
                            }
                        }
                        this.managersToSave.Clear();
                        foreach (KeyValuePair<ITypeString, string> detail in this.tagsToUpdateView)
                        {
                            ViewUpdater.OnUpdateView(detail.Key, detail.Value);
                            string tagPath = "";
                            if (detail.Key is ITag)
                                tagPath = (detail.Key as ITag).Name.ValueString;
                            else if (detail.Key is DynamicVector)
                                tagPath = TagManager.GetVectorFullName(detail.Key as DynamicVector);
                            if (tagPath.Contains('/'))
                                tagPath = tagPath.Split('/')[1];
                            ViewUpdater.OnUpdateOpenedViewGrid(tagPath, m_OPCHDADocument.FullNameDocument.Replace("/", "\\"));
                        }
                        this.tagsToUpdateView.Clear();
                        FillView(Document as OPCHDADocument, true);
                        this.undoHistory.Clear();
                        TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(this.InvokeOnDispatcher));
                    }
                    else
                    {
                        itemActions.Clear();
                        tagsToUpdateView.Clear();
                        return;
                    }
                }
                RefreshView();
            }
            else if (cmd == "SaveAs")
            {
                if (CanSaveDocuments(Document.Editor.Container))
                {
                    // The cmd string handed to SaveAs is the only difference between this branch
                    // and the Save branch.
                    if (m_OPCHDADocument.SaveAs(this.wrapper.headerProperties, this.itemList, this.indexedItems, this.cachedObjects, cmd, ref this.itemActions))
                    {
                        TagManager.UnregisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(InvokeOnDispatcher));
                        this.UpdateCommTags();
                        this.itemActions.Clear();
                        foreach (KeyValuePair<string, TagManager> item in managersToSave)
                        {
                            TagManager manager = item.Value;
                            lock (manager)
                            {
                                manager.Save();
                            }
                        }
                        this.managersToSave.Clear();
                        foreach (KeyValuePair<ITypeString, string> detail in this.tagsToUpdateView)
                        {
                            ViewUpdater.OnUpdateView(detail.Key, detail.Value);
                            string tagPath = "";
                            if (detail.Key is ITag)
                                tagPath = (detail.Key as ITag).Name.ValueString;
                            else if (detail.Key is DynamicVector)
                                tagPath = TagManager.GetVectorFullName(detail.Key as DynamicVector);
                            if (tagPath.Contains('/'))
                                tagPath = tagPath.Split('/')[1];
                            ViewUpdater.OnUpdateOpenedViewGrid(tagPath, m_OPCHDADocument.FullNameDocument.Replace("/", "\\"));
                        }
                        this.tagsToUpdateView.Clear();
                        FillView(Document as OPCHDADocument, true);
                        this.undoHistory.Clear();
                        TagManager.RegisterOnTagManagerReloaded(new TagManager.OnTagManagerReloadedHandler(this.InvokeOnDispatcher));
                    }
                    else
                    {
                        itemActions.Clear();
                        tagsToUpdateView.Clear();
                    }
                }
            }
            else if (cmd == "Undo")
            {
                // Undo, Redo, insert and remove are forwarded directly with no save-related
                // bookkeeping.
                Undo();
            }
            else if (cmd == "Redo")
            {
                Redo();
            }
            else if (cmd == "InsertOPCItem")
            {
                InsertOPCItem();
            }
            else if (cmd == "RemoveOPCItem")
            {
                RemoveOPCItem();
            }
        }

        /// <summary>
        /// Collects tag names from the document's serialized item list and from every
        /// OPCHDAItemWrapper in cachedObjects. Duplicates can appear, and each is checked again.
        /// For each non-empty name, the first tag found by the enumerator gives its main tag's
        /// TagManager. The method returns false at the first manager whose tag grid is open and
        /// dirty, after showing a message naming it. It returns true otherwise, including when
        /// there are no names.
        /// </summary>
        public bool CanSaveDocuments(IViewContainer container)
        {
            List<string> tagNames = new List<string>();
            foreach (var item in ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList)
            {
                tagNames.Add(item.Tag);
            }
            foreach (object obj in cachedObjects)
            {
                if (obj is OPCHDAItemWrapper)
                {
                    tagNames.Add(((OPCHDAItemWrapper)obj).Tag);
                }
            }
            foreach (string tagName in tagNames)
            {
                if (!string.IsNullOrEmpty(tagName))
                {
                    // Only the first enumerated match is examined. The enumerator is disposed on
                    // both the early-return path and the normal path.
                    TagEnumerator enumerator = new TagEnumerator("@" + tagName, null);
                    if (enumerator.MoveNext())
                    {
                        TagManager tagManager = TagManager.GetManagerFromTagName(enumerator.Current.MainTag);
                        if (tagManager != null)
                        {
                            // The grid is located by its file path: a manager named "Plant" is
                            // looked up as "Plant.tg" under the tags path.
                            IView view = container.IsViewOpened(Paths.AppendTagsPath(tagManager.Name + ".tg"));
                            if (view != null && view.Document.IsDirty)
                            {
                                CustomMessageBox.Show(string.Format(StringTable.TagsGrid_TagsModifiedError, tagManager.Name));
                                enumerator.Dispose();
                                return false;
                            }
                        }
                    }
                    enumerator.Dispose();
                }
            }
            // Reached when no referenced manager has an open grid with unsaved changes, or when no
            // tag name resolves to a manager.
            return true;
        }
    }
}
