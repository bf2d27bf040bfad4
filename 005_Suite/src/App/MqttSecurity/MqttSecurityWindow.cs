/*
 * Shows a modal WPF dialog that edits the MQTT/Sparkplug security settings of one
 * DataExchangeConnection: TLS on or off, server certificate validation with an optional custom CA
 * file, the authentication mode, the user name, and protected broker and client-certificate
 * passwords. The constructor copies the connection's values into private fields, builds every
 * control from those fields, and then refreshes the password status, the enabled states and the
 * path warning. Check-box, radio and text-change events only re-run those refresh methods. The
 * password Set and Clear buttons write their fields at once, while all other fields are rewritten
 * from the controls only when OK is clicked. The connection is only read here; the public getters
 * expose the edited values.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.ProjectSettings.Classes;
using ServiceCommonTypes.DataExchange;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace App.MqttSecurity
{
    /// <summary>
    /// Holds the edited values in private fields with private setters, so only this window changes
    /// them. The control fields are readonly and assigned once in the constructor.
    /// </summary>
    internal sealed class MqttSecurityWindow : Window
    {
        /// <summary>
        /// These are the controls that the enable/disable logic and the OK handler read. The status
        /// text blocks show either a fixed mask or "Not set", never the password itself.
        /// </summary>
        private readonly CheckBox _enableTlsCheckBox;
        private readonly RadioButton _osTrustButton;
        private readonly RadioButton _customCaButton;
        private readonly TextBox _caPathTextBox;
        private readonly Button _browseCaButton;
        private readonly TextBox _usernameTextBox;

        private readonly RadioButton _noAuthButton;
        private readonly RadioButton _usernamePasswordButton;
        private readonly RadioButton _clientCertificateButton;
        private readonly RadioButton _usernamePasswordAndClientCertificateButton;
        private readonly TextBlock _protectedBrokerPasswordStatusTextBlock;
        private readonly Button _setBrokerPasswordButton;
        private readonly Button _clearBrokerPasswordButton;
        private readonly TextBox _clientCertificatePathTextBox;
        private readonly Button _browseClientCertificateButton;
        private readonly TextBlock _protectedCertificatePasswordStatusTextBlock;
        private readonly Button _setCertificatePasswordButton;
        private readonly Button _clearCertificatePasswordButton;
        private readonly TextBlock _pathPortabilityWarningTextBlock;
        /// <summary>
        /// Working copies of the connection's settings. The path, user name and password strings
        /// are set to an empty string when the connection's value is null.
        /// </summary>
        private bool _useTls;
        private string _serverValidationMode;
        private string _caPath;
        private string _authenticationMode;
        private string _userName;
        /// <summary>
        /// Holds a plain-text broker password taken from the connection. Setting a new password
        /// through this dialog empties it and keeps only the protected form in _protectedPassword.
        /// </summary>
        private string _password;
        private string _protectedPassword;
        /// <summary>
        /// Is 1 after a password is set in this dialog and 0 after it is cleared; otherwise it
        /// keeps the value read from the connection.
        /// </summary>
        private int _protectedPasswordVersion;
        private string _clientCertificateMode;
        private string _clientCertificatePath;
        private string _clientCertificateProtectedPassword;
        /// <summary>
        /// Follows the same rule as _protectedPasswordVersion: 1 after Set, 0 after Clear or after
        /// OK with a mode that has no client certificate.
        /// </summary>
        private int _clientCertificateProtectedPasswordVersion;

        public bool UseTls
        {
            get { return _useTls; }
            private set { _useTls = value; }
        }

        /// <summary>
        /// Returns the normalized value from the connection until OK is clicked, and from then on
        /// either CustomCa or OsTrustStore.
        /// </summary>
        public string GetServerValidationMode()
        {
            return _serverValidationMode;
        }

        private void SetServerValidationMode(string value)
        {
            _serverValidationMode = value;
        }

        /// <summary>
        /// Returned even when TLS is off or the OS trust store is chosen, because OK stores the
        /// trimmed text box value regardless of those choices.
        /// </summary>
        public string GetCaCertificatePath()
        {
            return _caPath;
        }

        private void SetCaCertificatePath(string value)
        {
            _caPath = value;
        }

        /// <summary>
        /// Before OK this is the result of ResolveAuthenticationMode; after OK it is one of the
        /// four strings returned by GetSelectedAuthenticationMode.
        /// </summary>
        public string GetAuthenticationMode()
        {
            return _authenticationMode;
        }

        private void SetAuthenticationMode(string value)
        {
            _authenticationMode = value;
        }

        public string UserName
        {
            get { return _userName; }
            private set { _userName = value; }
        }

        /// <summary>
        /// Becomes empty once a password is set or cleared here, or when OK is clicked with a mode
        /// that uses no user name and password.
        /// </summary>
        public string GetPassword()
        {
            return _password;
        }

        private void SetPassword(string value)
        {
            _password = value;
        }

        public string GetProtectedPassword()
        {
            return _protectedPassword;
        }

        private void SetProtectedPassword(string value)
        {
            _protectedPassword = value;
        }

        public int GetProtectedPasswordVersion()
        {
            return _protectedPasswordVersion;
        }

        private void SetProtectedPasswordVersion(int value)
        {
            _protectedPasswordVersion = value;
        }

        /// <summary>
        /// After OK this is Pfx when the chosen mode uses a client certificate, and None otherwise.
        /// </summary>
        public string GetClientCertificateMode()
        {
            return _clientCertificateMode;
        }

        private void SetClientCertificateMode(string value)
        {
            _clientCertificateMode = value;
        }

        public string GetClientCertificatePath()
        {
            return _clientCertificatePath;
        }

        private void SetClientCertificatePath(string value)
        {
            _clientCertificatePath = value;
        }

        public string GetClientCertificateProtectedPassword()
        {
            return _clientCertificateProtectedPassword;
        }

        private void SetClientCertificateProtectedPassword(string value)
        {
            _clientCertificateProtectedPassword = value;
        }

        public int GetClientCertificateProtectedPasswordVersion()
        {
            return _clientCertificateProtectedPasswordVersion;
        }

        private void SetClientCertificateProtectedPasswordVersion(int value)
        {
            _clientCertificateProtectedPasswordVersion = value;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null connection. Order matters here: fields are
        /// loaded before any control is built, because control initializers read them (the radio
        /// IsChecked values and the file row texts). Each handler is attached after its initializer
        /// sets IsChecked or Text, so those initial values don't raise it.
        /// </summary>
        public MqttSecurityWindow(DataExchangeConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            Title = Text("DataExchangeBroker_MqttSecurityTitle", "MQTT/Sparkplug Security");
            Width = 680;
            MinWidth = 620;
            Height = 620;
            MinHeight = 560;
            ResizeMode = ResizeMode.CanResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            UseTls = connection.UseTls;
            SetServerValidationMode(DataExchangeMqttTlsServerValidationModes.Normalize(connection.MqttTlsServerValidationMode));
            SetCaCertificatePath(connection.MqttTlsCustomCaPath ?? "");
            // The mode shown by the radios is derived from the stored mode plus whether a password
            // or client certificate is present; see ResolveAuthenticationMode.
            SetAuthenticationMode(ResolveAuthenticationMode(connection));

            UserName = connection.UserName ?? "";
            SetPassword(connection.Password ?? "");
            SetProtectedPassword(connection.ProtectedPassword ?? "");
            SetProtectedPasswordVersion(connection.ProtectedPasswordVersion);
            SetClientCertificateMode(DataExchangeMqttClientCertificateModes.Normalize(connection.MqttClientCertificateMode));
            SetClientCertificatePath(connection.MqttClientCertificatePath ?? "");
            SetClientCertificateProtectedPassword(connection.MqttClientCertificateProtectedPassword ?? "");
            SetClientCertificateProtectedPasswordVersion(connection.MqttClientCertificateProtectedPasswordVersion);

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock
            {
                Text = Text("DataExchangeBroker_MqttSecurityIntro", "Configure MQTT/Sparkplug TLS server validation and client certificate authentication for this connection. gRPC SmartView certificates are configured globally and are not changed here."),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12)
            });

            _enableTlsCheckBox = new CheckBox
            {
                Content = Text("DataExchangeBroker_MqttSecurityEnableTls", "Enable TLS"),
                IsChecked = UseTls,
                Margin = new Thickness(0, 0, 0, 12)
            };
            _enableTlsCheckBox.Checked += delegate { UpdateDialogState(); };
            _enableTlsCheckBox.Unchecked += delegate { UpdateDialogState(); };
            panel.Children.Add(_enableTlsCheckBox);

            panel.Children.Add(CreateSectionHeader(Text("DataExchangeBroker_MqttSecurityServerValidation", "Server certificate validation")));

            // Exactly one of the two server-validation radios starts checked. Custom CA is checked
            // when the normalized mode equals CustomCa, ignoring case, and the OS trust store is
            // checked for any other value.
            _osTrustButton = new RadioButton
            {
                Content = Text("DataExchangeBroker_MqttSecurityUseOsTrustStore", "Use operating system trust store"),
                GroupName = "ServerValidation",
                IsChecked = !string.Equals(GetServerValidationMode(), "CustomCa", StringComparison.OrdinalIgnoreCase),
                Margin = new Thickness(0, 0, 0, 6)
            };
            _osTrustButton.Checked += delegate { UpdateDialogState(); };
            panel.Children.Add(_osTrustButton);
            _customCaButton = new RadioButton
            {
                Content = Text("DataExchangeBroker_MqttSecurityUseCustomCa", "Use custom CA certificate"),
                GroupName = "ServerValidation",
                IsChecked = string.Equals(GetServerValidationMode(), "CustomCa", StringComparison.OrdinalIgnoreCase),
                Margin = new Thickness(0, 0, 0, 6)
            };
            _customCaButton.Checked += delegate { UpdateDialogState(); };
            panel.Children.Add(_customCaButton);
            // AddFileRow returns the text box and hands back the browse button through out, so
            // UpdateDialogState can enable or disable both together.
            _caPathTextBox = AddFileRow(panel, Text("DataExchangeBroker_MqttTlsCaFileLabel", "CA certificate file"), GetCaCertificatePath(), Text("DataExchangeBroker_MqttSecurityCaFilter", "Certificate files (*.crt;*.cer;*.pem)|*.crt;*.cer;*.pem|All files (*.*)|*.*"), out _browseCaButton);
            panel.Children.Add(CreateSectionHeader(Text("DataExchangeBroker_MqttSecurityAuthentication", "Authentication")));

            // Each authentication radio carries its mode string in Tag and starts checked only if
            // that string matches the resolved mode, ignoring case. If none matches, no radio is
            // checked and OK falls back to None.
            _noAuthButton = CreateAuthenticationRadio(Text("DataExchangeBroker_MqttSecurityAuthNone", "None"), "None");
            panel.Children.Add(_noAuthButton);

            _usernamePasswordButton = CreateAuthenticationRadio(Text("DataExchangeBroker_MqttSecurityAuthUserPassword", "Username / Password"), "UsernamePassword");
            panel.Children.Add(_usernamePasswordButton);

            _clientCertificateButton = CreateAuthenticationRadio(Text("DataExchangeBroker_MqttSecurityAuthClientCertificate", "Client certificate / mTLS"), "ClientCertificate");
            panel.Children.Add(_clientCertificateButton);

            _usernamePasswordAndClientCertificateButton = CreateAuthenticationRadio(Text("DataExchangeBroker_MqttSecurityAuthUserPasswordAndClientCertificate", "Username / Password + Client certificate"), "UsernamePasswordAndClientCertificate");
            panel.Children.Add(_usernamePasswordAndClientCertificateButton);

            _usernameTextBox = AddTextRow(panel, Text("DataExchangeBroker_MqttSecurityUserName", "User name"), UserName);

            // The broker password is never shown or typed in this row. It shows a status text, and
            // the Set and Clear buttons change the stored fields immediately.
            StackPanel passwordPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 8) };
            passwordPanel.Children.Add(new TextBlock { Text = Text("DataExchangeBroker_MqttSecurityBrokerPassword", "Broker password:"), Width = 150, VerticalAlignment = VerticalAlignment.Center });
            _protectedBrokerPasswordStatusTextBlock = new TextBlock { Width = 120, VerticalAlignment = VerticalAlignment.Center };
            passwordPanel.Children.Add(_protectedBrokerPasswordStatusTextBlock);
            _setBrokerPasswordButton = new Button { Content = Text("DataExchangeBroker_MqttSecuritySetCertificatePassword", "Set Password"), Width = 110, Margin = new Thickness(0, 0, 8, 0) };
            _setBrokerPasswordButton.Click += delegate { SetBrokerPassword(); };
            passwordPanel.Children.Add(_setBrokerPasswordButton);
            _clearBrokerPasswordButton = new Button { Content = Text("DataExchangeBroker_MqttSecurityClearCertificatePassword", "Clear Password"), Width = 120 };
            _clearBrokerPasswordButton.Click += delegate { ClearBrokerPassword(); };
            passwordPanel.Children.Add(_clearBrokerPasswordButton);
            panel.Children.Add(passwordPanel);

            panel.Children.Add(CreateSectionHeader(Text("DataExchangeBroker_MqttSecurityClientCertificate", "Client certificate")));
            panel.Children.Add(new TextBlock
            {
                Text = Text("DataExchangeBroker_MqttSecurityPfxOnly", "V1 supports PFX/P12 client certificates."),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 8)
            });
            // The client-certificate file row uses a PFX/P12 filter. Its text box shares the
            // TextChanged handler with the CA row, so an edit to either path refreshes the
            // portability warning.
            _clientCertificatePathTextBox = AddFileRow(panel, Text("DataExchangeBroker_MqttTlsClientCertificateFileLabel", "Client certificate file"), GetClientCertificatePath(), Text("DataExchangeBroker_MqttSecurityPfxFilter", "PFX/P12 files (*.pfx;*.p12)|*.pfx;*.p12|All files (*.*)|*.*"), out _browseClientCertificateButton);

            StackPanel certificatePasswordPanel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 8) };
            certificatePasswordPanel.Children.Add(new TextBlock { Text = Text("DataExchangeBroker_MqttSecurityCertificatePassword", "Certificate password:"), Width = 150, VerticalAlignment = VerticalAlignment.Center });
            _protectedCertificatePasswordStatusTextBlock = new TextBlock { Width = 120, VerticalAlignment = VerticalAlignment.Center };
            certificatePasswordPanel.Children.Add(_protectedCertificatePasswordStatusTextBlock);
            _setCertificatePasswordButton = new Button { Content = Text("DataExchangeBroker_MqttSecuritySetCertificatePassword", "Set Password"), Width = 110, Margin = new Thickness(0, 0, 8, 0) };
            _setCertificatePasswordButton.Click += delegate { SetCertificatePassword(); };
            certificatePasswordPanel.Children.Add(_setCertificatePasswordButton);
            _clearCertificatePasswordButton = new Button { Content = Text("DataExchangeBroker_MqttSecurityClearCertificatePassword", "Clear Password"), Width = 120 };
            _clearCertificatePasswordButton.Click += delegate { ClearCertificatePassword(); };
            certificatePasswordPanel.Children.Add(_clearCertificatePasswordButton);
            panel.Children.Add(certificatePasswordPanel);

            // Stays empty until UpdatePathPortabilityWarning finds an absolute path outside the
            // project and install folders.
            _pathPortabilityWarningTextBlock = new TextBlock
            {
                Foreground = System.Windows.Media.Brushes.DarkGoldenrod,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 8, 0, 0)
            };
            panel.Children.Add(_pathPortabilityWarningTextBlock);

            // The buttons are docked at the bottom before the scroll viewer is added. The scroll
            // viewer, as the last child, then fills the remaining space, so OK and Cancel stay
            // visible while the content scrolls.
            DockPanel dock = new DockPanel { Margin = new Thickness(18) };
            StackPanel buttonPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 16, 0, 0)
            };
            Button okButton = new Button
            {
                Content = Text("DataExchangeBroker_OK", "OK"),
                Width = 90,
                Margin = new Thickness(0, 0, 8, 0),
                IsDefault = true
            };
            // Cancel uses IsCancel and has no handler of its own. Any fields already changed by
            // the password Set and Clear buttons therefore stay changed after Cancel.
            okButton.Click += okButton_Click;
            buttonPanel.Children.Add(okButton);
            Button cancelButton = new Button
            {
                Content = Text("DataExchangeBroker_Cancel", "Cancel"),
                Width = 90,
                IsCancel = true
            };
            buttonPanel.Children.Add(cancelButton);
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            dock.Children.Add(buttonPanel);
            ScrollViewer scrollViewer = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            scrollViewer.Content = panel;
            dock.Children.Add(scrollViewer);
            Content = dock;

            // Runs once all controls exist, so the status texts, enabled states and warning
            // reflect the loaded values. UpdatePasswordStatus already ends with UpdateDialogState
            // itself.
            UpdatePasswordStatus();
            UpdateDialogState();
            UpdatePathPortabilityWarning();
        }

        private static TextBlock CreateSectionHeader(string text)
        {
            return new TextBlock
            {
                Text = text,
                FontWeight = FontWeights.SemiBold,
                Margin = new Thickness(0, 10, 0, 8)
            };
        }

        /// <summary>
        /// Builds a two-column row with a fixed 150-pixel label and a stretching text box, appends
        /// it to the panel and returns the text box. A null value shows as empty.
        /// </summary>
        private TextBox AddTextRow(StackPanel panel, string label, string value)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 4, 0, 8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            TextBlock labelTextBlock = new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(labelTextBlock, 0);
            grid.Children.Add(labelTextBlock);
            TextBox textBox = new TextBox { Text = value ?? "", MinWidth = 320 };
            Grid.SetColumn(textBox, 1);
            grid.Children.Add(textBox);
            panel.Children.Add(grid);
            return textBox;
        }

        /// <summary>
        /// Adds a third auto-width column for a "..." browse button. The button's Tag pairs the
        /// text box with the dialog filter, which lets the single browseButton_Click handler serve
        /// every file row.
        /// </summary>
        private TextBox AddFileRow(StackPanel panel, string label, string value, string filter, out Button browseButton)
        {
            Grid grid = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            TextBlock labelTextBlock = new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(labelTextBlock, 0);
            grid.Children.Add(labelTextBlock);
            TextBox textBox = new TextBox { Text = value ?? "", MinWidth = 320, Margin = new Thickness(0, 0, 8, 0) };
            textBox.TextChanged += caPathTextBox_TextChanged;
            Grid.SetColumn(textBox, 1);
            grid.Children.Add(textBox);
            browseButton = new Button { Content = "...", Width = 34, Tag = new Tuple<TextBox, string>(textBox, filter) };
            browseButton.Click += browseButton_Click;
            Grid.SetColumn(browseButton, 2);
            grid.Children.Add(browseButton);
            panel.Children.Add(grid);
            return textBox;
        }

        /// <summary>
        /// Does nothing when the sender isn't a Button carrying the expected Tag tuple. A chosen
        /// file is written back through ToPortablePathIfPossible; setting Text raises TextChanged,
        /// which updates the warning.
        /// </summary>
        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            Tuple<TextBox, string> tag = button == null ? null : button.Tag as Tuple<TextBox, string>;
            if (tag == null)
                return;

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = tag.Item2;
                dialog.CheckFileExists = true;
                dialog.Multiselect = false;
                // The current text is resolved first so the dialog opens in that file's folder
                // when the folder exists. Any exception while taking the directory is ignored, so
                // a malformed path only loses the starting folder.
                string currentResolved = Kernel.DataExchange.MqttDataExchangeSecurityHelper.ResolveCertificatePath(tag.Item1.Text);
                if (!string.IsNullOrWhiteSpace(currentResolved))
                {
                    try
                    {
                        string currentDirectory = Path.GetDirectoryName(currentResolved);
                        if (!string.IsNullOrWhiteSpace(currentDirectory) && Directory.Exists(currentDirectory))
                            dialog.InitialDirectory = currentDirectory;
                    }
                    catch
                    {
                    }
                }
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    tag.Item1.Text = ToPortablePathIfPossible(dialog.FileName);
            }
        }

        /// <summary>
        /// Turns an absolute path into one relative to the project folder, failing that into one
        /// relative to the install folder, and otherwise returns it unchanged. Relative paths pass
        /// through, null becomes an empty string, and blank text is returned as is. Example with
        /// ProjectPath C:\Proj: C:\Proj\certs\ca.pem becomes certs\ca.pem, while D:\keys\ca.pem
        /// stays absolute. The project is tried first, so a file under both roots becomes relative
        /// to the project.
        /// </summary>
        private static string ToPortablePathIfPossible(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return path ?? "";

            if (!Path.IsPathRooted(path))
                return path;

            if (IsPathUnder(path, Kernel.Helpers.Paths.ProjectPath, out string relativeToProject))
                return relativeToProject;

            if (IsPathUnder(path, Kernel.Helpers.Paths.InstallPath, out string relativeToApp))
                return relativeToApp;

            return path;
        }

        /// <summary>
        /// Returns false with an empty relativePath when either argument is null or blank. Any
        /// exception from path text that can't be made full also returns false.
        /// </summary>
        private static bool IsPathUnder(string path, string root, out string relativePath)
        {
            relativePath = "";
            if (string.IsNullOrWhiteSpace(path) || string.IsNullOrWhiteSpace(root))
                return false;

            try
            {
                string fullPath = Path.GetFullPath(path);
                string fullRoot = Path.GetFullPath(root);
                // The trailing separator keeps the prefix test to whole folder names. Without it,
                // root C:\Proj would match C:\Project2\ca.pem. With it, the root folder C:\Proj
                // itself does not start with C:\Proj\ and is rejected.
                if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    fullRoot += Path.DirectorySeparatorChar;
                if (!fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase))
                    return false;

                relativePath = Path.GetRelativePath(fullRoot, fullPath);
                // Rejects an empty result or one starting with "..". The prefix test ignores case,
                // so relativePath may be set even when false is returned here.
                return !string.IsNullOrWhiteSpace(relativePath) && !relativePath.StartsWith("..", StringComparison.Ordinal);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows a small modal window, owned by this dialog, with a PasswordBox. Only the OK click
        /// sets accepted, so Cancel, Escape or closing the window returns false and leaves password
        /// empty. OK with nothing typed still returns true with an empty string, which the callers
        /// pass to Protect.
        /// </summary>
        private bool PromptForPassword(string title, string prompt, out string password)
        {
            password = "";
            Window window = new Window
            {
                Owner = this,
                Title = title,
                Width = 420,
                Height = 170,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = prompt, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            PasswordBox box = new PasswordBox { Margin = new Thickness(0, 0, 0, 12) };
            panel.Children.Add(box);
            StackPanel buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = Text("DataExchangeBroker_OK", "OK"), Width = 80, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            bool accepted = false;
            ok.Click += delegate { accepted = true; window.DialogResult = true; };
            buttons.Children.Add(ok);
            Button cancel = new Button { Content = Text("DataExchangeBroker_Cancel", "Cancel"), Width = 80, IsCancel = true };
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            window.Content = panel;
            window.ShowDialog();
            if (!accepted)
                return false;
            password = box.Password ?? "";
            return true;
        }

        /// <summary>
        /// Recomputes enabled states from the current control values. TLS controls follow the TLS
        /// check box, and the CA path row needs both TLS and custom CA. The user-name row and the
        /// broker-password buttons follow any mode with a user name and password. The certificate
        /// row follows any mode with a client certificate, regardless of TLS. Each Clear button
        /// also needs a stored password. The check box and custom-CA radio are read without a null
        /// check, so they must exist before any call.
        /// </summary>
        private void UpdateDialogState()
        {
            bool enableTls = _enableTlsCheckBox.IsChecked.GetValueOrDefault();
            bool customCa = _customCaButton.IsChecked.GetValueOrDefault();
            // Example: with the combined radio checked, both flags are true, so the user-name row
            // and the certificate row are enabled together.
            bool userNamePassword = (_usernamePasswordButton != null && _usernamePasswordButton.IsChecked.GetValueOrDefault())
                || (_usernamePasswordAndClientCertificateButton != null && _usernamePasswordAndClientCertificateButton.IsChecked.GetValueOrDefault());
            bool clientCertificate = (_clientCertificateButton != null && _clientCertificateButton.IsChecked.GetValueOrDefault())
                || (_usernamePasswordAndClientCertificateButton != null && _usernamePasswordAndClientCertificateButton.IsChecked.GetValueOrDefault());
            if (_osTrustButton != null)
                _osTrustButton.IsEnabled = enableTls;
            if (_customCaButton != null)
                _customCaButton.IsEnabled = enableTls;
            if (_caPathTextBox != null)
                _caPathTextBox.IsEnabled = enableTls && customCa;
            if (_browseCaButton != null)
                _browseCaButton.IsEnabled = enableTls && customCa;
            if (_usernameTextBox != null)
                _usernameTextBox.IsEnabled = userNamePassword;
            if (_setBrokerPasswordButton != null)
                _setBrokerPasswordButton.IsEnabled = userNamePassword;
            if (_clearBrokerPasswordButton != null)
                _clearBrokerPasswordButton.IsEnabled = userNamePassword && HasBrokerPassword();
            if (_clientCertificatePathTextBox != null)
                _clientCertificatePathTextBox.IsEnabled = clientCertificate;
            if (_browseClientCertificateButton != null)
                _browseClientCertificateButton.IsEnabled = clientCertificate;
            if (_setCertificatePasswordButton != null)
                _setCertificatePasswordButton.IsEnabled = clientCertificate;
            if (_clearCertificatePasswordButton != null)
                _clearCertificatePasswordButton.IsEnabled = clientCertificate && DataExchangeCredentialProtector.IsProtected(GetClientCertificateProtectedPassword());
        }

        /// <summary>
        /// Subscribes after IsChecked is set, so building the radio doesn't raise Checked. All four
        /// radios share the Authentication group, so checking one unchecks the others.
        /// </summary>
        private RadioButton CreateAuthenticationRadio(string content, string mode)
        {
            RadioButton radio = new RadioButton
            {
                Content = content,
                GroupName = "Authentication",
                IsChecked = string.Equals(GetAuthenticationMode(), mode, StringComparison.OrdinalIgnoreCase),
                Margin = new Thickness(0, 0, 0, 6),
                Tag = mode
            };
            radio.Checked += authenticationRadio_Checked;
            return radio;
        }

        /// <summary>
        /// Checks the combined radio first, then client certificate, then user name/password, and
        /// returns None when none is checked. The returned strings equal the radios' Tag values.
        /// </summary>
        private string GetSelectedAuthenticationMode()
        {
            if (_usernamePasswordAndClientCertificateButton.IsChecked.GetValueOrDefault())
                return "UsernamePasswordAndClientCertificate";
            if (_clientCertificateButton.IsChecked.GetValueOrDefault())
                return "ClientCertificate";
            if (_usernamePasswordButton.IsChecked.GetValueOrDefault())
                return "UsernamePassword";
            return "None";
        }

        /// <summary>
        /// True when IsProtected recognizes the protected value or a plain-text password is
        /// present. A connection that still carries only a plain password therefore shows as set,
        /// and its Clear button is enabled.
        /// </summary>
        private bool HasBrokerPassword()
        {
            if (DataExchangeCredentialProtector.IsProtected(GetProtectedPassword()))
                return true;
            return !string.IsNullOrEmpty(GetPassword());
        }

        /// <summary>
        /// Shows the warning when either file path is absolute and outside the project and install
        /// folders, as judged by IsAbsolutePathOutsideProjectOrInstall, and clears the text
        /// otherwise. Both text boxes are checked even when their rows are disabled; a text box not
        /// yet created is passed as null.
        /// </summary>
        private void UpdatePathPortabilityWarning()
        {
            if (_pathPortabilityWarningTextBlock == null)
                return;

            string caPath = _caPathTextBox == null ? null : _caPathTextBox.Text;
            string certificatePath = _clientCertificatePathTextBox == null ? null : _clientCertificatePathTextBox.Text;
            bool absoluteOutsideRoots = Kernel.DataExchange.MqttDataExchangeSecurityHelper.IsAbsolutePathOutsideProjectOrInstall(caPath)
                || Kernel.DataExchange.MqttDataExchangeSecurityHelper.IsAbsolutePathOutsideProjectOrInstall(certificatePath);
            _pathPortabilityWarningTextBlock.Text = absoluteOutsideRoots
                ? Text("DataExchangeBroker_MqttTlsPathPortabilityWarning", "One or more certificate files use an absolute path outside the project/application folder. Runtime on another machine may not find them.")
                : "";
        }

        /// <summary>
        /// Normalizes the stored mode with hasAnyPassword (a non-blank user name or any stored
        /// password), then adds the certificate. If a certificate path is set or the normalized
        /// certificate mode is Pfx, a mode for which UsesUserNamePassword is true becomes
        /// UsernamePasswordAndClientCertificate, and any other becomes ClientCertificate. Example:
        /// stored UsernamePassword with path certs\client.pfx gives the combined mode. Without a
        /// certificate, the normalized mode is returned unchanged.
        /// </summary>
        private static string ResolveAuthenticationMode(DataExchangeConnection connection)
        {
            bool hasAnyPassword = !string.IsNullOrWhiteSpace(connection.UserName) || connection.HasAnyPassword;
            bool hasClientCertificate = !string.IsNullOrWhiteSpace(connection.MqttClientCertificatePath)
                || string.Equals(DataExchangeMqttClientCertificateModes.Normalize(connection.MqttClientCertificateMode), "Pfx", StringComparison.OrdinalIgnoreCase);
            string mode = DataExchangeMqttAuthenticationModes.Normalize(connection.MqttAuthenticationMode, hasAnyPassword);
            if (!hasClientCertificate)
                return mode;
            if (DataExchangeMqttAuthenticationModes.UsesUserNamePassword(mode))
                return "UsernamePasswordAndClientCertificate";
            return "ClientCertificate";
        }

        /// <summary>
        /// Commits the controls to the fields in one pass. Server validation is reduced to CustomCa
        /// or OsTrustStore. The CA path is trimmed and kept even when TLS is off or the OS store is
        /// chosen. Fields for a part the chosen mode doesn't use are emptied. No user name and
        /// password means an empty user name, empty passwords and version 0. No client certificate
        /// means mode None, an empty path, an empty password and version 0. Passwords for parts in
        /// use keep whatever Set or Clear left.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            UseTls = _enableTlsCheckBox.IsChecked.GetValueOrDefault();
            SetServerValidationMode(_customCaButton.IsChecked.GetValueOrDefault() ? "CustomCa" : "OsTrustStore");
            SetCaCertificatePath((_caPathTextBox.Text ?? "").Trim());
            SetAuthenticationMode(GetSelectedAuthenticationMode());
            bool usesUserNamePassword = DataExchangeMqttAuthenticationModes.UsesUserNamePassword(GetAuthenticationMode());
            bool usesClientCertificate = DataExchangeMqttAuthenticationModes.UsesClientCertificate(GetAuthenticationMode());
            UserName = usesUserNamePassword ? (_usernameTextBox.Text ?? "").Trim() : "";
            if (!usesUserNamePassword)
            {
                SetPassword("");
                SetProtectedPassword("");
                SetProtectedPasswordVersion(0);
            }
            SetClientCertificateMode(usesClientCertificate ? "Pfx" : "None");
            SetClientCertificatePath(usesClientCertificate ? (_clientCertificatePathTextBox.Text ?? "").Trim() : "");
            if (!usesClientCertificate)
            {
                SetClientCertificateProtectedPassword("");
                SetClientCertificateProtectedPasswordVersion(0);
            }
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Returns without change when the prompt is cancelled. Otherwise the entered text is
        /// protected and stored with version 1, and the plain-text password is emptied, so only the
        /// protected form remains. UpdatePasswordStatus then refreshes the mask and the Clear
        /// button.
        /// </summary>
        private void SetBrokerPassword()
        {
            string raw;
            if (!PromptForPassword(
                Text("DataExchangeBroker_MqttSecurityBrokerPasswordTitle", "MQTT Broker Password"),
                Text("DataExchangeBroker_MqttSecurityBrokerPasswordPrompt", "Enter the MQTT broker password. The password is saved as protected project data."),
                out raw))
                return;

            SetProtectedPassword(ConfigSuite.ProjectSettings.Classes.DataExchangeCredentialProtector.Protect(raw));
            SetProtectedPasswordVersion(1);
            SetPassword("");
            UpdatePasswordStatus();
        }

        /// <summary>
        /// Empties both password forms and resets the version to 0. HasBrokerPassword then returns
        /// false, so the Clear button becomes disabled.
        /// </summary>
        private void ClearBrokerPassword()
        {
            SetPassword("");
            SetProtectedPassword("");
            SetProtectedPasswordVersion(0);
            UpdatePasswordStatus();
        }

        /// <summary>
        /// Same flow as SetBrokerPassword, but for the certificate password, which has no
        /// plain-text field to empty.
        /// </summary>
        private void SetCertificatePassword()
        {
            string raw;
            if (!PromptForPassword(
                Text("DataExchangeBroker_MqttSecurityCertificatePasswordTitle", "Client Certificate Password"),
                Text("DataExchangeBroker_MqttSecurityCertificatePasswordPrompt", "Enter the client certificate password. The password is saved as protected project data."),
                out raw))
                return;

            SetClientCertificateProtectedPassword(ConfigSuite.ProjectSettings.Classes.DataExchangeCredentialProtector.Protect(raw));
            SetClientCertificateProtectedPasswordVersion(1);
            UpdatePasswordStatus();
        }

        /// <summary>
        /// Resets the certificate password to empty with version 0. The change lands in the fields
        /// at once, not on OK.
        /// </summary>
        private void ClearCertificatePassword()
        {
            SetClientCertificateProtectedPassword("");
            SetClientCertificateProtectedPasswordVersion(0);
            UpdatePasswordStatus();
        }

        /// <summary>
        /// Shows a fixed six-character mask whenever a password is stored, so its length is never
        /// revealed, and the localized "Not set" otherwise. It ends with UpdateDialogState because
        /// the Clear buttons depend on whether a password is stored.
        /// </summary>
        private void UpdatePasswordStatus()
        {
            if (_protectedBrokerPasswordStatusTextBlock != null)
                _protectedBrokerPasswordStatusTextBlock.Text = HasBrokerPassword() ? "******" : Text("DataExchangeBroker_MqttSecurityPasswordNotSet", "Not set");
            if (_protectedCertificatePasswordStatusTextBlock != null)
                _protectedCertificatePasswordStatusTextBlock.Text = DataExchangeCredentialProtector.IsProtected(GetClientCertificateProtectedPassword()) ? "******" : Text("DataExchangeBroker_MqttSecurityPasswordNotSet", "Not set");
            UpdateDialogState();
        }

        /// <summary>
        /// Looks up the key in the string table for the current UI culture. The fallback is used
        /// when the lookup yields null, empty or white space, so a missing translation still shows
        /// the English text.
        /// </summary>
        private static string Text(string key, string fallback)
        {
            string value = ConfigSuite.Internationalization.StringTable.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// AddFileRow attaches this handler to both file text boxes, not only the CA one, so
        /// editing either path refreshes the warning.
        /// </summary>
        private void caPathTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdatePathPortabilityWarning();
        }

        /// <summary>
        /// Shared by all four authentication radios. Handling only Checked is enough, because the
        /// newly selected radio in the group always raises it.
        /// </summary>
        private void authenticationRadio_Checked(object sender, RoutedEventArgs e)
        {
            UpdateDialogState();
        }
    }
}
