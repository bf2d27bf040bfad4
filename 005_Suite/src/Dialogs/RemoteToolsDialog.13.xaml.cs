/*
 * Updates the remote tools dialog's connection and running indicators, and reads server state and
 * running projects through the master listener client. The static instance accessors let other
 * code check for and reach the one stored dialog.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using Kernel.Helpers.RedundancyHelper;

namespace Suite.Dialogs
{
    public partial class RemoteToolsDialog:Window, IDisposable
    {
        private void ShowConnected()
        {
            SetConnectionLostVisible(false);
            tbStatus.Text = StringTable.RemoteTools_Connected;
            RefreshView();
        }

        private void ShowDisconnected()
        {
            SetConnectionLostVisible(true);
            tbStatus.Text = StringTable.RemoteTools_Disconnected;
            RefreshView();
            // This runs after RefreshView, so the platform text ends up empty whatever the refresh
            // wrote.
            tbPlataform.Text = "";
        }

        private void ShowRunningIndicator()
        {
            UpdateStatusIndicator();
            elIsRunning.Fill = Brushes.Green;
        }

        private void UpdateIndicatorFromStatus()
        {
            // The status fields are reset before UpdateStatusIndicator is called, so that call
            // sees the down and unknown values rather than the last ones.
            TargetRedundancyStatus = StatusOfServer.DOWN;
            currentRedundancyStatus = StatusOfRedundancy.UNKNOWN;
            SetRedundancyInfoVisible(false);
            UpdateStatusIndicator();
            elIsRunning.Fill = Brushes.Red;
        }

        private void RefreshLog()
        {
            logWindow.RefreshWindow();
        }

        private StatusOfServer ServerState()
        {
           return masterListenerClient.ServerStatus(3000);
        }

        private object[] GetRunningProjects()
        {
            // With no client this returns null rather than an empty array, so callers must handle
            // null.
            if (masterListenerClient is null)
                return null;
           return masterListenerClient.GetRunningProjectInfo();
        }

        #region Form
        /// <summary>
        /// True while the static instance field is null.
        /// </summary>
        internal static bool HasNoInstance()
        {
            return (instance == null);
        }
        internal static RemoteToolsDialog GetInstance()
        {
            return instance;
        }
        #endregion
    }
}
