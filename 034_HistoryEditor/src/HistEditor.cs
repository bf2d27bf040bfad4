/*
 * Provides the editor for history documents, stored as "hist" files in a "History" directory, and
 * tells the base editor its icons, display name and place in the logical tree. Its remaining
 * methods are maintenance passes that all start from LoadAllDocuments and cast every result to
 * HistoryDocument. UpdateOldDocuments splits a document whose items differ in settings into
 * numbered files, one per group of matching settings. UpdateConnectionItems and
 * RenameConnectionItem keep item connection names in line with the project's database connections,
 * saving only documents they changed. UpgradeVersion rebuilds documents when the stored project
 * version is below fixed thresholds.
 */
using Editors;
using WPFHelpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using System.Collections.Generic;
using ConfigSuite.ProjectSettings;
using System.Reflection;
using System.Diagnostics;
using Version = ConfigSuite.Configuration.Version;

namespace HistoryEditor
{
    public class HistEditor : AbstractEditor
    {
        internal static HistEditor Instance;

        /// <summary>
        /// The editor with its own factories: history documents, shown in a HistoryDock.
        /// </summary>
        public HistEditor()
            : base(new HistoryDocumentFactory(), new HistoryViewFactory())
        {
        }

        public override System.Windows.Media.Imaging.BitmapImage DocumentIcon
        {
            get
            {
                // Loads the image again on every get; EditorIcon returns the same resource, so the
                // document and the editor share one icon.
                return Res.LoadBmpPackedImage(@"\Icons\History.ico", @"HistoryEditor");
            }
        }

        public override string Name
        {
            get
            {
                return StringTable.DisplayName_HistoryDocument;
            }
        }

        public override string Extention
        {
            get
            {
                // Given without a dot; UpdateOldDocuments builds its new file names by looking for
                // ".hist" in the document path.
                return "hist";
            }
        }

        public override string DocDirectory
        {
            get
            {
                return "History";
            }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\History.ico", @"HistoryEditor"); }
        }

        public override System.Windows.Media.Imaging.BitmapImage EditorIcon
        {
            get
            {
                return Res.LoadBmpPackedImage(@"\Icons\History.ico", @"HistoryEditor");
            }
        }

        public override Uri EditorIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\History.ico", @"HistoryEditor"); }
        }

        public override bool IncludeInLogicalTree
        {
            get
            {
                return true;
            }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get
            {
                return ELogicalTreeOrder.AfterConfigAndDB;
            }
        }

        public override bool IncludeDocsInLogicalTree
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True when Version.CompareVersion returns a negative result for the executing assembly's
        /// file version. UpgradeVersion applies the same test with the fixed values "0.9" and
        /// "0.11".
        /// </summary>
        public override bool CheckVersion()
        {
            return Version.CompareVersion(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }

        /// <summary>
        /// A document is split when it has no DefaultItem, or when any item differs from that
        /// DefaultItem in one of seven settings. Items that share settings are grouped, and each
        /// group is written as a new document whose DefaultItem is the group's key.
        /// </summary>
        public void UpdateOldDocuments()
        {
            if (LoadAllDocuments() is IEnumerable<IDocument> docs)
            {
                // The cast throws InvalidCastException if LoadAllDocuments returns any document
                // that is not a HistoryDocument.
                foreach (var doc in docs.Select(d => (HistoryDocument)d))
                {
                    bool haveMigration = false;
                    if (doc.DefaultItem == null)
                    {
                        haveMigration = true;
                    }
                    else
                    {
                        foreach (HistoryItem item in doc.Items)
                        {
                            // The loop keeps running after the first difference is found; the flag
                            // only ever moves from false to true, so the outcome is the same.
                            if (doc.DefaultItem.NeverDeleteHistory != item.NeverDeleteHistory
                                || doc.DefaultItem.DaysToKeep != item.DaysToKeep
                                || doc.DefaultItem.IsTrigger != item.IsTrigger
                                || doc.DefaultItem.SaveTrigger != item.SaveTrigger
                                || doc.DefaultItem.TimeFrequency != item.TimeFrequency
                                || doc.DefaultItem.HistoryType != item.HistoryType
                                || doc.DefaultItem.DatabaseConnection != item.DatabaseConnection)
                            {
                                haveMigration = true;
                            }
                        }
                    }

                    if (!haveMigration)
                        continue;

                    // Each key is a template item built from the first item of its group. Its
                    // value lists every item that matched it, starting with that first item.
                    Dictionary<HistoryItem, List<HistoryItem>> items = new Dictionary<HistoryItem, List<HistoryItem>>();
                    foreach (HistoryItem item in doc.Items)
                    {
                        bool isGrouped = false;
                        if (items.Count != 0)
                        {
                            for (int index = 0; index < items.Count; index++)
                            {
                                HistoryItem groupItem = items.Keys.ToList()[index];
                                // Every key takes IsTrigger from the same doc.Trigger, so the
                                // IsTrigger test always holds within one document. The
                                // IsOnTagChanged and IsTimeFrequency tests hold only when the
                                // item's SaveMode matches the key's. TimeFrequency is compared
                                // only when the item is flagged time-frequency, and it is compared
                                // against the key's normalized value.
                                if (groupItem.NeverDeleteHistory == item.NeverDeleteHistory
                                    && groupItem.DaysToKeep == item.DaysToKeep
                                    && groupItem.SaveMode == item.SaveMode
                                    && groupItem.IsOnTagChanged == (item.SaveMode == HistorySaveMode.OnTagChange)
                                    && groupItem.IsTimeFrequency == (item.SaveMode == HistorySaveMode.TimeFrequency)
                                    && groupItem.IsTrigger == !string.IsNullOrEmpty(doc.Trigger)
                                    && groupItem.SaveTrigger == item.SaveTrigger
                                    && (!item.IsTimeFrequency || groupItem.TimeFrequency == item.TimeFrequency)
                                    && groupItem.HistoryType == item.HistoryType
                                    && groupItem.DatabaseConnection == item.DatabaseConnection)
                                {
                                    List<HistoryItem> grouped;
                                    // The key was just taken from Keys, so the lookup finds it and
                                    // the item joins the first matching group.
                                    if (items.TryGetValue(groupItem, out grouped))
                                    {
                                        grouped.Add(item);
                                        items[groupItem] = grouped;
                                        isGrouped = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (isGrouped)
                            continue;

                        // No existing group fits, so a new key is built from this item. It becomes
                        // the DefaultItem of one of the new documents.
                        HistoryItem defItem = new HistoryItem();
                        defItem.SaveMode = item.SaveMode;
                        defItem.IsOnTagChanged = item.SaveMode == HistorySaveMode.OnTagChange;
                        defItem.IsTimeFrequency = item.SaveMode == HistorySaveMode.TimeFrequency;
                        defItem.IsTrigger = string.IsNullOrEmpty(doc.Trigger) == false;
                        defItem.DatabaseConnection = item.DatabaseConnection;
                        defItem.DaysToKeep = item.DaysToKeep;
                        defItem.HistoryType = item.HistoryType;
                        defItem.NeverDeleteHistory = item.NeverDeleteHistory;
                        defItem.SaveTrigger = item.SaveTrigger;
                        int result;
                        int.TryParse(item.TimeFrequency, out result);
                        // Worked examples: "@Rate" starts with "@" and is kept; "30" parses to 30
                        // and is kept; "0", "" or "abc" leave the parsed result at zero or below,
                        // so the value becomes "60".
                        defItem.TimeFrequency = item.TimeFrequency.StartsWith("@") ? item.TimeFrequency : (result > 0 ? item.TimeFrequency : "60");
                        items.Add(defItem, new List<HistoryItem>() { item });
                    }

                    // Numbers the new files in the order the groups are enumerated, padded to
                    // three digits.
                    int migrateCounter = 0;
                    foreach (HistoryItem item in items.Keys)
                    {
                        List<HistoryItem> archived = new List<HistoryItem>();

                        if (items.TryGetValue(item, out archived))
                        {
                            migrateCounter++;

                            // For example, "Tanks.hist" becomes "Tanks 001.hist" and then "Tanks
                            // 002.hist". Enable and Trigger are copied unchanged from the source
                            // document.
                            HistoryDocument newDoc = new HistoryDocument() { Path = doc.Path.Replace(".hist", $" {migrateCounter.ToString().PadLeft(3, '0')}.hist"), Enable = doc.Enable, Trigger = doc.Trigger };
                            newDoc.DefaultItem = item;
                            newDoc.SetItems(archived);
                            newDoc.CreateAndSave();
                        }
                    }
                    // The source file is removed only after at least one replacement was saved. A
                    // document with no items produces no groups, so it is kept even when it had no
                    // DefaultItem.
                    if (migrateCounter > 0 && File.Exists(doc.Path))
                        File.Delete(doc.Path);
                }
            }
        }

        /// <summary>
        /// Blanks any connection name, on the DefaultItem or on an item, that is not a key of
        /// ProjectSettingsHandler.DataBaseConnections. Empty names are left alone, and a document
        /// is saved only if one of its names was cleared.
        /// </summary>
        public void UpdateConnectionItems()
        {
            try
            {
                if (LoadAllDocuments() is IEnumerable<IDocument> docs)
                {
                    foreach (var doc in docs.Select(d => (HistoryDocument)d))
                    {
                        bool isChanged = false;

                        if (!string.IsNullOrEmpty(doc.DefaultItem.DatabaseConnection) && !ProjectSettingsHandler.DataBaseConnections.Keys.Contains(doc.DefaultItem.DatabaseConnection))
                        {
                            doc.DefaultItem.DatabaseConnection = "";
                            isChanged = true;
                        }

                        foreach (HistoryItem item in doc.Items)
                        {
                            if (!string.IsNullOrEmpty(item.DatabaseConnection) && !ProjectSettingsHandler.DataBaseConnections.Keys.Contains(item.DatabaseConnection))
                            {
                                item.DatabaseConnection = "";
                                isChanged = true;
                            }
                        }
                        if (isChanged)
                            doc.Save();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing unless newItemName is already a registered connection, so the project
        /// settings must be updated before this is called. Only the items' connections are
        /// compared, using case-sensitive Equals; the DefaultItem is not changed.
        /// </summary>
        public void RenameConnectionItem(string oldItemName, string newItemName)
        {
            if (!ProjectSettingsHandler.DataBaseConnections.Keys.Contains(newItemName))
                return;

            if (LoadAllDocuments() is IEnumerable<IDocument> docs)
            {
                foreach (var doc in docs.Select(d => (HistoryDocument)d))
                {
                    bool isChanged = false;
                    try
                    {
                        foreach (HistoryItem item in doc.Items)
                        {
                            if (!string.IsNullOrEmpty(item.DatabaseConnection))
                            {
                                if (item.DatabaseConnection.Equals(oldItemName))
                                {
                                    item.DatabaseConnection = newItemName;
                                    isChanged = true;
                                }
                            }
                        }

                        if (isChanged)
                            doc.Save();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// The base upgrade runs first, then two independent thresholds. For a stored version below
        /// "0.9", both passes run: every document is built once without saving, then built again
        /// and saved in the "0.11" pass.
        /// </summary>
        public override void UpgradeVersion()
        {
            base.UpgradeVersion();

            try
            {
                if (Version.CompareVersion("0.9") < 0)
                {
                    IList<IDocument> docs = LoadAllDocuments();
                    if (docs != null && docs.Count > 0)
                    {
                        foreach (IDocument doc in docs)
                        {
                            // Reports each document's full name before it is built.
                            OnUpdateMigratingDocument(doc.FullNameDocument);
                            doc.BuildDll(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                if (Version.CompareVersion("0.11") < 0)
                {
                    IList<IDocument> docs = LoadAllDocuments();
                    if (docs != null && docs.Count > 0)
                    {
                        foreach (IDocument doc in docs)
                        {
                            doc.BuildDll(false);
                            doc.Save();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
