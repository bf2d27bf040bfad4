/*
 * Keeps the Data Exchange broker dialog's security button, publish-target warnings and
 * per-connection status rows in step with the edited settings and the runtime activity records.
 * The publish-target check runs twice: once with the broker checkbox and Connections, and once
 * with the persisted broker setting and Connections2. Each check drives its own warning text
 * block. Status refresh groups activity rows whose target starts with "LocalBroker/" by the name
 * after the slash and condenses each group into one ConnectionStatus. It then chooses, per
 * connection, between that runtime status and the cached test results in ConnectionStatuses, in a
 * fixed priority order. Before anything is written to a row, SetConnectionState appends an
 * unsaved-changes note to dirty rows.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using Kernel;
using Kernel.Tag;
using Microsoft.Win32;
using Suite;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        private void UpdateConnectionSecurityButton()
        {
            // While the button field is still null the method returns without effect, so callers
            // need not check whether the control exists.
            if (btnConnectionSecurity == null)
            {
                return;
            }

            DataExchangeConnection selectedConnection = dgConnections?.SelectedItem as DataExchangeConnection;
            bool isMqttSparkplug = IsMqttProtocol(selectedConnection?.Protocol);
            // The button is enabled only when a row is selected and its protocol is MQTT. The
            // tooltip depends on the protocol test alone, so with no selection it follows
            // IsMqttProtocol(null).
            btnConnectionSecurity.IsEnabled = selectedConnection != null && isMqttSparkplug;
            btnConnectionSecurity.ToolTip = isMqttSparkplug
                ? GetLocalizedText("DataExchangeBroker_MqttSecurityButtonTooltip", "Configure MQTT/Sparkplug TLS, Custom CA and client certificate settings for the selected connection.")
                : GetLocalizedText("DataExchangeBroker_MqttSecurityGrpcDisabledTooltip", "gRPC SmartView certificates are global SmartView certificates and are not configured per Data Exchange connection.");
        }

        /// <summary>
        /// When callers already hold the tag list they can pass it in; otherwise all project tags
        /// are read here.
        /// </summary>
        private void UpdatePublishTargetWarning(IReadOnlyList<ITag> namespaceTags = null)
        {
            namespaceTags = namespaceTags ?? GetAllProjectTagsSafe().ToList();
            bool hasPublishModeTags = HasAnyTag(namespaceTags);
            bool localBrokerEnabled = ckBrokerEnabled?.IsChecked == true;
            bool persistedLocalBrokerEnabled = ProjectSettingsHandler.DataExchangeBrokerEnabled;
            bool configHasPublishTarget = HasLocalBrokerOrPublishTarget(localBrokerEnabled, Connections);
            bool namespaceHasPublishTarget = HasLocalBrokerOrPublishTarget(persistedLocalBrokerEnabled, Connections2);
            // Each warning shows only when some tag is in Publish mode and its own side has
            // neither the broker nor a publish target. For example, with publish tags present, the
            // checkbox on, the persisted setting off and no enabled Publish Target in
            // Connections2, the config warning is hidden and the namespace warning is shown.
            bool showConfigPublishWarning = hasPublishModeTags && !configHasPublishTarget;
            bool showNamespacePublishWarning = hasPublishModeTags && !namespaceHasPublishTarget;

            // The text is reassigned on every call, and a null text block is simply skipped.
            if (txtConfigPublishTargetWarning != null)
            {
                txtConfigPublishTargetWarning.Text = GetLocalizedText("DataExchangeBroker_ConfigPublishTargetWarning",
                    "Publish tags are configured, but the local gRPC broker is disabled and no enabled connection is marked as Publish Target. Enable the local broker or select at least one Publish Target connection to publish local tags.");
                txtConfigPublishTargetWarning.Visibility = showConfigPublishWarning
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }

            if (txtNamespacePublishTargetWarning != null)
            {
                txtNamespacePublishTargetWarning.Text = GetLocalizedText("DataExchangeBroker_NamespacePublishTargetWarning",
                    "The local gRPC broker is disabled and no enabled Publish Target connection is configured. Tags in Publish mode will not be published until at least one destination is available.");
                txtNamespacePublishTargetWarning.Visibility = showNamespacePublishWarning
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }

            // The flag is updated before RefreshSummary runs.
            IsNamespaceWarningVisible = showNamespacePublishWarning;
            RefreshSummary();
        }

        /// <summary>
        /// Returns true only when at least one tag's DataExchangeDirection converts to "Publish",
        /// compared case-insensitively. A null list gives false.
        /// </summary>
        private static bool HasAnyTag(IEnumerable<ITag> tags)
        {
            return tags != null
                   && tags.Any(tag => EnumStringConverter.GetEnumString(tag?.DataExchangeDirection)
                       .Equals("Publish", StringComparison.OrdinalIgnoreCase));
        }

        private static bool HasLocalBrokerOrPublishTarget(bool localBrokerEnabled,
            IEnumerable<DataExchangeConnection> targets)
        {
            return localBrokerEnabled || HasPublishTargetConnection(targets);
        }

        /// <summary>
        /// A connection counts only if it is enabled and flagged PublishTarget. Null entries and a
        /// null list count as none.
        /// </summary>
        private static bool HasPublishTargetConnection(IEnumerable<DataExchangeConnection> targets)
        {
            return targets != null
                   && targets.Any(target => target?.Enabled == true && target.PublishTarget);
        }

        private void RemoveConnectionStatus(DataExchangeConnection connection)
        {
            // ConnectionStatuses is keyed by connection name, so a blank name has no entry to
            // remove and is skipped.
            string connectionName = GetConnectionName(connection);
            if (!string.IsNullOrWhiteSpace(connectionName))
                ConnectionStatuses.Remove(connectionName);
        }

        private void RefreshConnectionStatuses()
        {
            Dictionary<string, ConnectionStatus> runtimeStates = BuildStatusLookup();

            // Null rows are skipped, and each remaining row receives exactly one state from the
            // first branch that matches.
            foreach (DataExchangeConnection connection in Connections.Where(connection => connection != null))
            {
                string connectionName = GetConnectionName(connection);

                // Priority: a dirty row's cached test result, then a runtime status marked passed
                // (Warning, Connected or Error), then any cached test result, then any other
                // runtime status (Disabled or NotTested), then Disabled for unchecked rows, else
                // NotTested. For example, a clean row with a runtime Error and a cached successful
                // test shows the runtime Error.
                if (connection.IsDirty && ConnectionStatuses.TryGetValue(connectionName, out DataExchangeConnectionTestState dirtyTestState))
                {
                    SetConnectionState(connection, dirtyTestState.GetStatus(), dirtyTestState.Label, dirtyTestState.Message);
                }
                else if (runtimeStates.TryGetValue(connectionName, out ConnectionStatus activeState) && activeState.GetPassed())
                {
                    SetConnectionState(connection, activeState.GetStatus(), activeState.Label, activeState.Message);
                }
                else if (ConnectionStatuses.TryGetValue(connectionName, out DataExchangeConnectionTestState testState))
                {
                    SetConnectionState(connection, testState.GetStatus(), testState.Label, testState.Message);
                }
                else if (runtimeStates.TryGetValue(connectionName, out ConnectionStatus state))
                {
                    SetConnectionState(connection, state.GetStatus(), state.Label, state.Message);
                }
                else if (!connection.Enabled)
                {
                    SetConnectionState(connection,
                        "Disabled",
                        GetLocalizedText("DataExchangeBroker_ConnectionStateDisabled", "Disabled"),
                        GetLocalizedText("DataExchangeBroker_ConnectionStateDisabledMessage", "This connection is disabled. Runtime and mappings ignore it until Enabled is checked."));
                }
                else
                {
                    SetConnectionState(connection,
                        "NotTested",
                        GetLocalizedText("DataExchangeBroker_ConnectionStateNotTested", "Not Tested"),
                        GetLocalizedText("DataExchangeBroker_ConnectionStateNotTestedMessage", "Connection was not tested in this session. Use Check Settings for static rules and Test Connection for a live probe."));
                }
            }
        }

        private Dictionary<string, ConnectionStatus> BuildStatusLookup()
        {
            // Keys ignore case, so activity names and connection names match regardless of casing.
            Dictionary<string, ConnectionStatus> result = new Dictionary<string, ConnectionStatus>(StringComparer.OrdinalIgnoreCase);
            IEnumerable<IGrouping<string, ConnectionStatusRow>> groups = ActivityRecords
                .Where(IsLocalBrokerRoute)
                .GroupBy(row => GetTargetName(row.Target), StringComparer.OrdinalIgnoreCase);

            foreach (IGrouping<string, ConnectionStatusRow> group in groups)
            {
                // Rows whose target has nothing after the slash, such as "LocalBroker/" or
                // "LocalBroker/  ", group under an empty key and are dropped here.
                if (string.IsNullOrWhiteSpace(group.Key))
                    continue;

                result[group.Key] = CreateGroupStatus(group.Key, group.Where(row => row != null).ToList());
            }

            return result;
        }

        /// <summary>
        /// Precedence within one group is Warning over Connected over Error over Disabled over
        /// NotTested. For example, a group with one Connected row and one Error row reports
        /// Connected.
        /// </summary>
        private ConnectionStatus CreateGroupStatus(string namespaceName, IReadOnlyList<ConnectionStatusRow> rows)
        {
            // Roles come only from rows with RoleCounted set, are de-duplicated ignoring case and
            // are joined with commas. Rows with "Publisher" and "publisher" yield " Roles:
            // Publisher." when the first has that casing.
            string roles = string.Join(", ", rows.Where(row => row.RoleCounted)
                .Select(row => row.Roles)
                .Distinct(StringComparer.OrdinalIgnoreCase));
            string roleSuffix = string.IsNullOrWhiteSpace(roles) ? "" : " Roles: " + roles + ".";
            string localBrokerWarning = rows.Select(row => row.LocalBrokerWarning).FirstOrDefault(message => !string.IsNullOrWhiteSpace(message));
            string actionableWarning = rows.Select(row => row.DestinationWarning).FirstOrDefault(message => !string.IsNullOrWhiteSpace(message));
            bool connected = rows.Any(row => row.Status.Equals("Connected", StringComparison.OrdinalIgnoreCase));
            bool warning = rows.Any(row => row.Status.Equals("Warning", StringComparison.OrdinalIgnoreCase));
            bool error = rows.Any(row => row.Status.Equals("Error", StringComparison.OrdinalIgnoreCase));
            bool hasDisabledNamespace = rows.Any(row => row.Status.Equals("Disabled", StringComparison.OrdinalIgnoreCase));

            if (connected || warning)
            {
                if (warning)
                {
                    ConnectionStatus warningState = new ConnectionStatus();
                    warningState.SetStatus("Warning");
                    warningState.Label = GetLocalizedText("DataExchangeBroker_ConnectionStateWarning", "Warning");
                    // Without any warning text the message ends with the role suffix. Otherwise
                    // the destination warning is passed to FirstNonNull ahead of the local broker
                    // warning, and no role suffix is added.
                    warningState.Message = string.IsNullOrWhiteSpace(actionableWarning) && string.IsNullOrWhiteSpace(localBrokerWarning)
                        ? "Runtime connected to the last saved '" + namespaceName + "' connection with warnings." + roleSuffix
                        : "Runtime connected to the last saved '" + namespaceName + "' connection with warnings. " + FirstNonNull(new[] { actionableWarning, localBrokerWarning });
                    // Passed is set to true for Warning, Connected and Error, which lets these
                    // runtime results outrank a clean row's cached test in
                    // RefreshConnectionStatuses.
                    warningState.SetPassed(true);
                    return warningState;
                }

                ConnectionStatus state = new ConnectionStatus();
                state.SetStatus("Connected");
                state.Label = GetLocalizedText("DataExchangeBroker_ConnectionStateConnected", "Connected");
                state.Message = "Runtime is connected using the last saved '" + namespaceName + "' connection." + roleSuffix;
                state.SetPassed(true);
                return state;
            }

            if (error)
            {
                ConnectionStatus state = new ConnectionStatus();
                state.SetStatus("Error");
                state.Label = GetLocalizedText("DataExchangeBroker_ConnectionStateError", "Error");
                // Only the local broker warning is appended to error messages; destination
                // warnings are not used here.
                state.Message = string.IsNullOrWhiteSpace(localBrokerWarning)
                    ? "Runtime could not connect using the last saved '" + namespaceName + "' connection."
                    : "Runtime could not connect using the last saved '" + namespaceName + "' connection. " + localBrokerWarning;
                state.SetPassed(true);
                return state;
            }

            if (hasDisabledNamespace)
            {
                ConnectionStatus state = new ConnectionStatus();
                state.SetStatus("Disabled");
                state.Label = GetLocalizedText("DataExchangeBroker_ConnectionStateDisabled", "Disabled");
                state.Message = "Runtime reports the last saved '" + namespaceName + "' connection as disabled.";
                // Disabled and the fallback leave passed false, so a cached test result for the
                // same connection takes precedence over them.
                state.SetPassed(false);
                return state;
            }

            ConnectionStatus fallback = new ConnectionStatus();
            fallback.SetStatus("NotTested");
            fallback.Label = GetLocalizedText("DataExchangeBroker_ConnectionStateNotTested", "Not Tested");
            fallback.Message = "No live runtime status is available yet for the last saved '" + namespaceName + "' connection.";
            fallback.SetPassed(false);
            return fallback;
        }

        private void SetConnectionState(DataExchangeConnection connection, string status, string label, string message)
        {
            if (connection == null)
                return;

            // Dirty rows always carry the note; an empty message becomes the note alone, and any
            // other message gets it appended after a space.
            if (connection.IsDirty)
            {
                string note = GetLocalizedText("DataExchangeBroker_ConnectionStateDirtyNote", "This row has unsaved changes. Namespace and Status still use the last saved connection list until you click Save.");
                message = string.IsNullOrWhiteSpace(message) ? note : message + " " + note;
            }

            connection.SetConnectionState(status, label, message);
        }

        private static bool IsLocalBrokerRoute(ConnectionStatusRow row)
        {
            if (row == null)
                return false;

            // The prefix match ignores case, so "localbroker/Plant1" is also treated as a local
            // broker route.
            return !string.IsNullOrWhiteSpace(row.Target)
                   && row.Target.StartsWith("LocalBroker/", StringComparison.OrdinalIgnoreCase);
        }

        private static string GetTargetName(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return "";

            // The text after the first slash, trimmed, is the name: "LocalBroker/Plant1 " gives
            // "Plant1" and "LocalBroker/A/B" gives "A/B". A missing slash or a slash as the last
            // character gives "".
            int slash = source.IndexOf('/');
            if (slash < 0 || slash >= source.Length - 1)
                return "";

            return source.Substring(slash + 1).Trim();
        }
    }
}
