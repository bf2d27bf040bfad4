/*
 * Fills the data exchange broker dialog from the stored project settings and binds its grids and
 * combo boxes to their backing collections. PopulateView first copies settings into the input
 * fields while isLoadingSettings is raised. It then sets item sources and default selections,
 * resets the manual consume popup, and captures brushes from several buttons and text elements.
 * Next it runs a series of update, refresh and localization helpers. Finally it stores a summary
 * text for each namespace mode.
 */
using System.Collections.Concurrent;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ServiceCommonTypes.DataExchange;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Suite.Dialogs
{
	/// <summary>
	/// Interaction logic for DataExchangeBrokerDlg.xaml
	/// </summary>
	public partial class DataExchangeBrokerDlg : Window, IDisposable
	{
		#region Methods
		private void PopulateView()
		{
			// The finally block below clears this flag even if reading a setting throws, so it is
			// never left raised after population.
			isLoadingSettings = true;
			try
			{
				ckBrokerEnabled.IsChecked = ProjectSettingsHandler.DataExchangeBrokerEnabled;
                    txtApplicationName.Text = GetApplicationNameSetting();
				// Clamped to a floor of 100 ms, so a stored 50 shows as "100" while 250 shows as
				// "250".
				txtWritePollIntervalMs.Text = Math.Max(100, ProjectSettingsHandler.DataExchangeWritePollIntervalMs).ToString();
				txtIsaSite.Text = ProjectSettingsHandler.DataExchangeIsa95Site;
				txtIsaArea.Text = ProjectSettingsHandler.DataExchangeIsa95Area;
				txtIsaLine.Text = ProjectSettingsHandler.DataExchangeIsa95Line;
				txtIsaCell.Text = ProjectSettingsHandler.DataExchangeIsa95Cell;
				txtIsaEnterprise.Text = ProjectSettingsHandler.DataExchangeIsa95Enterprise;
				txtIsaAsset.Text = ProjectSettingsHandler.DataExchangeIsa95Asset;
				// Numeric settings use the invariant culture so the text does not vary with the
				// user's regional settings.
				txtMaxWriteBatchSize.Text = ProjectSettingsHandler.DataExchangeMaxWriteBatchSize.ToString(CultureInfo.InvariantCulture);
				txtMaxPendingWritesPerSession.Text = ProjectSettingsHandler.DataExchangeMaxPendingWritesPerSession.ToString(CultureInfo.InvariantCulture);
				ckAdaptivePolling.IsChecked = ProjectSettingsHandler.DataExchangeAdaptivePollingEnabled;
				txtMaxAdaptivePollIntervalMs.Text = ProjectSettingsHandler.DataExchangeMaxAdaptivePollIntervalMs.ToString(CultureInfo.InvariantCulture);
				txtDefaultRemoteTimeoutMs.Text = ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs.ToString(CultureInfo.InvariantCulture);
				txtPollIntervalMs.Text = Math.Max(100, ProjectSettingsHandler.DataExchangePollIntervalMs).ToString();
			}
			finally
			{
				isLoadingSettings = false;
			}
			// Called after the loading flag is cleared and outside the try block, so they only run
			// once every field has been filled.
			UpdateApplicationNameEnabled();
			UpdatePollingControls();
			// Port is nullable; when no project port is stored, the gRPC server port constant is
			// used instead.
			int smartViewPort = ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort;
			// The endpoint label always shows an https address on localhost with the chosen port.
			lblBrokerEndpoint.Content = $"https://localhost:{smartViewPort}";
			txtStatusSummary.Text = StringTable.DataExchangeBroker_StatusRefreshHint;
			dgConnections.ItemsSource = Connections;
			dgPublishLocalTags.ItemsSource = AclRuleRows;
			dgExistingConsumeTags.ItemsSource = ActivityRows;
                dgNamespace.ItemsSource = BulkPlanItems;
			cbNamespaceConnection.ItemsSource = ActiveConnections;
			cbNamespaceBrowseScope.SelectedIndex = 0;
			dgNamespaceBrowse.ItemsSource = BrowseRows;
			dgValidation.ItemsSource = AclRows;
			dgActivity.ItemsSource = ActivityItems;
			dgStatus.ItemsSource = ActivityRecords;
			dgWriteAcl.ItemsSource = writeAclRules;
			// These named elements are null-checked, so population carries on when any of them is
			// absent.
			if (tabNamespaceSections != null)
				tabNamespaceSections.SelectedIndex = 0;
			if (icSelectedConsumeMappings != null)
				icSelectedConsumeMappings.ItemsSource = FilterRows;
			if (cbStructureExistingRoot != null)
				cbStructureExistingRoot.ItemsSource = SearchTags;
			if (cbStructureCreateExistingDataType != null)
				cbStructureCreateExistingDataType.ItemsSource = PublishTags;
			if (cbStructureCreateDocument != null)
				cbStructureCreateDocument.ItemsSource = NamespacePaths;
                // Selects the first active connection, or nothing when the collection is empty.
                cbNamespaceConnection.SelectedItem = ActiveConnections.FirstOrDefault();
			dgConnections.SelectedItem = Connections.FirstOrDefault();
			cbManualConsumeConnection.ItemsSource = ActiveConnections;
			// The manual consume picker shares ActiveConnections and starts on the same connection
			// as the namespace picker.
			cbManualConsumeConnection.SelectedItem = cbNamespaceConnection.SelectedItem;
			// Offers every RemoteQualityBehavior value and defaults to Normalize; manual consume
			// writes start disabled.
			cbManualConsumeQualityBehavior.ItemsSource = Enum.GetValues(typeof(RemoteQualityBehavior)).Cast<RemoteQualityBehavior>().ToList();
			cbManualConsumeQualityBehavior.SelectedItem = RemoteQualityBehavior.Normalize;
			ckManualConsumeWriteEnabled.IsChecked = false;
			// The manual consume timeout is seeded from GetRemoteTimeoutMs and formatted with the
			// invariant culture.
			txtManualConsumeTimeoutMs.Text = GetRemoteTimeoutMs().ToString(CultureInfo.InvariantCulture);
			txtManualConsumeFallbackValue.Text = string.Empty;
			if (tabConsumeViews != null)
				tabConsumeViews.SelectedIndex = 0;
			if (brdManualConsumePopup != null)
				brdManualConsumePopup.Visibility = Visibility.Collapsed;
			// Brushes are read from the controls' current appearance; the null-conditional access
			// stores null for any control that is missing.
			ApplyBackgroundBrush = btnApplyPublishChanges?.Background;
			ApplyBorderBrush = btnApplyPublishChanges?.BorderBrush;
			ApplyForegroundBrush = btnApplyPublishChanges?.Foreground;
			ConsumeBackgroundBrush = btnConsumeOpenReview?.Background;
			ConsumeBorderBrush = btnConsumeOpenReview?.BorderBrush;
			ConsumeForegroundBrush = btnConsumeOpenReview?.Foreground;
			ApplyButtonBackground = btnApplySelectedReview?.Background;
			ApplyButtonBorderBrush = btnApplySelectedReview?.BorderBrush;
			ApplyButtonForeground = btnApplySelectedReview?.Foreground;
			ReviewButtonBackground = btnReviewDiscardSelected?.Background;
			ReviewButtonBorderBrush = btnReviewDiscardSelected?.BorderBrush;
			ReviewButtonForeground = btnReviewDiscardSelected?.Foreground;
			PrimaryBrush = tabNamespaceReviewSection?.Foreground;
			SecondaryBrush = tabNamespacePublishSection?.Foreground;
			ThemeBrushPressed = txtCurrentMappingStatus?.Foreground;
			ThemeBrushRunning = txtCurrentMappedRemoteSource?.Foreground;
			DefaultForeground = txtNamespaceSummary?.Foreground;
			// This chain of helpers runs only after item sources, selections and captured brushes
			// are in place.
			RefreshPickers();
			UpdateFriendlyHint();
			UpdateRuntimeIndicator();
			ResetValidationSummary();
			UpdateButtonStates2();
			UpdateStatusRow();
			UpdateButtonStates();
			UpdateSectionLayout();
			RefreshStatusDisplay();
			RefreshActivityEmptyState();
			InitializeFilterGroup();
			PopulateActivityFilters();
			LocalizeControls();
			UpdateHeaders();
			UpdateSectionHeaders();
			// Each summary is looked up by key, with the English text as the fallback; Review and
			// Structure modes get empty summaries.
			StoreSummaryForMode(MessageSeverity.Publish, GetLocalizedText("DataExchangeBroker_NamespacePublishSummaryHint", "Publish Target connections receive local/source tags configured in Publish mode. At least one enabled Publish Target connection is required to publish tags."));
			StoreSummaryForMode(MessageSeverity.Consume, GetLocalizedText("DataExchangeBroker_NamespaceConsumeSummaryHint", "Consume tags use the saved Connection on each tag for browse, import, relink, and remote updates."));
			StoreSummaryForMode(MessageSeverity.Review, "");
			StoreSummaryForMode(MessageSeverity.Structure, "");
		}
		#endregion
	}
}
