/*
 * Imports tags from a CSV file that the user picks, into the tag editor view. ImportTagsFromFile
 * clones the document's tag manager and lets ImportExport read the file into that clone. It then
 * looks up an alarm document through each tag's topmost ancestor, fills the alarm view, and
 * applies only the newly read tags to the visible list. Rows that are overwritten are removed and
 * recorded before the imported tags are inserted at position zero, with both steps pushed as
 * mementos between BeginComposedMemento and EndComposedMemento. The progress popup is closed and
 * focus goes back to the tag list whether the import succeeds or throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.IO;

using WPFHelpers.Dialogs;
using WPFHelpers.DataVirtualization;

using TagsEditor.Controls;

using AlarmsEditor.Util;

using Kernel;
using Kernel.Helpers;
using Kernel.Tag;

using ConfigSuite.Internationalization;

using InsertManyTagMementos;
using RemoveManyTagMementos;

using vDataKeys = System.Collections.Generic.IReadOnlyList<int>;
using AlarmsEditor;
using TagsList = TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public partial class TView : Grid, Editors.IView
    {
        /// <summary>
        /// If the file dialog is cancelled, nothing else runs, and the clone and name snapshot
        /// built before it are simply discarded.
        /// </summary>
        void ImportTagsFromFile()
        {
            TagManager vTagManager = null;
            IList<string> vImportedTags = default(IList<string>);
            IList<string> vAlreadyPresentTags = default(IList<string>);

            // The importer is given this clone rather than the document's manager, so tags read
            // from the file end up in the clone next to copies of the existing ones.
            vTagManager = ((TDocument)Document).Manager.Clone() as TagManager;
            {
                vImportedTags = new List<string>();
                // Names are upper-cased here and again at lookup, so a file tag matches an
                // existing tag regardless of case; a name's position in this list is later used as
                // the row index to remove.
                vAlreadyPresentTags = (from ITypeString t in ((TDocument)Document).Manager.Tags select t.AtomicName.ToUpper()).ToList();

                // The importer allocates a new object for every tag it reads, so a tag that still
                // holds its object after the import was not in the file.
                HashSet<object> vUntouchedTags = new HashSet<object>(vTagManager.Tags, ReferenceEqualityComparer.Instance);

                ImportExport vImport = new ImportExport(vTagManager, false);
                OpenFileDialog vOp = new OpenFileDialog();

                vOp.Filter = "Exported Tag (*.csv) |*.csv";
                vOp.InitialDirectory = Paths.TagsPath;

                vImport.Owner = System.Windows.Application.Current.MainWindow;

                if (vOp.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The chosen path is handed to the importer through _file before
                        // ImportClick is called.
                        vImport._file = vOp.FileName;

                        vImport.ImportClick(Document.Name, Document.Path, ref vImportedTags);

                        AlarmsEditor.ADocument opAlr = null;
                        {
                            opAlr = new AlarmsEditor.ADocument();

                            // The first tag whose topmost ancestor gives a non-null alarm document
                            // decides which alarms are shown; tags that are not AbstractTag or
                            // have no parent are skipped. If no tag reaches the lookup, opAlr
                            // stays the newly created ADocument.
                            foreach (object vTb in vTagManager.Tags)
                            {
                                var vALr = vTb as AbstractTag;
                                AbstractTypeString vDev;
                                if (vALr == null)
                                {
                                    continue;
                                }

                                vDev = vALr.Parent;
                                if (vDev == null)
                                {
                                    continue;
                                }

                                // Climb to the topmost ancestor, whose AtomicName is the key for
                                // the alarm document lookup.
                                while (vDev.GetParent() != null)
                                {
                                    vDev = vDev.GetParent();
                                }

                                opAlr = AlarmsUtil.GetAlarmDocument(vDev.AtomicName);
                                if (opAlr != null)
                                {
                                    break;
                                }
                            }
                        }

                        // When the last lookup returned null, the view gets an empty alarm list
                        // instead.
                        AlarmView.FillView(vTagManager.Tags, opAlr == null ? new List<AlarmItem>() : opAlr.Alarms);

                        AlarmView.RegisterItemsPropertyChanging(AlarmsPropertyChanging);
                        AlarmView.RegisterItemsPropertyChanged(AlarmsPropertyChanged);

                        document.IsDirty = vImport.DialogResult;

                        ProgressBarPopup.UpdateDescription(StringTable.SplashDescr_LoadingFinish);

                        {
                            BeginComposedMemento();

                            {
                                List<object> vTagsToInsert = new List<object>();
                                List<int> vInsertIndexes = new List<int>();
                                List<int> vRemoveIndexes = new List<int>();
                                List<TagsList.TagWrapper> vRemovedTags = new List<TagsList.TagWrapper>();

                                VirtualizingCollection<Controls.TagsList.TagWrapper> vCollection = null;

                                vCollection = TagList.GetVirtualizingCollection();

                                for (int vIndex = 0; vIndex < vTagManager.Tags.Count; ++vIndex)
                                {
                                    object vTag = vTagManager.Tags[vIndex];

                                    // Only tags read from the file are applied; the clone also holds the existing ones.
                                    if (vUntouchedTags.Contains(vTag))
                                    {
                                        continue;
                                    }

                                    int vPresentIndex = vAlreadyPresentTags.IndexOf(((ITypeString)vTag).AtomicName.ToUpper());
                                    // With overwrite off, a file tag whose name already exists is
                                    // dropped. Example: existing A and B, file b and C, so only C
                                    // is inserted, at index 0.
                                    if (!ImportExport.toOverWrite && vPresentIndex >= 0)
                                    {
                                        continue;
                                    }

                                    // With overwrite on, the same example removes existing row 1
                                    // (B) and inserts b and C at indexes 0 and 1. Removal indexes
                                    // are prepended, so they end up in the reverse of the order
                                    // they were found.
                                    if (vPresentIndex >= 0)
                                    {
                                        vRemoveIndexes.Insert(0, vPresentIndex);
                                        if (vCollection != null)
                                        {
                                            DataWrapper<TagsList.TagWrapper> vData = vCollection[vPresentIndex];
                                            vRemovedTags.Insert(0, vData.Data);
                                        }
                                    }

                                    // Insert indexes run consecutively from zero, matching the
                                    // block that InsertTags places at position 0.
                                    vInsertIndexes.Add(vInsertIndexes.Count);
                                    vTagsToInsert.Add(vTag);
                                }

                                // The restore memento holds the removed wrappers with their old
                                // indexes and is pushed before the rows are removed; nothing is
                                // removed when no wrappers were gathered, as happens when the
                                // collection is null.
                                if (vRemovedTags.Count > 0)
                                {
                                    InsertManyTagsMemento vRestoreMemento = new InsertManyTagsMemento(vRemoveIndexes, vRemovedTags);
                                    PushTagMemento(vRestoreMemento);

                                    vCollection.RemoveMany(vRemoveIndexes, vRemovedTags);
                                }

                                // These indexes refer to the front positions where the tags are inserted,
                                // recorded so the inserted tags can be taken out again.
                                RemoveManyTagsMemento vRemoveMemento = new RemoveManyTagsMemento(vInsertIndexes);
                                PushTagMemento(vRemoveMemento);

                                // Inserting at position 0 puts the imported tags at the top of the
                                // list.
                                InsertTags(vTagsToInsert, 0);
                            }

                            EndComposedMemento();
                        }
                    }
                    finally
                    {
                        // Runs whether the import succeeds or throws, so the popup is closed in
                        // both cases.
                        ProgressBarPopup.Close();

                        TagList.Focus();
                    }
                }
            }
        }

        bool ForceCloneTag(TagsList.TagWrapper a)
        {
            // Passes the wrapper straight to ForceClone and returns its result.
            return ForceClone(a);
        }
    }
}
