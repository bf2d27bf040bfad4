/*
 * Sets up the watcher's connection to the runtime tag manager, shows an engineering login where
 * the project requires one, and provides helpers that fall back to a standby address and force a
 * garbage collection. InitializeWatcher can first tear down and restart the tag manager, retrying
 * until a tag property can be read. It then enables or disables the control based on the login
 * outcome. The isBusy flag blocks re-entry, and the finally block clears it and isLoading on every
 * exit path, including early returns and exceptions. SwitchToStandBy uses StandByIP up once, so a
 * later call without a newly assigned address returns false.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Markup;
using Editors.Controls;
using Kernel.Security;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Clients;


namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        private void InitializeWatcher(bool reconnect)
        {
            // A call made while another initialization is running returns at once, without
            // changing any flags.
            if (isBusy) return;
            isConnecting = true;
            isConnecting2 = true;
            isLoading = true;
            isBusy = true;
            try
            {
                tree.IsEnabled = false;
                if (reconnect)
                {
                    ITagProperty timeTag = null;
                    ViewerTagManager.StopRemote(true);
                    CloseServiceConnections();
                    if (!HelpersServiceClients.HasRuntimeConnection())
                    {
                        UpdateConnection(true, false);
                        // The finally block still runs on this return and resets isLoading and
                        // isBusy, but the tree is left disabled.
                        return;
                    }
                    PermissionHandler.IsInitializingTagManager = true;
                    // There is no retry limit: every 250 ms the connections are closed and the tag
                    // manager re-initialized, and failures are logged and retried until
                    // GetTagProperty returns a non-null property.
                    while (timeTag == null)
                    {
                        try
                        {
                            Thread.Sleep(250);
                            CloseServiceConnections();
                            ViewerTagManager.Init(default(TagEventType));
                            timeTag = ViewerTagManager.GetTagProperty("second;0", false);
                        }
                        catch (Exception ex)
                        {
                            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Fatal, RuntimeSource.Generic, "Cannot initialize Data Watcher -- ", ex);
                        }
                    }
                    PermissionHandler.IsInitializingTagManager = false;
                }

                // If the login is declined, the control is disabled, but the tree, bLoadAllTags
                // and the checkbox below are still re-enabled.
                if (ShowEngineeringLogin())
                {
                    SetConnectionStatus(hasRuntimeConnection);
                    IsEnabled = true;
                    ReloadTags();
                }
                else
                {
                    RefreshRowEvents();
                    IsEnabled = false;
                }
                tree.IsEnabled = true;
                bLoadAllTags.IsEnabled = true;
                UpdateConnection(true, hasRuntimeConnection);
                cbShowHideSystemTags.IsEnabled = true;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Fatal, RuntimeSource.Generic, "Cannot initialize Data Watcher -- ", ex);
            }
            finally
            {
                isLoading = false;
                isBusy = false;
            }
        }

        private bool TryConnectStandBy()
        {
            bool result = SwitchToStandBy();
            // isPolling is cleared whether or not the switch succeeded.
            isPolling = false;
            return result;
        }

        private bool SwitchToStandBy()
        {
            if (!string.IsNullOrEmpty(StandByIP))
            {
                IP = StandByIP;
                // Clearing the address here means each assigned standby address is tried only
                // once.
                StandByIP = string.Empty;
                Thread.Sleep(500);
                // hasRuntimeConnection is read right after this poll to decide the result.
                PollConnection(null);
                if (hasRuntimeConnection)
                {
                    isPolling = false;
                    return true;
                }
            }

            return false;
        }

        private bool ShowEngineeringLogin()
        {
            // Without engineering access, no dialog is shown and the method returns true.
            if (ProjectSettingsHandler.HasEngineeringAccess)
            {
                // The login dialog is shown until a login succeeds; after that, engineeringLogin
                // is non-null, so later calls return true without asking again.
                if (engineeringLogin == null)
                {
                    engineeringLogin = new EngineeringLogin();
                    bool? result = engineeringLogin.ShowDialog();
                    // A null or false dialog result both count as failure; resetting the field
                    // makes the next call show the dialog again.
                    if (result != true)
                    {
                        engineeringLogin = null;
                        return false;
                    }
                }
            }
            return true;
        }

        private void CollectMemory(object state)
        {
            // In unit tests pending finalizers are not awaited, but GC.Collect runs in either
            // case.
            if (!ProjectSettingsHandler.IsUnitTest)
            {
                GC.WaitForPendingFinalizers();
            }
            GC.Collect();
        }
    }
}
