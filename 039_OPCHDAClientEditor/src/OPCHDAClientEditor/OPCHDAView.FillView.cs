/*
 * Loads an OPC HDA document into the view and edits its item list through a data-virtualized
 * collection. FillView copies the document's connection settings into the shared "opcHDAWrapper"
 * resource. It then rebuilds the item list and its index wrappers, and binds a
 * VirtualizingCollection whose provider calls back into this view for paging and restoring items.
 * Insert adds wrappers to that collection. InsertOPCItem and RemoveOPCItem wrap insert and remove
 * in undo mementos and mark the document dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ConfigSuite;
using ConfigSuite.Internationalization;
using OPCHDAClientEditor.Controls;
using OPCHDAClientEditor.OPCHDAKernel;
using Editors.Controls;
using Editors;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;
using Kernel;
using System.Windows.Markup;
using Memento;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// Interaction logic for OPCHDAView.xaml
    /// </summary>
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region OPCHDAList Virtualizing

        /// <summary>
        /// The doc argument is not read; all settings and items come from the Document property.
        /// When saving is true, unsaved inserted wrappers are not carried over.
        /// </summary>
        public void FillView(OPCHDADocument doc, bool saving = false)
        {
            List<IndexOPCHDAItemWrapper> selectedItemsList = new List<IndexOPCHDAItemWrapper>();
            if (!saving)
            {
                // Wrappers with Index -1 are treated here as items that are not yet in the
                // document's list. They are collected before indexedItems is replaced, so Insert
                // can add them back after the rebuild.
                if (indexedItems != null && indexedItems.Count != 0)
                {
                    foreach (IndexOPCHDAItemWrapper wrapper in indexedItems)
                    {
                        if (wrapper.Index == -1)
                            selectedItemsList.Add(wrapper);
                    }
                }
            }

            // Detaching ItemsSource before clearing the cache keeps the list from pulling cached
            // items while the collection is rebuilt.
            OPCHDAList.ItemsSource = null;
            cachedObjects.Clear();

            OPCHDAWrapper opcHDAWrapper = FindResource("opcHDAWrapper") as OPCHDAWrapper;
            opcHDAWrapper.Server = ((OPCHDADocument)Document).contract.OPCHDASerialization.Server;
            if (!string.IsNullOrEmpty(((OPCHDADocument)Document).contract.OPCHDASerialization.RemotePC))
            {
                opcHDAWrapper.RemotePC = ((OPCHDADocument)Document).contract.OPCHDASerialization.RemotePC;
                // A non-empty remote name other than "localhost" (any case) sets the foreground to
                // black. A blank name leaves the wrapper's RemotePC untouched and only shows
                // "localhost" in the text box.
                if (!string.IsNullOrEmpty(opcHDAWrapper.RemotePC) &&
                    !opcHDAWrapper.RemotePC.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
                {
                    opcHDAWrapper.Foreground = Brushes.Black;
                }
            }
            else
            {
                m_oTextBoxRemotePC.Text = "localhost";
            }
            opcHDAWrapper.Trigger = ((OPCHDADocument)Document).contract.OPCHDASerialization.Trigger;
            opcHDAWrapper.Action = ((OPCHDADocument)Document).contract.OPCHDASerialization.Action;
            opcHDAWrapper.Enable = ((OPCHDADocument)Document).contract.OPCHDASerialization.Enable;
            // Reads the wrapper, so on the blank-name branch this holds whatever RemotePC the
            // resource already had.
            enableControlTag = opcHDAWrapper.RemotePC;

            //Store the references
            itemList.Clear();
            foreach (OPCHDAItemProperties para in ((OPCHDADocument)Document).contract.OPCHDASerialization.ItemsList)
            {
                itemList.Add(para);
            }

            // Builds one index wrapper per item. For 3 items the indexes are 0, 1 and 2, so
            // positions match itemList.
            indexedItems = new List<IndexOPCHDAItemWrapper>(itemList.Count);

            for (int index = 0; index < itemList.Count; index++)
            {
                indexedItems.Add(new IndexOPCHDAItemWrapper(index));
            }

            // The provider only knows the count and works through these view callbacks. itemList
            // and indexedItems must therefore be filled before it is built.
            OPCHDAItemWrapperProvider itemsProvider = new OPCHDAItemWrapperProvider(itemList.Count, this.GetItemRange, this.ReleaseWrappers, this.AddItemIndex, this.RestoreWrapperAt, this.DetachWrapperAt);

            this.OPCHDAList.ItemsSource = new VirtualizingCollection<OPCHDAItemWrapper>(itemsProvider, 100, 5000);

            // Registers the property-changing handler on the shared resource on every call,
            // including calls where saving is true.
            opcHDAWrapper.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandlePropertyChanging));

            if (saving)
                return;

            if (selectedItemsList.Count > 0)
            {
                foreach (IndexOPCHDAItemWrapper wrapper in selectedItemsList)
                {
                    Insert(wrapper);
                }
            }
        }
        #endregion

        public void Insert(object newItem)
        {
            OPCHDAItemWrapper newHDAItem = null;
            int newIndex = 0;

            // Both time fields of a new blank item start from this one DateTimeConfig value.
            DateTime datetime = new Editors.Controls.DateTimeConfig().DateTime;

            VirtualizingCollection<OPCHDAItemWrapper> ic;

            if (newItem == null)
            {
                newHDAItem = new OPCHDAItemWrapper(this);
                newHDAItem.OnCloneHDAItem += new CloneHDAItemDelegate(HandleCloneHdaItem);
                // Reads ItemObject only for the side effects of its getter. The result is
                // discarded.
                _ = newHDAItem.ItemObject;

                ic = OPCHDAList.ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;

                if (ic != null)
                {
                    // newIndex is still 0 here, so a blank item goes in as index 0.
                    ic.Add(new DataWrapper<OPCHDAItemWrapper>(newIndex, newHDAItem));
                }

                // InUndoRedo is raised while the times are set and lowered right after. The
                // setters therefore run as if inside undo/redo on the shared undoHistory.
                InUndoRedo = true;
                newHDAItem.StartTimeDate = datetime;
                newHDAItem.EndTimeDate = datetime;
                InUndoRedo = false;

                SetSelectedItem(newHDAItem);
                return;
            }

            // An index wrapper keeps its existing item and index. Any other object is wrapped
            // fresh and keeps index 0.
            if (newItem is IndexOPCHDAItemWrapper)
            {
                newHDAItem = ((IndexOPCHDAItemWrapper)newItem).Wrapper;
                newIndex = newHDAItem.Index;
            }
            else
            {
                newHDAItem = new OPCHDAItemWrapper(this, newItem, false);
                newHDAItem.OnCloneHDAItem += new CloneHDAItemDelegate(HandleCloneHdaItem);
            }

            ic = OPCHDAList.ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;

            if (ic != null)
            {
                ic.Add(new DataWrapper<OPCHDAItemWrapper>(newIndex, newHDAItem));
            }
        }

        #region Document Members

        /// <summary>
        /// Insert a new item at the top of the list
        /// </summary>
        private void InsertOPCItem()
        {
            m_OPCHDADocument.IsDirty = true;

            Insert(null);

            // The memento records which list in ItemSources changed. Undo can then take off the
            // item just added.
            undoHistory.Do(new RemoveLastItemUndo.RemoveLastItemMemento(ItemSources.IndexOf(OPCHDAList)));
        }


        /// <summary>
        /// Remove selected items
        /// </summary>
        private void RemoveOPCItem()
        {
            if (WPFHelpers.Dialogs.CustomMessageBox.Show(Window.GetWindow(this), StringTable.RemoveOPCHA_Confirm_Text, StringTable.RemoveTag_Confirm_Caption,
                MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            System.Collections.IList items = OPCHDAList.SelectedItems;

            VirtualizingCollection<OPCHDAItemWrapper> ic = OPCHDAList.ItemsSource as VirtualizingCollection<OPCHDAItemWrapper>;

            if (ic == null)
                return;

            // Each pass takes the first remaining selected entry. The loop ends only as removal
            // drops entries from SelectedItems.
            while (items.Count > 0)
            {
                DataWrapper<OPCHDAItemWrapper> wrapper = items[0] as DataWrapper<OPCHDAItemWrapper>;

                // The memento holds the entry and its index before removal, so undo can put it
                // back at the same position.
                InsertItemUndo.InsertItemMemento m = new InsertItemUndo.InsertItemMemento(ItemSources.IndexOf(OPCHDAList), wrapper.Index, wrapper);
                PushOPCHDAMemento(m);

                ic.RemoveAt(wrapper.Index);

                Document.IsDirty = true;
            }
        }

        #endregion


        #region IView Members

        public IDocument Document
        {
            get { return m_OPCHDADocument; }
            // The `as` cast stores null when the value is not an OPCHDADocument.
            set { m_OPCHDADocument = value as OPCHDADocument; }
        }

        public bool InUndoRedo
        {
            // Delegates to the undo history, so this flag and undoHistory's flag are one value.
            get { return undoHistory.InUndoRedo; }
            set { undoHistory.InUndoRedo = value; }
        }

        public FrameworkElement Container
        {
            get { return this; }
        }

        public event EventHandler Saved
        {
            // The accessors are empty. Handlers added here are dropped and are never called.
            add { }
            remove { }
        }

        public event EventHandler Loaded
        {
            // Same as Saved: subscriptions are discarded.
            add { }
            remove { }
        }

        #endregion
    }
}
