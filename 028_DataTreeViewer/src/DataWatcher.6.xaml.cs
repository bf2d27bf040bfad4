/*
 * Manages the tree rows' tag subscriptions, the window's always-on-top state, and saving and
 * loading tag-name lists as text files. SubscribeRowTags and SubscribeSizeTag give a row a fresh
 * event list and add one subscription per tag property. Each event carries the row as Info and
 * this control as Handler. btnSave_Click writes a "Tag Name" header and then each top-level row's
 * tag name, one per line. OnLoadTreeClicked reads such a file back, drops the header lines, and
 * passes the names to the tag manager to rebuild the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Aga.Controls.Tree;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Helpers;
using WPFHelpers.MockHelper;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        /// <summary>
        /// Creates one event for each of the value, quality and timestamp properties that is
        /// non-null, so a row gets between zero and three subscriptions.
        /// </summary>
        private void SubscribeRowTags(RowStruct o, DataWatcherItemRT t)
        {
            if (o == null)
                return;
            if (t == null)
                return;
            // Replaces any list the row already had, so earlier events are no longer reachable
            // from this row.
            o.tagEvent = new List<ITagEvent>();
            ITagProperty tagValue = t.TagValue;
            ITagProperty tagQuality = t.TagQuality;
            ITagProperty tagTimestamp = t.TagTimestamp;
            if (tagValue != null)
            {
                ITagEvent newTEvent = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                newTEvent.Info = o;
                newTEvent.Handler = this;
                newTEvent.Tag = tagValue.Tag;
                tagValue.Subscribe(newTEvent, true, false);
                o.tagEvent.Add(newTEvent);
            }
            if (tagQuality != null)
            {
                ITagEvent newTEvent = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                newTEvent.Info = o;
                newTEvent.Handler = this;
                newTEvent.Tag = tagQuality.Tag;
                tagQuality.Subscribe(newTEvent, true, false);
                o.tagEvent.Add(newTEvent);
            }
            if (tagTimestamp != null)
            {
                ITagEvent newTEvent = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
                newTEvent.Info = o;
                newTEvent.Handler = this;
                newTEvent.Tag = tagTimestamp.Tag;
                tagTimestamp.Subscribe(newTEvent, true, false);
                o.tagEvent.Add(newTEvent);
            }
        }

        /// <summary>
        /// Subscribes only TagSize1, using the same event setup as the row subscriptions.
        /// </summary>
        private void SubscribeSizeTag(RowStruct o, DataWatcherItemRT t)
        {
            if (o == null)
                return;
            if (t == null)
                return;
            o.tagEvent = new List<ITagEvent>();
            ITagEvent newTEvent = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
            newTEvent.Info = o;
            newTEvent.Handler = this;
            // The row's list has already been reset at this point, so a missing TagSize1 leaves
            // the row with an empty list and an event that is never subscribed.
            if (t.TagSize1 == null)
                return;
            newTEvent.Tag = t.TagSize1.Tag;
            t.TagSize1.Subscribe(newTEvent, true, false);
            o.tagEvent.Add(newTEvent);
        }

        /// <summary>
        /// Invoke button (Always On Top)
        /// </summary>
        /// <param name="o"></param>
        /// <param name="t"></param>
        private void AlwaysOnTop_Checked(object o, RoutedEventArgs t)
        {
            Window wndw;
            wndw = MockHelper.Mock.GetWindow(this);
            // A direct Window parent takes precedence over the window found by the mock helper.
            if (this.Parent is Window)
                wndw = (Window)this.Parent;
            if (wndw == null)
                return;
            try
            {
                // The flag is toggled rather than read from the checkbox, so each call flips
                // Topmost and then sets IsChecked to match the new state.
                isReady = !isReady;
                if (isReady == true)
                {
                    wndw.Topmost = true;
                    AlwaysOnTop.IsChecked = true;
                }
                else
                {
                    wndw.Topmost = false;
                    AlwaysOnTop.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from setting Topmost or IsChecked are logged rather than rethrown,
                // and isReady stays toggled.
                Logger.Log(MessageSeverity.Error, ex);
            }
        }

        private void btnSave_Click(Object o, RoutedEventArgs t)
        {
            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.Filter = StringTable.DataWatcher_SaveFileFilter;
            MockHelper.Mock.notification.saveFileDlg = saveFileDlg;
            Nullable<bool> result = MockHelper.Mock.notification.SaveFileShowDialog();
            // Process save file dialog box results 
            if (result == true)
            {
                // Open Stream
                FileStream stream = new FileStream(MockHelper.Mock.notification.saveFileDlgFileName, FileMode.Create, FileAccess.Write);
                StreamWriter writer = new StreamWriter(stream);
                //Header
                writer.WriteLine("Tag Name");
                //Text
                StringBuilder sb = new StringBuilder();
                // Only top-level tree items are written. For items "A", "" and "B", the file
                // contains "Tag Name", "A" and "B".
                foreach (TreeNode tn in tree.Items)
                {
                    // Empties the builder before each item, which has the same effect as calling
                    // Clear.
                    while (sb.Length > 0)
                        sb.Remove(0, sb.Length);

                    // The cast assumes every item's Tag is a RowStruct, and it throws if not. Rows
                    // with a null or empty tagName are skipped.
                    if (string.IsNullOrEmpty(((RowStruct)tn.Tag).tagName))
                        continue;
                    sb.Append(((RowStruct)tn.Tag).tagName);
                    writer.WriteLine(sb.ToString());
                }
                // Close File
                writer.Close();
                // The stream is disposed explicitly after closing the writer. Neither call is in a
                // finally block, so an exception during writing leaves the file open.
                stream.Dispose();
            }
        }


        //load file
        private void OnLoadTreeClicked(Object o, RoutedEventArgs t)
        {
            Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Filter = StringTable.DataWatcher_LoadFileFilter;
            MockHelper.Mock.notification.openFileDlg = openFileDlg;
            Nullable<bool> result = MockHelper.Mock.notification.OpenFileShowDialog();
            // Process open file dialog box results
            if (result == true)
            {
                // The scroll is skipped when the tree has no rows yet.
                if (tree.Rows.Any())
                    tree.ScrollIntoView(tree.Rows.Last());
                // Forces a layout pass so the scroll to the last row is applied before the file is
                // read.
                tree.UpdateLayout();
                // Open Stream
                FileStream stream = new FileStream(MockHelper.Mock.notification.openFileDlgFileName, FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(stream);
                String lineWord = reader.ReadLine();
                List<string> tagNames = new List<string>();
                // Keeps every line except an exact "Tag Name", wherever it appears, so a file
                // written by btnSave_Click round-trips. Blank lines are kept as empty names.
                while (lineWord != null)
                {
                    //header lines are skipped
                    if (lineWord != "Tag Name")
                        tagNames.Add(lineWord);
                    lineWord = reader.ReadLine();
                }
                // Close File
                reader.Close();
                stream.Close();
                // Both flags are passed as false, and the names are sent in the order they appear
                // in the file.
                List<DataWatcherItem> listDwi = ViewerTagManager.LoadAllTagsDataWatcher(false, false, tagNames);
                BuildTagTree(listDwi);
                tree.RefreshItens();
                // After the rebuild and refresh, scrolls to the last row, but only if the tree has
                // any rows.
                if (tree.Rows.Any())
                    tree.ScrollIntoView(tree.Rows.Last());
            }
        }
    }
}
