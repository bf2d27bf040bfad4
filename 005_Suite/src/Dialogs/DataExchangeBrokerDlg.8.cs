/*
 * Applies the selected publish plan in a data exchange broker dialog. It checks the selection,
 * then changes local tags in three passes: namespace mappings through the bulk planner,
 * unpublishing, and publish rule updates. Every changed tag is collected through the shared
 * ApplyContext and saved with its parents. Renamed paths are grouped into NamespaceAliases for
 * later relinking, and then the plan, pickers and summary are refreshed.
 */
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
	public partial class DataExchangeBrokerDlg : Window, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		private void OnApplyPublishClicked(object sender, RoutedEventArgs e)
		{
			var context = new ApplyContext();
			// All three action lists are filtered from this one selected set, so an unselected
			// item is never applied.
			context.Items = BulkPlanItems.Where(DelegateCache.Instance.IsSelectedAndApplicable).ToList();
			List<DataExchangeBulkPlanItem> publishItems = context.Items.Where(DelegateCache.Instance.IsPublishLocalAction).ToList();
			List<DataExchangeBulkPlanItem> unpublishItems = context.Items.Where(DelegateCache.Instance.IsUnpublishLocalAction).ToList();
			List<DataExchangeBulkPlanItem> ruleItems = context.Items.Where(DelegateCache.Instance.IsSetPublishRuleAction).ToList();

			if (context.Items.Count == 0)
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(this, GetLocalizedText("DataExchangeBroker_ValidationApplyPublishRequiresSelection", "Generate a publish preview or publish rule/delete change and select at least one applicable local tag before applying."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			// This checks the whole plan rather than only the selection, so any blocking item
			// stops the apply even if it is unselected.
			if (BulkPlanItems.Any(DelegateCache.Instance.IsBlockingItem))
			{
				WPFHelpers.Dialogs.CustomMessageBox.Show(this, "Fix duplicate or invalid namespace paths before applying.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// Declining returns before any tag is touched, so nothing is half-applied.
			if (publishItems.Any(DelegateCache.Instance.RequiresNamespaceRename))
			{
				if (WPFHelpers.Dialogs.CustomMessageBox.Show(this, "One or more published namespace paths will be renamed. This is a public Data Exchange contract change. Continue?", "Data Exchange Broker", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
				{
					return;
				}
			}

			IList<ITag> tags = GetLocalTags();
			Dictionary<string, ITag> tagsByPath = BuildTagDictionary(tags);
			Dictionary<string, ITag> tagsByName = BuildTagMapByName(tags);
			// Names that differ only in case share one entry.
			context.TagsByName = new Dictionary<string, ITag>(StringComparer.OrdinalIgnoreCase);

			// The planner edits the tags itself and returns the changed paths, and
			// case-insensitive Distinct looks each path up once.
			IReadOnlyList<string> changedPaths = DataExchangeNamespaceBulkPlanner.ApplyPublishPlan(publishItems, tags);
			foreach (string path in changedPaths.Distinct(StringComparer.OrdinalIgnoreCase))
			{
				context.AddTag(FindTag(path, tagsByPath, tagsByName));
			}

			int deleteCount = 0;
			foreach (DataExchangeBulkPlanItem current in unpublishItems)
			{
				ITag tag = FindTag(current.LocalTagName, tagsByPath, tagsByName);
				// Missing or remote tags are skipped and not counted, so deleteCount can be
				// smaller than unpublishItems.Count.
				if (tag == null || tag.IsRemoteTag)
				{
					continue;
				}
				// Unpublishing clears the namespace path as well as the flag.
				tag.PublishEnabled = false;
				tag.NamespacePath = "";
				context.AddTag(tag);
				deleteCount++;
			}

			int ruleCount = 0;
			foreach (DataExchangeBulkPlanItem current in ruleItems)
			{
				ITag tag = FindTag(current.LocalTagName, tagsByPath, tagsByName);
				if (tag == null || tag.IsRemoteTag)
				{
					continue;
				}
				// Each rule field is copied only when it has a value; a null keeps the tag's
				// current setting.
				bool? publishOnChange = current.PublishOnChange;
				if (publishOnChange.HasValue)
				{
					tag.PublishOnChange = publishOnChange.Value;
				}
				int? publishIntervalMs = current.PublishIntervalMs;
				// Intervals below 100 ms are ignored: 50 leaves the old interval in place, while
				// 250 is applied.
				if (publishIntervalMs.HasValue && publishIntervalMs.Value >= 100)
				{
					tag.PublishIntervalMs = publishIntervalMs.Value;
				}
				// If parsing fails, the access mode stays unchanged, but the tag is still saved
				// and counted.
				if (TryParseAccess(current.AccessMode, out PublishAccess accessMode))
				{
					tag.PublishAccess = accessMode;
				}
				context.AddTag(tag);
				ruleCount++;
			}

			// Saving runs after all three passes, so each saved tag carries every change from this
			// apply.
			foreach (ITag value in context.TagsByName.Values)
			{
				SaveTagAndParents(value);
			}

			// Renamed items are grouped by their normalized old path, ignoring case, which gives
			// one alias entry per old path.
			NamespaceAliases = publishItems
				.Where(DelegateCache.Instance.HasNamespacePathChange)
				.GroupBy<DataExchangeBulkPlanItem, string>(DelegateCache.Instance.NormalizeExistingNamespacePath, StringComparer.OrdinalIgnoreCase)
				.ToDictionary<IGrouping<string, DataExchangeBulkPlanItem>, string, string>(DelegateCache.Instance.GetItemGroupKey2, DelegateCache.Instance.GetGroupNamespacePath, StringComparer.OrdinalIgnoreCase);

			// Applied items leave the plan only after their tags are saved.
			RemoveAppliedPlanItems(context.ContainsPlanItem);
			UpdateSelectionSummary();
			TagManager.SetChanged();
			RefreshPickers();

			string restartNote = "Changed tag document(s) were saved. Restart/redeploy any running remote runtime so it republishes the new namespace.";
			// changedPaths.Count is taken before Distinct, so a path reported twice is counted
			// twice.
			string text = string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_ApplyPublishSummaryFormat", "Applied publish changes: {0} namespace mapping(s), {1} delete(s), {2} rule update(s)."), changedPaths.Count, deleteCount, ruleCount);
			if (NamespaceAliases.Count > 0)
			{
				text = text + " " + string.Format(CultureInfo.InvariantCulture, GetLocalizedText("DataExchangeBroker_ApplyPublishRenameSummaryFormat", "{0} old path(s) are ready for Preview Consume Relink."), NamespaceAliases.Count);
			}
			// The restart note is always added, even when only rules changed.
			StoreSummaryForMode(MessageSeverity.Local, text + " " + restartNote);
			UpdateSectionHeaders();
		}
	}
}
