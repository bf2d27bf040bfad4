/*
 * Turns counts from a namespace publish pass into a localized one-line summary, and handles the
 * manual consume popup and the pending-item list of the broker dialog.
 * BuildNamespacePublishSummary picks a headline, and BuildSkippedLeafSummary appends a clause made
 * by AddSkippedMessage for each nonzero skip count. OnAddNamespaceClick resolves the picked local
 * tag, validates the tag and the form fields in a fixed order, and builds one ManualConsume plan
 * item that goes through mapping keys and consume defaults before AddPlanItems queues it for
 * Review & Apply. The pending-item handlers read a tag name from the clicked element's Tag, either
 * to highlight that tag or to drop its queued items.
 */
using ConfigSuite.ProjectSettings.Classes;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using Kernel.DataExchange;
using WPFHelpers.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        #region Namespace publish summary

        private string BuildNamespacePublishSummary(string namespacePath, int addedCount, int skippedConsume, int skippedUnsupported, int skippedAlreadyPublish, int skippedDuplicate, bool addedAsRows)
        {
            // The four skip counts are summed only to choose the headline format; each count is
            // still reported on its own below.
            int skippedTotal = skippedConsume + skippedUnsupported + skippedAlreadyPublish + skippedDuplicate;
            string summary;
            // The single-namespace wording is used only for exactly one addition that is not a row
            // and has no skips, e.g. (1, 0, 0, 0, 0, false). Any other mix, such as 3 added with 1
            // duplicate, uses the rows format with the count and the path. The fallback for the
            // single format is the key text itself.
            if (addedCount == 1 && skippedTotal == 0 && !addedAsRows)
            {
                summary = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublishSummaryFormat", "DataExchangeBroker_NamespaceAddAsPublishSummaryFormat"), namespacePath);
            }
            else
            {
                summary = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublishRowsSummaryFormat", "{0} publish change(s) added to Review & Apply for '{1}'."), addedCount, namespacePath);
            }

            // With the fallback formats, 3 added to 'A/B' with 1 consume skip and 2 duplicates
            // gives "3 publish change(s) added to Review & Apply for 'A/B'. Skipped leaf tags:
            // consume: 1, duplicate leaf: 2."
            return BuildSkippedLeafSummary(summary, skippedConsume, skippedUnsupported, skippedAlreadyPublish, skippedDuplicate);
        }

        private string BuildSkippedLeafSummary(string summary, int skippedConsume, int skippedUnsupported, int skippedAlreadyPublish, int skippedDuplicate)
        {
            // Clauses are added in a fixed order: consume, unsupported type, already
            // publish/pending, duplicate leaf. Zero or negative counts are left out.
            List<string> skippedParts = new List<string>();
            AddSkippedMessage(skippedParts, "DataExchangeBroker_NamespaceAddAsPublishSkippedConsumeFormat", "consume: {0}", skippedConsume);
            AddSkippedMessage(skippedParts, "DataExchangeBroker_NamespaceAddAsPublishSkippedUnsupportedFormat", "unsupported type: {0}", skippedUnsupported);
            AddSkippedMessage(skippedParts, "DataExchangeBroker_NamespaceAddAsPublishSkippedAlreadyPublishFormat", "already publish/pending: {0}", skippedAlreadyPublish);
            AddSkippedMessage(skippedParts, "DataExchangeBroker_NamespaceAddAsPublishSkippedDuplicateFormat", "duplicate leaf: {0}", skippedDuplicate);

            // When nothing was skipped, the headline is returned unchanged, with no trailing
            // "Skipped" sentence.
            if (skippedParts.Count == 0)
            {
                return summary;
            }

            return summary + " " + string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceAddAsPublishSkippedSummaryFormat", "Skipped leaf tags: {0}."), string.Join(", ", skippedParts));
        }

        private void AddSkippedMessage(List<string> parts, string translationKey, string fallbackFormat, int count)
        {
            // A count of zero or less adds no clause, so a negative count is ignored rather than
            // shown.
            if (count <= 0)
            {
                return;
            }

            parts.Add(string.Format(CultureInfo.InvariantCulture, GetLocalizedText(translationKey, fallbackFormat), count));
        }

        #endregion

        #region Manual consume (local tag)

        private void OnAddNamespaceClick(object sender, RoutedEventArgs e)
        {
            // The picker text is normalized before lookup, so a blank or unknown entry yields null
            // and stops at the next check.
            ITag localTag = ResolveTagByName(tpManualConsumeLocalTag?.TPNameTag);

            if (localTag == null)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationLocalTagRequired", "DataExchangeBroker_ValidationLocalTagRequired"), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Only a publishing tag that is not remote is rejected here. A tag with both flags set
            // passes on and is refused below as already Consume.
            if (localTag.PublishEnabled && !localTag.IsRemoteTag)
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationTagAlreadyPublish", "DataExchangeBroker_ValidationTagAlreadyPublish"), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string localTagName = NormalizeManualConsumeLocalTagName(localTag);
            ActivityRow pendingRow = FindPendingRow(localTagName);

            bool alreadyConsume = localTag.IsRemoteTag;
            if (alreadyConsume || pendingRow != null)
            {
                // The pending-manual-consume message is used only when the pending row is itself a
                // manual consume and the tag is not yet remote. A remote tag, or a pending row of
                // any other kind, gets the "already Consume" message.
                bool existingPendingManualConsume = pendingRow != null && pendingRow.IsManualConsume() && !alreadyConsume;
                string errorKey = existingPendingManualConsume
                    ? "DataExchangeBroker_ValidationTagPendingManualConsume"
                    : "DataExchangeBroker_ValidationTagAlreadyConsume";
                string errorText = existingPendingManualConsume
                    ? "The selected tag already has a pending manual consume mapping. Apply or discard it before adding another one."
                    : "The selected tag is configured as Consume. A tag cannot be both Publish and Consume.";
                CustomMessageBox.Show(this, GetLocalizedText(errorKey, errorText), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            DataExchangeConnection selectedConnection = cbManualConsumeConnection?.SelectedItem as DataExchangeConnection;
            // A missing selection and a connection whose name is blank are both rejected by the
            // same check.
            string connectionName = (selectedConnection?.Name ?? "").Trim();
            if (string.IsNullOrWhiteSpace(connectionName))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationManualConsumeRequiresConnection", "DataExchangeBroker_ValidationManualConsumeRequiresConnection"), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An empty namespace is accepted (allowEmpty). The normalized path from the validator
            // is what gets stored, not the raw text.
            NamespacePathValidationResult namespaceValidation = NamespacePathValidator.Validate((txtManualConsumeNamespace?.Text ?? "").Trim(), allowEmpty: true);
            if (!namespaceValidation.IsValid)
            {
                CustomMessageBox.Show(this, namespaceValidation.ErrorMessage, "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string normalizedNamespace = namespaceValidation.NormalizedPath;
            string remoteSourceAddress = (txtManualConsumeSourceAddress?.Text ?? "").Trim();

            // The dialog-wide timeout is kept unless the field parses as a positive invariant
            // integer. "0", "-5" or "abc" leave the default in place.
            int timeoutMs = GetRemoteTimeoutMs();
            int parsedTimeoutMs;
            if (int.TryParse((txtManualConsumeTimeoutMs?.Text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedTimeoutMs) && parsedTimeoutMs > 0)
            {
                timeoutMs = parsedTimeoutMs;
            }

            // Falls back to UseFallbackValue when the combo is missing or its selection is not a
            // RemoteQualityBehavior.
            RemoteQualityBehavior qualityBehavior = cbManualConsumeQualityBehavior?.SelectedItem is RemoteQualityBehavior selectedBehavior
                ? selectedBehavior
                : RemoteQualityBehavior.UseFallbackValue;

            string remoteFallback = (txtManualConsumeFallbackValue?.Text ?? "").Trim();
            bool isWritable = ckManualConsumeWriteEnabled?.IsChecked == true;

            // This check runs only for MQTT connections that are marked writable: such a row needs
            // a source address. Read-only MQTT rows and other protocols may leave the address
            // empty.
            if (IsMqttProtocol(selectedConnection?.Protocol) && isWritable && string.IsNullOrWhiteSpace(remoteSourceAddress))
            {
                CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_WarningManualConsumeMissingSourceAddress", "DataExchangeBroker_WarningManualConsumeMissingSourceAddress"), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The row is created already selectable and selected for apply, with all conflict
            // flags cleared. SkipReason carries the pending-mapping notice rather than a
            // rejection. The tag's current remote namespace is kept as ExistingNamespacePath next
            // to the new one, and SourceTagName is built from the new namespace.
            DataExchangeBulkPlanItem manualConsumeRow = new DataExchangeBulkPlanItem
            {
                Action = "ManualConsume",
                LocalTagName = localTagName,
                ExistingNamespacePath = NamespacePathValidator.NormalizePath(localTag.RemoteNamespacePath),
                RemoteNamespacePath = normalizedNamespace,
                NamespacePath = normalizedNamespace,
                ConnectionName = connectionName,
                DataType = DataExchangeValueConverter.ToDataTypeName(localTag.Type),
                Protocol = NormalizeProtocol(selectedConnection?.Protocol),
                SourceAddress = remoteSourceAddress,
                SourceTagName = Kernel.DataExchange.DataExchangeNamespaceBulkPlanner.BuildLocalTagNameFromNamespace(normalizedNamespace),
                AccessMode = isWritable ? PublishAccess.ReadWrite.ToString() : PublishAccess.Read.ToString(),
                IsWritable = isWritable,
                RemoteTimeoutMs = timeoutMs,
                RemoteQualityBehavior = qualityBehavior,
                RemoteFallbackValue = remoteFallback,
                NamespaceProfile = Kernel.DataExchange.Isa95NamespaceHelper.Evaluate(normalizedNamespace).NamespaceProfile,
                CanApply = true,
                IsSelectedForApply = true,
                IsTypeMismatch = false,
                IsDuplicate = false,
                IsAmbiguous = false,
                ErrorMessage = "",
                SkipReason = GetLocalizedText("DataExchangeBroker_NamespaceConsumePendingMappingMessage", "Pending consume mapping: review and apply to save.")
            };

            // Mapping keys and consume defaults are applied to the row before it enters the plan
            // through AddPlanItems.
            ApplyMappingKeys(manualConsumeRow);
            ApplyConsumeDefaults(manualConsumeRow);

            AddPlanItems(
                new[] { manualConsumeRow },
                ExchangeAction.Consume,
                "ConsumeManual",
                false);

            // The message shows the number that CountBulkPlanItems returns, which is the size of
            // the whole pending plan rather than a fixed 1 for this row.
            int pendingCount = CountBulkPlanItems();
            StoreSummaryForMode(
                MessageSeverity.Success,
                string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_NamespaceConsumeChangesAddedFormat", "{0} consume change(s) added to Review & Apply."), pendingCount));

            // The popup is closed only after the row is queued. Every validation failure above
            // returns early and leaves it open with its inputs.
            if (brdManualConsumePopup != null)
            {
                brdManualConsumePopup.Visibility = Visibility.Collapsed;
            }

            UpdateStatusRow();
            // The refresh is scheduled with the normalized tag name so the new pending row can be
            // found for that tag.
            ScheduleRootRefresh(localTagName);
        }

        private ITag ResolveTagByName(string tpName)
        {
            // Blank input returns null without a TagManager lookup.
            if (string.IsNullOrWhiteSpace(tpName))
            {
                return null;
            }

            // If normalization leaves nothing, for example for input "@", null is returned instead
            // of looking up an empty name.
            string candidate = NormalizeTagName(tpName);
            if (!string.IsNullOrWhiteSpace(candidate))
            {
                return TagManager.GetITag(candidate);
            }

            return null;
        }

        private static string NormalizeTagName(string pickerValue)
        {
            string candidate = (pickerValue ?? "").Trim();
            if (string.IsNullOrWhiteSpace(candidate))
            {
                return "";
            }

            // Drops a trailing " (...)" suffix, so "@Motor1 (Area 2)" becomes "@Motor1". A match
            // at index 0 cannot occur after the trim.
            int separatorIndex = candidate.IndexOf(" (", StringComparison.Ordinal);
            if (separatorIndex > 0)
            {
                candidate = candidate.Substring(0, separatorIndex).Trim();
            }

            // Only one leading marker is removed, "@" first and otherwise "#". So "#Pump" becomes
            // "Pump", but "@#Pump" becomes "#Pump".
            if (candidate.StartsWith("@", StringComparison.Ordinal))
            {
                return candidate.Substring(1).Trim();
            }

            if (candidate.StartsWith("#", StringComparison.Ordinal))
            {
                return candidate.Substring(1).Trim();
            }

            return candidate;
        }

        #endregion

        #region Pending items

        private void OnPendingItemClick(object sender, RoutedEventArgs e)
        {
            // The raw Tag string is passed as it is, with no normalization. If highlighting fails,
            // the same name is reported in the error.
            string tagName = (sender as FrameworkElement)?.Tag as string;
            if (!TryHighlightTag(tagName))
            {
                ShowOpenTagError(tagName);
            }
        }

        private void OnPendingItemRemoveClick(object sender, RoutedEventArgs e)
        {
            // The pending plan items of the clicked tag are removed (matched by their trimmed local
            // tag name, ignoring case); a blank name removes nothing.
            string tagName = NormalizeTagName((sender as FrameworkElement)?.Tag as string);
            if (string.IsNullOrWhiteSpace(tagName))
            {
                return;
            }

            // The comparison goes through DelegateCache.Instance.GetPlanTagName for each item, so
            // every queued item whose plan tag name matches, ignoring case, is removed.
            RemoveConsumeItemsWhere(item => string.Equals(DelegateCache.Instance.GetPlanTagName(item), tagName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
