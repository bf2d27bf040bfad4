/*
 * Handles selection, property-change notification and server browsing for the OPC HDA item list.
 * When the list box selection changes, the item is taken out of its virtualizing DataWrapper and
 * given that wrapper's index. SetSelectedItem works the other way: it looks up a missing index,
 * then selects and scrolls to it. PropertyChanged subscribers live in the shared propertyChanged
 * delegate, which SetChanged raises. MapHostsToItems fills the shared itemHosts dictionary, which
 * links each item to its WindowsFormsHost. OnConnectClick uses that map to show the browse tree
 * inside the host of the selected item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using OPCHDAClientEditor;
using OPCHDAClientEditor.Controls;
using System.Collections.Generic;
using System.Threading;
using Editors;
using Kernel.Tag;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using WPFHelpers.DataVirtualization;

namespace OPCHDAClientEditor
{
    public partial class OPCHDAView : Grid, IView, ISelectable, IDisposable, ICommunicationView, System.ComponentModel.INotifyPropertyChanged
    {
        #region Manage

        private void OnSelectionChanged(object a, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (a is ListBox)
            {
                OPCHDAItemWrapper oi = null;

                if (((ListBox)a).SelectedItem != null)
                {
                    // The selected entry is a DataWrapper; its Index is copied onto the item so a
                    // later SetSelectedItem call can skip the index lookup.
                    oi = ((DataWrapper<OPCHDAItemWrapper>)((ListBox)a).SelectedItem).Data;
                    oi.Index = ((DataWrapper<OPCHDAItemWrapper>)((ListBox)a).SelectedItem).Index;
                }

                if (oi != null)
                {
                    OnSelected();

                    // The event args can be null, so Handled is set only when they exist.
                    if (e != null)
                        e.Handled = true;
                }
            }
        }

        public void SetSelectedItem(OPCHDAItemWrapper item)
        {
            int i = item.Index;

            // A negative index means the position is not yet known. Cloned items are found in
            // indexedItems through an IndexOPCHDAItemWrapper, others in itemList. If the item is
            // not found, i stays -1 and the selection is cleared. The index is stored on the item
            // either way.
            if (i < 0)
            {
                if (item.IsCloned)
                    i = indexedItems.IndexOf(new IndexOPCHDAItemWrapper(item));
                else
                    i = itemList.IndexOf(item);

                item.Index = i;
            }

            // A new wrapper holding only the index is passed to ScrollIntoView, not the item's own
            // wrapper.
            DataWrapper<OPCHDAItemWrapper> optag = new WPFHelpers.DataVirtualization.DataWrapper<OPCHDAItemWrapper>(i);

            OPCHDAList.SelectedIndex = i;

            try
            {
                // The layout is updated before scrolling. Any exception is swallowed, so an index
                // with no item leaves the list unscrolled.
                OPCHDAList.UpdateLayout();

                this.OPCHDAList.ScrollIntoView(optag);
            }
            catch (Exception)
            {
                //No item is o.k.
            }

        }

        public void OnSelected(BoolEventArgs e)
        {
            // The selection is cleared only when the view itself did not change.
            if (!e.ViewChanged)
            {
                OPCHDAList.SelectedIndex = -1;
            }

        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: the new handler is combined with the current delegate. If
            // another thread replaced the field before CompareExchange, the loop retries with the
            // newer value.
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                }
                while (current != previous);
            }
            // Unsubscribing uses the same compare-and-retry loop, with Delegate.Remove in place of
            // Combine.
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, reduced, previous);
                }
                while (current != previous);
            }
        }

        public void SetChanged(string prop)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private void opcHDAWrapper_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to Foreground or Servers do not mark the document dirty; changes to every
            // other property do.
            if ((e.PropertyName != "Foreground") && (e.PropertyName != "Servers"))
                m_OPCHDADocument.IsDirty = true;
        }

        public void OnUpdateView(ITag oTag, string oldGroup)
        {
            if (UpdateViewCallback != null)
                UpdateViewCallback(oTag, oldGroup);
        }

        /// <summary>
        /// Refreshes
        /// </summary>
        public static void RefreshGrid()
        {
            // The callback is static and shared; if none is set, nothing happens.
            if (RefreshCallback != null)
                RefreshCallback();
        }

        #endregion Editors Manage

        #region Events

        private void OnConnectClick(object a, RoutedEventArgs e)
        {
            e.Handled = true;

            string err;

            try
            {
                // Connect returns error text, and a non-empty result counts as failure. The error
                // is logged as a warning against the document's full name.
                err = dllHelper.Connect(wrapper.RemotePC, wrapper.Server);

                if (!string.IsNullOrEmpty(err))
                {
                    err = string.Format(StringTable.OPCHDAEditor_BrowseItemError, (object)err);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new Kernel.Messages.MessageData(err, Document.FullNameDocument));
                }
                else
                {
                    // This expects MapHostsToItems to have registered a host for the selected
                    // item. A missing key or a null selection throws here and ends in the catch
                    // below.
                    WindowsFormsHost whost = itemHosts[((DataWrapper<OPCHDAItemWrapper>)OPCHDAList.SelectedItem).Data];

                    if (dllHelper.Browse(whost.Child as System.Windows.Forms.TreeView) != null)
                    {
                        whost.Visibility = Visibility.Visible;
                        whost.Focus();
                    }
                }
            }
            catch
            {
                // Any failure tears down the browse tree and the connection.
                dllHelper.DisposeBrowse();
                dllHelper.Disconnect();
            }
        }


        private void MapHostsToItems(object sender, RoutedEventArgs e)
        {
            // When wrapper.Action differs from the last one seen and an item is selected, all host
            // mappings are dropped and rebuilt.
            if ((lastAction != wrapper.Action.ToString()) && (this.OPCHDAList.SelectedItem != null))
            {
                lastAction = wrapper.Action.ToString();
                itemHosts.Clear();
            }

            e.Handled = true;

            if (this.OPCHDAList.SelectedItem == null)
                return;

            // The first host that reports while an unmapped item is selected is linked straight to
            // that item.
            if (!itemHosts.ContainsKey(((DataWrapper<OPCHDAItemWrapper>)this.OPCHDAList.SelectedItem).Data))
            {
                itemHosts.Add(((DataWrapper<OPCHDAItemWrapper>)this.OPCHDAList.SelectedItem).Data, sender as WindowsFormsHost);
                return;
            }

            // Otherwise the list is walked, skipping items that already have a host. The first
            // unmapped item whose ItemHda equals the ItemHda of the sender's DataContext item gets
            // the sender.
            System.Collections.IEnumerator en = ((System.Collections.IEnumerable)this.OPCHDAList.Items).GetEnumerator();
            try
            {
                while (true)
                {
                    if (!en.MoveNext())
                        break;

                    DataWrapper<OPCHDAItemWrapper> optag = (DataWrapper<OPCHDAItemWrapper>)en.Current;

                    if (itemHosts.ContainsKey(optag.Data))
                        continue;

                    if (optag.Data.ItemHda == ((sender as WindowsFormsHost).DataContext as DataWrapper<OPCHDAItemWrapper>).Data.ItemHda)
                    {
                        itemHosts.Add(optag.Data, sender as WindowsFormsHost);
                        break;
                    }
                }
            }
            finally
            {
                // The enumerator is disposed by hand, as foreach would do.
                System.IDisposable disposable = en as System.IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }
        #endregion Events
    }
}
