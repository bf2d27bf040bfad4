/*
 * Backs a WPF editor, hosted in an Xceed property grid, for a GSetTags collection of TagToSet rows
 * shown in the dgItems grid. On Loaded the grid is bound to TagsAndValues. Rows are removed by a
 * row button or the Delete key, and the collection is rebuilt from a clone that leaves out the
 * matching tag. Each row's TagPicker gets the parent document's screen tag dictionary when its
 * size changes. TagPicker_ValidateTag writes the picked name into the selected row unless another
 * row already holds it. Most edits end with a call to ValidateEmptyItem when a configuration is
 * set.
 */
using Editors.Controls;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for settags.xaml
    /// </summary>
    public partial class SetTags : UserControl
    {
        /// <summary>
        /// Dependency property 
        /// </summary>
        public static readonly DependencyProperty TagsConfigurationProperty = DependencyProperty.Register("TagsConfiguration", typeof(Graphics.Objects.Properties.GSetTags), typeof(SetTags), new PropertyMetadata());
        /// <summary>
        /// tags collection
        /// </summary>
        public Graphics.Objects.Properties.GSetTags TagsConfiguration
        {
            // The metadata gives no default, so this returns null until a value is assigned, and
            // every handler below checks for that.
            get { return (Graphics.Objects.Properties.GSetTags)GetValue(TagsConfigurationProperty); }
            set { SetValue(TagsConfigurationProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetTags()
        {
            InitializeComponent();
            // Binding is done in Loaded, so a TagsConfiguration assigned after construction but
            // before loading is the one shown.
            Loaded += SetTags_Loaded;
        }

        /// <summary>
        /// Assigns the tags collection to the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetTags_Loaded(object sender, RoutedEventArgs e)
        {
            // If either is null, the grid stays unbound and ValidateEmptyItem is not called.
            if (dgItems != null && TagsConfiguration != null)
            {
                dgItems.ItemsSource = TagsConfiguration.TagsAndValues;
                TagsConfiguration.ValidateEmptyItem();
            }
        }

        /// <summary>
        /// Assigns the screen tags dictionary to the tag picker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagPicker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Follows PropertyItem, then GButton, then ParentDocument, then ScreenTags.Dic; a null
            // at any step leaves the picker's dictionary unchanged, and each size change assigns
            // it again.
            var item = DataContext as Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem;
            if (item != null)
            {
                var button = item.Instance as Graphics.Objects.GButton;
                if (button != null)
                {
                    var document = button.ParentDocument;
                    if (document != null)
                    {
                        if (document.ScreenTags != null)
                        {
                            if (document.ScreenTags.Dic == null)
                                return;
                            ((TagPicker)sender).ScreenTagsDictionary = document.ScreenTags.Dic;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the item bound to the clicked button. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The row's TagToSet is read from the button's Tag, so only Button senders are
            // handled.
            if (!(sender is Button))
            {
                return;
            }
            RemoveItem((sender as FrameworkElement).Tag as Graphics.Objects.Properties.TagToSet);
        }

        /// <summary>
        /// Removes the item passed as a parameter.
        /// </summary>
        /// <param name="item"></param>
        private void RemoveItem(Graphics.Objects.Properties.TagToSet item)
        {
            // Matching is by tag name ignoring case, and only the first match in the clone is
            // removed: with rows "@Pump" and "@PUMP", removing either one removes whichever comes
            // first in the clone.
            if (item != null && dgItems.Items.Contains(item))
            {
                var items = TagsConfiguration.CloneItems();

                foreach (var current in items)
                {
                    if (current.Tag.ToUpper().CompareTo(item.Tag.ToUpper()) == 0)
                    {
                        // The break ends the foreach right after Remove, so enumeration never
                        // resumes over the list it just changed.
                        items.Remove(current);
                        break;
                    }
                }

                // repopulate the observable collection
                TagsConfiguration.UpdateItems(items);
            }
            // This runs even when nothing was removed, for example when Delete is pressed with no
            // row selected.
            if (TagsConfiguration != null)
                TagsConfiguration.ValidateEmptyItem();
        }

        /// <summary>
        /// Deletes the selected item when the Delete key is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The event is not marked handled, so the grid still receives the Delete key.
            if (e.Key != System.Windows.Input.Key.Delete)
                return;
            RemoveItem(dgItems.SelectedItem as Graphics.Objects.Properties.TagToSet);
        }

        /// <summary>
        /// Applies the tag chosen in the picker to the selected item.
        /// </summary>
        private void TagPicker_ValidateTag()
        {
            
            var tg = TagsConfiguration;
            if (dgItems.SelectedItem is Graphics.Objects.Properties.TagToSet)
            {
                // get the tag
                var row = WPFHelpers.MockHelper.Mock.ContainerFromIndex(dgItems.ItemContainerGenerator, dgItems.SelectedIndex, true) as DataGridRow;
                var picker = row != null ? WPFHelpers.WPFHelper.FindVisualChild<TagPicker>(row) : null;
                // This comparison ignores "@" but not case: picker "Pump" against row "@Pump"
                // counts as unchanged.
                if (picker != null && !string.IsNullOrEmpty(picker.NameTag)
                    && picker.NameTag.Replace("@", "") != (dgItems.SelectedItem as Graphics.Objects.Properties.TagToSet).Tag.Replace("@", ""))
                {
                    string tagName = picker.NameTag;
                    // check if the name already exists
                    if (!(tagName.Replace("@", "").ToLower() == (dgItems.SelectedItem as Graphics.Objects.Properties.TagToSet).Tag.Replace("@", "").ToLower()))
                    {
                        System.Collections.IEnumerator enumerator = ((System.Collections.IEnumerable)dgItems.Items).GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                // Picking "Level" while any row holds "@level" logs a warning and
                                // returns before ValidateEmptyItem runs.
                                if ((((Graphics.Objects.Properties.TagToSet)enumerator.Current).Tag).Replace("@", "").ToLower() == tagName.Replace("@", "").ToLower())
                                {
                                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, string.Format(ConfigSuite.Internationalization.StringTable.Alarm_Edit_SameName, tagName));
                                    return;
                                }
                            }
                        }
                        finally
                        {
                            // The enumerator is disposed only if it implements IDisposable, the
                            // same cleanup a foreach would do.
                            IDisposable disposable = enumerator as IDisposable;
                            if (disposable != null) disposable.Dispose();
                        }
                    }
                    // A name with neither prefix gets "@": "Level" becomes "@Level", while
                    // "#Level" is kept as it is.
                    if (!tagName.StartsWith("@") && !tagName.StartsWith("#"))
                        tagName = "@" + tagName;
                    (dgItems.SelectedItem as Graphics.Objects.Properties.TagToSet).Tag = tagName;
                }
            }
            // tg was captured at the start, so ValidateEmptyItem runs whether or not a rename
            // happened, except after the duplicate return.
            if (tg == null)
                return;

            tg.ValidateEmptyItem();
        }

        /// <summary>
        /// Value change.
        /// </summary>
        /// <param name="sender"></param>
        private void ValueTextBox_ValorChanged(object sender)
        {
            // Value edits change nothing here beyond calling ValidateEmptyItem.
            if (TagsConfiguration == null)
                return;
            TagsConfiguration.ValidateEmptyItem();
        }
    }
}
