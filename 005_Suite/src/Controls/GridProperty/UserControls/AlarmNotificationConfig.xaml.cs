/*
 * A WPF control that edits an alarm notification configuration bound through a dependency
 * property. Users add items by alias after the configuration validates it, remove items after
 * confirmation, add and remove sub-items of the selected item, and edit the selected item's
 * subject and body in a modal dialog. All actions share the bound configuration object and the
 * list box selection, so the filter and message buttons act on whichever item is currently
 * selected.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls {
    public partial class AlarmNotificationConfig : UserControl {
        /// <summary>
        /// Registered under the same name as the CLR wrapper with default metadata, so it starts as
        /// null until a configuration is bound.
        /// </summary>
        public static readonly DependencyProperty AlarmNotificationProperty;

        static AlarmNotificationConfig() {
            AlarmNotificationProperty = DependencyProperty.Register("AlarmNotificationConfiguration", typeof(TagsGroupEditor.AlarmNotification), typeof(AlarmNotificationConfig), new FrameworkPropertyMetadata());
        }

        public AlarmNotificationConfig() {
            InitializeComponent();
        }

        public TagsGroupEditor.AlarmNotification AlarmNotificationConfiguration {
            get { return (TagsGroupEditor.AlarmNotification)GetValue(AlarmNotificationProperty); }
            set { SetValue(AlarmNotificationProperty, value); }
        }

        /// <summary>
        /// Returns false when no configuration is bound, so adding shows the invalid-alias error
        /// instead of dereferencing null.
        /// </summary>
        private bool CheckAlias(string alias) {
            return AlarmNotificationConfiguration == null ? false : AlarmNotificationConfiguration.CheckAlias(alias);
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e) {
            string alias = tbAlias.Text;
            TagsGroupEditor.AlarmNotificationItem item;
            // An empty alias is ignored silently, with no error dialog.
            if (string.IsNullOrEmpty(alias))
                return;
            if (CheckAlias(alias)) {
                item = new TagsGroupEditor.AlarmNotificationItem(alias);
                // Gives the new item a callback that routes later alias checks back through this
                // control to the same configuration.
                item.RegisterCheckAliasEvent((a) => CheckAlias(a));
                AlarmNotificationConfiguration.AlarmNotificationItems.Add(item);
                tbAlias.Text = "";
                // Selecting, scrolling to and focusing the new item makes the filter and message
                // buttons act on it straight away.
                lbNotifications.SelectedItem = item;
                lbNotifications.ScrollIntoView(item);
                lbNotifications.Focus();
            } else {
                WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.AlarmsNotification_InvalidAlias, ConfigSuite.Internationalization.StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                tbAlias.Focus();
            }
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e) {
            TagsGroupEditor.AlarmNotificationItem itemToRemove = lbNotifications.SelectedItem as TagsGroupEditor.AlarmNotificationItem;
            if (itemToRemove != null) {
                if (WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.AlarmsNotification_RemoveQuestion, ConfigSuite.Internationalization.StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    // The index is recorded before Remove, while IndexOf can still find the item;
                    // after removal it would return -1.
                    AlarmNotificationConfiguration.RemovingItemIndex = AlarmNotificationConfiguration.AlarmNotificationItems.IndexOf(itemToRemove);
                    AlarmNotificationConfiguration.AlarmNotificationItems.Remove(itemToRemove);
                }
            }
        }

        /// <summary>
        /// Pressing Enter adds an item from the alias text box; ButtonAdd_Click never reads its
        /// sender or event arguments, so passing nulls is harmless.
        /// </summary>
        private void lbNotifications_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Return)
                ButtonAdd_Click(null, null);
        }

        private void btnAddFilter_Click(object sender, RoutedEventArgs e) {
            TagsGroupEditor.AlarmNotificationItem item = lbNotifications.SelectedItem as TagsGroupEditor.AlarmNotificationItem;
            if (item != null) {
                item.AddItem();
            }
        }

        /// <summary>
        /// The clicked button's DataContext identifies which sub-item row to remove from the
        /// selected item.
        /// </summary>
        private void btnRemoveFilter_Click(object sender, RoutedEventArgs e) {
            Button btn = sender as Button;
            TagsGroupEditor.AlarmNotificationItem item = lbNotifications.SelectedItem as TagsGroupEditor.AlarmNotificationItem;
            if (item != null) {
                if (WPFHelpers.Dialogs.CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.AlarmsNotification_RemoveQuestion, ConfigSuite.Internationalization.StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes && btn != null) {
                    TagsGroupEditor.NotificationItem subitem = btn.DataContext as TagsGroupEditor.NotificationItem;
                    if (subitem != null)
                        item.RemoveItem(subitem);
                }
            }
        }

        private void btnEditMessage_Click(object sender, RoutedEventArgs e) {
            TagsGroupEditor.AlarmNotificationItem item = lbNotifications.SelectedItem as TagsGroupEditor.AlarmNotificationItem;
            if (item != null) {
                TagsGroupEditor.Dialogs.MessageDlg message = new TagsGroupEditor.Dialogs.MessageDlg(item);
                // ShowDialog returns a nullable bool; only true copies the subject and body back,
                // and any other result leaves the item unchanged.
                bool? toogle = message.ShowDialog();
                if (toogle.HasValue && toogle.Value) {
                    item.Subject = message.Subject;
                    item.Body = message.Body;
                }
            }
        }
    }
}
