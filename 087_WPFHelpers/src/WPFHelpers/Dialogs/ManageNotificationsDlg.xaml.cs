/*
 * A WPF dialog lets the user list, add, edit and remove one kind of notification setting for a
 * project, either email or WhatsApp, picked by the type given to the constructor. The constructor
 * copies the matching list from ProjectSettingsHandler into an observable collection bound to the
 * list box, so changes stay in this window until OK, or a confirmed close, writes a new list back.
 * Add and Edit both go through DoEmail or DoWhatsApp, which open a child dialog and, if it is
 * accepted, mark the window as changed. Selecting an item fills a read-only property panel, and
 * the first item is flagged as sender at load and after each removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Notifications;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Concurrent;
using Microsoft.Data.ConnectionUI;
using ConfigSuite.ProjectSettings;
using WPFHelpers.MockHelper;
using ConfigSuite.Internationalization;
using Newtonsoft.Json;
using Kernel.Helpers;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// Interaction logic for ManageNotificationsDlg.xaml
    /// </summary>
    public partial class ManageNotificationsDlg : Window, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Only the collection matching notificationType is created, and the other stays null for
        /// the window's lifetime. Dispose clears both.
        /// </summary>
        private ObservableCollection<EmailSetting> emails;
        private ObservableCollection<WhatsAppSetting> whatsapps;
        /// <summary>
        /// Set only when a child dialog is accepted in DoEmail or DoWhatsApp. Window_Closing reads
        /// it to decide whether to ask about saving.
        /// </summary>
        private bool hasChanges = false;
        private string project;

        /// <summary>
        /// Fixed at construction. Every handler branches on it to pick the live collection, child
        /// dialog and property fields.
        /// </summary>
        private readonly NotitificationsTypes notificationType;
        private bool disposedValue;

        #endregion Private Fields

        #region Public Constructors


        public ManageNotificationsDlg(string project, NotitificationsTypes type)
        {
            InitializeComponent();
            ConfigurationHelper.SetWindowImage(this, project);

            // Activates the window once it is shown. The handler unsubscribes itself, so this runs
            // only on the first load.
            this.Loaded += this.Window_Loaded;

            this.notificationType = type;
            this.project = project;

            // Hides the group box of the type not in use, so only the fields for the chosen type
            // are visible.
            if (this.notificationType == NotitificationsTypes.Email)
            {
                this.gWhatsApp.Visibility = Visibility.Collapsed;
                this.emails = new ObservableCollection<EmailSetting>(ProjectSettingsHandler.Emails);
            }
            else if (this.notificationType == NotitificationsTypes.WhatsApp)
            {
                this.gEmail.Visibility = Visibility.Collapsed;
                this.whatsapps = new ObservableCollection<WhatsAppSetting>(ProjectSettingsHandler.WhatsApps);
            }

            // The first item in the list is the sender. With an empty list no item is marked, and
            // an item added later through DoEmail is not marked either.
            if (type == NotitificationsTypes.Email)
            {
                if (this.emails.Count > 0)
                    this.emails[0].IsSender = true;
                this.lbItens.ItemsSource = this.emails;
                this.Title = StringTable.AppCommands_ManageEmails_Title;
                this.gbInfo.Header = StringTable.Email_EmailInfo;
            }
            else if (type == NotitificationsTypes.WhatsApp)
            {
                if (this.whatsapps.Count > 0)
                    this.whatsapps[0].IsSender = true;
                this.lbItens.ItemsSource = this.whatsapps;
                this.Title = StringTable.AppCommands_ManageWhatsapp_Title;
                this.gbInfo.Header = StringTable.Email_WhatsappInfo;
            }
        }

        #endregion Public Constructors

        #region Private Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate();
            this.Loaded -= this.Window_Loaded;
        }

        /// <summary>
        /// A fresh, empty setting is handed to the edit path. It joins the collection only if the
        /// child dialog returns true.
        /// </summary>
        private void btAdd_Click(object sender, RoutedEventArgs e)
        {
            if (this.notificationType == NotitificationsTypes.Email)
            {
                EmailSetting email = new EmailSetting();
                this.DoEmail(email);
            }
            else if (this.notificationType == NotitificationsTypes.WhatsApp)
            {
                WhatsAppSetting whatsApp = new WhatsAppSetting();
                this.DoWhatsApp(whatsApp);
            }
        }

        private void btRemove_Click(object sender, RoutedEventArgs e)
        {
            string message;

            if (this.notificationType == NotitificationsTypes.Email)
                message = StringTable.Email_ConfirmDelete;
            else
                message = StringTable.WhatsApp_ConfirmDelete;

            // The confirmation is asked before the selection is checked, so with nothing selected
            // the user still sees the prompt and then nothing is removed.
            if (CustomMessageBox.Show(this, message, StringTable.RemoveTag_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            if (this.notificationType == NotitificationsTypes.Email)
            {
                EmailSetting email = this.lbItens.SelectedItem as EmailSetting;
                if (email == null)
                    return;

                this.emails.Remove(email);
                // Moves the sender flag to whatever is now first. For example, removing A from [A,
                // B, C] flags B. The removed item keeps its own flag.
                if (this.emails.Count > 0)
                    this.emails[0].IsSender = true;
            }
            else if (this.notificationType == NotitificationsTypes.WhatsApp)
            {
                WhatsAppSetting whatsApp = this.lbItens.SelectedItem as WhatsAppSetting;
                if (whatsApp == null)
                    return;

                this.whatsapps.Remove(whatsApp);
                if (this.whatsapps.Count > 0)
                    this.whatsapps[0].IsSender = true;
            }
        }

        /// <summary>
        /// Shares DoEmail and DoWhatsApp with Add. Because the selected item is passed by
        /// reference, the child dialog edits the same object that is shown in the list.
        /// </summary>
        private void btEdit_Click(object sender, RoutedEventArgs e)
        {
            if (this.notificationType == NotitificationsTypes.Email)
            {
                EmailSetting email = this.lbItens.SelectedItem as EmailSetting;
                if (email == null)
                    return;

                this.DoEmail(email);
            }
            else if (this.notificationType == NotitificationsTypes.WhatsApp)
            {
                WhatsAppSetting whatsApp = this.lbItens.SelectedItem as WhatsAppSetting;
                if (whatsApp == null)
                    return;

                this.DoWhatsApp(whatsApp);
            }
        }

        private void DoEmail(EmailSetting item)
        {
            // Collects the upper-cased aliases of every other item for ManageEmailDlg. The item
            // being edited is skipped by reference, so its own alias is left out. Items with a
            // null or empty alias are also skipped.
            List<string> aliases = new List<string>();
            foreach (EmailSetting other in this.emails)
            {
                if (item == other)
                    continue;

                if (!string.IsNullOrEmpty(other.Alias))
                    aliases.Add(other.Alias.ToUpper());
            }

            using (ManageEmailDlg dlg = new ManageEmailDlg(this.project, item, aliases))
            {
                dlg.Owner = this;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog returns a nullable bool. A false result means the user cancelled, and
                // the collection and the change flag stay as they were.
                if (!(bool)dlg.ShowDialog())
                    return;

                this.hasChanges = true;
                // Contains tells an edit from an add. An edited item is already in the collection
                // and changed in place, so the list only needs to be redrawn. A new item is
                // appended.
                if (this.emails.Contains(item))
                    this.lbItens.Items.Refresh();
                else
                    this.emails.Add(item);

                // Calling the handler directly redraws the property panel for the current
                // selection, which the in-place edit would not otherwise trigger. Setting
                // SelectedItem then selects the edited or new item.
                this.lbItens_SelectionChanged(null, null);
                this.lbItens.SelectedItem = item;
            }
        }


        private void DoWhatsApp(WhatsAppSetting item)
        {
            // Same alias collection as DoEmail: upper-cased, skipping the edited item and any
            // empty alias.
            List<string> aliases = new List<string>();
            foreach (WhatsAppSetting other in this.whatsapps)
            {
                if (item == other)
                    continue;

                if (!string.IsNullOrEmpty(other.Alias))
                    aliases.Add(other.Alias.ToUpper());
            }

            using (ManagerWhastAppDlg dlg = new ManagerWhastAppDlg(this.project, item, aliases))
            {
                dlg.Owner = this;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (!(bool)dlg.ShowDialog())
                    return;

                this.hasChanges = true;

                if (this.whatsapps.Contains(item))
                    this.lbItens.Items.Refresh();
                else
                    this.whatsapps.Add(item);

                this.lbItens_SelectionChanged(null, null);
                this.lbItens.SelectedItem = item;
            }
        }

        /// <summary>
        /// Ignores both arguments and reads only the list box selection, which is why DoEmail and
        /// DoWhatsApp can call it with nulls.
        /// </summary>
        private void lbItens_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.notificationType == NotitificationsTypes.Email)
            {
                EmailSetting email = this.lbItens.SelectedItem as EmailSetting;
                if (email != null)
                {
                    if (email.IsSender)
                    {
                        this.tbSender.Visibility = Visibility.Visible;
                        this.tbSender.Text = StringTable.AlarmNotification_EmailSender;
                    }
                    else
                    {
                        this.tbSender.Visibility = Visibility.Collapsed;
                    }

                    this.tbAlias.Text = email.Alias;
                    this.tbEmail.Text = email.Email;
                    this.tbUserName.Text = email.UserName;
                    // Shows a fixed mask rather than the stored password.
                    this.tbPassword.Text = "***";
                    this.tbDisplayName.Text = email.DisplayName;
                    this.tbSmtpHost.Text = email.SmtpClientHost;
                    // The numeric port is turned into text for display.
                    this.tbSmtpPort.Text = email.SmtpClientPort.ToString();
                    this.gPropGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ClearProperties();
                }
            }
            else
            {
                WhatsAppSetting whatsApp = this.lbItens.SelectedItem as WhatsAppSetting;
                if (whatsApp != null)
                {
                    this.gPropGrid.Visibility = Visibility.Visible;

                    if (whatsApp.IsSender)
                    {
                        this.tbSender.Text = StringTable.AlarmNotification_WhatsappSender;
                        this.tbSender.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.tbSender.Visibility = Visibility.Collapsed;
                    }

                    this.tbAlias.Text = whatsApp.Alias;
                    this.tbPhoneNumber.Text = whatsApp.Phone;
                    this.tbTwilioAccountSID.Text = whatsApp.TwilioAccountSID;
                    // Like the email password, the auth token is shown only as a mask.
                    this.tbTwilioAuthToken.Text = "***";
                }
                else
                {
                    this.ClearProperties();
                }
            }
        }

        /// <summary>
        /// Blanks every field of both types, whatever notificationType is, and hides the panel.
        /// This is used when the selection is empty.
        /// </summary>
        private void ClearProperties()
        {
            this.gPropGrid.Visibility = Visibility.Collapsed;
            this.tbAlias.Text = "";
            this.tbEmail.Text = "";
            this.tbUserName.Text = "";
            this.tbPassword.Text = "";
            this.tbDisplayName.Text = "";
            this.tbSmtpHost.Text = "";
            this.tbSmtpPort.Text = "";
            this.tbPhoneNumber.Text = "";
            this.tbTwilioAccountSID.Text = "";
            this.tbTwilioAuthToken.Text = "";
        }

        /// <summary>
        /// Reuses Edit, which returns quietly when nothing is selected.
        /// </summary>
        private void lbItens_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.btEdit_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// The Delete key goes through the same confirmation as the Remove button.
        /// </summary>
        private void lbItens_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
                this.btRemove_Click(sender, new RoutedEventArgs());
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.notificationType == NotitificationsTypes.Email)
            {
                // Hands back a new List built from the collection, so later changes to the
                // collection do not change the stored list.
                ProjectSettingsHandler.Emails = new List<EmailSetting>(this.emails);
            }
            else if (this.notificationType == NotitificationsTypes.WhatsApp)
            {
                ProjectSettingsHandler.WhatsApps = new List<WhatsAppSetting>(this.whatsapps);
            }

            // Cleared before DialogResult is set. Setting DialogResult closes the window and
            // raises Window_Closing, which would otherwise ask again about saving.
            this.hasChanges = false;
            this.DialogResult = true;
        }

        /// <summary>
        /// Closing here still raises Window_Closing, so accepted edits trigger the save prompt even
        /// after Cancel.
        /// </summary>
        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Runs on every close, whether from OK, Cancel or the title bar. With unsaved changes, Yes
        /// saves exactly as OK does, and No discards them.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.hasChanges)
                return;

            if (Mock.notification.Show(this, StringTable.SaveChanges_Dlg, StringTable.Notification, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (this.notificationType == NotitificationsTypes.Email)
                {
                    ProjectSettingsHandler.Emails = new List<EmailSetting>(this.emails);
                }
                else if (this.notificationType == NotitificationsTypes.WhatsApp)
                {
                    ProjectSettingsHandler.WhatsApps = new List<WhatsAppSetting>(this.whatsapps);
                }

                this.DialogResult = true;
                return;
            }

            this.DialogResult = false;
        }

        #endregion Private Methods

        #region IDisposable Support


        /// <summary>
        /// Standard dispose pattern. Dispose(true) releases the collections, and the finalizer call
        /// is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposedValue makes repeat calls do nothing. Clearing the bound collection also empties
        /// the list box before the reference is dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.emails != null)
                    {
                        this.emails.Clear();
                        this.emails = null;
                    }

                    if (this.whatsapps != null)
                    {
                        this.whatsapps.Clear();
                        this.whatsapps = null;
                    }
                }

                disposedValue = true;
            }
        }

        #endregion IDisposable Support
    }
}
