/*
 * Runs a namespace browse for a validated connection on a background thread and shows the outcome
 * in the dialog. It first clears the tree, selection and node details and collapses the
 * remote-point expander, so nothing stale stays visible. The clicked button is disabled only while
 * the background call runs.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ServiceCommonTypes.DataExchange;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg : Window
    {
        private async void OnBrowseAllClicked(object sender, RoutedEventArgs e)
        {
            Button btnSender = sender as Button;
            this.PopulateNamespaceTree(Array.Empty<NamespaceNodeMetadata>());
            if (this.dgNamespaceBrowse != null)
            {
                this.dgNamespaceBrowse.SelectedItem = null;
            }
            this.UpdateNodeDetails(null);
            if (this.expSelectedRemotePoint != null)
            {
                this.expSelectedRemotePoint.IsExpanded = false;
            }
            BrowseContext browseContext = new BrowseContext();
            this.RefreshPickers();
            // Validation happens before the button is disabled, so the early return leaves it
            // enabled.
            if (!this.ValidateConnection(out browseContext.Connection))
            {
                return;
            }
            if (btnSender != null)
            {
                btnSender.IsEnabled = false;
            }
            this.StoreSummaryForMode(MessageSeverity.Info, string.Concat("Browsing '", browseContext.Connection.Name, "'..."));
            // The group filter is set only for MQTT protocols; node and device filters apply only
            // when the scope is "SelectedSource", otherwise each is an empty string.
            browseContext.BrowseRequest = new DataExchangeBrowseRequest
            {
                ConnectionName = browseContext.Connection.Name,
                PathPrefix = "",
                SearchText = this.txtNamespaceSearch.Text,
                BrowseScope = this.GetBrowseScope(),
                GroupFilter = (IsMqttProtocol(browseContext.Connection.Protocol) ? browseContext.Connection.GroupId : ""),
                NodeFilter = ((this.GetBrowseScope() == "SelectedSource") ? browseContext.Connection.NodeId : ""),
                DeviceFilter = ((this.GetBrowseScope() == "SelectedSource") ? browseContext.Connection.DeviceId : "")
            };
            DataExchangeBrowseResult result;
            try
            {
                // The browse runs on a thread-pool thread so the UI stays responsive.
                result = await Task.Run(new Func<DataExchangeBrowseResult>(browseContext.Browse));
            }
            finally
            {
                // Re-enabling in finally keeps the button usable even when the browse throws.
                if (btnSender != null)
                {
                    btnSender.IsEnabled = true;
                }
            }
            // BrowseNodes is set before the success check, so a failed result still replaces it,
            // with null nodes becoming an empty array.
            this.BrowseNodes = result.Nodes ?? Array.Empty<NamespaceNodeMetadata>();
            if (!result.Success)
            {
                if (this.expSelectedRemotePoint != null)
                {
                    this.expSelectedRemotePoint.IsExpanded = false;
                }
                this.StoreSummaryForMode(MessageSeverity.Info, result.ErrorMessage);
                return;
            }
            this.PopulateNamespaceTree(this.BrowseNodes);
            this.StoreSummaryForMode(MessageSeverity.Info, BuildBrowseSummary(this.BrowseRows, browseContext.Connection.Name, result));
        }
    }
}
