/*
 * A window that loads the OPC UA server settings from ProjectSettingsHandler into a port text box
 * and checkboxes, lets the user edit them, and writes them back only when OK is pressed and the
 * input passes validation. The constructor fills the controls and then refreshes the endpoint URL
 * label and which group boxes are enabled; event handlers keep both current as the user edits.
 * Modes and policies are stored as comma-separated strings that are split on load and rebuilt on
 * save, so the names in the load switches and the save code must match exactly.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for OpcServerDlg.xaml
    /// </summary>
    public partial class OpcServerDlg : Window, IDisposable
    {
        #region checkbox logic
        public OpcServerDlg()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to the named controls that
            // call creates.
            fillCheckboxes();
        }

        private void fillCheckboxes()
        {
            ckEnableUA.IsChecked = ProjectSettingsHandler.UseOPCUA;

            txtPort.Text = ProjectSettingsHandler.OpcUaServerPort.ToString();

            // The split does no trimming, so a stored "None, Sign" yields " Sign", which matches
            // no case and leaves that box unticked. Unknown or empty entries are ignored, and this
            // loop only ever sets boxes to true.
            var modes = ProjectSettingsHandler.OpcUaSecurityModes.Split(',');
            foreach (var mode in modes)
            {
                switch (mode)
                {
                    case "None":
                        ckNone.IsChecked = true;
                        break;
                    case "Sign":
                        ckSign.IsChecked = true;
                        break;
                    case "Sign&Encrypt":
                        ckSignEncrypt.IsChecked = true;
                        break;
                }
            }

            var policies = ProjectSettingsHandler.OpcUaSecurityPolicies.Split(',');
            foreach (String policy in policies)
            {
                switch (policy)
                {
                    case "Basic128Rsa15":
                        ckBasic128Rsa15.IsChecked = true;
                        break;
                    case "Basic256":
                        ckBasic256.IsChecked = true;
                        break;
                    case "Basic256Sha256":
                        ckBasic256Sha256.IsChecked = true;
                        break;
                    case "Aes128Sha256RsaOaep":
                        ckAes128Sha256RsaOaep.IsChecked = true;
                        break;
                    case "Aes256Sha256RsaPss":
                        ckAes256Sha256RsaPss.IsChecked = true;
                        break;
                }
            }

            ckAnonymous.IsChecked = ProjectSettingsHandler.OpcUaAnonymous;
            ckUserNamePassword.IsChecked = ProjectSettingsHandler.OpcUaUsernamePassword;

            // The URL label reads txtPort.Text, so it has to be refreshed after the port has been
            // filled in above.
            this.UpdateUrlLabel();
            this.UpdateGroupBoxesEnabled();
        }
        #endregion

        #region eventhandling
        /// <summary>
        /// The handler reads the current IsChecked value instead of assuming true, so it gives the
        /// right result whichever state triggers it.
        /// </summary>
        private void ckEnableUA_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateGroupBoxesEnabled();
        }

        /// <summary>
        /// The label refreshes only when focus leaves the box, not on every keystroke, and shows
        /// non-numeric text exactly as typed.
        /// </summary>
        private void txtPort_LostFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateUrlLabel();
        }
        // OK clicked
        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // When validation fails, the dialog stays open; CheckUserInput has already shown the
            // error.
            if (CheckUserInput())
            {
                DialogResult = true;
                Close();
            }
        }
        #endregion
        /// <summary>
        /// Returns the first local IPv4 address, or "localhost" if there is none
        /// </summary>
        /// <returns></returns>
        public static String GetLocalIPAddress()
        {
            // Takes the first InterNetwork (IPv4) entry in resolver order and skips IPv6 entries.
            // Dns.GetHostEntry throws a SocketException if the host name cannot be resolved.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            for (int i = 0; i < host.AddressList.Length; i++)
            {
                if (host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return host.AddressList[i].ToString();
                }
            }
            return "localhost";
        }
        /// <summary>
        /// shows the endpoint URL with the local ip address in the URL label
        /// </summary>
        private void UpdateUrlLabel()
        {
            String ip = GetLocalIPAddress();
            lUrl.Content = " (opc.tcp://" + ip + ":" + this.txtPort.Text + ")";
        }
        /// <summary>
        /// enables or disables groupboxes when ua enable state was changed
        /// </summary>
        private void UpdateGroupBoxesEnabled()
        {
            // .Value needs IsChecked to be non-null; reading it on a null nullable throws
            // InvalidOperationException.
            gbUaEndpoints.IsEnabled = ckEnableUA.IsChecked.Value;
            gbUaUsers.IsEnabled = ckEnableUA.IsChecked.Value;
        }

        private Boolean CheckUserInput()
        {
            // Failures only clear this flag, and no setting is written until every check has run.
            Boolean valid = true;
            Int32 port = 0;
            // TryParse accepts any Int32, including zero or negative numbers; no port range is
            // checked.
            if(!Int32.TryParse(txtPort.Text,out port))
            {
                valid = false;
            }

            String modes = String.Empty;
            // Each list is built in a fixed order, with a comma only before items that are not
            // first. For example, Sign and Sign&Encrypt ticked gives "Sign,Sign&Encrypt".
            if (ckNone.IsChecked.Value)
            {
                modes = "None";
            }
            if (ckSign.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(modes))
                {
                    modes += ",";
                }
                modes += "Sign";
            }
            if (ckSignEncrypt.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(modes))
                {
                    modes += ",";
                }
                modes += "Sign&Encrypt";
            }
            
            // The policy list may end up empty; unlike the mode list, that is not rejected below.
            String policies = String.Empty;
            if (ckBasic128Rsa15.IsChecked.Value)
            {
                policies = "Basic128Rsa15";
            }
            if (ckBasic256.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(policies))
                {
                    policies += ",";
                }
                policies += "Basic256";
            }
            if (ckBasic256Sha256.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(policies))
                {
                    policies += ",";
                }
                policies += "Basic256Sha256";
            }
            if (ckAes128Sha256RsaOaep.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(policies))
                {
                    policies += ",";
                }
                policies += "Aes128Sha256RsaOaep";
            }
            if (ckAes256Sha256RsaPss.IsChecked.Value)
            {
                if (!String.IsNullOrEmpty(policies))
                {
                    policies += ",";
                }
                policies += "Aes256Sha256RsaPss";
            }

            // At least one security mode must be ticked.
            if (String.IsNullOrEmpty(modes))
            {
                valid = false;
            }

            // A single generic message covers both a bad port and an empty mode list.
            if (!valid)
            {
                CustomMessageBox.Show(StringTable.OPCServer_UA_ConfigurationError, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // These checks and writes happen even when UA is disabled, so an empty mode list
            // blocks saving in that case too.
            ProjectSettingsHandler.UseOPCUA = ckEnableUA.IsChecked.Value;
            ProjectSettingsHandler.OpcUaServerPort = port;
            ProjectSettingsHandler.OpcUaSecurityModes = modes;
            ProjectSettingsHandler.OpcUaSecurityPolicies = policies;

            ProjectSettingsHandler.OpcUaAnonymous = ckAnonymous.IsChecked.Value;
            ProjectSettingsHandler.OpcUaUsernamePassword = ckUserNamePassword.IsChecked.Value;

            return true;
        }

        #region IDisposable
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only sets the flag; this class releases nothing else, and repeated calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed) return;

            this.disposed = true;
        }
        #endregion

        private void btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            String ip = GetLocalIPAddress();
         
            // Builds the same endpoint as the label, without the leading space and the
            // parentheses.
            ip = "opc.tcp://" + ip + ":" + this.txtPort.Text;
            Clipboard.SetText(ip);
            // The confirmation text stays shown; nothing in this class clears it.
            MsgCopy.Content = StringTable.OpcCopied;
        }

    }
}
