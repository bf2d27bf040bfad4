/*
 * Sets the about window's title, text and icon, and closes it when Escape is pressed.
 */
using System.Windows;
using System.Windows.Input;
using WPFHelpers;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            this.Title = "QUAMELIN SmartView" ;
            txtAbout.Text = "QUAMELIN SmartView" ;
            ConfigurationHelper.SetWindowImage(this, "Suite");

        }

        /// <summary>
        /// A preview handler sees the key before any focused child control handles it, so Escape
        /// closes the window wherever the focus is.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
