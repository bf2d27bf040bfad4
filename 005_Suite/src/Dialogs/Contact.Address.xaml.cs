using System;
using System.Windows;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using WPFHelpers;

namespace Suite.Dialogs
{    
    /// <summary>
    /// Interaction logic for Contact.
    /// </summary>

    public partial class Contact : Window
    {
        #region Constructors

        /// <summary>
        /// Builds a new instance of the window.
        /// </summary>
        public Contact()
        {
            #region Initialization
            InitializeComponent();
            #endregion

            #region Icon

            this.SetWindowImage("Suite");

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the contact window when the user presses the escape key.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Arguments</param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown on the window catches Escape before any child control can handle it.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Copies the e-mail to clipboard when the user double clicks the Label.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Arguments</param>
        private void tbEmail_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The text copied is the same resource the label shows, so what is pasted matches what
            // is displayed.
            Clipboard.SetText(StringTable.Contact_MainEmail);
        }
        
        /// <summary>
        /// Updates the Label's tooltip when the mouse enters it.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Arguments</param>
        private void tbEmail_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is picked again on every mouse entry, so it reads as copied only while
            // the clipboard still holds exactly the address; anything else on the clipboard,
            // including empty text, gives the click-to-copy hint.
            if (Clipboard.GetText().Equals(StringTable.Contact_MainEmail))
            {
                tbEmail.ToolTip = StringTable.Contact_Tooltip_Copied;
            }
            else 
            {
                tbEmail.ToolTip = StringTable.Contact_Tooltip_ClickToCopy;
            }
        }
        #endregion


    }
}
