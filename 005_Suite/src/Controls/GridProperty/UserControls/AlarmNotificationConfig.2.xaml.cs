/*
 * Code-behind for a WPF control that edits the alarm notification list held in the bound
 * AlarmNotificationConfiguration property. An alias typed in tbAlias is added when the user clicks
 * Add or presses Enter, but only if the configuration's CheckAlias accepts it. Removing a
 * notification or one of its actions asks for confirmation first. Adding actions and editing
 * messages apply to the item selected in lbNotifications, and message text is edited in a
 * MessageDlg dialog.
 */
using ConfigSuite.Internationalization;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFHelpers.Dialogs;
using TagsGroupEditor;
using TagsGroupEditor.Dialogs;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class AlarmNotificationConfig : UserControl, IComponentConnector
    {
        public AlarmNotificationConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered under the name "AlarmNotificationConfiguration", which XAML bindings must
        /// use; with default metadata the value stays null until something is bound.
        /// </summary>
        public static readonly DependencyProperty AlarmNotificationProperty = DependencyProperty.Register("AlarmNotificationConfiguration", typeof(AlarmNotification), typeof(AlarmNotificationConfig), new FrameworkPropertyMetadata());

        public AlarmNotification AlarmNotificationConfiguration
        {
            get => (AlarmNotification)GetValue(AlarmNotificationProperty);
            set => SetValue(AlarmNotificationProperty, value);
        }

        private bool CanAddItem(string d)
        {
            // With nothing bound the alias is refused, so Add_Click shows the invalid-alias
            // message instead of dereferencing null.
            if (AlarmNotificationConfiguration == null) return false;
            return AlarmNotificationConfiguration.CheckAlias(d);
        }

        private void Add_Click(object d, RoutedEventArgs e)
        {
            string text = tbAlias.Text;
            // Empty input is ignored without any message.
            if (!string.IsNullOrEmpty(text))
            {
                if (CanAddItem(text))
                {
                    AlarmNotificationItem i = new AlarmNotificationItem(text);
                    // Each new item gets this control's alias check, so later validation on the
                    // item follows the same rule, including the null-configuration case.
                    i.RegisterCheckAliasEvent(CanAlias);
                    AlarmNotificationConfiguration.AlarmNotificationItems.Add(i);
                    // Clearing the box and then selecting, scrolling to and focusing the new item
                    // makes it the target of the next add-action or edit-message click.
                    tbAlias.Text = "";
                    lbNotifications.SelectedItem = i;
                    lbNotifications.ScrollIntoView(i);
                    lbNotifications.Focus();
                }
                else
                {
                    // Also reached when no configuration is bound, because CanAddItem returns
                    // false then.
                    CustomMessageBox.Show(StringTable.AlarmsNotification_InvalidAlias, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                    tbAlias.Focus();
                }
            }
        }

        private bool CanAlias(string d)
        {
            return CanAddItem(d);
        }

        private void RemoveItem_Click(object d, RoutedEventArgs e)
        {
            AlarmNotificationItem alarmNotificationItem = lbNotifications.SelectedItem as AlarmNotificationItem;
            if (alarmNotificationItem != null && CustomMessageBox.Show(StringTable.AlarmsNotification_RemoveQuestion, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The index is captured before Remove because IndexOf returns -1 once the item has
                // left the list.
                AlarmNotificationConfiguration.RemovingItemIndex = AlarmNotificationConfiguration.AlarmNotificationItems.IndexOf(alarmNotificationItem);
                AlarmNotificationConfiguration.AlarmNotificationItems.Remove(alarmNotificationItem);
            }
        }

        private void AddAction_Click(object d, RoutedEventArgs e)
        {
            AlarmNotificationItem alarmNotificationItem = lbNotifications.SelectedItem as AlarmNotificationItem;
            if (alarmNotificationItem != null)
            {
                alarmNotificationItem.AddItem();
            }
        }

        private void RemoveAction_Click(object d, RoutedEventArgs e)
        {
            AlarmNotificationItem alarmNotificationItem = lbNotifications.SelectedItem as AlarmNotificationItem;
            if (alarmNotificationItem != null && CustomMessageBox.Show(StringTable.AlarmsNotification_RemoveQuestion, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The action to remove comes from the clicked button's DataContext, not from a
                // selection; confirmation is asked first, so if the context is not a
                // NotificationItem, a Yes removes nothing.
                if (((d as Button)?.DataContext as NotificationItem) is NotificationItem notificationItem)
                {
                    alarmNotificationItem.RemoveItem(notificationItem);
                }
            }
        }

        private void EditMessage_Click(object d, RoutedEventArgs e)
        {
            if (lbNotifications.SelectedItem is AlarmNotificationItem alarmNotificationItem)
            {
                MessageDlg child = new MessageDlg(alarmNotificationItem);
                bool? flag = child.ShowDialog();
                // ShowDialog returns a nullable bool, and only an explicit true copies Subject and
                // Body back; cancelling or closing leaves the item unchanged.
                if (flag.HasValue && flag.Value)
                {
                    alarmNotificationItem.Subject = child.Subject;
                    alarmNotificationItem.Body = child.Body;
                }
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Passing nulls works because Add_Click reads neither argument; the key event is
                // not marked handled.
                Add_Click(null, null);
            }
        }
    }
}
