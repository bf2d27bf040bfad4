/*
 * Runs the login window, which doubles as an electronic-signature prompt when an IObjectSecurity
 * object is supplied. The constructor fixes the mode, window height and the single domain choice,
 * detecting the users' domain from the machine's domain once if settings have none. EfetuaLogin,
 * reached from the login button or Enter, builds the domain-qualified login and then either checks
 * the signature or calls SecurityHandler.Login. On an expired password it runs a ChangePassword
 * round trip and logs in again. Repeated failures disable the window behind a modal BlockDialog,
 * and Window_Closing refuses to close while it is disabled.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using WPFHelpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SplashScreen = WPFHelpers.Splash.SplashScreen;
using System.DirectoryServices.AccountManagement;
using System;
using System.Collections.Generic;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window, INotifyPropertyChanged
    {
        #region Properties

        private string _domainUser;
        private string _domainPassword;
        private IObjectSecurity _esignObj;

        /// <summary>
        /// Holds the outcome of the last SecurityHandler.Login call, or CANCELLED after the cancel
        /// button; callers read it once the modal dialog returns.
        /// </summary>
        private LoginError loginResult;
        public LoginError LoginResult
        {
            get { return loginResult; }
            private set { loginResult = value; }
        }

        private string _login;
        public string Login
        {
            get { return _login; }
            // Habilita follows every assignment, even when the value has not changed, so it always
            // tracks whether the login text is non-empty.
            set
            {
                Habilita = !string.IsNullOrEmpty(value);

                if (value != _login)
                {
                    _login = value;
                    OnPropertyChanged("Login");
                }
            }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        private bool _isDomainUser;
        public bool IsDomainUser
        {
            get { return _isDomainUser; }
            set
            {
                if (value != _isDomainUser)
                {
                    _isDomainUser = value;
                    OnPropertyChanged("IsDomainUser");
                }
            }
        }

        public bool m_bHabilita = false;
        public bool Habilita
        {
            get { return m_bHabilita; }
            set
            {
                if (m_bHabilita == value)
                    return;

                m_bHabilita = value;
                OnPropertyChanged("Habilita");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// haslogin pre-fills the login and sends focus to the password box. Without hasDomain the
        /// domain row is hidden and the window shrinks to 150. A non-null esignObj switches the
        /// dialog into signature mode.
        /// </summary>
        public LoginDialog(string haslogin = null, bool isDomainUser = false, bool hasDomain = false, string domainUser = null, string domainPassword = null, IObjectSecurity esignObj = null, string commentary = "")
        {
            // Assigned before InitializeComponent so the comment starts out empty rather than
            // null.
            Comment = string.Empty;

            InitializeComponent();

            ConfigurationHelper.SetWindowImage(this, "WPFHelpers");

            // Atualiza o último momento de interação do usuário
            ViewerTagManager.LastUserInteraction = DateTime.Now;

            if (!string.IsNullOrEmpty(haslogin))
            {
                pbPassword.Focus();

                Login = haslogin;
            }
            else
            {
                tbLogin.Focus();
            }

            _domainUser = domainUser;

            _domainPassword = domainPassword;

            _esignObj = esignObj;

            checkDomain.IsChecked = isDomainUser;

            // Domain detection runs only while the setting is empty, and its result is written
            // back to ProjectSettingsHandler, so later dialogs reuse it.
            if (string.IsNullOrEmpty(ProjectSettingsHandler.UsersDomain))
            {
                DetectUsersDomain();
            }

            // The combo only ever offers the one configured domain, and that entry may be empty if
            // detection failed.
            var domainList = new List<string>
            {
                ProjectSettingsHandler.UsersDomain
            };

            comboDomain.ItemsSource = domainList;

            if (!hasDomain)
            {
                gridDomain.Visibility = Visibility.Collapsed;

                this.Height = 150;
            }

            //Alterar título do login (caso seja por Esign)
            if (_esignObj != null)
            {
                Title = StringTable.ESign;
            }
            else
            {
                Title = StringTable.LoginDialog_Title;
            }

            // Signature mode opens rows 4 and 5 for the comment box, and the extra 55 matches
            // their 50 + 5 heights. Example: hasDomain false plus esign gives 150 + 55 = 205.
            if (_esignObj != null && grid.RowDefinitions.Count > 5)
            {
                grid.RowDefinitions[4].Height = new GridLength(50);
                grid.RowDefinitions[5].Height = new GridLength(5);

                this.Height = this.Height + 55;

                if (!string.IsNullOrEmpty(commentary))
                {
                    tbComment.Text = commentary;
                }
            }
        }

        #endregion

        #region Event Handlers

        private void EfetuaLogin(object sender, RoutedEventArgs e)
        {
            // An empty login does nothing; the Enter key can still reach this handler when the
            // login is empty.
            if (string.IsNullOrEmpty(Login))
                return;

            var newLogin = Login.Trim();

            //Authentication by active directory method

            if (IsDomainUser)
            {
                if (newLogin.Contains('@'))
                {
                    var domainStart = newLogin.IndexOf('@') + 1;

                    if (ProjectSettingsHandler.UsersDomain.ToLower().Trim().EndsWith(newLogin.Substring(domainStart, newLogin.Length - domainStart).ToLower().Trim()))
                    {
                        newLogin = newLogin.Substring(0, newLogin.IndexOf('@')).Trim();
                        newLogin = newLogin + "@" + ProjectSettingsHandler.UsersDomain;
                    }
                }
                else
                {
                    newLogin = newLogin + "@" + ProjectSettingsHandler.UsersDomain;
                }
            }

            if (_esignObj != null)
            {
                // In signature mode no session login happens; the credentials and comment are
                // checked only against the object being signed.
                if (SecurityHandler.CanEsignObject(_esignObj, newLogin, pbPassword.Password, this.Comment))
                {
                    DialogResult = true;
                    return;
                }

                CustomMessageBox.Show(this, StringTable.ESignFailed, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // A true result leaves the dialog open for another try. Otherwise the signature
                // attempt fails, is logged, and the current user is logged off.
                if (SecurityHelper.CheckWrongEsignTries(SecurityHandler.FailedLoginAttempts))
                    return;

                DialogResult = false;

                var message = string.Format(StringTable.Security_Logout_EsignTires, SecurityHandler.CurrentUser.Name);

                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Security, message);

                SecurityHandler.logoff(StringTable.Audit_Logout_ESignTries, true);
                return;
            }

            // The selected domain replaces the domainUser passed to the constructor before it goes
            // to Login and TryGetUser.
            if (comboDomain.SelectedValue != null)
            {
                _domainUser = comboDomain.SelectedValue.ToString();
            }

            LoginResult = SecurityHandler.Login(newLogin, pbPassword.Password, _domainUser, _domainPassword, true);

            //Verify if login was sucessful or not.
            switch (LoginResult)
            {
                case LoginError.DONE:
                    // Setting DialogResult on a window shown with ShowDialog closes it and returns
                    // true to the caller.
                    DialogResult = true;
                    return;

                case LoginError.EXPIREDPASSWORD:
                case LoginError.MUSTCHANGEPASSWORD:
                    {
                        User user = SecurityHandler.TryGetUser(newLogin, _domainUser, _domainPassword, true);

                        // If the user cannot be fetched the handler returns silently and the
                        // dialog stays open.
                        if (user == null)
                        {
                            return;
                        }

                        var modifyPwWindow = new ChangePassword(user, StringTable.Expired_Password)
                        {
                            Owner = this,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };

                        var modified = modifyPwWindow.ShowDialog();

                        if (modified.HasValue && modified.Value)
                        {
                            // The new password is read from the change window and sent together
                            // with the old one typed here. Only after the server accepts it is a
                            // second login tried with the new password.
                            var password = modifyPwWindow.GetPassword(user.Password);

                            if (ServiceClientHelper.ChangeUserPassword(newLogin, password, pbPassword.Password, _domainUser, _domainPassword))
                            {
                                LoginResult = SecurityHandler.Login(newLogin, password, _domainUser, _domainPassword, true);

                                if (LoginResult == LoginError.DONE)
                                {
                                    DialogResult = true;
                                }
                            }

                            // The dialog stays open unless the retried login returned DONE.
                            return;
                        }

                        //Cancel message
                        string message = string.Format(StringTable.Login_ExpiredPassword_Cancel, newLogin);

                        // When the owner is the splash screen, the message box goes through the
                        // owner's dispatcher overload.
                        if (Owner is SplashScreen)
                        {
                            CustomMessageBox.Show(Owner.Dispatcher, this, message, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            CustomMessageBox.Show(this, message, StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        return;
                    }

                case LoginError.CANCELLED:
                case LoginError.INVALIDCREDENTIALS:
                case LoginError.INVALIDUSER:
                case LoginError.ERROR:
                default:
                    if (Owner is SplashScreen)
                        CustomMessageBox.Show(Owner.Dispatcher, this, StringTable.Login_Failed, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                        CustomMessageBox.Show(this, StringTable.Login_Failed, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);

                    // A true result means more attempts are allowed, so the user just retries.
                    if (SecurityHelper.CheckBlockLoginTries(SecurityHandler.FailedLoginAttempts))
                        return;

                    // Disabling the window makes Window_Closing cancel any close until the block
                    // dialog has been dismissed and the counter reset.
                    IsEnabled = false;

                    new BlockDialog { Owner = this }.ShowDialog();

                    // Resetting after the block dialog gives the user a fresh set of attempts.
                    SecurityHandler.ResetFailedAttempts();

                    IsEnabled = true;

                    pbPassword.Focus();
                    return;
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Marks the result explicitly, since LoginResult otherwise keeps its default or the
            // last login outcome.
            LoginResult = LoginError.CANCELLED;
            DialogResult = false;
            Close();
        }

        private void Input_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only a bare Enter submits, so Enter with any modifier held is ignored. EfetuaLogin
            // does not read its event args, so passing null is fine.
            if (Keyboard.Modifiers != ModifierKeys.None)
                return;
            if (e.Key == Key.Enter)
                this.EfetuaLogin(sender, null);
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Atualiza o último momento de interação do usuário
            ViewerTagManager.LastUserInteraction = DateTime.Now;
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Atualiza o último momento de interação do usuário
            ViewerTagManager.LastUserInteraction = DateTime.Now;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Atualiza o último momento de interação do usuário
            ViewerTagManager.LastUserInteraction = DateTime.Now;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Atualiza o último momento de interação do usuário
            ViewerTagManager.LastUserInteraction = DateTime.Now;
        }

        /// <summary>
        /// Blocks closing, including by the title bar, while the block dialog is showing.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.IsEnabled)
            {
                e.Cancel = true;
                return;
            }
        }

        #endregion

        #region Internal

        private void DetectUsersDomain()
        {
            try
            {
                // The PrincipalContext connects to the domain of the current machine, and its
                // ConnectedServer name is used as the users' domain.
                var pSrc = new PrincipalContext(ContextType.Domain);

                var domain = pSrc.ConnectedServer ?? "";

                // A null server name is stored as "". Any exception is swallowed, so the setting
                // stays empty and detection runs again the next time the dialog is built.
                ProjectSettingsHandler.UsersDomain = domain;
            }
            catch
            {
            }
        }

        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
