/*
 * Validates the selected broker connection and refreshes the dialog's namespace, data-type and tag
 * pickers from the tag manager. ValidateConnection stops an action when no connection is selected
 * or it is disabled, storing a warning summary and showing a message box. RefreshPickers saves the
 * current picker values, reloads both name lists, then uses matchers seeded with the old values to
 * pick new selections. It then rebuilds rows and link statuses from a single tag snapshot. The
 * name helpers drop nulls, remove case-insensitive duplicates and sort.
 */
using Kernel;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        /// <summary>
        /// Returns false when the connection is missing or disabled. The out value is still
        /// assigned, so it is null after the missing-connection failure.
        /// </summary>
        private bool ValidateConnection(out BrokerConnectionInfo connection)
        {
            connection = GetSelectedConnectionInfo();
            if (connection == null)
              {
                string message = "Select an enabled Data Exchange connection.";
                StoreSummaryForMode(MessageSeverity.Warning, message);
                WPFHelpers.Dialogs.CustomMessageBox.Show(this, message, "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
              }
            if (!connection.Enabled)
              {
                string message = "Connection '" + connection.Name + "' is disabled. Enable it before browsing, importing, or linking remote tags.";
                StoreSummaryForMode(MessageSeverity.Warning, message);
                WPFHelpers.Dialogs.CustomMessageBox.Show(this, message, "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
              }
            return true;
        }
        private IReadOnlyList<DataExchangeConnectionCandidate> GetConnectionCandidates()
        {
            // Disabled connections are left out silently, and each candidate keeps only the name,
            // namespace and OPC source name.
            return Connections2.Where(static a => a.Enabled).Select(static a => new DataExchangeConnectionCandidate(a.Name, a.Namespace, a.OPCSourceName)).ToList();
        }
        private string GetBrowseScope()
        {
            // Matches substrings case-insensitively, testing "Selected" before "All groups", so
            // text containing both gives "SelectedSource". No selection or a missing combo falls
            // back to "Group".
            string scope = cbNamespaceBrowseScope?.SelectedItem as string ?? "";
            if (scope.IndexOf("Selected", StringComparison.OrdinalIgnoreCase) >= 0)
              {
                return "SelectedSource";
              }
            if (scope.IndexOf("All groups", StringComparison.OrdinalIgnoreCase) >= 0)
              {
                return "AllGroups";
              }
            return "Group";
        }
        private static IList<Kernel.Tag.ITag> GetAllTags()
        {
            IList<Kernel.Tag.ITag> tags = Kernel.Tag.TagManager.RetrieveAllTags(false);
            // Null entries are removed and a null result becomes an empty list, so callers never
            // get null.
            return (tags != null ? tags.Where(static a => a != null).ToList() : null) ?? new List<Kernel.Tag.ITag>();
        }
        private void RefreshPickers()
        {
            MultiNameMatcher matcher = new MultiNameMatcher();
            // One tag snapshot is passed to every rebuild step at the end, so they all work on the
            // same set.
            List<Kernel.Tag.ITag> allTags = GetAllTags().ToList();
            // The tag picker names are read before the lists reload and written back afterwards,
            // so the pickers keep their current text.
            string publishTag = tpPublishLocalTag?.TPNameTag ?? "";
            string consumeTag = tpManualConsumeLocalTag?.TPNameTag ?? "";
            string linkTag = tpLinkLocalTag?.TPNameTag ?? "";
            string rootName = cbStructureExistingRoot?.SelectedItem as string ?? "";
            matcher.SecondValue = cbStructureCreateDocument?.SelectedItem as string ?? "";
            matcher.ThirdValue = cbStructureCreateExistingDataType?.SelectedItem as string ?? "";
            if (tpPublishLocalTag != null)
              {
                tpPublishLocalTag.TPNameTag = publishTag;
              }
            if (tpManualConsumeLocalTag != null)
              {
                tpManualConsumeLocalTag.TPNameTag = consumeTag;
              }
            if (tpLinkLocalTag != null)
              {
                tpLinkLocalTag.TPNameTag = linkTag;
              }
            // The old first namespace is captured before Clear empties the list.
            matcher.FirstValue = NamespacePaths.FirstOrDefault();
            NamespacePaths.Clear();
            foreach (string name in GetTagManagerNames())
              {
                NamespacePaths.Add(name);
              }
            // Prefers a reloaded namespace that the matcher accepts, falling back to the first
            // entry.
            matcher.FirstValue = NamespacePaths.FirstOrDefault(matcher.MatchesFirst) ?? NamespacePaths.FirstOrDefault();
            if (cbStructureCreateDocument != null)
              {
                cbStructureCreateDocument.ItemsSource = NamespacePaths;
                // Tries the previous document, then the namespace match, then the first entry. The
                // list is never empty here, because GetTagManagerNames always returns at least one
                // name.
                cbStructureCreateDocument.SelectedItem = NamespacePaths.FirstOrDefault(matcher.MatchesSecond) ?? NamespacePaths.FirstOrDefault(matcher.MatchesFirstAgain) ?? NamespacePaths.FirstOrDefault();
              }
            PublishTags.Clear();
            foreach (string name in GetUdtNames())
              {
                PublishTags.Add(name);
              }
            if (cbStructureCreateExistingDataType != null)
              {
                cbStructureCreateExistingDataType.ItemsSource = PublishTags;
                // There is no fallback, so the combo stays unselected when no UDT matches.
                cbStructureCreateExistingDataType.SelectedItem = PublishTags.FirstOrDefault(matcher.MatchesThird);
              }
            // rootName was read before the reload so the root list can be repopulated around it.
            PopulateRootNames(rootName);
            RebuildTagRows(allTags);
            RebuildRows(allTags);
            RefreshLinkStatuses(allTags);
            UpdateDataTypeControls();
        }
        private static IReadOnlyList<string> GetTagManagerNames()
        {
            NameMatcher matcher = new NameMatcher();
            // Keys are filtered for nulls, reduced to one entry per case-insensitive name, and
            // sorted the same way.
            List<string> names = (Kernel.Tag.TagManager.Managers?.Keys?.Where(static a => a != null).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(static a => a, StringComparer.OrdinalIgnoreCase).ToList()) ?? new List<string>();
            // The entry equal to TAGS after trimming is moved to index 0, after removing the
            // entries the matcher accepts.
            matcher.Name2 = names.FirstOrDefault(IsTagsName);
            if (!string.IsNullOrWhiteSpace(matcher.Name2))
              {
                names.RemoveAll(matcher.MatchesName);
                names.Insert(0, matcher.Name2);
              }
            if (names.Count == 0)
              {
                // With no managers, a single "TAGS" entry is returned.
                names.Add("TAGS");
              }
            return names;
        }
        private static bool IsTagsName(string name)
        {
            // Trims and ignores case, so " tags " counts.
            return string.Equals((name ?? "").Trim(), "TAGS", StringComparison.OrdinalIgnoreCase);
        }
        private static IReadOnlyList<string> GetUdtNames()
        {
            // Applies the same cleanup as the manager names but adds no default, so the result can
            // be empty.
            return Kernel.Tag.TagManager.UDTList?.Where(static a => a != null).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(static a => a, StringComparer.OrdinalIgnoreCase).ToList() ?? new List<string>();
        }
        private static bool IsSystemTagsName(string name)
        {
            // Same trimmed, case-insensitive comparison as IsTagsName, but against "SYSTEMTAGS".
            return string.Equals((name ?? "").Trim(), "SYSTEMTAGS", StringComparison.OrdinalIgnoreCase);
        }
    }
}
