/*
 * Adds write ACL rules, builds an ISA-95 style namespace pattern from six hierarchy text boxes,
 * and turns a tag path typed in the publish picker into publish plan items. The preview flow
 * normalizes the picker text and resolves it to tags, either by parsing it as a tag expression or
 * by a single-tag lookup. It then drops tags that are remote, of unsupported type, already planned
 * or published, or duplicated, counting each reason. Survivors go to the bulk planner, and its
 * local-publish items are added to the shared plan. The counts feed the summary or the failure
 * message.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using ConfigSuite.ProjectSettings.Classes;
using Kernel.Tag;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        private void AddWriteAclRule(string connectionName, string namespacePattern, bool allowWrite, string description)
        {
            // A pending edit in the ACL grid must commit first; if it cannot, no rule is added, so
            // a half-edited row is not left beside the new one.
            if (!CommitWriteAclEdit())
            {
                return;
            }

            // A blank connection name or namespace pattern becomes the "*" wildcard, and a null
            // description becomes empty, so a new rule never carries null text.
            DataExchangeWriteAclRule rule = new DataExchangeWriteAclRule
            {
                Enabled = true,
                ConnectionName = string.IsNullOrWhiteSpace(connectionName) ? "*" : connectionName,
                NamespacePattern = string.IsNullOrWhiteSpace(namespacePattern) ? "*" : namespacePattern,
                AllowWrite = allowWrite,
                Description = description ?? string.Empty,
            };
            writeAclRules.Add(rule);
            // Selects and scrolls to the new row so it is visible, then refreshes the headers to
            // reflect the added rule.
            dgWriteAcl.SelectedItem = rule;
            dgWriteAcl.ScrollIntoView(rule);
            UpdateHeaders();
        }

        private string BuildNamespacePattern()
        {
            string[] input = new[]
            {
                txtIsaEnterprise.Text,
                txtIsaSite.Text,
                txtIsaArea.Text,
                txtIsaLine.Text,
                txtIsaCell.Text,
                txtIsaAsset.Text
            };
            string text = string.Join("/", input
                .Select(Kernel.DataExchange.Isa95NamespaceHelper.SanitizeSegment)
                .Where((string segment) => !string.IsNullOrWhiteSpace(segment)));
            if (!string.IsNullOrWhiteSpace(text))
            {
                return text + "/*";
            }

            return "*";
        }

        /// <summary>
        /// Copies each dialog rule field by field into the service type. The query is deferred, so
        /// it reads the rules at the time it is enumerated.
        /// </summary>
        private IEnumerable<ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule> ToServiceWriteAclRules()
        {
            return from rule in GetWriteAclRules()
                   select new ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule
                   {
                       Enabled = rule.Enabled,
                       ConnectionName = rule.ConnectionName,
                       NamespacePattern = rule.NamespacePattern,
                       AllowWrite = rule.AllowWrite,
                       Description = rule.Description,
                   };
        }

        private void OnPublishPreviewClick2(object sender, RoutedEventArgs e)
        {
            string resolvedText = NormalizeTagName(tpPublishLocalTag?.TPNameTag);
            // The out flag records whether the path selected a group of tags rather than one tag,
            // and is passed to the summary.
            IReadOnlyList<ITag> selectedTags = ResolveTagsFromPath(resolvedText, out bool selectedDriverFilter);
            if (selectedTags.Count == 0)
            {
                CustomMessageBox.Show(this,
                    GetLocalizedText("DataExchangeBroker_ValidationLocalTagRequired", "DataExchangeBroker_ValidationLocalTagRequired"),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            // Each tag is counted under the first check it fails, in the order remote, unsupported
            // type, already planned or published, duplicate. Null entries are skipped without
            // being counted.
            var distinctTags = new List<ITag>();
            var candidateNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int remoteCount = 0;
            int unsupportedCount = 0;
            int alreadyPublishedCount = 0;
            int duplicateCount = 0;

            foreach (var tag in selectedTags)
            {
                if (tag is null)
                {
                    continue;
                }

                if (tag.IsRemoteTag)
                {
                    remoteCount++;
                    continue;
                }

                if (!Kernel.DataExchange.DataExchangeNamespaceBulkPlanner.TryMapDataTypeToTagTypeName(
                        Kernel.DataExchange.DataExchangeValueConverter.ToDataTypeName(tag.Type),
                        out _))
                {
                    unsupportedCount++;
                    continue;
                }

                string tagName = GetTagFullName(tag);
                // A tag counts as already published if a plan item already matches it or its own
                // publish flag is set.
                if (IsAlreadyPlanned(tag, tagName) || tag.PublishEnabled)
                {
                    alreadyPublishedCount++;
                    continue;
                }

                // Duplicates are detected by full tag name, ignoring case, so only the first tag
                // with a given name is kept.
                if (!candidateNames.Add(tagName))
                {
                    duplicateCount++;
                    continue;
                }

                distinctTags.Add(tag);
            }

            // With no candidates left, the counts explain why, e.g. three selected tags that are
            // all remote give the generic message with a skipped summary.
            if (distinctTags.Count == 0)
            {
                CustomMessageBox.Show(this,
                    BuildValidationMessage(selectedTags.Count, remoteCount, unsupportedCount, alreadyPublishedCount, duplicateCount),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            // Namespace paths of the project's published non-remote tags are handed to the planner
            // together with the ISA template.
            List<string> publishedNamespaces = GetProjectTags()
                .Where(DelegateCache.Instance.IsNonRemotePublished)
                .Select(DelegateCache.Instance.GetNamespacePath)
                .ToList();
            IReadOnlyList<Kernel.DataExchange.DataExchangeBulkPlanItem> publishPreview = Kernel.DataExchange.DataExchangeNamespaceBulkPlanner.BuildPublishPreview(
                distinctTags,
                BuildIsaTemplate(),
                publishedNamespaces,
                new Kernel.DataExchange.DataExchangePublishPreviewOptions
                {
                    IncludeAlreadyPublished = false,
                    IncludeRemoteTags = false,
                    PublishLocalSourceTagsOnly = false,
                    ShowSkippedRemoteTags = false,
                });

            // Only preview items that are local publish actions are kept; anything else the
            // planner returns is not added.
            var selectedItems = publishPreview
                .Where(DelegateCache.Instance.IsPublishLocalAction2)
                .ToList();

            if (selectedItems.Count == 0)
            {
                CustomMessageBox.Show(this,
                    GetLocalizedText("DataExchangeBroker_ValidationCannotAddPublish", "DataExchangeBroker_ValidationCannotAddPublish"),
                    "Data Exchange Broker",
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            AddPlanItems(selectedItems, ExchangeAction.Publish, "PublishPreview", false);
            // If the normalized name is blank, the summary falls back to the raw picker text, or
            // to empty text.
            string summaryName = !string.IsNullOrWhiteSpace(resolvedText)
                ? resolvedText
                : tpPublishLocalTag?.TPNameTag ?? string.Empty;
            StoreSummaryForMode(MessageSeverity.Info, BuildNamespacePublishSummary(summaryName, selectedItems.Count, remoteCount, unsupportedCount, alreadyPublishedCount, duplicateCount, selectedDriverFilter));
            // Rows are rebuilt from a fresh tag list so they show the newly planned items.
            RebuildTagRows(GetProjectTags().ToList());
            UpdateStatusRow();
        }

        /// <summary>
        /// Checks every existing bulk plan item against this tag and its expected local name.
        /// </summary>
        private bool IsAlreadyPlanned(ITag tag, string localTagName)
        {
            var matcher = new TagActionMatcher
            {
                Tag = tag,
                ExpectedLocalTagName = localTagName,
            };
            return BulkPlanItems.Any(matcher.MatchesTagAction);
        }

        /// <summary>
        /// The out flag c is true when the parsed path is a vector, is the tag manager itself, or
        /// yields more than one tag. A single-tag lookup leaves it false.
        /// </summary>
        private static IReadOnlyList<ITag> ResolveTagsFromPath(string text, out bool c)
        {
            c = false;

            if (string.IsNullOrWhiteSpace(text))
            {
                return Array.Empty<ITag>();
            }

            // A structured parse is tried first; only if it yields nothing is the text looked up
            // as one tag name.
            ITypeString typedText = ParseTypeString(text);
            if (typedText is not null)
            {
                // Expands the parsed node to all its tags, keeps those that are present, and
                // removes case-insensitive duplicates by full name, keeping the first.
                var distinctTags = TagManager.GetAllITags(typedText, new List<ITag>())
                    .Where(DelegateCache.Instance.IsTagPresent)
                    .GroupBy(GetTagFullName, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First())
                    .ToList();

                c = typedText is AbstractVector
                    || typedText is TagManager
                    || distinctTags.Count > 1;

                return distinctTags;
            }

            ITag resolved = TagManager.GetITag(text);
            if (resolved is not null)
            {
                return new[]
                {
                    resolved
                };
            }

            return Array.Empty<ITag>();
        }

        private static ITypeString ParseTypeString(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(trimmed))
            {
                return null;
            }

            // The enumerator expects a leading "@", so "Motor1" becomes "@Motor1" while "@Motor1"
            // stays as is.
            string fullTagName = trimmed.StartsWith("@", StringComparison.Ordinal)
                ? trimmed
                : "@" + trimmed;

            GeneralTagEnumerator enumerator = null;
            try
            {
                enumerator = new GeneralTagEnumerator(fullTagName, null);
                // An empty enumeration means the text named nothing.
                if (!enumerator.MoveNext())
                {
                    return null;
                }

                KeyValuePair<EnumTagStringErrors, string> findResult = enumerator.Current.ErrorCode;
                // Any nonzero error code from the tag string parse is treated as no match.
                if (findResult.Key != 0)
                {
                    return null;
                }

                return enumerator.FindTag(enumerator.Current);
            }
            catch
            {
                // Any parse failure returns null, so the caller falls back to the single-tag
                // lookup instead of failing.
                return null;
            }
            finally
            {
                // Disposes the enumerator on every path, including early returns and exceptions.
                enumerator?.Dispose();
            }
        }

        private string BuildValidationMessage(int candidateCount, int remoteCount, int unsupportedCount, int alreadyPublishedCount, int duplicateCount)
        {
            // A specific message is chosen only when exactly one tag was selected and it was
            // skipped for that reason. A single duplicate, or several tags, falls through to the
            // generic message.
            if (candidateCount == 1)
            {
                if (remoteCount == 1)
                {
                    return GetLocalizedText("DataExchangeBroker_ValidationTagAlreadyConsume", "DataExchangeBroker_ValidationTagAlreadyConsume");
                }

                if (unsupportedCount == 1)
                {
                    return GetLocalizedText("DataExchangeBroker_ValidationUnsupportedTagType", "DataExchangeBroker_ValidationUnsupportedTagType");
                }

                if (alreadyPublishedCount == 1)
                {
                    return GetLocalizedText("DataExchangeBroker_ValidationTagAlreadyPublish", "DataExchangeBroker_ValidationTagAlreadyPublish");
                }
            }

            // The tag name shown in the message is re-read from the picker, not passed in by the
            // caller.
            string arg = NormalizeTagName(tpPublishLocalTag?.TPNameTag);
            string message = string.Format(
                CultureInfo.InvariantCulture,
                GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublishNoCandidatesFormat", "No publishable leaf tags were found for '{0}'."),
                arg);

            // The skipped-tag counts are appended to the formatted message.
            return BuildSkippedLeafSummary(message, remoteCount, unsupportedCount, alreadyPublishedCount, duplicateCount);
        }
    }
}
