/*
 * Rebuilds the live tag subscriptions behind the rows of the data-watcher tree and tears them down
 * again. UpdateTagProperty reads a row's RowStruct, releases any events it already holds, and
 * subscribes new DataWatcher events to up to three properties of the tag, with this control as the
 * handler. Clicking the system-tags toggle clears the cached allTagNames, releases every row's
 * events, cleans the tree rows and unchecks the toggle. Both paths hold to the same rule: a row's
 * tagEvent list is either null or holds events that still need disposing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Aga.Controls.Tree;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows;

namespace DataTreeViewer {
    /// <summary>
    /// Interaction logic for DataWatcher.xaml
    /// </summary>
    public partial class DataWatcher : UserControl, IEventHandler {
        #region Methods (3) 
        // Public Methods (1) 

        /// <summary>
        /// Updates the property.
        /// </summary>
        /// <param name="row">The row.</param>
        public void UpdateTagProperty(int row) {
            RowStruct st;
            try {
                ITagEvent e = null;
                // Row Tag must hold a RowStruct; any other object makes the cast throw, and the
                // outer catch logs it.
                st = (RowStruct)tree.Rows[row].Tag;
                // System tags match case-insensitively with every "@" removed, so a row named
                // "@Foo" matches a system tag "foo"; such rows get an empty value and no
                // subscriptions.
                if (st.tagName != null) {
                    foreach (string s in TagManager.ViewerSystemTags) {
                        if (s.ToLower().Equals(st.tagName.Replace("@", "").ToLower())) {
                            st.value = "";
                            return;
                        }
                    }
                }

                // Releases the row's previous events before new ones are made, so an updated row
                // never keeps two sets of events.
                if (st.tagEvent != null && st.tagEvent.Count > 0) {
                    for (int i = 0; i < st.tagEvent.Count; i++) {
                        e = st.tagEvent[i];
                        ITagProperty size = null;
                        try {
                            // Vector rows take the size property from GetDynamicVectorSize; other
                            // rows take the tag's own property.
                            if (st.rowType == RowStructType.Vector) {
                                size = ViewerTagManager.GetDynamicVectorSize(e.Tag.ToString());
                            } else {
                                size = ViewerTagManager.GetTagProperty(e.Tag.ToString(), false);
                            }

                            // Subscribe with both flags false runs only while the runtime is
                            // running; otherwise the event is only disposed.
                            if (size != null && IsRuntimeRunning()) {
                                size.Subscribe(e, false, false);
                            }
                        } catch (Exception ex) {
                            RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.DataWatcher, "Data Watcher Tag Property Update -- ", ex);
                        }
                        // Disposal happens even when the Subscribe step threw, since that catch is
                        // inside the loop.
                        e.Dispose();
                    }
                    st.tagEvent.Clear();
                    st.tagEvent = null;
                }

                // A fresh list always replaces the old one, even when there was nothing to
                // release.
                st.tagEvent = new List<ITagEvent>();

                // Keys 0, 3 and 4 are read by the indexer, so a missing key throws and the outer
                // catch ends the update with only the events subscribed so far.
                Dictionary<int, ITagProperty> setting = ViewerTagManager.GetTagProperties(TagKey.FormatTagName(st.tagName), modeCodes.ToList());
                ITagProperty value = setting[0];
                ITagProperty NumberOfSubscribers = setting[3];
                ITagProperty TagCache = setting[4];

                if (value != null) {
                    // Each event points back to this control and to the RowStruct, so the handler
                    // can tell which row changed.
                    e = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                    e.Tag = value.Tag;
                    e.Handler = this;
                    e.Info = st;
                    value.Subscribe(e, true, false);
                    st.tagEvent.Add(e);
                    // Shows the current script value right away, without waiting for the first
                    // change event.
                    st.value = (string)value.ValueScript;
                }

                if (NumberOfSubscribers != null) {
                    e = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                    e.Tag = NumberOfSubscribers.Tag;
                    e.Handler = this;
                    e.Info = st;
                    NumberOfSubscribers.Subscribe(e, true, false);
                    st.tagEvent.Add(e);
                }

                if (TagCache != null) {
                    e = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                    e.Tag = TagCache.Tag;
                    e.Handler = this;
                    e.Info = st;
                    TagCache.Subscribe(e, true, false);
                    st.tagEvent.Add(e);
                }
            } catch (Exception ee) {
                Logger.Log(MessageSeverity.Error, ee);
            }
        }
        // Private Methods (2) 

        void OnShowHideSystemTagsClick(object sender, RoutedEventArgs e)
        {

            // Clears the cached allTagNames first, so the list is rebuilt with the new show/hide
            // choice.
            if (allTagNames != null)
            {
                allTagNames.Clear();
            }

            RefreshRowEvents();
        }

        private void RefreshRowEvents()
        {
            // Takes a snapshot of isConnecting2; once the flag reads false, the property calls
            // stop for every later event in the pass.
            bool ms = isConnecting2;

            using (IEnumerator<TreeNode> rows = tree.Rows.GetEnumerator())
            {
                while (rows.MoveNext())
                {
                    RowStruct cr = rows.Current.Tag as RowStruct;
                    if (cr != null && cr.tagEvent != null && cr.tagEvent.Count != 0)
                    {
                        for (int i = 0; i < cr.tagEvent.Count; i++)
                        {
                            ITagEvent ev = cr.tagEvent[i];
                            if (ms)
                            {
                                if (isConnecting2 && ev.Tag != null)
                                {
                                    try
                                    {
                                        ITagProperty size;
                                        if (cr.rowType == RowStructType.Vector)
                                        {
                                            size = ViewerTagManager.GetDynamicVectorSize(ev.Tag.ToString());
                                        }
                                        else
                                        {
                                            size = ViewerTagManager.GetTagProperty(ev.Tag.ToString(), false);
                                        }

                                        if (size != null)
                                        {
                                            size.Subscribe(ev, false, false);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // Reread only while the snapshot is still true, so a dropped
                                // connection turns the property calls off for the rest of the
                                // pass.
                                ms = isConnecting2;
                            }
                            // Dispose always runs, whatever the connection state or the outcome of
                            // the swallowed Subscribe call.
                            ev.Dispose();
                        }
                        cr.tagEvent.Clear();
                        cr.tagEvent = null;
                    }
                }
            }
            // Rows are cleaned only after every row's events are released.
            tree.CleanRows();

            // Resets the toggle to unchecked once the refresh is done.
            cbShowHideSystemTags.IsChecked = false;
        }
        #endregion Methods 
    }
}
