/*
 * A WPF control that edits the tag/value list of a GSetTags object bound through a dependency
 * property. On load the grid is bound to the configuration's TagsAndValues collection. Removal, by
 * row button or Delete key, edits a cloned list and writes it back with UpdateItems. Renaming a
 * row through its TagPicker rejects a name another row already uses and prefixes plain names with
 * "@". Most handlers end by calling ValidateEmptyItem on the configuration.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors.Controls;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using WPFHelpers;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for SetTags.xaml
    /// </summary>
    public partial class SetTags : UserControl
    {
        /// <summary>
        /// Registered with default metadata, so the value stays null until bound; every handler
        /// that uses it checks for null first.
        /// </summary>
        public static readonly DependencyProperty TagsConfigurationProperty = DependencyProperty.Register("TagsConfiguration", typeof(GSetTags), typeof(SetTags), new PropertyMetadata());

        public GSetTags TagsConfiguration
        {
            get => (GSetTags)GetValue(TagsConfigurationProperty);
            set => SetValue(TagsConfigurationProperty, value);
        }

        public SetTags()
        {
            Loaded += OnLoaded;
            InitializeComponent();
        }

        ~SetTags()
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    Loaded -= OnLoaded;
                }));
        }

        #region Init
        /// <summary>
        /// Size changes serve as the point where a TagPicker gets its tag dictionary. This happens
        /// only when the DataContext is a PropertyItem whose Instance is a GButton with a document
        /// that has ScreenTags and a non-null Dic.
        /// </summary>
        private void TagPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var item = DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;

            if (item?.Instance is GButton)
            {
                var button = item.Instance as GButton;
                var document = button.ParentDocument;

                if (document?.ScreenTags != null && document.ScreenTags.Dic != null)
                {
                    TagPicker picker = (TagPicker)sender;
                    picker.ScreenTagsDictionary = document.ScreenTags.Dic;
                }
            }
        }
        /// <summary>
        /// If either the grid or the configuration is missing when Loaded fires, the grid stays
        /// unbound.
        /// </summary>
        private void OnLoaded(object d, RoutedEventArgs e)
        {
            if (dgItems != null && TagsConfiguration != null)
            {
                dgItems.ItemsSource = TagsConfiguration.TagsAndValues;
                TagsConfiguration.ValidateEmptyItem();
            }
        }

        /// <summary>
        /// The button's Tag carries the TagToSet of its row.
        /// </summary>
        private void BtnRemov_Click(object d, RoutedEventArgs e)
        {
            if (d is Button)
                RemoveTag((d as Button).Tag as TagToSet);
        }
        /// <summary>
        /// Does nothing for null or for items not shown in the grid, but ValidateEmptyItem still
        /// runs.
        /// </summary>
        private void RemoveTag(TagToSet d)
        {
            if (d != null)
            {
                if (dgItems.Items.Contains(d))
                {
                    var tags = TagsConfiguration.CloneItems();
                    // The break after the first match is required, because removing from the list
                    // being enumerated would throw on the next iteration.
                    foreach (var _tagsconfig in tags)
                    {
                        // Case-insensitive, so removing "@Speed" also removes a stored "@SPEED".
                        if (_tagsconfig.Tag.ToUpper().CompareTo(d.Tag.ToUpper()) == 0)
                        {

                            tags.Remove(_tagsconfig);
                            break;
                        }
                    }
                    // The edited clone replaces the whole item list.
                    TagsConfiguration.UpdateItems(tags);
                }
            }
            TagsConfiguration?.ValidateEmptyItem();
        }

        private void KeyHandler(object d, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
                RemoveTag(dgItems.SelectedItem as TagToSet);
        }
        private void TagPicker_OnValidateTag()
        {
            if (dgItems.SelectedItem is TagToSet && dgItems.SelectedItem is TagToSet)
            {
                var _DataGridRow = WPFHelpers.MockHelper.Mock.ContainerFromIndex(dgItems.ItemContainerGenerator, dgItems.SelectedIndex, true) as DataGridRow;
                if (_DataGridRow != null)
                {
                    var _TagPicker = WPFHelper.FindVisualChild<TagPicker>(_DataGridRow);
                    if (_TagPicker != null && !string.IsNullOrEmpty(_TagPicker.NameTag))
                    {
                        if (_TagPicker.NameTag.Replace('@'.ToString(), "") != ((TagToSet)dgItems.SelectedItem).Tag.Replace('@'.ToString(), ""))
                        {
                            var _tagName = _TagPicker.NameTag;
                            foreach (TagToSet _tagitem in dgItems.Items)
                            {
                                // A match on another row logs a warning and aborts. A match that
                                // differs from the selected row only in case is allowed. For
                                // example, renaming "@temp" to "Temp" passes the check and is
                                // stored as "@Temp".
                                if (_tagitem.Tag.Replace('@'.ToString(), "").ToLower() == _tagName.Replace('@'.ToString(), "").ToLower())
                                {
                                    if (((TagToSet)dgItems.SelectedItem).Tag.Replace('@'.ToString(), "").ToLower() != _tagName.Replace('@'.ToString(), "").ToLower())
                                    {
                                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.warning, string.Format(ConfigSuite.Internationalization.StringTable.Alarm_Edit_SameName, _tagName));
                                        return;
                                    }
                                }
                            }

                            // Names starting with "@" or "#" are kept as they are. Others get "@",
                            // so "Pressure" becomes "@Pressure".
                            if (!_tagName.StartsWith('@'.ToString()))
                                if (!_tagName.StartsWith('#'.ToString()))
                                    _tagName = $"@{_tagName}";
                            ((TagToSet)dgItems.SelectedItem).Tag = _tagName;
                        }
                    }
                }
            }
            TagsConfiguration?.ValidateEmptyItem();
        }
        #endregion
        /// <summary>
        /// Keeps the configuration's empty-item rule after each change in a picker.
        /// </summary>
        private void TagPicker_OnValidateTagChanged(object d)
        {
            if (TagsConfiguration != null)
            {
                TagsConfiguration.ValidateEmptyItem();
            }
        }
    }
}
