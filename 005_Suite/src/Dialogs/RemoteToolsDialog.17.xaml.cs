/*
 * Loads license details from the remote tools client on a background thread and copies them into
 * the dialog's license tab. The fields are cleared and a yellow loading indicator is shown before
 * the client call is awaited. The controls are filled only if the license tab is still selected
 * afterwards. Each returned key/value pair goes either to a text box or to a dialog field, and the
 * collected status and hard-key flag are then passed to UpdateLicenseStatus.
 */
using ConfigSuite;
using ConfigSuite.Configuration;
using ConfigSuite.Coordinators.Security;
using ConfigSuite.Internationalization;
using ConfigSuite.Serializers.Configurations;
using ConfigSuite.Serializers.Languages;
using ConfigSuite.Serializers.Services;
using ConfigSuite.Serializers.Users;
using ConfigSuite.WPF.Lambda;
using ConfigSuite.WPF.Util;
using DatabaseEditor.Configuration;
using Google.Protobuf.Collections;
using Kernel;
using Kernel.License.LicenseApi;
using OutputTabs;
using SimulationEngine.Configuration;
using Suite.Configuration;
using Suite.Controls.SuiteSpecificContent;
using Suite.Dialogs.ItemsTree;
using Suite.Enums;
using Suite.Interfaces;
using Suite.Services;
using Suite.Services.API;
using Suite.Services.Connectors;
using Suite.Services.Coordinators;
using Suite.Services.Helpers;
using Suite.Services.Helpers.SecurityTemp;
using Suite.Services.Serializers;
using Suite.Services.Telemetry;
using Suite.Services.Telemetry.SLO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoteToolsDialog.xaml
    /// </summary>
    public partial class RemoteToolsDialog : Window
    {
        private async Task SetupLicensesAsync(CancellationToken token)
        {
            // With no client there is nothing to query, so the fields keep their previous content
            // and no loading state is shown.
            if (this.remoteToolsClient == null)
                return;

            this.ClearLicenseFields();
            this.elStatusLicense.Fill = System.Windows.Media.Brushes.Yellow;
            this.tbStatusLicense.Text = StringTable.License_Loading;

            (bool isHardKey, MapField<string, string> fields) result = await Task.Run(() => this.remoteToolsClient.GetLicenseFields(token), token);
            // The client call runs through Task.Run so the UI thread stays responsive; this check
            // keeps late results from being written after the user has switched to another tab.
            if (!this.IsTabSelected(this.tiLicense, token))
                return;

            // Both radio buttons are set from the one flag, so exactly one of them ends up
            // checked.
            this.rbHardkey.IsChecked = result.isHardKey;
            this.rbSoftkey.IsChecked = !result.isHardKey;

            if (result.fields != null)
            {
                // Stays Unknown unless a STATUS value parses through Enum.TryParse, which accepts
                // an enum name or a numeric string.
                Status status = Status.Unknown;

                foreach (KeyValuePair<string, string> field in result.fields)
                {
                    // This key is matched case-sensitively before the switch, so only the exact
                    // text "ActivationCode" is stored in remoteHostIp.
                    if (field.Key == "ActivationCode")
                    {
                        this.remoteHostIp = field.Value;
                        continue;
                    }

                    // Keys are upper-cased so that "Type", "type" and "TYPE" reach the same case;
                    // any key not listed is ignored.
                    switch (field.Key.ToUpper())
                    {
                        case "SERIALNUMBER":
                            { this.tbLicenseFieldSerialNumber.Text = field.Value; break; }
                        case "TYPE":
                            { this.tbLicenseFieldType.Text = field.Value; break; }
                        case "CLIENTS":
                            { this.tbLicenseFieldClients.Text = field.Value; break; }
                        case "TAGS":
                            { this.tbLicenseFieldTags.Text = field.Value; break; }
                        case "STATUS":
                            { if (Enum.TryParse(typeof(Status), field.Value, out object parsedStatus)) status = (Status)parsedStatus; break; }
                        case "VERSION":
                            { this.tbLicenseFieldVersion.Text = string.IsNullOrEmpty(field.Value) ? "4.0.X.Y" : field.Value; break; }
                        // Both spellings are accepted, and either one stores its value in
                        // remoteHostUser.
                        case "EXPIRTATIONCODE":
                        case "EXPIRATIONCODE":
                            { this.remoteHostUser = field.Value; break; }
                        case "EXPIRATIONDATE":
                            {
                                // The value is read as DateTime ticks; new DateTime(long) has Kind
                                // Unspecified, which ToLocalTime treats as UTC. Text that does not
                                // parse leaves lastCheckTime unchanged.
                                if (long.TryParse(field.Value, out long expirationDateTicks))
                                    this.lastCheckTime = new DateTime(expirationDateTicks).ToLocalTime();
                                break;
                            }
                        case "TRIAL":
                            {
                                // Any value other than "true" or "false" (case-insensitive) counts
                                // as false.
                                if (!bool.TryParse(field.Value, out bool isTrial)) isTrial = false;
                                this.isRedundancyConnected = isTrial;
                                break;
                            }
                        case "EDUCATIONAL":
                            {
                                if (!bool.TryParse(field.Value, out bool isEducational)) isEducational = false;
                                this.tbLicenseFieldEducational.Visibility = isEducational ? Visibility.Visible : Visibility.Collapsed;
                                break;
                            }
                    }
                }

                // Runs only after the loop, so if STATUS appears more than once, the last parsable
                // value wins. It is skipped entirely when fields is null.
                this.UpdateLicenseStatus(status, result.isHardKey);
            }
        }
    }
}
