/*
 * Asks the user for a name in a modal window. OK accepts only when _name is non-empty. Cancel or
 * Escape closes with DialogResult false, and Enter acts as OK while the OK button is enabled.
 * Callers can seed the text box with setText and read the result through ReturnedName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite;
using WPFHelpers;
using Kernel;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace WPFHelpers.Dialogs
{
    public partial class NameDialog : Window, IDisposable
    {
        public string _name;
        private bool disposed;

        public NameDialog()
        {
            // Starts empty, so btnOk_Click rejects OK until a name is assigned to _name.
            _name = "";
            InitializeComponent();
            txtReturnedName.Focus();
            // PreviewKeyDown tunnels down from the window, so HandleEsc sees Enter and Escape
            // before the focused text box does.
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(HandleEsc);
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        public string ReturnedName
        {
            get { return _name; }
            set { _name = value; }
        }

        public void setText(string txt) 
        {
            txtReturnedName.Text = txt;
            // Selecting the seeded text lets the first keystroke replace it outright.
            txtReturnedName.SelectAll();
        }
        private void btnOk_Click(Object sender, RoutedEventArgs e)
        {
            // Checks the _name field, not the text box. When it is empty, an error is shown and
            // the dialog stays open with no DialogResult set.
            if (_name.Length == 0)
            {
                CustomMessageBox.Show(this, ConfigSuite.Internationalization.StringTable.ErrorEmptyName, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Centrally managed Name ask dialog
        /// </summary>
        public bool AskName()
        {
            // A null dialog result counts as false.
            return WPFHelpers.MockHelper.Mock.notification.GenericShowDialog()??false;
        }

        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (btnOk.IsEnabled)
                {
                    btnOk.Focus();
                    btnOk_Click(sender, e);
                    e.Handled = true;
                }
                return;
            }
            if (e.Key == Key.Escape)
            {
                btnCancel_Click(sender, e);
                e.Handled = true;
                return;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _name = null;
                }
                // The flag makes repeated Dispose calls do nothing.
                this.disposed = true;
            }
        }
    }
}
