/*
 * Maps the protocol and MQTT settings of data exchange connections onto canonical values and fills
 * in missing MQTT defaults. It also builds the list of gRPC broker endpoints to poll and turns
 * each broker's status into rows for display. Protocol text always goes through NormalizeProtocol,
 * so the IsGrpcProtocol and IsMqttProtocol checks agree with the values that
 * ApplyConnectionDefaults and BuildBrokerEntries act on. Endpoints come from BuildBrokerEntries,
 * starting with the local broker, and BuildStatusRows queries each one in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window, IDisposable
    {
        /// <summary>
        /// Maps known spellings to one of two canonical names, and anything else, blank included,
        /// to "GrpcSmartView". For example, " MQTT Sparkplug 3.0 " becomes "MqttSparkplug", and an
        /// unknown value such as "Modbus" becomes "GrpcSmartView".
        /// </summary>
        private static string NormalizeProtocol(string protocol)
        {
            string normalized = (protocol ?? string.Empty).Trim();
            if (string.IsNullOrWhiteSpace(normalized))
                return "GrpcSmartView";
            if (string.Equals(normalized, "gRPCSmartView", StringComparison.OrdinalIgnoreCase) || string.Equals(normalized, "gRPC SmartView", StringComparison.OrdinalIgnoreCase))
                return "GrpcSmartView";
            if (string.Equals(normalized, "MQTTSparkplug 3.0", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, "MQTT Sparkplug 3.0", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, "MQTTSparkplug3.0", StringComparison.OrdinalIgnoreCase)
                || string.Equals(normalized, "MqttSparkplug", StringComparison.OrdinalIgnoreCase))
                return "MqttSparkplug";
            return "GrpcSmartView";
        }

        /// <summary>
        /// Gives the display spelling back, so every input that is not MQTT, including null, comes
        /// out as "gRPCSmartView".
        /// </summary>
        private static string GetLegacyProtocolName(string protocol)
        {
            if (IsMqttProtocol(protocol))
                return "MQTTSparkplug 3.0";
            return "gRPCSmartView";
        }

        private static bool IsGrpcProtocol(string protocol)
        {
            return string.Equals(NormalizeProtocol(protocol), "GrpcSmartView", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsMqttProtocol(string protocol)
        {
            return string.Equals(NormalizeProtocol(protocol), "MqttSparkplug", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A client certificate counts as present when a certificate path is set or the stored mode
        /// normalizes to "Pfx". It then overrides the mode the library derives: the result is
        /// "UsernamePasswordAndClientCertificate" if that mode uses a user name and password, and
        /// "ClientCertificate" otherwise.
        /// </summary>
        private static string NormalizeMqttAuthenticationMode(DataExchangeConnection? connection)
        {
            if (connection == null)
                return "None";

            bool hasMqttCredentials = !string.IsNullOrWhiteSpace(connection.UserName) || connection.HasAnyPassword;
            bool hasMqttCertificate = !string.IsNullOrWhiteSpace(connection.MqttClientCertificatePath)
                || string.Equals(DataExchangeMqttClientCertificateModes.Normalize(connection.MqttClientCertificateMode), "Pfx", StringComparison.OrdinalIgnoreCase);
            string normalized = DataExchangeMqttAuthenticationModes.Normalize(connection.MqttAuthenticationMode, hasMqttCredentials);

            if (!hasMqttCertificate)
                return normalized;
            if (DataExchangeMqttAuthenticationModes.UsesUserNamePassword(normalized))
                return "UsernamePasswordAndClientCertificate";
            return "ClientCertificate";
        }

        /// <summary>
        /// A certificate path always forces "Pfx", whatever mode is stored.
        /// </summary>
        private static string ResolveClientCertificateMode(DataExchangeConnection? connection)
        {
            if (connection == null)
                return "None";
            if (!string.IsNullOrWhiteSpace(connection.MqttClientCertificatePath))
                return "Pfx";

            return DataExchangeMqttClientCertificateModes.Normalize(connection.MqttClientCertificateMode);
        }

        /// <summary>
        /// Does nothing for null or non-MQTT connections. Each QoS value outside 0..2 is reset, so
        /// a DataQoS of 5 becomes 0.
        /// </summary>
        private static void ApplyConnectionDefaults(DataExchangeConnection connection)
        {
            if (connection == null)
                return;
            if (!IsMqttProtocol(connection.Protocol))
                return;

            if (string.IsNullOrWhiteSpace(connection.GroupId))
                connection.GroupId = "SmartView";
            if (connection.QoS < 0 || connection.QoS > 2)
                connection.QoS = 1;
            if (connection.DataQoS < 0 || connection.DataQoS > 2)
                connection.DataQoS = 0;
            // QoS was already brought into 0..2 above, so this check always picks QoS as the
            // fallback, and the literal 1 is not reached.
            if (connection.CommandQoS < 0 || connection.CommandQoS > 2)
                connection.CommandQoS = connection.QoS >= 0 && connection.QoS <= 2 ? connection.QoS : 1;
            if (connection.AckQoS < 0 || connection.AckQoS > 2)
                connection.AckQoS = connection.QoS >= 0 && connection.QoS <= 2 ? connection.QoS : 1;
            if (connection.KeepAliveSeconds <= 0)
                connection.KeepAliveSeconds = 30;

            connection.MqttTlsServerValidationMode = DataExchangeMqttTlsServerValidationModes.Normalize(connection.MqttTlsServerValidationMode);
            // Must run before the certificate mode is rewritten on the next line, because it reads
            // the stored certificate mode. Both methods treat a set path as Pfx, so their results
            // agree.
            connection.MqttAuthenticationMode = NormalizeMqttAuthenticationMode(connection);
            connection.MqttClientCertificateMode = ResolveClientCertificateMode(connection);
        }

        private static string BuildDefaultNodeId()
        {
            string baseName = ProjectSettingsHandler.DataExchangeApplicationName;
            // Runs at most once: after one pass the name is the non-blank fallback.
            while (string.IsNullOrWhiteSpace(baseName))
                baseName = "SmartView";

            string sanitized = Kernel.DataExchange.Isa95NamespaceHelper.SanitizeSegment($"{baseName}_{Environment.MachineName}");
            return sanitized ?? "SmartViewNode";
        }

        /// <summary>
        /// Picks the lowest free number, matching names without regard to case and skipping null
        /// entries. If only "Remote_2" exists, the result is "Remote_1".
        /// </summary>
        private string GenerateRemoteName()
        {
            int next = 1;
            while (Connections.Any(r => r != null && string.Equals(r.Name, $"Remote_{next}", StringComparison.OrdinalIgnoreCase)))
                next++;
            return $"Remote_{next}";
        }

        /// <summary>
        /// The local broker is always added first, using the project port or the default gRPC
        /// server port. Only enabled gRPC remotes follow, and a blank name, host or a port of zero
        /// or less falls back to "Default", "localhost" or that same port.
        /// </summary>
        private List<BrokerEntry> BuildBrokerEntries(bool includeRemotes)
        {
            List<BrokerEntry> descriptors = new();
            HashSet<string> seen = new(StringComparer.OrdinalIgnoreCase);

            int fallbackPort = ProjectSettingsHandler.Port ?? SmartViewPorts.GrpcServerPort;
            AddBrokerEntry(descriptors, seen, "LocalBroker", "localhost", fallbackPort, true);

            if (!includeRemotes)
                return descriptors;

            foreach (DataExchangeConnection? remote in Connections2.ToList())
            {
                if (remote == null || !remote.Enabled)
                    continue;
                if (!IsGrpcProtocol(remote.Protocol))
                    continue;

                AddBrokerEntry(
                    descriptors,
                    seen,
                    string.IsNullOrWhiteSpace(remote.Name) ? "Default" : remote.Name.Trim(),
                    string.IsNullOrWhiteSpace(remote.Host) ? "localhost" : remote.Host.Trim(),
                    remote.Port > 0 ? remote.Port : fallbackPort,
                    true);
            }

            return descriptors;
        }

        /// <summary>
        /// Entries are deduplicated by host, port and TLS flag, not by name. The set compares
        /// without regard to case, so the first entry wins, and a remote pointing at "LOCALHOST" on
        /// the local port is dropped in favour of LocalBroker.
        /// </summary>
        private static void AddBrokerEntry(
            List<BrokerEntry> descriptors,
            HashSet<string> seen,
            string name,
            string host,
            int port,
            bool useTls)
        {
            string normalizedHost = (host ?? string.Empty).Trim();
            string signature = $"{normalizedHost}|{port}|{useTls}";
            if (!seen.Add(signature))
                return;

            BrokerConnectionInfo info = new()
            {
                Name = name,
                Host = normalizedHost,
                Port = port,
                Enabled = true,
                UseTls = useTls,
                Protocol = "GrpcSmartView"
            };
            // Any trailing slash is trimmed so the endpoint text stays in one form for display.
            string endpoint = DataExchangeStatusClient.BuildAddress(info).TrimEnd('/');

            descriptors.Add(new BrokerEntry
            {
                Name = name,
                Endpoint = endpoint,
                Connection = info
            });
        }

        /// <summary>
        /// Each descriptor yields a single failure row when it is unreachable, and a single
        /// broker-level row when it is reachable but reports no connections. Otherwise it yields
        /// one row per reported connection. Status is fetched one broker at a time, so the call
        /// lasts as long as all the queries together.
        /// </summary>
        private static List<ConnectionStatusRow> BuildStatusRows(IReadOnlyList<BrokerEntry> descriptors)
        {
            List<ConnectionStatusRow> rows = new();

            foreach (BrokerEntry descriptor in descriptors)
            {
                BrokerStatusSnapshot status = DataExchangeStatusClient.GetStatus(descriptor.Connection, out string statusError);
                if (!status.Connected)
                {
                    rows.Add(ConnectionStatusRow.CreateEndpointFailure(descriptor, GetDisconnectedReason(status, statusError)));
                    continue;
                }

                if (status.Connections == null || status.Connections.Count == 0)
                {
                    rows.Add(ConnectionStatusRow.FromBrokerStatus(descriptor, status));
                    continue;
                }

                foreach (DataExchangeConnectionStatusSnapshot connection in status.Connections)
                    rows.Add(ConnectionStatusRow.FromConnectionStatus(descriptor, connection));
            }

            return rows;
        }

        /// <summary>
        /// Checks three sources in order: the client error text, then at most the first three
        /// non-blank diagnostics joined with "; ", then the localized default. If every diagnostic
        /// is blank, the join returns an empty string instead of the default.
        /// </summary>
        private static string GetDisconnectedReason(BrokerStatusSnapshot? status, string? statusError)
        {
            if (!string.IsNullOrWhiteSpace(statusError))
                return statusError;

            if (status?.Diagnostics != null && status.Diagnostics.Count > 0)
                return string.Join("; ", status.Diagnostics.Where(s => !string.IsNullOrWhiteSpace(s)).Take(3));

            return StringTable.DataExchangeBroker_StatusDisconnectedDefaultError;
        }

    }
}
