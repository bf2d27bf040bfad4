/*
 * Nested helper classes of the broker dialog, each holding the controls or values that one of its
 * small modal windows or list filters needs. Their fields are set before their methods run as
 * event handlers or predicates. The window holders validate input, copy the accepted values into
 * their own fields and close the owner window through DialogResult. The filter classes test bulk
 * plan items, browse nodes and mapping snapshots. The builder turns tags into remote-timeout plan
 * items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Suite.Dialogs
{
	public partial class DataExchangeBrokerDlg : Window, IDisposable, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// Row predicates that check membership in SelectedItems, which must be assigned before any
		/// IsSelectedRow method runs, or Contains throws NullReferenceException.
		/// </summary>
		private sealed class BulkPlanRowFilter
		{
			public List<Kernel.DataExchange.DataExchangeBulkPlanItem> SelectedItems;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter1;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter2;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter3;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter4;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter5;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter6;

			public Func<Kernel.DataExchange.DataExchangeBulkPlanItem, bool> RowFilter7;

			public BulkPlanRowFilter()
			{
			}

			/// <summary>
			/// All eight IsSelectedRow methods give the same result, a linear List.Contains test
			/// using the item's Equals. With A and B selected, row A gives true and row C gives
			/// false.
			/// </summary>
			internal bool IsSelectedRow1(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow2(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow3(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow4(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow5(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow6(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow7(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}

			internal bool IsSelectedRow8(Kernel.DataExchange.DataExchangeBulkPlanItem row)
			{
				return SelectedItems.Contains(row);
			}
		}

		/// <summary>
		/// Controls and results of the publish-rule window. The Save handler fills IsRuleEnabled,
		/// IntervalMs and Access3, which are read after the window closes.
		/// </summary>
		private sealed class DialogState
		{
			public TextBox IntervalTextBox;

			public TextBlock IntervalErrorText;

			public bool IsRuleEnabled;

			public CheckBox EnabledCheckBox;

			public int IntervalMs;

			public ServiceCommonTypes.DataExchange.PublishAccess Access3;

			public ComboBox AccessComboBox;

			public Window Owner;

			public DialogState()
			{
			}

			internal void OnSaveClicked(object sender, RoutedEventArgs e)
			{
				int interval;
				// Parsing uses the invariant culture, and NumberStyles.Integer allows surrounding
				// whitespace and a leading sign. "99" or "abc" fails and " 100 " passes. On
				// failure no result field changes and the window stays open.
				if (!int.TryParse(IntervalTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out interval) || interval < 100)
				{
					// The minimum of 100 fills the {0} placeholder of the localized or fallback
					// format.
					IntervalErrorText.Text = string.Format(CultureInfo.InvariantCulture, DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_NamespaceSetPublishRuleIntervalValidationFormat", "Interval must be an integer greater than or equal to {0} ms."), 100);
					IntervalErrorText.Visibility = Visibility.Visible;
					IntervalTextBox.Focus();
					IntervalTextBox.SelectAll();
					return;
				}
				// An indeterminate (null) check state counts as disabled.
				IsRuleEnabled = EnabledCheckBox.IsChecked.GetValueOrDefault();
				IntervalMs = interval;
				object selectedValue = AccessComboBox.SelectedValue;
				// If nothing is selected or the value is not a PublishAccess, the enum's default
				// value is stored.
				Access3 = selectedValue is ServiceCommonTypes.DataExchange.PublishAccess
					? (ServiceCommonTypes.DataExchange.PublishAccess)selectedValue
					: default(ServiceCommonTypes.DataExchange.PublishAccess);
				// Setting DialogResult closes a window shown with ShowDialog and makes that call
				// return true.
				Owner.DialogResult = true;
			}

			internal void OnCancelClicked(object sender, RoutedEventArgs e)
			{
				Owner.DialogResult = false;
			}

			/// <summary>
			/// Selecting all text on focus lets typing replace the whole interval value.
			/// </summary>
			internal void OnIntervalBoxGotFocus(object sender, RoutedEventArgs e)
			{
				IntervalTextBox.Focus();
				IntervalTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Controls and results of the consume-edit window. OK fills IsOverrideChecked, TimeoutMs2,
		/// Behavior and NamespacePath2.
		/// </summary>
		private sealed class EditorControls
		{
			public ComboBox BehaviorComboBox;

			public Label OverrideLabel;

			public TextBox NamespaceTextBox;

			public TextBox TimeoutTextBox;

			public TextBlock TimeoutErrorText;

			public bool IsOverrideChecked;

			public CheckBox OverrideCheckBox;

			public int TimeoutMs2;

			public ServiceCommonTypes.DataExchange.RemoteQualityBehavior Behavior;

			public string NamespacePath2;

			public Window Owner;

			public EditorControls()
			{
			}

			/// <summary>
			/// The namespace box and its label are enabled only while Override is selected. Any
			/// other behavior, or no selection, disables them.
			/// </summary>
			internal void UpdateEnabledState()
			{
				object selectedItem = BehaviorComboBox.SelectedItem;
				bool enabled = selectedItem is ServiceCommonTypes.DataExchange.RemoteQualityBehavior
					&& (ServiceCommonTypes.DataExchange.RemoteQualityBehavior)selectedItem == ServiceCommonTypes.DataExchange.RemoteQualityBehavior.Override;
				OverrideLabel.IsEnabled = enabled;
				NamespaceTextBox.IsEnabled = enabled;
			}

			internal void OnBehaviorSelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				UpdateEnabledState();
			}

			internal void OnOkClicked(object sender, RoutedEventArgs e)
			{
				int timeout;
				// The timeout must be positive: "0" and "-5" are rejected and "1" is accepted.
				if (!int.TryParse(TimeoutTextBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out timeout) || timeout <= 0)
				{
					TimeoutErrorText.Text = DataExchangeBrokerDlg.GetLocalizedText("DataExchangeBroker_NamespaceEditSelectedConsumeTimeoutValidationFormat", "Timeout must be an integer greater than 0 ms.");
					TimeoutErrorText.Visibility = Visibility.Visible;
					TimeoutTextBox.Focus();
					TimeoutTextBox.SelectAll();
					return;
				}
				IsOverrideChecked = OverrideCheckBox.IsChecked.GetValueOrDefault();
				TimeoutMs2 = timeout;
				object selectedItem = BehaviorComboBox.SelectedItem;
				// With no valid selection the behavior falls back to PassThrough, not the enum
				// default.
				Behavior = selectedItem is ServiceCommonTypes.DataExchange.RemoteQualityBehavior
					? (ServiceCommonTypes.DataExchange.RemoteQualityBehavior)selectedItem
					: ServiceCommonTypes.DataExchange.RemoteQualityBehavior.PassThrough;
				// A null text becomes an empty string, so NamespacePath2 is never null after OK.
				string text = NamespaceTextBox.Text;
				if (text == null)
				{
					text = "";
				}
				NamespacePath2 = text;
				Owner.DialogResult = true;
			}

			internal void OnCancelClicked(object sender, RoutedEventArgs e)
			{
				Owner.DialogResult = false;
			}

			internal void OnTimeoutBoxGotFocus(object sender, RoutedEventArgs e)
			{
				TimeoutTextBox.Focus();
				TimeoutTextBox.SelectAll();
			}
		}

		/// <summary>
		/// Browse-node predicate that compares a node's normalized path with NormalizedRootPath.
		/// Only the node side is normalized here, so the root must be stored already normalized.
		/// </summary>
		private sealed class NamespacePathFilter
		{
			public string NormalizedRootPath;

			public NamespacePathFilter()
			{
			}

			internal bool Matches(DataExchangeBrokerDlg.BrowseNode item)
			{
				if (item == null)
				{
					return false;
				}
				// Nodes whose metadata is not linkable are rejected before any path comparison.
				if (!Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(item.GetMetadata()))
				{
					return false;
				}
				// The ordinal ignore-case comparison lets paths that differ only in letter case
				// match.
				return string.Equals(ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(item.FullPath), NormalizedRootPath, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Holder for the apply-plan window. Plan must be set before Apply is clicked.
		/// </summary>
		private sealed class ApplyPlanDialogState
		{
			public Window Owner;

			public Kernel.DataExchange.DataExchangeStructurePlan Plan;

			public ApplyPlanDialogState()
			{
			}

			internal void OnCancelClicked(object sender, RoutedEventArgs e)
			{
				Owner.DialogResult = false;
			}

			internal void OnApplyClicked(object sender, RoutedEventArgs e)
			{
				// The result follows Plan.CanApply, so Apply on a plan that cannot be applied
				// closes the window with false, the same as Cancel.
				Owner.DialogResult = Plan.CanApply;
			}
		}

		/// <summary>
		/// Predicates that find the browse node and the existing snapshot matching Snapshot's
		/// remote and local roots.
		/// </summary>
		private sealed class ConsumeMappingFilter
		{
			public Kernel.DataExchange.DataExchangeConsumeMappingSnapshot Snapshot;

			public Window Owner;

			public ConsumeMappingFilter()
			{
			}

			internal bool MatchesRemoteRoot(DataExchangeBrokerDlg.BrowseNode item)
			{
				if (item == null)
				{
					return false;
				}
				if (!Kernel.DataExchange.DataExchangeStructureMappingPlanner.IsStructureLinkable(item.GetMetadata()))
				{
					return false;
				}
				// Both paths are normalized here, so Snapshot.RemoteRootPath may be stored in raw
				// form.
				return string.Equals(ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(item.FullPath), ServiceCommonTypes.DataExchange.NamespacePathValidator.NormalizePath(Snapshot.RemoteRootPath), StringComparison.OrdinalIgnoreCase);
			}

			internal bool MatchesLocalRoot(Kernel.DataExchange.DataExchangeConsumeMappingSnapshot item)
			{
				// Only snapshots whose Kind equals the enum's default value are compared.
				if (item == null || item.Kind != default(Kernel.DataExchange.DataExchangeConsumeMappingKind))
				{
					return false;
				}
				string text = item.LocalRootPath;
				if (text == null)
				{
					text = "";
				}
				// Null paths count as empty, and both sides are trimmed and compared ignoring
				// case, so two blank local roots match.
				return string.Equals(text.Trim(), (Snapshot.LocalRootPath ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
			}

			internal void OnOkClicked(object sender, RoutedEventArgs e)
			{
				Owner.DialogResult = true;
			}
		}

		/// <summary>
		/// Predicate for consume items that belong either to an allowed local mapping or to a
		/// selected review group.
		/// </summary>
		private sealed class ReviewGroupFilter
		{
			public HashSet<string> AllowedKeys;

			public HashSet<string> ReviewGroupKeys;

			public ReviewGroupFilter()
			{
			}

			/// <summary>
			/// Non-consume actions are excluded first. AllowedKeys is then checked before the
			/// review group key, and a null group key is looked up as "".
			/// </summary>
			internal bool IsIncluded(Kernel.DataExchange.DataExchangeBulkPlanItem item)
			{
				if (item == null)
				{
					return false;
				}
				if (!DataExchangeBrokerDlg.IsConsumeAction(item.Action))
				{
					return false;
				}
				if (AllowedKeys.Contains(DataExchangeBrokerDlg.ResolveLocalMappingKey(item)))
				{
					return true;
				}
				HashSet<string> keys = ReviewGroupKeys;
				string text = item.ReviewGroupKey;
				if (text == null)
				{
					text = "";
				}
				return keys.Contains(text);
			}
		}

		/// <summary>
		/// Builds ApplyRemoteTimeout plan items from tags not listed in ExcludedTags, looked up by
		/// tag name.
		/// </summary>
		private sealed class BulkPlanBuilder
		{
			public HashSet<string> ExcludedTags;

			public int RecommendedTimeoutMs;

			public BulkPlanBuilder()
			{
			}

			internal bool IsNotExcluded(Kernel.Tag.ITag item)
			{
				return !ExcludedTags.Contains(DataExchangeBrokerDlg.GetTagName(item));
			}

			/// <summary>
			/// The namespace-path fields carry timeouts here: ExistingNamespacePath holds the tag's
			/// current timeout and NamespacePath the recommended one, both as invariant-culture
			/// strings.
			/// </summary>
			internal Kernel.DataExchange.DataExchangeBulkPlanItem BuildPlanItem(Kernel.Tag.ITag item)
			{
				Kernel.DataExchange.DataExchangeBulkPlanItem c = new Kernel.DataExchange.DataExchangeBulkPlanItem
				{
					Action = "ApplyRemoteTimeout",
					LocalTagName = DataExchangeBrokerDlg.GetTagName(item),
					ExistingNamespacePath = item.RemoteTimeoutMs.ToString(CultureInfo.InvariantCulture),
					NamespacePath = RecommendedTimeoutMs.ToString(CultureInfo.InvariantCulture)
				};
				string remoteNamespacePath = item.RemoteNamespacePath;
				if (remoteNamespacePath == null)
				{
					remoteNamespacePath = "";
				}
				c.RemoteNamespacePath = remoteNamespacePath;
				c.ConnectionName = item.RemoteConnectionName ?? "";
				c.DataType = Kernel.DataExchange.DataExchangeValueConverter.ToDataTypeName(item.Type);
				c.RemoteTimeoutMs = RecommendedTimeoutMs;
				c.CanApply = true;
				// With a current timeout of 500 and a recommendation of 1000, the item is
				// preselected and SkipReason is empty. At 1000 or more it is not preselected and
				// gets the skip text. CanApply stays true in both cases.
				c.IsSelectedForApply = item.RemoteTimeoutMs < RecommendedTimeoutMs;
				c.SkipReason = item.RemoteTimeoutMs >= RecommendedTimeoutMs
					? "Current timeout is already at or above recommendation."
					: "";
				return c;
			}
		}
	}
}
