/*
 * Saves the tag list being edited and, after a successful save of a data-type document, realigns
 * the driver structures stored in project settings with that data type's members. Save runs the
 * pipeline: it validates the tags, asks the deciding checks whether the save may go ahead, writes
 * the document and then refreshes the undo history, selection, reserved names and the main
 * window's tag count. For data-type documents, registered handlers on the static
 * CanSaveDataTypeEvent get a veto, and SyncDriverStructures rebuilds each stale structure's member
 * list in member order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Errors;
using Kernel;
using Kernel.Helpers.Drivers;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls.TagsList;
using WPFHelpers.DataVirtualization;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// The accessors can only touch a static delegate, so a handler added here is shared by
        /// every TView instance and is consulted by CanSaveDocument.
        /// </summary>
        public static event CanSaveDataTypeHandler CanSaveDataTypeEvent
        {
            add
            {
                canSaveDataType += value;
            }
            remove
            {
                canSaveDataType -= value;
            }
        }

        #region RelayCommands
        private void Save()
        {
            try
            {
                // The popup is only started for large lists: 1000 tags shows it, 999 does not.
                if (TagList.Items.Count >= 1000)
                {
                    ProgressBarPopup.Start(StringTable.ProgressBar_SavingTags, 0d, 0d, true);
                }

                UpdateData();
                // This early return closes the popup itself because it skips the Close at the end
                // of the method.
                if (!ValidateTags())
                {
                    ProgressBarPopup.Close();
                    return;
                }

                VerifyTagTypes();

                bool canSave = true;
                // For data-type documents, an empty tag list first needs TagManager.OnDeleteUDT to
                // agree, and then the subscribers to CanSaveDataTypeEvent must also agree.
                if (document.IsDTE)
                {
                    if (TagList.Items.Count == 0)
                    {
                        canSave = TagManager.OnDeleteUDT(document.Path);
                    }

                    if (canSave)
                    {
                        canSave = CanSaveDocument();
                        if (!canSave)
                        {
                            CustomMessageBox.Show(string.Format(StringTable.TView_CanSaveDataType, document.FullNameDocument), StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }

                if (canSave)
                {
                    if (!CanAddTags())
                    {
                        string error = StringTable.EngineeringNumberOfTags_CantCreateMoreTags;
                        CustomMessageBox.Show(Window.GetWindow(this), error, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressBarPopup.Close();
                        return;
                    }

                    // The alarm history is left alone for data-type documents and for the document
                    // named "SystemTags".
                    if (!document.IsDTE && Document.Name != "SystemTags")
                    {
                        UpdateAlarmHistoryDocument();
                    }

                    document.Save(indexTagWrappers, selectedItems, true);

                    // The cleanup below runs only when the document reports it was saved, so a
                    // failed write keeps the undo history and reserved names.
                    if (document.IsSaved)
                    {
                        undoRedoHistory.ClearAfterSave(document);

                        DataWrapper<TagWrapper> selectedTag = TagList.SelectedItem as DataWrapper<TagWrapper>;
                        if (selectedTag != null)
                        {
                            SetSelectedProperty(selectedTag.Data, true);
                            TagList.Focus();
                        }

                        reservedNames.Clear();

                        IViewContainer container = Application.Current?.MainWindow as IViewContainer;
                        if (container != null)
                        {
                            container.UpdateNumberOfTags();
                        }

                        if (document.IsDTE)
                        {
                            // Driver structures mirror data-type members, so they are
                            // resynchronised after every saved data-type document.
                            SyncDriverStructures();
                        }
                    }
                }
            }
            catch (TagEditorException exception)
            {
                // This message is shown instead of the generic error text because the exception
                // carries the name of the offending member.
                CustomMessageBox.Show(Window.GetWindow(this), $"Member {exception.Name} cannot be of a type that referecences this DataType!");
            }
            catch (Exception exception)
            {
                CustomMessageBox.Show(Window.GetWindow(this), exception.Message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This line is reached after success and after either caught exception, so the popup
            // always closes; it is also called when Start never ran.
            ProgressBarPopup.Close();
        }

        /// <summary>
        /// Compares the structure item by item with the document's string-type members in order, so
        /// [A,B] against [A,C], or against [B,A], both fail.
        /// </summary>
        private bool MatchesDriverStructure(DriverStructure driverStructure)
        {
            IEnumerable<AbstractTypeString> members = document.Manager.Tags.OfType<AbstractTypeString>();
            if (driverStructure.Items.Count != members.Count())
            {
                return false;
            }

            for (int i = 0; i < driverStructure.Items.Count; i++)
            {
                if (driverStructure.Items[i].Member != members.ElementAt(i).AtomicName)
                {
                    return false;
                }
            }

            return true;
        }

        private void SyncDriverStructures()
        {
            if (document == null)
            {
                return;
            }

            List<string> stringTypes = ProjectSettingsHandler.DriverStructureConfig;
            bool isUpdated = false;

            for (int i = 0; i < stringTypes.Count; i++)
            {
                DriverStructure driverStructure = DriverStructure.Deserialize(stringTypes[i]);
                // Structures for other data types, and structures that already match, are left
                // untouched.
                if (driverStructure.DataType != document.Name || MatchesDriverStructure(driverStructure))
                {
                    continue;
                }

                // Existing items are kept by member name so their settings survive the rebuild;
                // two items with the same name would throw here, and Save's general catch would
                // report it.
                Dictionary<string, DriverStructureItem> map = driverStructure.Items.ToDictionary(m => m.Member);
                driverStructure.Items.Clear();

                foreach (AbstractTypeString member in document.Manager.Tags.OfType<AbstractTypeString>())
                {
                    if (!map.TryGetValue(member.AtomicName, out DriverStructureItem variable))
                    {
                        // A new member takes its element count from the vector, or 1 for a scalar,
                        // and is placed at the current end of the structure.
                        int count = member is AbstractVector vector ? vector.Count : 1;
                        variable = new DriverStructureItem(member.AtomicName, member.StringType, count);
                        variable.Offset = driverStructure.GetStructureLength();
                    }

                    // Without a fixed ByteSize, every item's offset is recomputed as the running
                    // length, which packs the items in member order; with a ByteSize, kept items
                    // keep their offsets.
                    if (!driverStructure.ByteSize.HasValue)
                    {
                        variable.Offset = driverStructure.GetStructureLength();
                    }

                    driverStructure.Items.Add(variable);
                }

                stringTypes[i] = driverStructure.Serialize();
                isUpdated = true;
            }

            if (isUpdated)
            {
                // The settings are written back once, and only if at least one structure changed.
                ProjectSettingsHandler.DriverStructureConfig = stringTypes;
            }
        }

        private bool CanSaveDocument()
        {
            // A document with no file, or a delegate with no subscribers, is always allowed to
            // save.
            if (!document.HasFile || canSaveDataType == null)
            {
                return true;
            }

            // Each subscriber is asked in turn, so a veto from any of them stops the save.
            foreach (CanSaveDataTypeHandler handler in canSaveDataType.GetInvocationList())
            {
                if (!handler(document.FullNameDocument))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
