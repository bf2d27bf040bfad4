using System;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Microsoft.Windows.Controls.Ribbon;
using RibbonComboBox = Microsoft.Windows.Controls.Ribbon.RibbonComboBox;

namespace Suite
{
    /// <summary>
    /// Main's state that its pieces set and read and no piece declared: the project's settings shown in the ribbon
    /// (kept in ProjectSettingsHandler under the same names and announced as the other settings of Main.CanExecute.cs),
    /// the ribbon sections, the timers and windows it keeps, the redundancy state and the tag search's count.
    /// </summary>
    public partial class Main
    {
        private int customToolBarBrush;
        private System.Threading.Timer vrtLabelWarning;
        private RibbonTab RibbonTabRuntimeSection;
        private RibbonTab m_oRibbonTabOpcUaSection;
        private RibbonTab m_oRibbonTabRbsSection;
        private Window demoDownloadWindow;
        private IDisposable _observableFiles;
        private int ObjectsCountToSearchTag;

        public bool IsMaster { get; set; }

        public bool IsTransitive { get; set; }

        public object StartupScreen
        {
            get { return cmbStartupScreen.SelectedItem; }
            set
            {
                cmbStartupScreen.SelectedItem = value;
                ProjectSettingsHandler.StartupScreen = (value as System.Windows.Controls.ContentControl)?.Content as string;
                QueryPropertyChanged("StartupScreen");
            }
        }

        public RibbonComboBoxItem InitialUser
        {
            get { return cbIntialUser.SelectedItem as RibbonComboBoxItem; }
        }

        public bool SecurityOff
        {
            set
            {
                ProjectSettingsHandler.SecurityOff = PermissionConfig._crypt.Encrypt(value.ToString());
                QueryPropertyChanged("SecurityOff");
            }
        }

        public SolidColorBrush BackgroundColor
        {
            get { return new BrushConverter().ConvertFromString(ProjectSettingsHandler.Background ?? "Black") as SolidColorBrush; }
            set
            {
                ProjectSettingsHandler.Background = value.ToString();
                QueryPropertyChanged("BackgroundColor");
            }
        }

        public Size ScalingModifier
        {
            get { return new Size(Math.Max(0, ProjectSettingsHandler.ScalingModifierWidth), Math.Max(0, ProjectSettingsHandler.ScalingModifierHeight)); }
            set
            {
                ProjectSettingsHandler.ScalingModifierWidth = value.Width;
                ProjectSettingsHandler.ScalingModifierHeight = value.Height;
                QueryPropertyChanged("ScalingModifier");
            }
        }

        public string AuditDatabase
        {
            get { return ProjectSettingsHandler.AuditDatabase; }
            set { ProjectSettingsHandler.AuditDatabase = value; }
        }

        // The default main server of the redundancy settings, as its combo box numbers it (UpdateDefaultServerIndex).
        public int DefaultMainServerIndex
        {
            get { return ProjectSettingsHandler.DefaultMainServer == "Server 1" ? 1 : ProjectSettingsHandler.DefaultMainServer == "Server 2" ? 2 : 0; }
            set
            {
                ProjectSettingsHandler.DefaultMainServer = value == 1 ? "Server 1" : value == 2 ? "Server 2" : null;
                QueryPropertyChanged("DefaultMainServerIndex");
            }
        }

        public Visibility ProgressBarValidatingVisibility
        {
            get { return prgBarValidating.Visibility; }
            set { prgBarValidating.Visibility = value; }
        }
    }
}
