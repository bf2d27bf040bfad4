/*
 * Collects a serial number and two permission flags in a small modal window. OK copies the inputs
 * into the public fields before closing with DialogResult true, and the caller reads them
 * afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for TemplateSecurityAdd.xaml
    /// </summary>
    public partial class TemplateSecurityAdd : Window
    {
        public string SerialNumber;
        public bool CanEdit;
        public bool CanCreateLicense;

        public TemplateSecurityAdd()
        {
            InitializeComponent();
            Loaded += TemplateSecurityAdd_Loaded;
        }

        private void TemplateSecurityAdd_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the ID box once the window has loaded, so typing can start at once.
            tbId.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SerialNumber = tbId.Text;
            CanEdit = ckCanEdit.IsChecked.Value;
            CanCreateLicense = ckCanCreateLicense.IsChecked.Value;
            DialogResult = true;
            Close();
        }
    }
}
