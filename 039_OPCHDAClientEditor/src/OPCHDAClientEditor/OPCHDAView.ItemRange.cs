/*
 * Feeds a virtualized list with pages of item wrappers and takes them back. Each slot in
 * indexedItems resolves either to its stored wrapper or to an itemList entry, which is wrapped on
 * demand. Returned pages are released by unsubscribing them, and cloned wrappers are parked back
 * in their slots. Detaching and restoring slots moves wrappers in and out of cachedObjects. The
 * rest refreshes servers, removes tagged communications and saves the tag managers they touched,
 * syncs list selection from an expander, and disposes.
 */
using System;
using System.Windows.Markup;

namespace OPCHDAClientEditor
{
    using Editors;

    using Kernel;
    using Kernel.Tag;

    using OPCHDAClientEditor.Controls;

    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Editors.Controls;
    using OPCHDAKernel;
    using WPFHelpers.DataVirtualization;
    using ConfigSuite;

    /// <summary>
    /// Logica di interazione per OPCHDAView.xaml
    /// </summary>
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns at most itemsCount wrappers from startIndex. Slots past the end of indexedItems,
        /// null slots and out-of-range Index values are skipped, so the list can be shorter than
        /// asked. For example, startIndex 10, itemsCount 5 and 12 slots give at most 2 wrappers.
        /// </summary>
        private IList<OPCHDAItemWrapper> GetItemRange(int startIndex, int itemsCount)
        {
            List<OPCHDAItemWrapper> wrappersView = new();
            OPCHDAItemWrapper wrapper;
            int index = 0;
            object item;

            for (int i = 0; i < itemsCount; i++)
            {
                // Reset on every pass so a skipped slot cannot reuse the previous slot's item.
                item = null;
                index = startIndex + i;

                if (indexedItems.Count > index)
                {
                    var ind = indexedItems[index];

                    if (ind != null)
                    {
                        // A wrapper stored in the slot takes priority over looking up the raw item
                        // in itemList.
                        if (ind.Wrapper != null)
                        {
                            item = ind.Wrapper;
                        }
                        else
                        {
                            if (ind.Index >= 0 && ind.Index < itemList.Count)
                            {
                                item = itemList[ind.Index];
                            }
                        }
                    }
                }

                if (item != null)
                {
                    if (item is OPCHDAItemWrapper)
                    {
                        wrapper = (OPCHDAItemWrapper)item;
                    }
                    else
                    {
                        bool isCloned = false;
                        // Wrappers built here start as not cloned and are not stored in the slot.
                        wrapper = new OPCHDAItemWrapper(this, item, isCloned);
                        wrapper.OnCloneHDAItem += HandleCloneHdaItem;
                    }

                    // Every returned wrapper gains a PropertyChanged handler, which
                    // ReleaseWrappers must remove.
                    wrapper.PropertyChanged += HandlePropertyChanged;
                    wrappersView.Add(wrapper);
                }
            }

            return wrappersView;
        }

        /// <summary>
        /// Maps position j of the page to slot i + j. Every wrapper is unsubscribed, but only
        /// cloned ones are written back into their slot, so the next GetItemRange returns them
        /// instead of a fresh wrapper.
        /// </summary>
        private void ReleaseWrappers(int i, IList<OPCHDAItemWrapper> wrappersView)
        {
            for (int j = 0; j < wrappersView.Count; j++)
            {
                if (wrappersView[j] != null)
                {
                    wrappersView[j].PropertyChanged -= HandlePropertyChanged;
                    if (wrappersView[j].IsCloned && (i + j) < indexedItems.Count)
                    {
                        indexedItems[i + j].Wrapper = wrappersView[j];
                    }
                }
            }
        }

        private void AddItemIndex(OPCHDAItemWrapper item)
        {
            indexedItems.Add(new IndexOPCHDAItemWrapper(item));
        }

        /// <summary>
        /// The inverse of DetachWrapperAt: the wrapper leaves cachedObjects and gets its slot back
        /// at the same index.
        /// </summary>
        private void RestoreWrapperAt(int index, OPCHDAItemWrapper item)
        {
            if (cachedObjects.Contains(item))
                cachedObjects.Remove(item);

            indexedItems.Insert(index, new IndexOPCHDAItemWrapper(index, item));
        }

        /// <summary>
        /// The slot is removed and the wrapper is kept in cachedObjects, without duplicates, until
        /// it is restored.
        /// </summary>
        private void DetachWrapperAt(int index, OPCHDAItemWrapper item)
        {
            indexedItems.RemoveAt(index);

            if (!cachedObjects.Contains(item))
                cachedObjects.Add(item);
        }

        private void OnRefreshClick(object sender, MouseEventArgs e)
        {
            // The flag is cleared before UpdateServers runs, so later clicks do nothing until
            // something sets it again.
            if (wrapper.IsInitializing)
            {
                Cursor = Cursors.Wait;
     
                wrapper.IsInitializing = false;

                wrapper.UpdateServers();

                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Removes communications with a non-empty Tag, then pushes the view updates that
        /// collected, then saves each gathered TagManager under its lock. Both collections are
        /// cleared afterwards, and the result is always true.
        /// </summary>
        public bool DeleteTGCommunication()
        {
            foreach (var comm in ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList)
            {
                if (!string.IsNullOrEmpty(comm.Tag))
                    RemoveComm(comm);
            }

            foreach (var tagToUpdate in tagsToUpdateView)
                ViewUpdater.OnUpdateView(tagToUpdate.Key, tagToUpdate.Value);

            tagsToUpdateView.Clear();
            
            foreach (TagManager tagManager in managersToSave.Values)
                lock (tagManager)
                    tagManager.Save();

            managersToSave.Clear();

            return true;
        }

        #region Navigator
        private void SyncSelectionFromExpander(object sender, RoutedEventArgs e)
        {
            // The Expander's Tag holds a ListBoxItem, and the list selects the index of that
            // item's Content.
            if (sender is Expander && ((Expander)sender).Tag is ListBoxItem)
                OPCHDAList.SelectedIndex = OPCHDAList.Items.IndexOf(((ListBoxItem)((Expander)sender).Tag).Content);
        }
        #endregion

        #region Disposable

        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) has already released the resources.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
