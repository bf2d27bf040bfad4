/*
 * Detaches a driver item's tag from this driver's communication, and implements undo and redo for
 * the view. RemoveComm resolves the item's tag name and looks up its tag manager. A real tag is
 * re-registered through RegisterCommTag. Otherwise a DynamicVector block has its Comm cleared and
 * is queued in managersToSave and tagsToUpdateView, and a TagManager block is registered only when
 * hasStructureTags is set. Undo and Redo delegate to undoHistory, mark the document dirty, prune
 * items and clear the selection.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;
using PropertyChangedEventHandler = System.ComponentModel.PropertyChangedEventHandler;
using System.Windows.Controls;
using System.Linq;

using WPFHelpers;

using Editors;

using Kernel;
using System.Windows.Documents;
using Kernel.Helpers;
using Memento;
using Kernel.Tag;
using WPFHelpers.Collections;
using Kernel.Helpers.Drivers;
using WPFHelpers.Dialogs;

namespace DriverEditor
{
    public partial class DriverView : ScrollViewer, IView, INotifyPropertyChanged
    {
        public void RemoveComm(IDriverItem oItem)
        {
            // A null item does nothing.
            if (oItem == null)
                return;

            // OldTag wins when set; an OldTag of null or "" with Tag "T1" resolves to "T1".
            var tag = oItem.OldTag;

            if (string.IsNullOrEmpty(tag))
                tag = oItem.Tag;

            var stringStart = "@";

            // The enumerator is disposed in the finally block on every exit path.
            var blockTags = new GeneralTagEnumerator($"{stringStart}{tag}", null);

            try
            {
                // An empty enumeration shows a message box and stops.
                if (!blockTags.MoveNext())
                {
                    var message = $"The tag \"{tag}\" requires a property to this operation";
                    CustomMessageBox.Show(MockHelper.Mock.MainWindow, message, "Tag is UDT");
                    return;
                }

                var manager = TagManager.GetManagerFromTagName(blockTags.Current.MainTag);

                // Manager lookup retries without the leading "@", so "@Tank" is looked up as
                // "Tank".
                if (manager == null && blockTags.Current.MainTag.StartsWith(stringStart))
                    manager = TagManager.GetManagerFromTagName(blockTags.Current.MainTag.Substring(1));

                if (manager == null)
                    return;

                var tagItem = manager.GetTag(tag, false);

                // A dummy result is retried with the item's own Tag minus its "@" prefix.
                if (TagManager.IsDummyTag(tagItem) && oItem.Tag.StartsWith(stringStart))
                    tagItem = manager.GetTag(oItem.Tag.Substring(1), false);

                if (!TagManager.IsDummyTag(tagItem))
                {
                    // A real tag is registered only when its CommUri group equals this document's
                    // full name; otherwise nothing changes.
                    if (Document.FullNameDocument == tagItem.CommUri.Group)
                        RegisterCommTag(tagItem, manager);

                    return;
                }

                object block = blockTags.FindTag(blockTags.Current);

                var vector = block as DynamicVector;
                if (vector != null)
                {
                    // The vector's Comm becomes the Uri of an empty CommURI, which is disposed
                    // after the Uri is read.
                    ICommURI dp = new CommURI("");

                    vector.Comm = dp.Uri;

                    // The manager (keyed by name) and the vector are each recorded at most once.
                    if (!managersToSave.ContainsKey(manager.Name))
                        managersToSave.Add(manager.Name, manager);

                    if (!tagsToUpdateView.Contains(vector))
                        tagsToUpdateView.Add(vector);

                    dp.Dispose();
                    return;
                }

                var blockManager = block as TagManager;
                if (blockManager == null)
                    return;

                // TagManager blocks are registered only when hasStructureTags is set.
                if (!hasStructureTags)
                    return;

                RegisterCommTag(blockManager, manager);
            }
            finally
            {
                blockTags.Dispose();
            }
        }

        /// <summary>
        /// Builds a driver-server URI whose Group is this document's full name and whose Item comes
        /// from the item.
        /// </summary>
        private ICommURI CreateCommUri(IDriverItem oItem)
        {
            ICommURI dp = new CommURI("");
            dp.Server = ServerType.Driver.ToString();
            dp.Group = m_oDocument.FullNameDocument;

            // OnItemPropertyChanged is detached around the Item read and attached again
            // afterwards.
            oItem.UnregisterOnPropertyChanged(OnItemPropertyChanged);

            dp.Item = oItem.Item;

            oItem.RegisterOnPropertyChanged(OnItemPropertyChanged);

            return dp;
        }

        #region IUndo Members

        public int UndoCount
        {
            get { return this.undoHistory.UndoCount; }
        }

        public int RedoCount
        {
            get { return this.undoHistory.RedoCount; }
        }

        public void Undo()
        {

            // With nothing to undo, items are still pruned and the selection is cleared.
            if (!this.undoHistory.CanUndo)
            {
                RemoveEmptyItems();
                SelectedElement = null;
                return;
            }

            this.undoHistory.Undo();
            // The document is marked dirty first, then the history receives it through
            // ClearIsDirty.
            this.m_oDocument.IsDirty = true;
            this.undoHistory.ClearIsDirty( this.m_oDocument );
            RemoveEmptyItems();
            SelectedElement = null;
        }
        public void Redo()
        {
            // With nothing to redo, items are still pruned and the selection is cleared.
            if (!this.undoHistory.CanRedo)
            {
                RemoveEmptyItems();
                SelectedElement = null;
                return;
            }

            this.undoHistory.Redo();
            this.m_oDocument.IsDirty = true;

            RemoveEmptyItems();
            RemoveEmptyItems();
            SelectedElement = null;
        }

        public void RemoveEmptyItems()
        {
            // Items for which ShouldKeepItem returns true are gathered first, so Items is not
            // changed during the loop. They are then removed in one call with both flags false.
            var emptyItems = new List<IDriverItem>();
            foreach(var item in Items)
            {
                if(ShouldKeepItem(item))
                {
                    emptyItems.Add(item);
                }
            }

            if (emptyItems.Count > 0)
                RemoveDriverItems(emptyItems, false, false);
        }
        #endregion
    }
}
