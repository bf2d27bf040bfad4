/*
 * Edits a WhatsAppSetting in a dialog. The constructor copies the object's alias, phone, account
 * SID and auth token into the controls. OK writes the edited values back into the same object and
 * closes with DialogResult true. Cancel closes with false and leaves the object unchanged. When
 * the alias or phone box loses focus, both fields are checked again: OK is enabled only if the
 * alias is non-empty and its upper-cased form is not in the supplied list, and the phone is empty
 * or matches the TwilioPhoneNumber pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.Notifications;
using static Kernel.Helpers.RegularExpressions;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// ManagerWhastAppDlg
    /// </summary>
    public partial class ManagerWhastAppDlg : Window, IDisposable
    {
        private WhatsAppSetting _whatsApp;
        private List<string> _listAlias;
        private bool _disposed;
        /// <summary>
        /// Default grey border brush, put back on a field once it becomes valid again; it is parsed
        /// once at the end of the constructor.
        /// </summary>
        private SolidColorBrush _converter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="project"></param>
        /// <param name="whatsApp"></param>
        public ManagerWhastAppDlg(string project, WhatsAppSetting whatsApp, List<string> listAlias)
        {
            InitializeComponent();
            // Associar imagem a janela
            ConfigurationHelper.SetWindowImage(this, project);

            _whatsApp = whatsApp;
            _listAlias = listAlias;

            SetTextValues();

            // A setting with no alias starts with OK disabled, so it can't be confirmed until the
            // alias box loses focus holding a valid value.
            if (string.IsNullOrEmpty(whatsApp.Alias))
            {
                btnOk.IsEnabled = false;
                tbAlias.Focus();
            }

            _converter = new BrushConverter().ConvertFrom("#FFABADB3") as SolidColorBrush;
        }

        private void SetTextValues()
        {
            tbAlias.Text = _whatsApp.Alias;
            tbPhoneNumber.Text = _whatsApp.Phone;
            tbTwilioAccountSid.Text = _whatsApp.TwilioAccountSID;
            pbTwilioAuthToken.Password = _whatsApp.TwilioAuthToken;
        }

        //Grava os dados escolhidos na configuração do WhatsApp
        private void DefineParameters()
        {
            _whatsApp.Alias = this.tbAlias.Text;
            _whatsApp.Phone = this.tbPhoneNumber.Text;
            _whatsApp.TwilioAccountSID = this.tbTwilioAccountSid.Text;
            _whatsApp.TwilioAuthToken = this.pbTwilioAuthToken.Password;
        }

        //Fecha a janela e define o reultado
        private void btnOK_OnClick(object sender, RoutedEventArgs e)
        {
            DefineParameters();
            DialogResult = true;
            Close();
        }

        //Fecha a janela
        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void TbAlias_LostFocus(object sender, RoutedEventArgs e)
        {
            // Because && short-circuits, the phone box is not checked or recoloured while the
            // alias is invalid, so a stale red or grey phone border can remain.
            btnOk.IsEnabled = Valida(true) && ValidaTelefone();
        }

        private void TbPhoneNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = Valida(true) && ValidaTelefone();
        }

        /// <summary>
        /// With state false this only reports validity and leaves the border and tooltip alone.
        /// </summary>
        private bool Valida(bool state)
        {
            var newAlias = tbAlias.Text;
            if (!string.IsNullOrEmpty(newAlias) && ValidaRepetido(newAlias))
            {
                // The reset happens only when the border is the same red brush set below, since ==
                // on brushes compares references here.
                if (state && tbAlias.BorderBrush == Brushes.Red)
                {
                    tbAlias.BorderBrush = _converter;
                    tbAlias.ToolTip = null;
                }
                return true;
            }

            if (state)
            {
                tbAlias.BorderBrush = Brushes.Red;
                tbAlias.ToolTip = StringTable.Email_Error_Alias;
            }
            return false;
        }

        private bool ValidaRepetido(string newAlias)
        {
            if (string.IsNullOrEmpty(newAlias))
                return false;

            // Only the new alias is upper-cased, so "home" is looked up as "HOME" and a lower-case
            // entry in the list would never match.
            return !_listAlias.Contains(newAlias.ToUpper());
        }

        private bool ValidaTelefone()
        {
            string txt = tbPhoneNumber.Text;
            // An empty number counts as valid, since the phone is optional here.
            bool valid = string.IsNullOrEmpty(txt) || TwilioPhoneNumber.IsMatch(txt);
            if (!valid)
            {
                tbPhoneNumber.BorderBrush = Brushes.Red;
                tbPhoneNumber.ToolTip = StringTable.Email_Error_Alias;
                return false;
            }
            tbPhoneNumber.BorderBrush = _converter;
            tbPhoneNumber.ToolTip = null;
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once _disposed is set.
            if (_disposed)
                return;

            if (disposing)
            {
                _whatsApp = null;
                // This clears the caller's own list, because the dialog holds the same List
                // instance it was given.
                if (_listAlias != null)
                    _listAlias.Clear();
                _listAlias = null;
                _converter = null;
            }
            _disposed = true;
        }
    }
}
