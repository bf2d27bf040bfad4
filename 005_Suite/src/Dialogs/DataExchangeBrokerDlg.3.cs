/*
 * Rebuilds the connection editor's working lists from the saved project settings and restores
 * which connection is selected in the grid and in the two pickers. BuildConnectionList clones the
 * saved connections and adds a default entry when there are none. FillConnections then gives
 * Connections2 and Connections separate copies, and ActiveConnections is rebuilt from the enabled
 * entries of Connections2. Reloading replaces every object, so selections are remembered by name
 * first and looked up again afterwards. ConnectionLabels records each Connections copy's name as
 * it was at load time, and GetSavedName reads it back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        /// <summary>
        /// Each blank argument is filled from the control's current selection before reloading,
        /// because ReloadConnectionLists clears the collections and the old selected objects will
        /// no longer be in them. Passing e as true also tells the user that unsaved edits were
        /// discarded.
        /// </summary>
        void RestoreConnectionSelection(string a = null, string c = null, string d = null, bool e = false)
        {
            string newName;
            if (string.IsNullOrWhiteSpace(a))
            {
                object selectedConnection = dgConnections?.SelectedItem;
                ConfigSuite.ProjectSettings.Classes.DataExchangeConnection selectedConnection2 = selectedConnection as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
                newName = (selectedConnection2 != null) ? selectedConnection2.Name : null;
                a = newName;
            }
            if (string.IsNullOrWhiteSpace(c))
            {
                ConfigSuite.ProjectSettings.Classes.DataExchangeConnection selectedConnection3 = cbNamespaceConnection?.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
                newName = ((selectedConnection3 != null) ? selectedConnection3.Name : null);
                c = newName;
            }
            if (string.IsNullOrWhiteSpace(d))
            {
                ConfigSuite.ProjectSettings.Classes.DataExchangeConnection selectedConnection4 = cbManualConsumeConnection?.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection;
                newName = ((selectedConnection4 != null) ? selectedConnection4.Name : null);
                d = newName;
            }
            // Selection must be rebuilt first, so that the refresh calls below see the newly
            // selected objects.
            ReloadConnectionLists(a, c, d);
            RefreshPickers();
            UpdateSectionHeaders();
            RefreshStatusDisplay();
            UpdateFriendlyHint();
            if (e)
            {
                CustomMessageBox.Show((Window)this, GetLocalizedText("DataExchangeBroker_CancelConnectionChangesSummary", "Unsaved connection changes were discarded. The grid was restored to the last saved connection list."), "Data Exchange Broker", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Returns the trimmed name recorded for this object when Connections was last filled. It
        /// returns "" for null, for objects not in ConnectionLabels (such as Connections2 copies)
        /// and for blank names, so edits made since the load do not affect the result.
        /// </summary>
        string GetSavedName(ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection)
        {
            string s;
            string? text;

            if (connection is null)
            {
                return "";
            }
            s = (ConnectionLabels.TryGetValue(connection, out text) ? text : null) ?? "";
            if (string.IsNullOrWhiteSpace(s))
            {
                return "";
            }
            return s.Trim();
        }

        /// <summary>
        /// A blank name is never reported as taken. Otherwise the name is compared with the display
        /// name of every Connections2 entry, ignoring case under the current culture. Because blank
        /// names display as "Unnamed", asking about "unnamed" matches a connection whose name is
        /// empty.
        /// </summary>
        bool IsNameTaken(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            return Connections2.Any((ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection) => string.Equals(GetDisplayName(connection), name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Never returns null or an empty string; for example "  Main " gives "Main", and null or "
        /// " gives "Unnamed".
        /// </summary>
        static string GetDisplayName(ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection)
        {
            string s;
            if (connection == null)
            {
                s = null;
            }
            else
            {
                s = connection.Name;
            }
            string s2 = s;
            if (s2 == null)
            {
                s2 = "";
            }
            
            string text = s2;
            string name = text.Trim();
            return string.IsNullOrWhiteSpace(name) ? "Unnamed" : name;
        }

        /// <summary>
        /// Same rebuild as ReloadConnectionLists, but without restoring selections or refreshing
        /// the grid and headers.
        /// </summary>
        void LoadConnections()
        {
            IReadOnlyList<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> snapshot = BuildConnectionList();

            FillConnections(Connections2, snapshot);
            FillConnections(Connections, snapshot);
            RebuildConsumeConnections();
            UpdateButtonStates2();
        }

        /// <summary>
        /// FillConnections must run for Connections2 before RebuildConsumeConnections, because
        /// ActiveConnections is taken from Connections2, and SelectComboItems needs both lists
        /// filled.
        /// </summary>
        void ReloadConnectionLists(string a, string c, string d)
        {
            IReadOnlyList<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> snapshot = BuildConnectionList();

            FillConnections(Connections2, snapshot);
            FillConnections(Connections, snapshot);
            RebuildConsumeConnections();
            SelectComboItems(a, c, d);
            ScheduleGridRefresh();
            UpdateHeaders();
            UpdateButtonStates2();
        }

        IReadOnlyList<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> BuildConnectionList()
        {
            // Only null entries are dropped; disabled connections are still copied, and the
            // Enabled filter is applied later in RebuildConsumeConnections.
            List<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> list = CopyEnabledConnections(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DataExchangeConnections);
            if (list.Count == 0)
            {
                // Guarantees that the lists and pickers are never empty after a rebuild.
                list.Add(CreateDefaultConnection("Default", "localhost"));
            }
            NormalizeConnections(list);
            return list;
        }

        /// <summary>
        /// A null source gives a new empty list instead of throwing.
        /// </summary>
        static List<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> CopyEnabledConnections(IEnumerable<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection>? source)
        {
            return source?.Where((ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection) => connection != null).Select(CloneConnection).ToList() ?? new List<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection>();
        }

        /// <summary>
        /// Copies the listed properties one by one and clears IsDirty, so changes to the copy do
        /// not alter the object it came from and the copy starts out unmodified.
        /// </summary>
        static ConfigSuite.ProjectSettings.Classes.DataExchangeConnection? CloneConnection(ConfigSuite.ProjectSettings.Classes.DataExchangeConnection source)
        {
            if (source == null)
            {
                return null;
            }
            return new ConfigSuite.ProjectSettings.Classes.DataExchangeConnection
            {
                Name = source.Name,
                Host = source.Host,
                Port = source.Port,
                Enabled = source.Enabled,
                UseTls = source.UseTls,
                IsDefault = source.IsDefault,
                Protocol = source.Protocol,
                ClientId = source.ClientId,
                GroupId = source.GroupId,
                NodeId = source.NodeId,
                DeviceId = source.DeviceId,
                UserName = source.UserName,
                Password = source.Password,
                ProtectedPassword = source.ProtectedPassword,
                ProtectedPasswordVersion = source.ProtectedPasswordVersion,
                QoS = source.QoS,
                DataQoS = source.DataQoS,
                CommandQoS = source.CommandQoS,
                AckQoS = source.AckQoS,
                KeepAliveSeconds = source.KeepAliveSeconds,
                CleanStart = source.CleanStart,
                PublishEnabled = source.PublishEnabled,
                MqttTlsServerValidationMode = source.MqttTlsServerValidationMode,
                MqttTlsCustomCaPath = source.MqttTlsCustomCaPath,
                MqttAuthenticationMode = source.MqttAuthenticationMode,
                MqttClientCertificateMode = source.MqttClientCertificateMode,
                MqttClientCertificatePath = source.MqttClientCertificatePath,
                MqttClientCertificateProtectedPassword = source.MqttClientCertificateProtectedPassword,
                MqttClientCertificateProtectedPasswordVersion = source.MqttClientCertificateProtectedPasswordVersion,
                IsDirty = false
            };
        }

        void FillConnections(ObservableCollection<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> destination, IEnumerable<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> source)
        {
            // Only the Connections list records load-time names, which GetSavedName reads.
            bool updateRepositoryNames = destination == Connections;
            if (updateRepositoryNames)
            {
                // Labels are cleared together with the collection, so entries for objects that are
                // no longer listed do not remain.
                ConnectionLabels.Clear();
            }
            destination.Clear();
            foreach (ConfigSuite.ProjectSettings.Classes.DataExchangeConnection item in source?.Where<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection>((ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection) => connection != null) ?? Enumerable.Empty<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection>())
            {
                // Each destination gets its own clones, so the same connection in Connections2 and
                // in Connections are different objects.
                ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection2 = CloneConnection(item);
                destination.Add(connection2);
                if (updateRepositoryNames)
                {
                    // The label is keyed by the new clone and taken from the source name, trimmed,
                    // with null stored as "".
                    ConnectionLabels[connection2] = (item.Name ?? "").Trim();
                }
            }
        }

        /// <summary>
        /// The pickers share the Connections2 objects themselves rather than copies, so an entry
        /// appears here only while its Enabled flag was set at rebuild time.
        /// </summary>
        void RebuildConsumeConnections()
        {
            ActiveConnections.Clear();
            foreach (ConfigSuite.ProjectSettings.Classes.DataExchangeConnection item in from connection in Connections2
                where connection.Enabled
                select connection)
            {
                ActiveConnections.Add(item);
            }
        }

        void SelectComboItems(string a, string c, string d)
        {
            if (dgConnections != null)
            {
                // An unknown or blank name falls back to the first entry, which is null only when
                // the list is empty.
                dgConnections.SelectedItem = FindByName(Connections, a) ?? Connections.FirstOrDefault();
            }
            if (cbNamespaceConnection != null)
            {
                cbNamespaceConnection.SelectedItem = FindByName(ActiveConnections, c) ?? ActiveConnections.FirstOrDefault();
            }
            if (cbManualConsumeConnection != null)
            {
                // Falls back to the namespace picker's selection before the first active entry, so
                // this must run after the namespace picker has been set.
                cbManualConsumeConnection.SelectedItem = FindByName(ActiveConnections, d) ?? (cbNamespaceConnection?.SelectedItem as ConfigSuite.ProjectSettings.Classes.DataExchangeConnection ?? ActiveConnections.FirstOrDefault());
            }
        }

        /// <summary>
        /// Matching uses the display name with an ordinal, case-insensitive comparison, unlike the
        /// current-culture comparison in IsNameTaken. A blank name always returns null, so callers
        /// use their fallback, and when several entries share a name the first one wins.
        /// </summary>
        static ConfigSuite.ProjectSettings.Classes.DataExchangeConnection FindByName(IEnumerable<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> connections, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            if (connections == null)
            {
                return null;
            }
            return connections.FirstOrDefault((ConfigSuite.ProjectSettings.Classes.DataExchangeConnection connection) => (string.Equals(GetDisplayName(connection), name, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
