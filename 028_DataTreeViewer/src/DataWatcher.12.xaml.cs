/*
 * Holds the DataWatcher control's helpers for the system-tags checkbox, column widths, subtree
 * expansion, the tag filter and connecting or disconnecting from the runtime. OnConnectClicked
 * either tears the connection down or sets the port and remote IP, reopens service clients, polls
 * once under a wait cursor and then starts a polling timer. connectionStatus, a nullable flag, is
 * shared by SetConnectionStatus and OnConnectClicked. SetConnectionStatus pushes changes to the UI
 * through the dispatcher. allTagNames caches zero-level tag names for filtering the first time the
 * filter box loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Aga.Controls.Tree;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers.Dialogs;
using WPFHelpers.MockHelper;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, Kernel.Tag.IEventHandler
    {
        #region ---- Helpers ---------------------------------------------------------

        /// <summary>
        /// Sets the three-state checkbox by comparing the SystemTags manager's tags, minus the
        /// viewer's own system tags, with SystemTags rows in the tree. It is checked when every
        /// such tag is in the tree, indeterminate when only some are, and unchecked when none are.
        /// Example: manager tags A and B with only A in the tree gives an intersection of {A},
        /// which differs from {A, B}, so the box becomes indeterminate.
        /// </summary>
        private void SyncSystemTagsToggle()
        {
            if (!isConnecting2)
                return;

            var _fullTagsList = ViewerTagManager.RetrieveTagsNameByManager("SystemTags".ToUpper(), false).ToList();

            if (_fullTagsList == null || _fullTagsList.Count == 0)
                return;

            foreach (var systemTag in TagManager.ViewerSystemTags)
            {
                for (int i = 0; i < _fullTagsList.Count; i++)
                {
                    // Matching ignores case and any "@" on the manager's tag name.
                    if (_fullTagsList[i].Replace("@", "").ToLower().Equals(systemTag.ToLower()))
                    {
                        _fullTagsList.RemoveAt(i);
                        // Steps back so the element that shifted into slot i is also checked.
                        i--;
                    }
                }
            }

            // Uppercased so the intersect below compares with the uppercased tree names.
            for (int i = 0; i < _fullTagsList.Count; i++)
                _fullTagsList[i] = _fullTagsList[i].ToUpper();

            List<string> _tagsInTreeList = new List<string>();

            for (int i = 0; i < tree.Rows.Count; i++)
            {
                var _rowdata = (RowStruct)tree.Rows[i].Tag;

                // "@" is stripped only for the manager lookup; the stored tree name keeps it.
                var zoneName = ViewerTagManager.GetManagerNameFromTagName(_rowdata.tagName.Replace("@", ""));
                if (zoneName != null)
                {
                    if (zoneName.ToUpper() == "SystemTags".ToUpper())
                    {
                        _tagsInTreeList.Add(_rowdata.tagName.ToUpper());
                    }
                }
            }

            var intersect = _tagsInTreeList.Intersect(_fullTagsList);

            // Intersect yields distinct items, so duplicate tree rows do not matter. If every
            // manager tag was filtered out above, both sequences are empty and the box is checked.
            if (intersect.OrderBy(t => t).SequenceEqual(_fullTagsList.OrderBy(t => t)))
            {
                cbShowHideSystemTags.IsChecked = true;
            }
            else if (_tagsInTreeList.Count > 0)
            {
                cbShowHideSystemTags.IsChecked = null;
            }
            else
            {
                cbShowHideSystemTags.IsChecked = false;
            }
        }

        #region ---- Columns Header --------------------------------------------------

        // Keeps columns from being resized below their minimum width
        private void OnColumnHeaderDragDelta(object sender, DragDeltaEventArgs e)
        {
            var header = Mock.GetTemplatedParent(Mock.GetOriginalSource(e) as Thumb) as GridViewColumnHeader;
            if (header == null)
                return;

            var column = Mock.GetColumn(header);

            // Columns with a header have a minimum width of 145 and headerless ones 27. The header
            // check returns early so the smaller limit does not apply to them.
            if (column.Header != null && column.ActualWidth < 145)
            {
                column.Width = 145;
                return;
            }

            if (column.ActualWidth < 27)
            {
                column.Width = 27;
            }
        }

        private void DisableSubtreeExpansion(object sender, RoutedEventArgs e)
        {
            tree.AllowAddSubtrExpansion = false;
        }

        private void EnableSubtreeExpansion(object sender, RoutedEventArgs e)
        {
            tree.AllowAddSubtrExpansion = true;
        }
        #endregion

        /// <summary>
        /// Puts the caret at the end and scrolls so the end of the typed text stays visible.
        /// </summary>
        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).CaretIndex = (sender as TextBox).Text.Length;
            (sender as TextBox).ScrollToHorizontalOffset((sender as TextBox).GetRectFromCharacterIndex((sender as TextBox).CaretIndex).Right);
        }

        private void CloseServiceConnections()
        {
            HelpersServiceClients.Close();
            GrpcCertificateHelper.CloseGrpcChannel();
        }

        private void SetConnectionStatus(bool on)
        {
            var stateUpdate = new ConnectionStateUpdate();
            stateUpdate.Owner = this;
            stateUpdate.IsConnected = on;

            // Skips the UI update when the state is unchanged. Because the field is nullable, a
            // first call while it is null always goes through.
            if (stateUpdate.IsConnected == connectionStatus)
                return;

            connectionStatus = stateUpdate.IsConnected;

            // Invoke runs the update on the UI thread and waits for it to finish.
            base.Dispatcher.Invoke(new System.Action(stateUpdate.UpdateConnectionState));
        }

        #endregion


        #region ---- UI Methods ------------------------------------------------------

        private void OnConnectClicked(object sender, RoutedEventArgs e)
        {
            // Both true and null take the disconnect path, which clears the rows and project,
            // marks the control disconnected and stops polling.
            if (connectionStatus != false)
            {
                tree.CleanRows();

                Paths.Project = null;

                SetConnectionStatus(false);

                UpdateConnection(true, false);

                // -1 for both arguments stops the timer without disposing it; the connect path
                // disposes it later.
                pollTimer?.Change(-1, -1);

                connectionStatus = false;
                bLoadAllTags.IsEnabled = false;
                return;
            }

            isConnecting = false;

            if (pollTimer != null)
            {
                pollTimer.Dispose();
                pollTimer = null;
            }

            // If the port does not parse, the previous port and IP are kept and the service
            // connections are not reopened.
            if (int.TryParse(ptbPort.Valor, out int port))
            {
                SmartViewPorts.GrpcServerPort = port;

                string _ptbIpValue;

                if (!string.IsNullOrEmpty(ipTextBox.Valor))
                    _ptbIpValue = ipTextBox.Valor;
                else
                    _ptbIpValue = "localhost";

                ConfigSuite.RuntimeConfiguration.Program.RemoteIP = _ptbIpValue;

                CloseServiceConnections();
            }

            Cursor previousCursor = Mouse.OverrideCursor;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The runtime connection check runs only when the tag manager is not already
                // running.
                if (!ViewerTagManager.IsRunning)
                    hasRuntimeConnection = HelpersServiceClients.HasRuntimeConnection();

                // Polls once straight away. Any exception is swallowed, and the cursor is restored
                // in finally.
                PollConnection(null);
            }
            catch { }
            finally
            {
                Mouse.OverrideCursor = previousCursor;
            }

            // The timer first fires after 1000 ms and then every 750 ms.
            pollTimer = new System.Threading.Timer(PollConnection, null, 1000, 750);

            // Blocks the UI thread for 600 ms, which is before the timer's first tick, and then
            // reads the status.
            Thread.Sleep(600);

            if (connectionStatus.Value)
            {
                bLoadAllTags.IsEnabled = true;
            }
            else
            {
                CustomMessageBox.Show(StringTable.Error_DW_IpOrPort, StringTable.Error_DW_IpOrPort_Title, System.Windows.MessageBoxButton.OK);
            }
        }

        #endregion

        // Applies the current filter, collecting the tag names first if needed
        private void OnFilterBoxLoaded(object state)
        {
            // Names are collected only once, so later calls reuse the cached list.
            if (allTagNames == null)
            {
                allTagNames = GetZeroLevelTagNames();
            }

            FilterTags(ptbFilter.Text);
        }

        /// <summary>
        /// Returns the non-empty tag names of zero-level rows in tree row order.
        /// </summary>
        private List<string> GetZeroLevelTagNames()
        {
            List<string> _tagsSource = new List<string>();

            foreach (TreeNode node in tree.Rows)
            {
                var rowStruct = (RowStruct)node.Tag;

                if (rowStruct.IsZeroLevel)
                {
                    if (!string.IsNullOrEmpty(rowStruct.tagName))
                    {
                        string _tagName = rowStruct.tagName;

                        _tagsSource.Add(_tagName);
                    }
                }
            }

            return _tagsSource;
        }


        #region WPFHelpers.Tool
        private void OnClearFilterClicked(object sender, RoutedEventArgs e)
        {
            // Clears the filter text and reapplies it, so the tag list is filtered with an empty
            // string.
            ptbFilter.Valor = "";
            FilterTags(ptbFilter.Valor);
        }


        #endregion
    }
}
