/*
 * Wires the dialog's XAML markup to this class when WPF loads it, through the IComponentConnector
 * contract. For each named or handler-bearing element, the loader calls Connect with that
 * element's connection id and instance. Connect then stores the element in a backing field,
 * attaches event handlers, or does both. Settings inputs on the connection, project, download and
 * redundancy tabs all share OnSettingFieldChanged on LostFocus, while buttons route Click to their
 * own handlers. The later tabs only record license, logger and redundancy status elements for code
 * to update.
 */
#pragma warning disable IDE0003
namespace Suite.Dialogs;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Shapes;
using WPFHelpers.Controls;

public partial class RemoteToolsDialog : Window, IComponentConnector
{
    /// <summary>
    /// The connectionId values follow the element order in the markup, so adding, removing or
    /// reordering named or handler-bearing elements there shifts which case each element reaches.
    /// Each cast must name the element's actual type, or loading throws InvalidCastException.
    /// </summary>
    void IComponentConnector.Connect(int connectionId, object target)
    {
        // A case either keeps the element in a field so other code can read or change it, or casts
        // it inline only to attach a handler. Inline-cast buttons, such as most browse buttons,
        // have no field and cannot be referenced elsewhere except as the handler's sender.
        switch (connectionId)
        {
            case 1:
                this.tabControl = (TabControl)target;
                break;
            case 2:
                this.tbHostIp = (TextBox)target;
                // The settings fields commit on LostFocus rather than on each keystroke, so
                // OnSettingFieldChanged runs once per edit when the user leaves the field. The
                // same handler is attached to every settings TextBox and to the PasswordBox below.
                this.tbHostIp.LostFocus += this.OnSettingFieldChanged;
                break;
            case 3:
                this.tbHostPort = (TextBox)target;
                this.tbHostPort.LostFocus += this.OnSettingFieldChanged;
                break;
            case 4:
                this.tbHostUser = (TextBox)target;
                this.tbHostUser.LostFocus += this.OnSettingFieldChanged;
                break;
            case 5:
                this.pbPasswordUser = (PasswordBox)target;
                // PasswordBox does not derive from TextBox and exposes its value through Password,
                // not Text. The shared OnSettingFieldChanged therefore receives senders of two
                // unrelated control types.
                this.pbPasswordUser.LostFocus += this.OnSettingFieldChanged;
                break;
            case 6:
                this.btnInstall = (Button)target;
                this.btnInstall.Click += this.OnInstallClick;
                break;
            case 7:
                // No handler is attached to the prerequisites checkbox, so its state reaches other
                // code only through reads of ckbIncludePrerequisites.
                this.ckbIncludePrerequisites = (CheckBox)target;
                break;
            case 8:
                this.gbInstallLogs = (GroupBox)target;
                break;
            case 9:
                this.tbLogsPath = (TextBox)target;
                this.tbLogsPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 10:
                ((Button)target).Click += this.BrowseLogsPath;
                break;
            case 11:
                ((Button)target).Click += this.DownloadLogs;
                break;
            case 12:
                this.btnConnect = (Button)target;
                this.btnConnect.Click += this.OnConnectClick;
                break;
            case 13:
                this.btnDisconnect = (Button)target;
                this.btnDisconnect.Click += this.OnDisconnectClick;
                break;
            case 14:
                this.tbStatus = (TextBox)target;
                break;
            case 15:
                this.tbPlataform = (TextBox)target;
                break;
            case 16:
                this.tiProject = (TabItem)target;
                break;
            case 17:
                this.gridProject = (Grid)target;
                break;
            case 18:
                this.tbUploadLocalProjectPath = (TextBox)target;
                this.tbUploadLocalProjectPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 19:
                ((Button)target).Click += this.BrowseUploadLocalPath;
                break;
            case 20:
                this.tbUploadTargetProjectPath = (TextBox)target;
                this.tbUploadTargetProjectPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 21:
                ((Button)target).Click += this.BrowseUploadTargetPath;
                break;
            case 22:
                // elIsRunning is stored without any handler, so the running indicator changes only
                // when code sets its properties.
                this.elIsRunning = (Ellipse)target;
                break;
            case 23:
                ((Button)target).Click += this.OnRunClick;
                break;
            case 24:
                ((Button)target).Click += this.OnStopClick;
                break;
            case 25:
                ((Button)target).Click += this.OnDataWatcherClick;
                break;
            case 26:
                ((Button)target).Click += this.OnViewerClick;
                break;
            case 27:
                ((Button)target).Click += this.OnExtraToolClick;
                break;
            case 28:
                ((Button)target).Click += this.OnSettingsToolClick;
                break;
            case 29:
                ((Button)target).Click += this.OnInfoToolClick;
                break;
            case 30:
                this.tbSendFilesPath = (TextBox)target;
                this.tbSendFilesPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 31:
                ((Button)target).Click += this.BrowseSendFilesPath;
                break;
            case 32:
                ((Button)target).Click += this.SendFiles;
                break;
            case 33:
                this.tbDownloadTargetProjectPath = (TextBox)target;
                this.tbDownloadTargetProjectPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 34:
                ((Button)target).Click += this.BrowseDownloadTarget;
                break;
            case 35:
                this.tbDownloadLocalProjectPath = (TextBox)target;
                this.tbDownloadLocalProjectPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 36:
                ((Button)target).Click += this.BrowseDownloadLocal;
                break;
            case 37:
                ((Button)target).Click += this.DownloadProject;
                break;
            case 38:
                this.tbGetFilesPath = (TextBox)target;
                this.tbGetFilesPath.LostFocus += this.OnSettingFieldChanged;
                break;
            case 39:
                ((Button)target).Click += this.BrowseGetFilesPath;
                break;
            case 40:
                ((Button)target).Click += this.OnSendFiles;
                break;
            case 41:
                // Unlike the project and download path boxes, tbWebTargetFolder and tbWebToSave
                // get no LostFocus handler. Edits to them therefore do not pass through
                // OnSettingFieldChanged.
                this.tbWebTargetFolder = (TextBox)target;
                break;
            case 42:
                ((Button)target).Click += this.OnBrowseWebTargetClick;
                break;
            case 43:
                this.tbWebToSave = (TextBox)target;
                break;
            case 44:
                ((Button)target).Click += this.BrowseWebToSave;
                break;
            case 45:
                ((Button)target).Click += this.SaveHtml;
                break;
            case 46:
                // spWebProgressBar and tbStatusWeb are kept as fields so that the save handlers
                // can show progress and status.
                this.spWebProgressBar = (StackPanel)target;
                break;
            case 47:
                this.tbStatusWeb = (TextBlock)target;
                break;
            case 48:
                ((Button)target).Click += this.CancelSave;
                break;
            case 49:
                this.tiLicense = (TabItem)target;
                break;
            case 50:
                this.gridLicense = (Grid)target;
                break;
            case 51:
                this.rbSoftkey = (RadioButton)target;
                // Each license radio button has its own Checked handler: checking rbSoftkey runs
                // DisableHardKeyClick, and checking rbHardkey runs ToggleHardKeyClick. Unchecked
                // is not handled, so switching from one option to the other raises only the newly
                // selected button's Checked event.
                this.rbSoftkey.Checked += this.DisableHardKeyClick;
                break;
            case 52:
                this.rbHardkey = (RadioButton)target;
                this.rbHardkey.Checked += this.ToggleHardKeyClick;
                break;
            case 53:
                ((Button)target).Click += this.Refresh_Click;
                break;
            case 54:
                this.elStatusLicense = (Ellipse)target;
                break;
            case 55:
                this.tbStatusLicense = (TextBlock)target;
                break;
            case 56:
                this.tbTrialExpiration = (TextBlock)target;
                break;
            case 57:
                // The license detail text blocks below are stored without handlers, so their
                // content changes only when code assigns it.
                this.spLicenseFields = (WrapPanel)target;
                break;
            case 58:
                this.tbLicenseFieldEducational = (TextBlock)target;
                break;
            case 59:
                this.tbLicenseFieldTags = (TextBlock)target;
                break;
            case 60:
                this.tbLicenseFieldClients = (TextBlock)target;
                break;
            case 61:
                this.tbLicenseFieldType = (TextBlock)target;
                break;
            case 62:
                this.tbLicenseFieldSerialNumber = (TextBlock)target;
                break;
            case 63:
                this.tbLicenseFieldVersion = (TextBlock)target;
                break;
            case 64:
                // tbOutputPath is stored without a LostFocus handler, so its value is not
                // committed through OnSettingFieldChanged.
                this.tbOutputPath = (TextBox)target;
                break;
            case 65:
                ((Button)target).Click += this.OnBrowseOutputPath;
                break;
            case 66:
                ((Button)target).Click += this.GenerateRequestFile;
                break;
            case 67:
                this.tbLicense = (TextBox)target;
                break;
            case 68:
                ((Button)target).Click += this.BrowseLicenseFileClick;
                break;
            case 69:
                ((Button)target).Click += this.ActivateLicenseClick;
                break;
            case 70:
                // tbAdvanced holds a Button despite its prefix. Because the cast follows the
                // element's real type, the field must stay typed as Button.
                this.tbAdvanced = (Button)target;
                this.tbAdvanced.Click += this.ToggleAdvancedClick;
                break;
            case 71:
                this.gbAdvanced = (GroupBox)target;
                break;
            case 72:
                this.tbOutputBlockPath = (TextBox)target;
                break;
            case 73:
                ((Button)target).Click += this.BrowseOutputBlockPath;
                break;
            case 74:
                this.btnBlock = (Button)target;
                // btnBlock is kept as a field, not cast inline, so code can reach it outside
                // DeactivateLicenseClick.
                this.btnBlock.Click += this.DeactivateLicenseClick;
                break;
            case 75:
                this.tiLogs = (TabItem)target;
                break;
            case 76:
                this.gridLogs = (Grid)target;
                break;
            case 77:
                this.ckbLoggerActive = (CheckBox)target;
                // Checked and Unchecked are paired, so the poll timer follows the checkbox in both
                // directions. In WPF, setting IsChecked from code also raises these events, so
                // programmatic changes start or stop the timer as well.
                this.ckbLoggerActive.Checked += this.StartPollTimer;
                this.ckbLoggerActive.Unchecked += this.StopPollTimer;
                break;
            case 78:
                this.gridLogHost = (Grid)target;
                break;
            case 79:
                this.tiRedundancy = (TabItem)target;
                break;
            case 80:
                this.gridRedundancy = (Grid)target;
                break;
            case 81:
                this.elRunningRedundancy = (Ellipse)target;
                break;
            case 82:
                this.lblStatus = (Label)target;
                break;
            case 83:
                // The toggle button uses Click, not Checked. WPF raises Click on user or
                // automation activation but not when IsChecked is set from code, so updating
                // RunStopRedundancy's state from code does not call ToggleRedundancyServer.
                this.RunStopRedundancy = (ToggleButton)target;
                this.RunStopRedundancy.Click += this.ToggleRedundancyServer;
                break;
            case 84:
                this.bdRedundancyInfo = (Border)target;
                break;
            case 85:
                this.gridInfo = (Grid)target;
                break;
            case 86:
                // The two server ellipses and their text blocks are stored without handlers; code
                // sets them to show each server's state.
                this.elServer1 = (Ellipse)target;
                break;
            case 87:
                this.tbServer1 = (TextBlock)target;
                break;
            case 88:
                this.elServer2 = (Ellipse)target;
                break;
            case 89:
                this.tbServer2 = (TextBlock)target;
                break;
            case 90:
                // Of the three redundancy inputs, only the port box commits through the shared
                // LostFocus handler. The two path boxes below have no LostFocus handler, and their
                // adjacent buttons run OnBrowseProjectClick and OnBrowseLoggerClick.
                this.tbRedundancyTargetPort = (TextBox)target;
                this.tbRedundancyTargetPort.LostFocus += this.OnSettingFieldChanged;
                break;
            case 91:
                this.tbRedundancyTargetProjectPath = (TextBox)target;
                break;
            case 92:
                this.btnChangeProjectFolder = (Button)target;
                this.btnChangeProjectFolder.Click += this.OnBrowseProjectClick;
                break;
            case 93:
                this.tbRedundancyTargetLoggerPath = (TextBox)target;
                break;
            case 94:
                this.btnChangeLoggerFolder = (Button)target;
                this.btnChangeLoggerFolder.Click += this.OnBrowseLoggerClick;
                break;
            case 95:
                this.spButtons = (StackPanel)target;
                break;
            case 96:
                ((Button)target).Click += this.OnOpenViewerClick;
                break;
            case 97:
                // The logger grid is the DataGridFix type from WPFHelpers.Controls, so the markup
                // element must be that type for this cast to succeed.
                this.dgRedundancyLogger = (DataGridFix)target;
                break;
            case 98:
                ((MenuItem)target).Click += this.OnClearLogClick;
                break;
            case 99:
                this.tbConnectionLost = (TextBlock)target;
                break;
            case 100:
                ((Button)target).Click += this.OnCloseClick;
                break;
            default:
                this.isConnectionLost = true;
                break;
        }
    }
}
