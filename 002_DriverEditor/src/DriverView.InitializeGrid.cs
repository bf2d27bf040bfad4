/*
 * Reloads the driver document's grid from the project's tags. It first stores the names of the
 * rows currently shown and detaches the collection-change handler, then empties Items and the
 * driverItems staging list. It scans four lists from TagManager: tags, dynamic vectors, dynamic
 * members and tag managers. Each entry whose group matches the document and whose server is the
 * driver server becomes a TagsGridDriverItem with property-change handlers attached. After the
 * handler is reattached, the staged items are copied into the grid, or a new item is appended when
 * none matched. Finally the stored names are compared with the rebuilt rows.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Kernel.Tag;

namespace DriverEditor
{
    /// <summary>
    /// Represents a graphical tag list view
    /// </summary>
    public partial class DriverView : ScrollViewer, IView, ISelectable, IDisposable, ICommunicationView, INotifyPropertyChanged
    {
        #region IView Members
        /// <summary>
        /// Rebuilds the grid from the project's tags bound to this document and warns about every
        /// tag shown before that is no longer bound. The docName argument is never read; the
        /// document comes from the view itself. Any exception is logged, and a failure partway
        /// leaves the grid as far as it got.
        /// </summary>
        public void InitializeGrid(string docName)
        {
            // Device-type documents keep their grid as it is and skip the whole reload.
            if (m_oDocument != null && m_oDocument.IsDriverDevice)
                return;

            try
            {
                // Names of the tags shown before reloading
                List<String> tagList = new List<String>();
                // Each name is normalized by removing every "@" and trimming, so " @Pump1 " is
                // stored as "Pump1". The check at the end uses the same normalization.
                foreach (IDriverItem item in Items)
                {
                    if (!string.IsNullOrEmpty(item.Tag))
                        tagList.Add(item.Tag.Replace("@", "").Trim());
                }

                // The handler is detached before the clear, so emptying Items does not call
                // OnItemsCollectionChanged. It is attached again after the staging work.
                Items.UnregisterOnCollectionChanged(OnItemsCollectionChanged);
                Items.Clear(); // Clears the item list.

                // driverItems is created on first use and emptied on later runs, so items from an
                // earlier reload are not carried over.
                if (driverItems == null)
                    driverItems = new List<IDriverItem>();
                else
                    driverItems.Clear();

                // Any of these four lists may be null, and its loop is then skipped.
                IList<ITag> tagList1 = TagManager.RetrieveAllTagsBeforeSerializing();
                IList<DynamicVector> dynamicsVectorList = TagManager.RetrieveAllDynamicsTagsBeforeSerializing();
                IList<DynamicVector> dynamicsDynamicVectorList = TagManager.RetrieveAllDynamicsMembersBeforeSerializing();
                IList<TagManager> oTagManagerList = TagManager.RetrieveAllTagManagersBeforeSerializing();

                if (tagList1 != null)
                {
                    foreach (ITag tag in tagList1)
                    {
                        // The short name is the text after the last '/', so "Area/Sub/Pump1" gives
                        // "Pump1". With no '/', LastIndexOf returns -1 and Remove(0, 0) keeps the
                        // whole name.
                        String oTagName = tag.Name.ValueString.Remove(0, tag.Name.ValueString.LastIndexOf('/') + 1);
                        // The group is compared case-insensitively through ToUpper. This loop also
                        // accepts a group written with '/' by turning the slashes into '\', so
                        // "drivers/plc1" matches "DRIVERS\PLC1". The other three loops compare the
                        // group only as it stands.
                        if (Document.FullNameDocument.ToUpper() == tag.CommUri.Group.ToUpper()
                            || Document.FullNameDocument.ToUpper() == tag.CommUri.Group.ToUpper().Replace("/", "\\"))
                        {
                            ServerType serverTag = ServerType.Driver;
                            // Enum ToString gives the member name "Driver", and this comparison
                            // with the server text is case-sensitive.
                            if (serverTag.ToString() == tag.CommUri.Server)
                            {
                                IDriverItem tagDriverItem = null;
                                // Only documents of type Driver create an item. For any other type
                                // the item stays null and the tag is skipped by the check below.
                                if (m_oDocument.Type == DriverTypes.Driver)
                                {
                                    if (m_oDocument.NeedRecompileDll)
                                    {
                                        // The comm string is split on tabs. The first two fields
                                        // are kept and everything after them is replaced by the
                                        // result of UpdateOldCommunication, so "A\tB\tC\tD"
                                        // becomes "A\tB\t" plus the updated text. The string needs
                                        // at least two fields here.
                                        String[] ListaParam = tag.Comm.ValueString.Split('\t');
                                        string valueString = m_oDocument.UpdateOldCommunication(tag);
                                        tagDriverItem = new TagsGridDriverItem(ListaParam[0] + "\t" + ListaParam[1] + "\t" + valueString, oTagName);
                                    }
                                    else
                                        tagDriverItem = new TagsGridDriverItem(tag.Comm.ValueString, oTagName);

                                    ((TagsGridDriverItem)tagDriverItem).DisabledValues = disabledColumnValues;
                                }

                                if (tagDriverItem != null)
                                {
                                    driverItems.Add(tagDriverItem);
                                    // Each staged item gets both handlers, so edits made later in
                                    // the grid reach this view.
                                    tagDriverItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                                    tagDriverItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                                }
                            }
                        }
                    }
                }

                if (dynamicsVectorList != null)
                {
                    foreach (DynamicVector dynamic in dynamicsVectorList)
                    {
                        // Dynamic vectors are shown under their AtomicName and use their Comm text
                        // directly.
                        if (Document.FullNameDocument.ToUpper() == dynamic.CommUri.Group.ToUpper())
                        {
                            ServerType serverTag = ServerType.Driver;
                            if (serverTag.ToString() == dynamic.CommUri.Server)
                            {
                                IDriverItem dynamicDriverItem = null;
                                if (m_oDocument.Type == DriverTypes.Driver)
                                    dynamicDriverItem = new TagsGridDriverItem(dynamic.Comm, dynamic.AtomicName);

                                if (dynamicDriverItem != null)
                                {
                                    driverItems.Add(dynamicDriverItem);
                                    dynamicDriverItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                                    dynamicDriverItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                                }
                            }
                        }
                    }
                }

                if (dynamicsDynamicVectorList != null)
                {
                    foreach (DynamicVector dynamicMember in dynamicsDynamicVectorList)
                    {
                        if (Document.FullNameDocument.ToUpper() == dynamicMember.CommUri.Group.ToUpper())
                        {
                            ServerType serverTag = ServerType.Driver;
                            if (serverTag.ToString() == dynamicMember.CommUri.Server)
                            {
                                // Dynamic members are shown under the full vector name that
                                // TagManager builds, not under an atomic name.
                                string tagName = TagManager.GetVectorFullName(dynamicMember);
                                IDriverItem tagDriverItem = null;
                                if (m_oDocument.Type == DriverTypes.Driver)
                                    tagDriverItem = new TagsGridDriverItem(dynamicMember.Comm, tagName);

                                if (tagDriverItem != null)
                                {
                                    driverItems.Add(tagDriverItem);
                                    tagDriverItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                                    tagDriverItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                                }
                            }
                        }
                    }
                }

                if (oTagManagerList != null)
                {
                    foreach (TagManager oTagManager in oTagManagerList)
                    {
                        if (Document.FullNameDocument.ToUpper() == oTagManager.CommUri.Group.ToUpper())
                        {
                            ServerType serverTag = ServerType.Driver;
                            if (serverTag.ToString() == oTagManager.CommUri.Server)
                            {
                                IDriverItem oTagManagerDriverItem = null;
                                // Tag managers are shown under the partial path of their name,
                                // with their comm value string.
                                if (m_oDocument.Type == DriverTypes.Driver)
                                    oTagManagerDriverItem = new TagsGridDriverItem(oTagManager.Comm.ValueString, Paths.GetParcialPath(oTagManager.Name));

                                if (oTagManagerDriverItem != null)
                                {
                                    driverItems.Add(oTagManagerDriverItem);
                                    oTagManagerDriverItem.RegisterOnPropertyChanged(OnItemPropertyChanged);
                                    oTagManagerDriverItem.RegisterOnPropertyChanging(OnItemPropertyChanging);
                                }
                            }
                        }
                    }
                }

                // The combo box source list is emptied before it is refilled from the rows in
                // Items.
                if (comboBoxesItemsSource != null && comboBoxesItemsSource.Count > 0)
                    comboBoxesItemsSource.Clear();

                foreach (IDriverItem item in Items)
                    ToggleComboBoxSource(item);

                // The handler is reattached before the grid is filled, so the filling below runs
                // with it active.
                Items.RegisterOnCollectionChanged(OnItemsCollectionChanged);

                // If no entry matched the document, AppendNewItem(true) runs instead of the batch
                // copy.
                if (driverItems.Count > 0)
                    CopyItemsInBatches();
                else
                    AppendNewItem(true);

                // Report the tags that were shown before and are no longer present
                foreach (string oldTag in tagList)
                {
                    // Each stored name is checked against every current row, ignoring case and "@"
                    // and surrounding spaces. A name is reported only if no row matches it.
                    bool found = false;
                    foreach (IDriverItem item in Items)
                    {
                        if (oldTag.ToUpper() == item.Tag.Replace("@", "").Trim().ToUpper())
                            found = true;
                    }

                    if (!found)
                        Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(string.Format(StringTable.DriverView_TagHasBeenRemoved, "@" + oldTag, Document.Name), Document.Name));
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, tagged with the document name when a
                // document exists and with an empty string otherwise.
                Logger.Log(LogLevel.MessageSeverity.Warning, new MessageData(ex.Message, Document != null ? Document.Name : string.Empty));
            }
        }
        #endregion
    }
}
