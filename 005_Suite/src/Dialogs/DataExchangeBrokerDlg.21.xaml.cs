/*
 * Builds a publish preview for the Data Exchange Broker from the tags the user selected in the ACL
 * rule rows, and finds the file on disk behind a tag's root manager. The click handler reads the
 * local tag set once and uses it to look up the selected names, to supply the full list of local
 * names to the planner, and to build the summary. Preview items then go through AddPlanItems,
 * StoreSummaryForMode and UpdateSelectionSummary in that order. The window lookup falls back from
 * the dialog's owner to the application's windows.
 */
using Kernel.DataExchange;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Dialog used to configure mini-ISA95 Data Exchange Broker settings.
    /// </summary>
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Tries sources in a fixed order and returns the first path that exists: the root
        /// manager's own path, its UDT path, then a name search under the tags folder (.tg) and
        /// under the UDT folder (.dt). Returns an empty string if there is no root manager or
        /// nothing is found.
        /// </summary>
        private static string ResolveTagFilePath(ITag tag)
        {
            TagManager manager = GetRootTagManager(tag);
            if (manager == null)
                return string.Empty;

            string managerPath = TagManager.GetManagerPath(manager);
            if (!string.IsNullOrWhiteSpace(managerPath) && File.Exists(managerPath))
                return managerPath;

            string resolvedUdtPath = TagManager.GetUDTPath(manager);
            if (!string.IsNullOrWhiteSpace(resolvedUdtPath) && File.Exists(resolvedUdtPath))
                return resolvedUdtPath;

            // Turns the manager name into a relative path. For example, "Plant/Line1/" becomes
            // "Plant\Line1", and the search then looks for "Plant\Line1.tg".
            string tagName = (manager.Name ?? string.Empty).Replace('/', '\\').Trim('\\');
            if (string.IsNullOrWhiteSpace(tagName))
                return string.Empty;

            string managedTagPath = tagName + ".tg";

            string tagsPath = Paths.FindFileInSubFolder(Paths.TagsPath, managedTagPath);
            if (!string.IsNullOrWhiteSpace(tagsPath) && File.Exists(tagsPath))
                return tagsPath;

            string udtPath = Paths.FindFileInSubFolder(Paths.UDTPath, tagName + ".dt");
            if (!string.IsNullOrWhiteSpace(udtPath) && File.Exists(udtPath))
                return udtPath;

            return string.Empty;
        }

        /// <summary>
        /// Checks the owner first, then the application's main window, then the first open Main
        /// window. Returns null if there is no running application or no Main window is open.
        /// </summary>
        private Main? FindMainWindow()
        {
            Main? mainWindow = Owner as Main;
            if (mainWindow != null)
                return mainWindow;

            mainWindow = Application.Current?.MainWindow as Main;
            if (mainWindow != null)
                return mainWindow;

            System.Windows.Application? currentApplication = System.Windows.Application.Current;
            if (currentApplication == null)
                return null;

            return currentApplication.Windows.OfType<Main>().FirstOrDefault();
        }

        private void ShowOpenTagError(string? tagName)
        {
            // A null tag name is formatted as an empty string.
            WPFHelpers.Dialogs.CustomMessageBox.Show(this,
                string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_OpenTagPlaceholder", "DataExchangeBroker_OpenTagPlaceholder"), tagName ?? ""),
                "Data Exchange Broker",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private void OnPublishPreviewClick(object sender, System.Windows.RoutedEventArgs e)
        {
            PublishPreviewState previewState = new PublishPreviewState();
            IList<ITag> localTags = GetLocalTags();
            previewState.PrimaryTags = BuildTagDictionary(localTags);
            previewState.SecondaryTags = BuildTagMapByName(localTags);

            // Names are deduplicated case-insensitively, so two rows that differ only in case give
            // one lookup.
            List<string> selectedTagNames = AclRuleRows
                .Where(row => row.IsSelected && !string.IsNullOrWhiteSpace(row.TagName))
                .Select(row => row.TagName)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (selectedTagNames.Count == 0)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(this,
                    GetLocalizedText("DataExchangeBroker_ValidationLocalTagRequired", "DataExchangeBroker_ValidationLocalTagRequired"),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // Names that find no tag are dropped. So are containers and other types the filter
            // excludes: UDT, folders, UDT folders, databases and alarms.
            List<ITag> tagsToPublish = selectedTagNames
                .Select(previewState.FindTag)
                .Where(tag => tag != null &&
                              tag.Type != TagType.UDT &&
                              tag.Type != TagType.Folder &&
                              tag.Type != TagType.UDTFolder &&
                              tag.Type != TagType.Database &&
                              tag.Type != TagType.Alarm)
                .ToList();

            if (tagsToPublish.Count == 0)
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(this,
                    GetLocalizedText("DataExchangeBroker_ValidationCannotAddPublish", "DataExchangeBroker_ValidationCannotAddPublish"),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            DataExchangePublishPreviewOptions publishPreviewOptions = new DataExchangePublishPreviewOptions
            {
                PublishLocalSourceTagsOnly = true,
                IncludeAlreadyPublished = true,
                ShowSkippedRemoteTags = false,
                IncludeRemoteTags = false
            };

            IReadOnlyList<DataExchangeBulkPlanItem> previewItems = DataExchangeNamespaceBulkPlanner.BuildPublishPreview(
                tagsToPublish,
                BuildIsaTemplate(),
                localTags.Where(tag => !tag.IsFolder).Select(tag => tag.Name),
                publishPreviewOptions);

            HashSet<string> selectedLocalTags = tagsToPublish
                .Select(tag => tag.Name ?? string.Empty)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Only items that can be applied are pre-selected. An item matches either by the
            // resolved tag's name or by the raw row text, case-insensitively, in case the two
            // differ.
            foreach (DataExchangeBulkPlanItem item in previewItems.Where(item => item.CanApply))
            {
                item.IsSelectedForApply = selectedLocalTags.Contains(item.LocalTagName ?? string.Empty) ||
                                          selectedTagNames.Contains(item.LocalTagName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            }

            // Items are added after their selection flags are set, so they arrive already marked.
            AddPlanItems(previewItems, ExchangeAction.Publish, "PublishPreview", true);

            StoreSummaryForMode(MessageSeverity.Info, BuildPublishSummary(previewItems, localTags, "publish preview"));

            UpdateSelectionSummary();
        }
    }
}
