/*
 * Exposes runtime logger source toggles as bindable bool properties that read and write
 * ProjectSettingsHandler directly, so the stored settings are the only backing state. Each setter
 * stores the value, raises change notifications through SetChanged, and then calls
 * updateRuntimeLogger if it is assigned, so the logger is refreshed only after the values are
 * stored. Turning a single source on also notifies SourceAll, so bindings re-read the aggregate
 * toggle. SourceOPC additionally keeps the enableOpc field in step and notifies EnableOPC.
 */
using System.ComponentModel;
using System.Timers;
using System.Windows;
using ConfigSuite.ProjectSettings;

namespace OutputTabs
{
    public partial class LogWindow : INotifyPropertyChanged
    {
        #region Toggles

        #region All
        /// <summary>
        /// The getter returns the stored SourceAll flag rather than computing it from the
        /// individual sources. The setter writes only the SourceAll setting; the individual sources
        /// return whatever ProjectSettingsHandler holds for them.
        /// </summary>
        public bool SourceAll
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceAll;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceAll = value;
                // Only when SourceAll is switched on are the per-source names notified, so bound
                // controls re-read their values. Switching it off refreshes nothing but SourceAll
                // itself.
                if (value)
                {
                    // SetChanged takes plain strings, so each one must match a property name
                    // exactly for its binding to refresh.
                    SetChanged("SourceAlarm");
                    SetChanged("SourceAudit");
                    SetChanged("SourceDatabase");
                    SetChanged("SourceDriver");
                    SetChanged("SourceDriverAll");
                    SetChanged("SourceDriverProtocolAnalyzer");
                    SetChanged("SourceDriverRead");
                    SetChanged("SourceDriverWrite");
                    SetChanged("SourceGraphics");
                    SetChanged("SourceHistory");
                    SetChanged("SourceOPC");
                    SetChanged("SourceOPCRead");
                    SetChanged("SourceOPCWrite");
                    SetChanged("SourceOPCHDA");
                    SetChanged("SourceOpcUaClient");
                    SetChanged("SourceOpcUaServer");
                    SetChanged("SourceUserMessage");
                    SetChanged("SourcePI");
                    SetChanged("SourcePIRead");
                    SetChanged("SourcePIWrite");
                    SetChanged("SourceRecipe");
                    SetChanged("SourceReport");
                    SetChanged("SourceRuleBasedSystem");
                    SetChanged("SourceRuleBasedSystemAdvanced");
                    SetChanged("SourceRuleBasedSystemAll");
                    SetChanged("SourceSecurity");
                    SetChanged("SourceService");
                    SetChanged("SourceSystem");
                    SetChanged("SourceTags");
                    SetChanged("SourceTrigger");
                    SetChanged("SourceTunneling");
                    SetChanged("SourceViewer");
                    SetChanged("SourceVXL");
                    SetChanged("SourceWeb");
                }
                // This runs in both branches, so the aggregate toggle is re-read whether it was
                // turned on or off.
                SetChanged("SourceAll");

                // The call is null-conditional. With no callback assigned, the setting is still
                // stored and notified, but nothing re-applies it to the logger.
                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region OPC

        public bool SourceOPC
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceOPC;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceOPC = value;

                // The branch tests the value read back from ProjectSettingsHandler rather than the
                // incoming value, so enableOpc follows whatever the handler holds after the write.
                if (ProjectSettingsHandler.RuntimeLoggerSourceOPC)
                {
                    // enableOpc mirrors SourceOPC. As with the other sources, only turning it on
                    // notifies SourceAll.
                    enableOpc = true;
                    SetChanged("SourceAll");
                }
                else
                {
                    enableOpc = false;
                }
                // EnableOPC is notified in both branches, so anything bound to it re-reads after
                // each change, on or off.
                SetChanged("EnableOPC");
                SetChanged("SourceOPC");
                updateRuntimeLogger?.Invoke();
            }
        }

        public bool SourceOpcUaClient
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceOpcUaClient;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceOpcUaClient = value;
                // Only enabling a source notifies SourceAll. For example, setting
                // SourceOpcUaClient to false raises just the SourceOpcUaClient change and then
                // invokes the logger callback.
                if (ProjectSettingsHandler.RuntimeLoggerSourceOpcUaClient)
                    SetChanged("SourceAll");
                SetChanged("SourceOpcUaClient");

                updateRuntimeLogger?.Invoke();
            }
        }

        public bool SourceOpcUaServer
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceOpcUaServer;
            set
            {
                // Same pattern as the client toggle: store the value, notify SourceAll only when
                // on, notify itself, then refresh the logger.
                ProjectSettingsHandler.RuntimeLoggerSourceOpcUaServer = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceOpcUaServer)
                    SetChanged("SourceAll");
                SetChanged("SourceOpcUaServer");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region Database
        public bool SourceDatabase
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceDatabase;
            set
            {
                // The notification order is SourceAll first and then the source itself. Both are
                // raised before updateRuntimeLogger runs.
                ProjectSettingsHandler.RuntimeLoggerSourceDatabase = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceDatabase)
                    SetChanged("SourceAll");
                SetChanged("SourceDatabase");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region VXL
        public bool SourceVXL
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceVXL;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceVXL = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceVXL)
                    SetChanged("SourceAll");
                SetChanged("SourceVXL");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region Graphics
        public bool SourceGraphics
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceGraphics;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceGraphics = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceGraphics)
                    SetChanged("SourceAll");
                SetChanged("SourceGraphics");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region Security
        public bool SourceSecurity
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceSecurity;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceSecurity = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceSecurity)
                    SetChanged("SourceAll");
                SetChanged("SourceSecurity");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region Tunneling
        public bool SourceTunneling
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceTunneling;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceTunneling = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceTunneling)
                    SetChanged("SourceAll");
                SetChanged("SourceTunneling");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion

        #region Alarm
        public bool SourceAlarm
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceAlarm;
            set
            {
                // Like every single-source setter here, this one leaves SourceAll's stored value
                // unchanged. It only signals that bindings to SourceAll should re-read it.
                ProjectSettingsHandler.RuntimeLoggerSourceAlarm = value;
                if (ProjectSettingsHandler.RuntimeLoggerSourceAlarm)
                    SetChanged("SourceAll");
                SetChanged("SourceAlarm");

                updateRuntimeLogger?.Invoke();
            }
        }
        #endregion
        #endregion
    }
}
