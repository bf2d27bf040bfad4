/*
 * Holds part of the tag editor view: a static event through which outside code can veto saving a
 * data type, and the save routine that checks, writes and follows up on the open document.
 * Subscribers are kept in the shared static field canSaveDataHandler, which the event's add and
 * remove update without locks. Save runs validation, the per-type checks (including asking those
 * subscribers through CanSaveDocument), then writes the document. After a successful save of a
 * data-type document it calls SyncDriverStructureConfig to bring the driver structure settings in
 * line with the saved tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TagsEditor.Controls;
using Editors;
using WPFHelpers.Dialogs;
using WPFHelpers.DataVirtualization;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Diagnostics;
using Memento;
using Kernel.Tag;
using Kernel.Helpers.Drivers;
using ConfigurationErrors;

namespace TagsEditor
{
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        public static event CanSaveDataTypeHandler CanSaveDataTypeEvent
        {
            add
            {
                // Lock-free subscribe: combine onto a snapshot and publish it only if the field
                // still holds that snapshot. If another thread changed the field in between,
                // CompareExchange returns the newer value and the loop retries with it, so neither
                // handler is lost.
                CanSaveDataTypeHandler current = canSaveDataHandler;
                CanSaveDataTypeHandler previous;
                do
                {
                    previous = current;
                    CanSaveDataTypeHandler combined = (CanSaveDataTypeHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref canSaveDataHandler, combined, previous);
                } while (current != previous);
            }
            remove
            {
                // Same compare-and-retry loop as add, so a concurrent subscribe is not overwritten
                // by this removal.
                CanSaveDataTypeHandler current = canSaveDataHandler;
                CanSaveDataTypeHandler previous;
                do
                {
                    previous = current;
                    CanSaveDataTypeHandler reduced = (CanSaveDataTypeHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref canSaveDataHandler, reduced, previous);
                } while (current != previous);
            }
        }
        void Save()
        {
            try
            {
                // The progress popup is only shown for lists of 1000 or more tags; Close is still
                // called on every exit path below.
                if (TagList.Items.Count >= 1000)
                    ProgressBarPopup.Start(StringTable.ProgressBar_SavingTags, 0, 0, true);
                if (!ValidateTags())
                {
                    ProgressBarPopup.Close();
                    return;
                }
                CheckUdtCrossReferences();
                bool canSave = true;
                // Data-type documents get extra checks. An empty one must first be accepted by
                // OnDeleteUDT, and then every event subscriber must agree before anything is
                // written.
                if (document.IsDTE)
                {
                    if (TagList.Items.Count == 0)
                        canSave = Kernel.Tag.TagManager.OnDeleteUDT(document.Path);
                    if (canSave)
                    {
                        canSave = CanSaveDocument();
                        if (!canSave)
                            CustomMessageBox.Show(String.Format(StringTable.TView_CanSaveDataType, document.FullNameDocument), StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // When a check above refused, nothing is saved and the method just closes the
                // progress popup at the end.
                if (canSave)
                {
                    if (!CanCreateTags())
                    {
                        CustomMessageBox.Show(Window.GetWindow(this), StringTable.EngineeringNumberOfTags_CantCreateMoreTags, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        ProgressBarPopup.Close();
                        return;
                    }
                    // Alarm history is updated only for ordinary tag documents other than the one
                    // named SystemTags.
                    if (!document.IsDTE && Document.Name != "SystemTags")
                        UpdateAlarmHistoryDocument();
                    _ = TagList.SelectedIndex;
                    document.Save(indexTagWrappers, tagObjects, true);
                    // Follow-up steps run only if the document reports it was actually saved. Then
                    // the undo history no longer applies, the selection is re-applied and the main
                    // window, if it is an IViewContainer, refreshes its tag count.
                    if (document.IsSaved)
                    {
                        undoHistory.Clear();
                        DataWrapper<TagsList.TagWrapper> selectedItem = TagList.SelectedItem as DataWrapper<TagsList.TagWrapper>;
                        if (selectedItem != null)
                        {
                            SetSelectedProperty(selectedItem.Data, true);
                            TagList.Focus();
                        }
                        excludedNames.Clear();
                        Application app = Application.Current;
                        Window window = app?.MainWindow;
                        IViewContainer viewContainer = window as IViewContainer;
                        viewContainer?.UpdateNumberOfTags();
                        if (document.IsDTE)
                            SyncDriverStructureConfig();
                    }
                }
            } catch (ConfigurationException e)
            {
                // A ConfigurationException's Name is shown as the member whose type refers back to
                // this data type.
                CustomMessageBox.Show(Window.GetWindow(this), String.Format("Member {0} cannot be of a type that referecences this DataType!", e.Name));
            }
            catch (Exception)
            {
            }
            ProgressBarPopup.Close();
        }
        void SyncDriverStructureConfig()
        {
            if (document == null)
                return;
            List<string> serializedDriverNames = ProjectSettingsHandler.DriverStructureConfig;
            // Loops over a copy, because entries of serializedDriverNames are replaced inside the
            // loop.
            foreach (string serializedDriverName in serializedDriverNames.ToList())//Foreach serialized driver
            {
                DriverStructure deserializedDriver = DriverStructure.Deserialize(serializedDriverName);//Deserialize to get structure
                if (deserializedDriver.DataType != document.Name)
                    continue;
                HashSet<string> driverMembers = deserializedDriver.Items.Select(item => item.Member).ToHashSet();
                // Only AbstractTypeString tags count as members, so other manager entries are
                // neither added to nor kept in the driver structure.
                HashSet<string> allChildTagsHash = document.Manager.Tags.OfType<AbstractTypeString>()//Must be tags only, not equipments.
                                   .Select(tag => tag.AtomicName).ToHashSet();
                foreach (AbstractTypeString tag in document.Manager.Tags.OfType<AbstractTypeString>())
                {
                    if (!driverMembers.Contains(tag.AtomicName))
                        deserializedDriver.Items.Add(new DriverStructureItem { Member = tag.AtomicName, Type = tag.StringType });
                }
                // After this step the driver items match the tags. For example, items {A, B} and
                // tags {B, C} become {B, C}: C is added above with its StringType and A is removed
                // here.
                deserializedDriver.Items.RemoveAll(item => !allChildTagsHash.Contains(item.Member));//If it does not exist in TagsEditor, remove
                // The entry is located again by its original text so the updated XML replaces it
                // in place, and the whole list is written back to the settings.
                int driverConfigIndex = serializedDriverNames.IndexOf(serializedDriverName);
                if (driverConfigIndex >= 0)
                {
                    serializedDriverNames[driverConfigIndex] = deserializedDriver.Serialize();//Serialize back into xml.
                    ProjectSettingsHandler.DriverStructureConfig = serializedDriverNames;
                }
            }
        }
        private bool CanSaveDocument()
        {
            // Documents without a file are saved without asking subscribers.
            if (!document.HasFile)
                return true;
            // Reading the field once gives a stable snapshot, so a concurrent remove cannot change
            // the list being asked.
            CanSaveDataTypeHandler handlers = canSaveDataHandler;
            if (handlers is null)
                return true;
            // Each subscriber is asked in turn, so a veto from any of them stops the save.
            foreach (CanSaveDataTypeHandler handler in handlers.GetInvocationList())
            {
                if (!handler(document.FullNameDocument))
                    return false;
            }
            return true;
        }
    }
}
