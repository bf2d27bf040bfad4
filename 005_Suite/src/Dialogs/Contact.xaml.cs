/*
 * Contact dialog window: Escape closes it, double-clicking the email text copies the main address
 * to the clipboard, and hovering over that text sets a tooltip saying whether the address is
 * already copied.
 */
using System.Windows;
using System.Windows.Input;
using WPFHelpers;
using ConfigSuite.Internationalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for Contact.xaml
    /// </summary>
    public partial class Contact : Window
    {
        public Contact()
        {
            this.InitializeComponent();
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }
        
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        private void tbEmailDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
            Clipboard.SetText(StringTable.Contact_MainEmail);
        }

        private void tbEmailMouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is set again on each hover, so it also reflects clipboard changes made
            // elsewhere since the last double-click.
            if (Clipboard.GetText().Equals(StringTable.Contact_MainEmail))
                tbEmail.ToolTip = StringTable.Contact_Tooltip_Copied;
            else
                tbEmail.ToolTip = StringTable.Contact_Tooltip_ClickToCopy;
        }
    }
}
