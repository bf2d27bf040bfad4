/*
 * Imports tags from a CSV file into the tag editor view and applies them as one composed undo
 * step. ImportTags clones the document's tag manager and lets the import dialog fill the clone. It
 * then compares the clone with the upper-cased names of the existing tags to decide which tags are
 * new and which replace old ones. Replaced tags are removed from the virtualizing list under a
 * removal memento, and the applied tags are inserted at the top under a selection memento. The
 * alarm view is refilled from the clone's tags and the alarms of the first root manager found with
 * an alarm document.
 */
using AlarmsEditor.Util;
using AlarmsEditor.XML;
using ConfigSuite.Internationalization;
using ConfigSuite.Validation;
using Editors;
using Kernel.Drivers;
using Kernel.Helpers;
using Kernel.Tag;
using Memento.Base.Memento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.Dialogs.TagExportImport;
using WPFHelpers.Controls;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, IView
    {
        #region Private methods
            /// <summary>
            /// Imports tags from an exported file.
            /// </summary>
            private void ImportTags()
            {
                ImportExport i = null;
                // Names are stored upper-cased so the later lookup ignores case, and each name's
                // index matches the tag's position in the manager's list.
                List<string> OldPaths = new List<string>();
                TagManager ov = null;
                // The import fills this clone, not the document's manager, so tags reach the
                // document only through InsertTags and the mementos below.
                ov = ((AbstractTypeString)((TDocument)Document).Manager).Clone() as TagManager;

                IEnumerator<object> iList = ((TDocument)Document).Manager.Tags.GetEnumerator();
                try
                {
                    while (iList.MoveNext())
                    {
                        object o1 = iList.Current;
                        OldPaths.Add((o1 as ITypeString).AtomicName.ToUpper());
                    }
                }
                finally
                {
                    if(iList != null)
                    {
                        iList.Dispose();
                    }
                }

                // The importer allocates a new object for every tag it reads, so a tag that still
                // holds its object after the import was not in the file.
                HashSet<object> Untouched = new HashSet<object>(ov.Tags, ReferenceEqualityComparer.Instance);

                i = new ImportExport(ov, false);
                i.Owner = Application.Current.MainWindow; 
                System.Windows.Forms.OpenFileDialog o = new System.Windows.Forms.OpenFileDialog();
                o.InitialDirectory = Paths.TagsPath;
                o.Filter = String.Format("Exported Tag (*.csv) |*.csv");
                // If the dialog is cancelled, nothing else runs and the clone is simply dropped.
                if (o.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        i._file = o.FileName;

                        IList<string> NewSim = new List<string>();
                        i.ImportClick(Document.Name, Document.Path, ref NewSim);

                        // This empty document is kept only when no tag in the clone has a parent
                        // manager. Otherwise the last lookup's result replaces it, which may be
                        // null, and a null result makes the alarm view use an empty alarm list.
                        AlarmsEditor.ADocument AlarmDoc = new AlarmsEditor.ADocument();
                        IList<object> ObjList = ov.Tags;

                        IEnumerator<object> iList1 = ObjList.GetEnumerator();
                        try
                        {
                            while (iList1.MoveNext())
                            {
                                AbstractTag Tag = iList1.Current as AbstractTag;
                                if (Tag == null)
                                {
                                    continue;
                                }

                                TagManager Manager = Tag.Parent;
                                if (Manager == null)
                                {
                                    continue;
                                }

                                // Climbs to the root manager because alarm documents are looked up
                                // by the root's name.
                                while (((AbstractTypeString)Manager).GetParent() != null)
                                {
                                    Manager = ((AbstractTypeString)Manager).GetParent();
                                }

                                AlarmDoc = AlarmsUtil.GetAlarmDocument(Manager.Name);
                                if (AlarmDoc != null)
                                {
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            if(iList1 != null)
                            {
                                iList1.Dispose();
                            }
                        }

                        AlarmView.FillView(ObjList, AlarmDoc != null ? AlarmDoc.Alarms : new List<AlarmsEditor.AlarmItem>());
                        AlarmView.RegisterItemsPropertyChanged(AlarmsPropertyChanged);
                        AlarmView.RegisterItemsPropertyChanging(AlarmsPropertyChanging);

                        // The dirty flag follows the dialog's result.
                        document.IsDirty = i.DialogResult;

                        ProgressBarPopup.UpdateDescription(StringTable.SplashDescr_LoadingFinish);
                        // Everything up to EndComposedMemento is undone and redone as one step.
                        BeginComposedMemento();

                        List<object> AddList = new List<object>();
                        List<int> AddedIndexes = new List<int>();
                        List<int> RemovedIndexes = new List<int>();
                        List<TagWrapper> RemovedTags = new List<TagWrapper>();
                        VirtualizingCollection<TagWrapper> List = TagList.GetVirtualizingCollection();
                        int i14 = 0;

                        while(i14 < ObjList.Count)
                        {
                            object NewTag = ObjList[i14];
                            // Only tags read from the file are applied; the clone also holds the existing ones.
                            if (Untouched.Contains(NewTag))
                            {
                                i14++;
                                continue;
                            }
                            // Example: existing tags A and B, and the file holds b and C. Then b
                            // matches index 1 and C gives -1. With toOverWrite set, B is removed
                            // and both are added; without it, only C is added.
                            int IndexOfOld = OldPaths.IndexOf((NewTag as ITypeString).AtomicName.ToUpper());
                            if (ImportExport.toOverWrite || IndexOfOld < 0)
                            {
                                if(IndexOfOld >= 0)
                                {
                                    // Inserting at the front keeps RemovedIndexes and RemovedTags
                                    // paired, in reverse of the order they were found.
                                    RemovedIndexes.Insert(0, IndexOfOld);
                                    // With no virtualizing list, the index is still recorded but
                                    // no tag is, so the removal step below is skipped.
                                    if (List != null)
                                    {
                                        DataWrapper<TagWrapper> OldValue = List[IndexOfOld];
                                        RemovedTags.Insert(0, OldValue.Data);
                                    }
                                }

                                // The tags are inserted at the front, so these are their positions there.
                                AddedIndexes.Add(AddedIndexes.Count);
                                AddList.Add(NewTag);
                            }
                            i14++;
                        }

                        if (RemovedTags.Count > 0)
                        {
                            // The removal is recorded in the composed memento before the list is
                            // changed, so undo can restore the replaced tags at their old indexes.
                            var Action = new TagRemovalMemento(RemovedIndexes, RemovedTags);
                            PushTagMemento(Action);

                            List.RemoveMany(RemovedIndexes, RemovedTags);
                        }

                        // The selection memento is pushed even when AddList is empty.
                        var Action2 = new IndexSelectionMemento(AddedIndexes);
                        PushTagMemento(Action2);
                        InsertTags(AddList, 0);
                        EndComposedMemento();
                    }
                    finally
                    {
                        // The progress popup is closed and the tag list refocused even if the
                        // import or the list updates throw.
                        ProgressBarPopup.Close();
                        (TagList as UIElement).Focus();
                    }
                }
            }

            /// <summary>
            /// Forces the clone of the given wrapper.
            /// </summary>
            /// <param name="a">The wrapper.</param>
            /// <returns></returns>
            private bool CloneWrapper(TagWrapper a)
            {
                // Returns whatever ForceClone reports for this wrapper.
                return ForceClone(a);
            }
        #endregion
    }
}
