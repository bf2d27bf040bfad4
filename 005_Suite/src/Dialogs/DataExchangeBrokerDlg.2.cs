/*
 * Turns the broker dialog's inputs into project settings and validates its connection rows.
 * ReadNumericSettings parses and clamps six numeric text boxes, writes the clamped values back,
 * and returns the same six integers that ApplyBrokerSettings and SaveBrokerSettings take.
 * ApplyBrokerSettings stores them in ProjectSettingsHandler and raises SavedBrokerSettingsChanged
 * only on a real difference. SaveBrokerSettings also stores ACL rules and ISA-95 fields and always
 * raises the flag. Text boxes are rewritten through SetTextBoxTextSafely, which holds the shared
 * isLoading flag while it assigns. TryCollectConnections checks each grid row, normalizes it in
 * place and copies it into a new DataExchangeConnection list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using ServiceCommonTypes.DataExchange;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private void SaveBrokerSettings(int pollIntervalMs, int writePollIntervalMs, int maxAdaptivePollIntervalMs,
                                        int maxWriteBatchSize, int maxPendingWritesPerSession, int defaultRemoteTimeoutMs)
        {
            ApplyBrokerSettings(pollIntervalMs, writePollIntervalMs, maxAdaptivePollIntervalMs,
                                maxWriteBatchSize, maxPendingWritesPerSession, defaultRemoteTimeoutMs);

            // Runs after ApplyBrokerSettings. The ACL rules and ISA-95 fields are never compared
            // with stored values, which is why the flag below is set unconditionally.
            ProjectSettingsHandler.DataExchangeWriteAclRules = GetWriteAclRules();

            // A null Text is stored as an empty string, so every ISA-95 level is saved as a
            // non-null value.
            ProjectSettingsHandler.SaveDataExchangeIsa95TemplateSettings(
                txtIsaEnterprise.Text ?? "",
                txtIsaSite.Text ?? "",
                txtIsaArea.Text ?? "",
                txtIsaLine.Text ?? "",
                txtIsaCell.Text ?? "",
                txtIsaAsset.Text ?? "");
            SavedBrokerSettingsChanged = true;
        }

        private void ApplyBrokerSettings(int pollIntervalMs, int writePollIntervalMs, int maxAdaptivePollIntervalMs,
                                         int maxWriteBatchSize, int maxPendingWritesPerSession, int defaultRemoteTimeoutMs)
        {
            // Only a definite check counts as enabled; an unchecked or indeterminate (null) box
            // disables the broker.
            bool brokerEnabled = ckBrokerEnabled.IsChecked == true;
            // Besides returning the name, this writes the trimmed or defaulted name back into its
            // text box.
            string applicationName = ResolveApplicationName(brokerEnabled);
            // Computed before the assignments below, since afterwards every comparison would be
            // equal. The stored name is treated as "" when null and compared ordinally, so a
            // change of case alone counts as a change.
            bool changed = ProjectSettingsHandler.DataExchangeBrokerEnabled != brokerEnabled ||
                           !string.Equals(ProjectSettingsHandler.DataExchangeApplicationName ?? "",
                               applicationName, StringComparison.Ordinal) ||
                           ProjectSettingsHandler.DataExchangePollIntervalMs != pollIntervalMs ||
                           ProjectSettingsHandler.DataExchangeWritePollIntervalMs != writePollIntervalMs ||
                           ProjectSettingsHandler.DataExchangeAdaptivePollingEnabled != (ckAdaptivePolling.IsChecked == true) ||
                           ProjectSettingsHandler.DataExchangeMaxAdaptivePollIntervalMs != maxAdaptivePollIntervalMs ||
                           ProjectSettingsHandler.DataExchangeMaxWriteBatchSize != maxWriteBatchSize ||
                           ProjectSettingsHandler.DataExchangeMaxPendingWritesPerSession != maxPendingWritesPerSession ||
                           ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs != defaultRemoteTimeoutMs;

            ProjectSettingsHandler.DataExchangeBrokerEnabled = brokerEnabled;
            ProjectSettingsHandler.DataExchangeApplicationName = applicationName;
            ProjectSettingsHandler.DataExchangePollIntervalMs = pollIntervalMs;
            ProjectSettingsHandler.DataExchangeWritePollIntervalMs = writePollIntervalMs;
            ProjectSettingsHandler.DataExchangeAdaptivePollingEnabled = ckAdaptivePolling.IsChecked == true;
            ProjectSettingsHandler.DataExchangeMaxAdaptivePollIntervalMs = maxAdaptivePollIntervalMs;
            ProjectSettingsHandler.DataExchangeMaxWriteBatchSize = maxWriteBatchSize;
            ProjectSettingsHandler.DataExchangeMaxPendingWritesPerSession = maxPendingWritesPerSession;
            ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs = defaultRemoteTimeoutMs;
            // The flag is only ever raised here, never cleared, so an earlier change survives a
            // later unchanged apply.
            if (changed) SavedBrokerSettingsChanged = true;
        }

        private void ReadNumericSettings(out int pollIntervalMs, out int writePollIntervalMs, out int maxAdaptivePollIntervalMs,
                                         out int maxWriteBatchSize, out int maxPendingWritesPerSession, out int defaultRemoteTimeoutMs)
        {
            // The poll interval is read first because the adaptive cap's minimum depends on it.
            pollIntervalMs = ParseIntFromTextBox(txtPollIntervalMs, 100);
            writePollIntervalMs = ParseIntFromTextBox(txtWritePollIntervalMs, 100);
            // The cap can never sit below the poll interval. With a poll of 250 and a cap entered
            // as 150, the cap becomes 250 and the box is rewritten to "250".
            maxAdaptivePollIntervalMs = ParseIntFromTextBox(txtMaxAdaptivePollIntervalMs, Math.Max(100, pollIntervalMs));
            maxWriteBatchSize = ParseIntFromTextBox(txtMaxWriteBatchSize, 1);
            maxPendingWritesPerSession = ParseIntFromTextBox(txtMaxPendingWritesPerSession, 1);
            defaultRemoteTimeoutMs = ParseIntFromTextBox(txtDefaultRemoteTimeoutMs, 1);
        }

        /// <summary>
        /// Returns the parsed value raised to the minimum and writes it back to the box. Examples:
        /// "abc" with minimum 100 gives 100, "-5" with minimum 1 gives 1, and " 42" gives 42 and
        /// the box then shows "42".
        /// </summary>
        private int ParseIntFromTextBox(TextBox textBox, int minimum)
        {
            // A minimum of zero or less is lifted to 1, so the result is always positive.
            minimum = Math.Max(1, minimum);
            int value;
            // With a null box the minimum is returned, and SetTextBoxTextSafely then returns
            // without doing anything.
            if (textBox == null || !int.TryParse(textBox.Text, System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out value))
                value = minimum;

            value = Math.Max(minimum, value);
            SetTextBoxTextSafely(textBox, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return value;
        }

        /// <summary>
        /// The name is trimmed. An empty name is kept empty while the broker is disabled and
        /// replaced with the default only when it is enabled.
        /// </summary>
        private string ResolveApplicationName(bool brokerEnabled)
        {
            string value = (txtApplicationName?.Text ?? "").Trim();
            if (brokerEnabled && string.IsNullOrWhiteSpace(value))
            {
                value = GetDefaultApplicationName();
            }

            SetTextBoxTextSafely(txtApplicationName, value);
            return value;
        }

        private void SetTextBoxTextSafely(TextBox textBox, string value)
        {
            // Skipping an unchanged value leaves the box and isLoading untouched. A null box is
            // ignored.
            if (textBox == null || string.Equals(textBox.Text, value, StringComparison.Ordinal)) return;
            // isLoading is true only while this assignment runs, and the finally block resets it
            // even if the setter throws.
            isLoading = true;
            try
            {
                textBox.Text = value;
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Reads the timeout box without clamping or writing back. Text that is not a positive
        /// integer falls back to the stored setting.
        /// </summary>
        private int GetRemoteTimeoutMs()
        {
            int parsed;
            return int.TryParse(txtDefaultRemoteTimeoutMs.Text,
                System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture,
                out parsed) && parsed > 0
                    ? parsed
                    : ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs;
        }

        private int GetAdaptiveMaxPollIntervalMs()
        {
            int parsedCap;
            if (!int.TryParse(txtMaxAdaptivePollIntervalMs.Text,
                System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture,
                out parsedCap) || parsedCap <= 0)
                parsedCap = ProjectSettingsHandler.DataExchangeMaxAdaptivePollIntervalMs;

            // With a cap of 2000 and a timeout of 5000, the result is Max(5000, 6000) = 6000. An
            // invalid or non-positive cap is replaced by the stored cap before it is tripled.
            return Math.Max(GetRemoteTimeoutMs(), 3 * parsedCap);
        }

        /// <summary>
        /// On the first invalid row this shows an error and returns false, leaving result null.
        /// Rows handled before that one keep the in-place changes made below.
        /// </summary>
        private bool TryCollectConnections(out List<DataExchangeConnection> result)
        {
            result = null;
            if (!CommitConnectionsEdit())
            {
                CustomMessageBox.Show(this, "Finish editing the connection row before saving.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Names are trimmed and compared ignoring case, so "Plant" and "plant " count as
            // duplicates.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var updated = new List<DataExchangeConnection>();

            foreach (var line in Connections)
            {
                string name = (line.Name ?? "").Trim();
                if (string.IsNullOrWhiteSpace(name))
                {
                    CustomMessageBox.Show(this, "Connection name cannot be empty.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                if (!names.Add(name))
                {
                    CustomMessageBox.Show(this, "Connection name '" + name + "' is duplicated.", "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // A gRPC protocol forces TLS on. Other protocols keep whatever UseTls the row
                // already had.
                string protocol = NormalizeProtocol(line.Protocol);
                bool useTls = IsGrpcProtocol(protocol);
                line.UseTls = useTls || line.UseTls;
                line.Protocol = protocol;
                // The row is normalized, defaulted and migrated in place before being copied, so
                // the copy reads the updated fields.
                ApplyConnectionDefaults(line);
                DataExchangeCredentialProtector.MigrateLegacyPassword(line);
                // The copy carries only the protected password, never the plain one, and every
                // connection is marked non-default. A QoS of zero or less becomes 1 and a
                // keep-alive of zero or less becomes 30.
                updated.Add(new DataExchangeConnection
                {
                    Name = name,
                    Host = (line.Host ?? "").Trim(),
                    Port = line.Port,
                    Enabled = line.Enabled,
                    UseTls = useTls || line.UseTls,
                    IsDefault = false,
                    Protocol = protocol,
                    ClientId = line.ClientId,
                    GroupId = line.GroupId,
                    NodeId = line.NodeId,
                    DeviceId = line.DeviceId,
                    UserName = line.UserName,
                    Password = "",
                    ProtectedPassword = line.ProtectedPassword,
                    ProtectedPasswordVersion = line.ProtectedPasswordVersion,
                    QoS = line.QoS > 0 ? line.QoS : 1,
                    DataQoS = line.DataQoS,
                    CommandQoS = line.CommandQoS,
                    AckQoS = line.AckQoS,
                    KeepAliveSeconds = line.KeepAliveSeconds > 0 ? line.KeepAliveSeconds : 30,
                    CleanStart = line.CleanStart,
                    PublishEnabled = line.PublishEnabled,
                    MqttTlsServerValidationMode = DataExchangeMqttTlsServerValidationModes.Normalize(line.MqttTlsServerValidationMode),
                    MqttTlsCustomCaPath = line.MqttTlsCustomCaPath ?? "",
                    MqttAuthenticationMode = NormalizeMqttAuthenticationMode(line),
                    MqttClientCertificateMode = ResolveClientCertificateMode(line),
                    MqttClientCertificatePath = line.MqttClientCertificatePath ?? "",
                    MqttClientCertificateProtectedPassword = line.MqttClientCertificateProtectedPassword,
                    MqttClientCertificateProtectedPasswordVersion = line.MqttClientCertificateProtectedPasswordVersion
                });
                // Once copied, the grid row shows the legacy protocol name while the returned
                // object keeps the normalized one.
                line.Protocol = GetLegacyProtocolName(protocol);
            }

            // An empty grid still yields one connection, named "Default" and pointing at
            // localhost, so the result is never empty on success.
            if (updated.Count == 0)
            {
                var fallback = CreateDefaultConnection("Default", "localhost");
                fallback.Protocol = NormalizeProtocol(fallback.Protocol);
                updated.Add(fallback);
            }

            result = updated;
            return true;
        }
    }
}
