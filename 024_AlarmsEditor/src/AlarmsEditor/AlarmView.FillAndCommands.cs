/*
 * Loads an alarm document into the view, runs the editor's menu commands and checks alarm tag
 * names for clashes. FillView must run first, because it sets the document, the alarm item list,
 * the index wrappers and the undo history that the other members use. The virtualizing list gets
 * its pages through a provider that calls back into this view's wrapper methods. MenuCommand
 * dispatches each command string and then refreshes the list box. FindError and
 * GetAllAlarmItemsName collect tag names for conflict checks, the second across every other loaded
 * alarm document.
 */
using AlarmsEditor.Controls;
using Editors;
using Kernel.Tag;
using Memento;
using InsertAlarmMementos;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.DataVirtualization;

namespace AlarmsEditor
{
    /// <summary>
    /// Interaction logic for AlarmView.xaml
    /// </summary>
    public partial class AlarmView : ScrollViewer, IView, ISelectable, IDisposable
    {
        #region IView Members

        /// <summary>
        /// Rebuilds every piece of view state from scratch, so calling it again discards the
        /// previous list, wrappers and undo history.
        /// </summary>
        public void FillView(ADocument doc)
        {

            document = doc;
            alarmItems = new List<Object>();

            foreach (AlarmItem alarm in doc.Alarms)
                Insert(alarm);


            // The wrapper list is sized from alarmItems after the insert loop and holds one
            // IndexAlarmWrapper per position; for example, three alarms give wrappers with indexes
            // 0, 1 and 2.
            indexWrappers = new List<IndexAlarmWrapper>(alarmItems.Count);
            for (int i = 0; i < alarmItems.Count; i++)
                indexWrappers.Add(new IndexAlarmWrapper(i));
            // The provider starts with the current alarm count and calls back into this view to
            // fetch ranges, unload pages, and add, insert or remove wrappers.
            AlarmWrapperItemProvider items = new AlarmWrapperItemProvider(alarmItems.Count,
                new FetchRangeDelegate(GetWrapperRange),
                new UnloadPageDelegate(DetachWrappers),
                new AddChangedAlarmDelegate(AddWrapper),
                new InsertChangedAlarmDelegate(InsertWrapper),
                new RemoveChangedAlarmDelegate(RemoveWrapperAt));
            // Items casts this DataContext back to the same collection type, so the list box's
            // DataContext must stay this collection.
            AlarmsListBox.DataContext = new VirtualizingCollection<AlarmsEditor.Controls.AlarmItemWrapper>(items, 5, 5000);

            alarmRecords = new ArrayList();
            // The history is bound to alarmRecords before the items list and both combo boxes are
            // added to it, and they are added in that order.
            undoHistory = new UndoRedoHistory<ArrayList>(alarmRecords);
            alarmRecords.Add(Items);
            alarmRecords.Add(cbAlarmType);
            alarmRecords.Add(cbConnItem);

            NotifyViewChanged();
        }

        public VirtualizingCollection<AlarmsEditor.Controls.AlarmItemWrapper> Items
        {
            get { return (VirtualizingCollection<AlarmsEditor.Controls.AlarmItemWrapper>)AlarmsListBox.DataContext; }
        }

        public List<IndexAlarmWrapper> ListChangedAlarms
        {
            get { return indexWrappers; }
        }

        public void UpdateConnectionItems()
        {
            cbConnItem.ItemsSource = document.ConnectionItems;
            cbConnItem.SelectedItem = document.DatabaseConnection;
        }

        /// <summary>
        /// The event arrives before the property changes, so the record methods can capture the old
        /// connection or alarm type; any other property name is ignored.
        /// </summary>
        private void PropertyChangedHandler(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName.Equals("DatabaseConnection"))
            {
                RecordConnectionChange();
                return;
            }
            if (e.PropertyName.Equals("AlarmType"))
            {
                RecordAlarmTypeChange();
                return;
            }
        }
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("AlarmType"))
                return;
            // Type index 0 (files) hides the connection selector and its label, as the constructor
            // does; every other index shows them.
            cbConnItem.Visibility = (cbAlarmType.SelectedIndex == 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible);
            lbConnItem.Visibility = (cbAlarmType.SelectedIndex == 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible);
        }

     
        #endregion
        #region IMenuCommand Members

        /// <summary>
        /// Each command string is compared separately, and an unmatched string only runs the notify
        /// and refresh calls at the end. Save and SaveAll take the same path.
        /// </summary>
        public void MenuCommand(String cmd)
        {
            if (cmd == "Save")
                if(CanSave()) 
                {
                    UpdateData();
                    document.Save(Items, alarmItems, indexWrappers);
                    // The history is emptied after each save, so edits made before the save can no
                    // longer be undone.
                    undoHistory.Clear();
                    if (modifiedHandler != null)
                    {
                        // The modified handler receives null event arguments, with the list box as
                        // the sender.
                        modifiedHandler(AlarmsListBox, null);
                    }
                }
            if(cmd == "SaveAll")
            {
                if(CanSave())
                {
                    UpdateData();
                    document.Save(Items, alarmItems, indexWrappers);
                    undoHistory.Clear();
                    if (modifiedHandler != null)
                    {
                        modifiedHandler(AlarmsListBox, null);
                    }
                }             
            }
            if (cmd == "SaveAs")
            {
                if (CanSave())
                {
                    UpdateData();
                    document.SaveAs(Items, alarmItems, indexWrappers);
                    undoHistory.Clear();
                    if (modifiedHandler != null)
                    {
                        modifiedHandler(AlarmsListBox, null);
                    }
                }
            }
            if (cmd == "Redo")
            {
                Redo();
            }
            if (cmd == "Undo")
            {
                Undo();
            }
            if (cmd == "ExportAlarm")
            {
                ExportAlarm();
            }
            if (cmd == "ImportAlarm")
            {
                ImportAlarm();
            }
            if (cmd == "InsertAlarm")
            {
                InsertAlarm();
            }
            if (cmd == "RemoveAlarm")
            {
                RemoveAlarm();
            }

            // Runs after every command, including unknown ones, so the list box is refreshed each
            // time.
            NotifyViewChanged();
            AlarmsListBox.Items.Refresh();
        }
        public bool CanSave()
        {
            // Always true, so every save branch always runs.
            return true;
        }

        #endregion

        /// <summary>
        /// Adds to and returns the same list it receives by ref, never duplicating a name. lh is
        /// marked when a tag in tagsList has that short name, item is marked when a tag under "@" +
        /// lh has that short name, and both are marked when the two sets share a name or item
        /// equals lh.
        /// </summary>
        public List<String> FindError(String lh, String item, List<ITag> tagsList, ref List<string> tagsWithErrors)
        {
            ITypeString user = null;
            List<ITag> fbTags = new List<ITag>();
            GeneralTagEnumerator enumerator;
            enumerator = new GeneralTagEnumerator("@" + lh, null);
            // Only the first match of the "@" path is used, and only when it has no error code;
            // otherwise user stays null.
            if (enumerator.MoveNext())
            {
                if (enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    user = enumerator.FindTag(enumerator.Current);
                }
            }
            enumerator.Dispose();
            enumerator = null;

            // All three types collect their tags the same way; for null or any other type, fbTags
            // stays empty and the loops over it add nothing.
            if (user is ITag)
                TagManager.GetAllITags(user, fbTags);
            else if (user is AbstractVector)
                TagManager.GetAllITags(user, fbTags);
            else if (user is TagManager)
                TagManager.GetAllITags(user, fbTags);

            for (int i = 0; i < tagsList.Count; i++)
            {
                string tagListName = GetTagName(((AbstractTag)tagsList[i].Value.Tag).Name.ValueString);
                if (tagListName == lh)
                {
                    if (!tagsWithErrors.Contains(lh))
                        tagsWithErrors.Add(lh);
                    if (!tagsWithErrors.Contains(tagListName))
                        tagsWithErrors.Add(tagListName);
                }
            }

            for (int i = 0; i < fbTags.Count; i++)
            {
                string fbName = GetTagName(((AbstractTag)fbTags[i].Value.Tag).Name.ValueString);
                if (fbName == item)
                {
                    if (!tagsWithErrors.Contains(item))
                        tagsWithErrors.Add(item);
                    if (!tagsWithErrors.Contains(fbName))
                        tagsWithErrors.Add(fbName);
                }
            }

            // Compares every pair across the two lists by short name, which costs tagsList.Count
            // times fbTags.Count comparisons.
            foreach (ITag tag in tagsList)
            {
                foreach (ITag tag1 in fbTags)
                {
                    string name = GetTagName(((AbstractTag)tag.Value.Tag).Name.ValueString);
                    string name1 = GetTagName(((AbstractTag)tag1.Value.Tag).Name.ValueString);

                    if (name == name1)
                    {
                        if (!tagsWithErrors.Contains(item))
                            tagsWithErrors.Add(item);
                        if (!tagsWithErrors.Contains(lh))
                            tagsWithErrors.Add(lh);
                    }
                }
            }

            if (item == lh)
            {
                if (!tagsWithErrors.Contains(item))
                    tagsWithErrors.Add(item);
                if (!tagsWithErrors.Contains(lh))
                    tagsWithErrors.Add(lh);
            }
            return tagsWithErrors;
        }

        /// <summary>
        /// Returns the segment after the last '/', so "A/B/C" gives "C"; a string with no slash
        /// comes back unchanged. A non-string argument fails the cast.
        /// </summary>
        private static string GetTagName(object tagObject)
        {
            if (!((string)tagObject).Contains('/'))
                return (string)tagObject;
            return ((string)tagObject).Split('/').Last();

        }

        /// <summary>
        /// Loads all documents through a new AEditor. It skips anything that is not an ADocument
        /// and the document whose FullName equals docName, and collects each remaining non-empty
        /// tag in upper case. Duplicates are kept.
        /// </summary>
        public List<string> GetAllAlarmItemsName(String docName)
        {
            List<string> allAlarmItems = new List<string>();
            var editor = new AEditor();

            foreach(IDocument document in editor.LoadAllDocuments())
            {
                ADocument adoc = document as ADocument;
                if (adoc == null) continue;
                if (adoc.FullName == docName)
                    continue;
                foreach (AlarmItem item in adoc.Alarms)
                {
                    if (!String.IsNullOrEmpty(item.Tag))
                        allAlarmItems.Add(item.Tag.ToUpper());
                }
            }
            

            return allAlarmItems;
        }

        private void NotifyViewChanged()
        {
        }

        /// <summary>
        /// Sets InUndoRedo only around the selection call, then records an ArrayListMemento and
        /// marks the document dirty, so the insert can be undone.
        /// </summary>
        private void InsertAlarm()
        {
            AlarmsEditor.Controls.AlarmItemWrapper wrapper = Insert();
            wrapper.OnCloneAlarm += new CloneAlarmDelegate(HandleCloneAlarm);
            wrapper.InUndoRedo = true;
            SetSelectedItem(wrapper);
            wrapper.InUndoRedo = false;
            undoHistory.Do(new ArrayListMemento());
            document.IsDirty = true;
        }
    }
}
