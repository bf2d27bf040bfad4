/*
 * Dialog for building a list of logger tags. It fills a list box with the configured runtime
 * logger source tags, strips a leading '@' and skips duplicates. Each valid tag typed into the
 * input box is added the same way, and per-row buttons remove tags. Accept copies the list box
 * items into the public TagsFilter list, sets DialogResult to true and closes, so TagsFilter holds
 * the result only after Accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Controls;

namespace OutputTabs.Dialogs
{
    /// <summary>
    /// Interaction logic for TagsLoggerFilterDlg.xaml
    /// </summary>
    public partial class TagsLoggerFilterDlg : Window
    {
        /// <summary>
        /// Filled only by Accept; it stays empty if the dialog is closed any other way.
        /// </summary>
        public List<string> TagsFilter = new();
        public TagsLoggerFilterDlg()
        {
            InitializeComponent();

            Loaded += TagsLoggerFilterDlg_Loaded;

            foreach (string configured in ProjectSettingsHandler.RuntimeLoggerSourceTagsConfigured)
            {
                string tag = configured;
                // Both "@Motor" and "Motor" become "Motor", so the duplicate check below treats
                // them as the same tag.
                if (tag.StartsWith('@'))
                    tag = tag.Substring(1);

                if (lbTags.Items.Contains(tag))
                    continue;

                lbTags.Items.Add(tag);
            }

            // Every value change of the input runs an add attempt.
            tbTag.GetTextObj().ValorChangedEvent += TbTag_ValorChangedEvent;
        }

        private void TbTag_ValorChangedEvent(object e)
        {
            if (tbTag.TPHasError)
                return;

            string tag = tbTag.NameTag;

            if (string.IsNullOrEmpty(tag))
                return;

            if (tag.StartsWith('@'))
                tag = tag.Substring(1);

            if (!lbTags.Items.Contains(tag))
                lbTags.Items.Add(tag);

            // Clearing the input readies it for the next tag; if this raises the change event
            // again, the empty check stops it.
            tbTag.NameTag = "";
        }

        /// <summary>
        /// When the form is loaded, sets the focus on the tag input.
        /// </summary>
        private void TagsLoggerFilterDlg_Loaded(object e, RoutedEventArgs f)
        {
            // Unsubscribing here means the focus is set only on the first load.
            Loaded -= TagsLoggerFilterDlg_Loaded;
            tbTag.GetFocus();
        }

        private void btAccept_Click(object e, RoutedEventArgs f)
        {
            // Detached first so that no input change can add tags while the items are copied.
            tbTag.GetTextObj().ValorChangedEvent -= TbTag_ValorChangedEvent;

            TagsFilter.Clear();

            foreach (object o in lbTags.Items)
            {
                if (o != null)
                    TagsFilter.Add(o.ToString());
            }

            DialogResult = true;
            Close();
        }

        private void btRemoveTag_Click(object e, RoutedEventArgs f)
        {
            // In a WPF item template, the button's DataContext is that row's tag item.
            if (e is not Button btn)
                return;

            if (btn.DataContext == null)
                return;

            string tag = btn.DataContext.ToString();

            // Removal is by value, and the list keeps each tag only once, so IndexOf finds the
            // clicked row.
            int idx = lbTags.Items.IndexOf(tag);
            if (idx < 0)
                return;

            lbTags.Items.RemoveAt(idx);
        }
    }
}
