/*
 * Lets the user edit a tag's data exchange settings in a modal window and commits them only on OK.
 * The constructor clones the caller's model into a working copy, binds the window to that copy and
 * subscribes to its PropertyChanged so every edit re-runs RefreshUi. RefreshUi validates the
 * working copy to choose which panels, labels and suggestion buttons are visible. OK_Click
 * validates again, writes the working copy into the source model's tag, reloads the source from
 * that tag and closes with a true DialogResult. Closing any other way leaves the source model as
 * it was, because edits only touch the clone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;
using WPFHelpers.Dialogs;

namespace TagsEditor.Controls
{
    public partial class TagDataExchangeSettingsDlg : Window
    {
        private readonly TagDataExchangeSettingsModel _source;
        /// <summary>
        /// Clone of _source that the bindings and handlers edit, so a cancelled dialog changes
        /// nothing in _source.
        /// </summary>
        private readonly TagDataExchangeSettingsModel _working;
        private readonly IReadOnlyList<PublishAccess> _publishAccess;
        private readonly IReadOnlyList<RemoteQualityBehavior> _remoteQuality;
        private readonly IReadOnlyList<string> _connectionNames;

        public IReadOnlyList<PublishAccess> PublishAccessValues { get { return _publishAccess; } }
        public IReadOnlyList<RemoteQualityBehavior> RemoteQualityBehaviorValues { get { return _remoteQuality; } }
        public IReadOnlyList<string> ConnectionNames { get { return _connectionNames; } }

        public TagDataExchangeSettingsDlg(TagDataExchangeSettingsModel source)
        {
            _source = source ?? throw new ArgumentNullException("source");
            _working = (TagDataExchangeSettingsModel)_source.Clone();
            // Both enum lists are built once and exposed through the read-only properties,
            // presumably as bound item sources.
            _publishAccess = Enum.GetValues(typeof(PublishAccess)).Cast<PublishAccess>().ToList();
            _remoteQuality = Enum.GetValues(typeof(RemoteQualityBehavior)).Cast<RemoteQualityBehavior>().ToList();
            // The current remote connection name is passed in so it stays selectable even if the
            // project settings no longer list it.
            _connectionNames = BuildConnectionNames(_working.RemoteConnectionName);

            InitializeComponent();
            DataContext = _working;
            // Unsubscribed in OnClosed, so the window's handler does not stay attached to the
            // model after it closes.
            _working.PropertyChanged += _working_PropertyChanged;
            RefreshUi();
        }

        protected override void OnClosed(EventArgs e)
        {
            _working.PropertyChanged -= _working_PropertyChanged;
            base.OnClosed(e);
        }

        /// <summary>
        /// Builds the connection choices from "Default", every non-blank project connection name
        /// (trimmed) and the preserved name, then removes duplicates and sorts, both ignoring case.
        /// Example: connections "Plant" and "plant" with preserve "Site" give Default, Plant, Site.
        /// "Default" is not pinned first, so "Alpha" would sort ahead of it.
        /// </summary>
        private static IReadOnlyList<string> BuildConnectionNames(string preserve)
        {
            List<string> names = new List<string>();
            names.Add("Default");
            List<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> connections = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataExchangeConnections;
            if (connections != null)
            {
                foreach (string name in connections.Select(delegate(ConfigSuite.ProjectSettings.Classes.DataExchangeConnection item) { return item == null ? null : item.Name; }).Where(delegate(string item) { return !string.IsNullOrWhiteSpace(item); }))
                {
                    names.Add(name.Trim());
                }
            }
            if (!string.IsNullOrWhiteSpace(preserve))
            {
                names.Add(preserve.Trim());
            }
            return names.Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(delegate(string item) { return item; }, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private void Mode_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            if (button == null)
            {
                return;
            }
            object tag = button.Tag;
            // Ignores radio buttons whose Tag is not a TagDataExchangeMode, so the mode is never
            // set from another value.
            if (!(tag is TagDataExchangeMode))
            {
                return;
            }
            TagDataExchangeMode mode = (TagDataExchangeMode)tag;
            _working.Mode = mode;
            RefreshUi();
        }

        private void Suggestion_Click(object sender, RoutedEventArgs e)
        {
            string message;
            // The out message is not shown here, and the UI is only refreshed when a suggestion
            // was applied.
            if (_working.ApplySuggestion(out message))
            {
                RefreshUi();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            TagDataExchangeSettingsValidationResult result = _working.Validate();
            if (!result.IsValid)
            {
                CustomMessageBox.Show(this, result.ErrorMessage, "Data Exchange", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string message;
            // Validation passed, but applying to the tag can still fail, and its message is shown
            // while the dialog stays open.
            if (!_working.ApplyToTag(_source.Tag, out message))
            {
                CustomMessageBox.Show(this, message, "Data Exchange", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Reloads the source from the tag just written, so the caller sees the values the tag
            // actually stored.
            _source.RefreshFromTag();
            DialogResult = true;
            Close();
        }

        private void _working_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshUi();
        }

        /// <summary>
        /// Returns early until the window is initialized, so the named controls exist before they
        /// are touched. The three mode radio buttons are set from the model, so a mode changed by a
        /// suggestion also shows in the buttons. Each suggestion button appears only when
        /// validation points at its namespace target.
        /// </summary>
        private void RefreshUi()
        {
            if (!IsInitialized)
            {
                return;
            }
            TagDataExchangeSettingsValidationResult suggestion = _working.Validate();
            bool fallback = _working.UsesRemoteFallbackValue;

            ModeNone.IsChecked = _working.Mode == TagDataExchangeMode.None;
            ModePublishLocal.IsChecked = _working.Mode == TagDataExchangeMode.PublishLocal;
            ModeRemoteProxy.IsChecked = _working.Mode == TagDataExchangeMode.RemoteProxy;
            ConflictPanel.Visibility = _working.HasLegacyConflict ? Visibility.Visible : Visibility.Collapsed;
            PublishPanel.Visibility = _working.Mode == TagDataExchangeMode.PublishLocal ? Visibility.Visible : Visibility.Collapsed;
            RemotePanel.Visibility = _working.Mode == TagDataExchangeMode.RemoteProxy ? Visibility.Visible : Visibility.Collapsed;
            DeadbandLabel.Visibility = _working.IsFloatTag ? Visibility.Visible : Visibility.Collapsed;
            DeadbandBox.Visibility = _working.IsFloatTag ? Visibility.Visible : Visibility.Collapsed;
            FallbackLabel.Visibility = fallback ? Visibility.Visible : Visibility.Collapsed;
            FallbackBox.Visibility = fallback ? Visibility.Visible : Visibility.Collapsed;
            SuggestionText.Text = suggestion.HasSuggestion ? "Suggested path: " + suggestion.SuggestedPath : "";
            PublishSuggestionButton.Visibility = suggestion.SuggestedTarget == TagDataExchangeNamespaceTarget.Publish ? Visibility.Visible : Visibility.Collapsed;
            RemoteSuggestionButton.Visibility = suggestion.SuggestedTarget == TagDataExchangeNamespaceTarget.Remote ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
