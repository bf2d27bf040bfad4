/*
 * WPF dialog that collects a serial number and two permission flags. OK copies the control values
 * into public fields and sets DialogResult true, so callers read the fields after ShowDialog
 * returns true.
 */
namespace Suite.Dialogs
{
    public partial class TemplateSecurityAdd
    {
        #region Properties

        public string SerialNumber;
        public bool CanEdit;
        public bool CanCreateLicense;

        #endregion

        #region Constructors

        public TemplateSecurityAdd()
        {
            InitializeComponent();
            // Focus is set once the window has loaded, so typing goes straight into the serial
            // number box.
            Loaded += (sender, e) => tbId.Focus();
        }

        #endregion

        #region Event handler

        private void okClick(object sender, System.Windows.RoutedEventArgs e)
        {
            CanEdit = ckCanEdit.IsChecked.Value;
            SerialNumber = tbId.Text;
            CanCreateLicense = ckCanCreateLicense.IsChecked.Value;

            DialogResult = true;
            Close();
        }

        #endregion
    }
}
