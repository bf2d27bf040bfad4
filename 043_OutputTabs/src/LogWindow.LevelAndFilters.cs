/*
 * Handles the log window's severity selection and its source filters. Radio buttons carry a
 * severity name in their Tag: on load a button checks itself if its tag names the current
 * LogLevel, and when checked its tag is mapped to a MessageSeverity. The filter buttons open modal
 * dialogs, write the confirmed choices into ProjectSettingsHandler and then invoke the
 * updateRuntimeLogger delegate, if one is set, so the logger applies them. PropertyChanged is
 * exposed through custom accessors over the propertyChanged field, which SetChanged raises.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using OutputTabs.Dialogs;
using System.Windows.Data;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Controls;
using WPFHelpers.Utils;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace OutputTabs
{
    public partial class LogWindow : DataGridFix, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Subscriptions are forwarded to the propertyChanged delegate field, which is the field
        /// SetChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged 
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        /// <summary>Raises PropertyChanged for one property</summary>
        protected void SetChanged(string prop)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion INotifyPropertyChanged

        private void OnLogLevelChecked(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb != null)
            {
                var value = rb.Tag as string;

                // The current level's name is compared with the tag first, so checking the button
                // that already matches assigns nothing; a tag containing spaces never equals an
                // enum name and always goes through the mapping below.
                if (value != null)
                {
                    //map the tag string to the correct enum
                    if (LogLevel.ToString() != value)
                    {
                        // Only the Debug comparison strips spaces from the tag; the other names
                        // must match exactly. Any tag matching none of the four names falls
                        // through to Fatal, so an unrecognised or misspelled tag selects Fatal.
                        if (nameof(MessageSeverity.Debug) == value.Replace(" ", ""))
                        {
                            LogLevel = MessageSeverity.Debug;
                        }
                        else if (nameof(MessageSeverity.Info) == value)
                        {
                            LogLevel = MessageSeverity.Info;
                        }
                        else if (nameof(MessageSeverity.Error) == value)
                        {
                            LogLevel = MessageSeverity.Error;
                        }
                        else if (nameof(MessageSeverity.Warning) == value)
                        {
                            LogLevel = MessageSeverity.Warning;
                        }
                        else
                        {
                            LogLevel = MessageSeverity.Fatal;
                        }
                    }
                }
            }

            //trigger
            CollectionViewSource.GetDefaultView(logEntries);
        }

        private void OnLogLevelRadioLoaded(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb == null)
            {
                return;
            }

            var value = rb.Tag as string;
            if (value == null)
            {
                return;
            }

            // Spaces are removed before parsing, as in the Debug mapping. The button is only ever
            // set checked, never unchecked. For example, with LogLevel Warning a button tagged
            // "Warning" parses to Warning, which equals LogLevel, so it starts selected.
            if (Enum.TryParse(value.Replace(" ", ""), out MessageSeverity level) && level == LogLevel)
            {
                (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
            }
        }

        private void OnOpenTagsFilterClicked(object sender, RoutedEventArgs e)
        {
            var dlg = new TagsLoggerFilterDlg();
            // ShowDialog yields null or false when the dialog is not confirmed, and both cases
            // leave the settings untouched.
            var result = dlg.ShowDialog();

            if (result == null)
                return;

            if (!result.Value)
                return;

            // The chosen tags replace the stored ones without comparison, so the logger update
            // runs on every confirmed dialog.
            ProjectSettingsHandler.RuntimeLoggerSourceTagsConfigured = dlg.TagsFilter;

            // The delegate is read once into a local, so the null check and the call use the same
            // delegate.
            var changedFilter = updateRuntimeLogger;
            if (changedFilter == null)
            {
                return;
            }
            changedFilter();
        }

        private void OnOpenDriverFilterClicked(object sender, RoutedEventArgs e)
        {
            // When all sources are enabled, the dialog is preset with every driver flag on and no
            // driver configuration, instead of the stored individual values.
            var all_filter = ProjectSettingsHandler.RuntimeLoggerSourceAll;
            var drv_n = all_filter ? true : ProjectSettingsHandler.RuntimeLoggerSourceDriver;
            var drv_r = all_filter ? true : ProjectSettingsHandler.RuntimeLoggerSourceDriverRead;
            var drv_w = all_filter ? true : ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite;
            var drv_cfg = all_filter ? null : ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured;

            var dlg = new DriverLoggerFilterDlg(drv_n, drv_r, drv_w, drv_cfg);
            var result = dlg.ShowDialog();

            if (result == null)
                return;

            if (!result.Value)
                return;

            bool changed = false;
            // The flags are compared against the stored settings, not against the values the
            // dialog was preset with.
            if (ProjectSettingsHandler.RuntimeLoggerSourceDriver != dlg.SourceDriver)
            {
                changed = true;
            }
            if (ProjectSettingsHandler.RuntimeLoggerSourceDriverRead != dlg.SourceDriverRead)
            {
                changed = true;
            }
            if (ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite != dlg.SourceDriverWrite)
            {
                changed = true;
            }

            bool logs_changed = false;
            // A stored configuration is checked per dialog entry. A key missing from storage, or a
            // log list that differs, marks a change. Dialog entries with a null list are skipped,
            // and stored keys absent from the dialog are not checked.
            if (ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured != null)
            {
                foreach(var entry in dlg.RuntimeLoggerSourceDriversConfigured)
                {
                    if (ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured.TryGetValue(entry.Key, out var logs))
                    {
                        if (entry.Value != null)
                        {
                            // SequenceEqual is order-sensitive, so ["a","b"] against ["b","a"]
                            // counts as changed.
                            logs_changed = !entry.Value.SequenceEqual(logs);
                            if (logs_changed)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        //found a key that doesn't exist in the previous configuration ... something changed
                        logs_changed = true;
                        break;
                    }
                }
            }
            else
            {
                //count number of logs selected in the dialog
                int count = 0;
                foreach(var entry in dlg.RuntimeLoggerSourceDriversConfigured)
                {
                    if (entry.Value != null)
                    {
                        count += entry.Value.Count;
                    }
                }

                // With no stored configuration, only the total number of selected logs is compared
                // with the count of .drv files under Paths.DriverPath, subfolders included. For
                // example, 12 files and 12 selected logs counts as unchanged, while 11 counts as
                // changed.
                var drivers = Directory.GetFiles(Paths.DriverPath, "*.drv", SearchOption.AllDirectories);
                if (count != drivers.Length)
                {
                    logs_changed = true;
                }
            }

            if (logs_changed)
            {
                changed = true;
            }

            //check if something with the logs configuration was changed
            if (changed)
            {
                //set the filter
                ProjectSettingsHandler.RuntimeLoggerSourceAll = false;
                // Any change stores all four dialog values together, and clearing
                // RuntimeLoggerSourceAll above makes these individual settings apply.
                ProjectSettingsHandler.RuntimeLoggerSourceDriver = dlg.SourceDriver;
                ProjectSettingsHandler.RuntimeLoggerSourceDriverRead = dlg.SourceDriverRead;
                ProjectSettingsHandler.RuntimeLoggerSourceDriverWrite = dlg.SourceDriverWrite;
                ProjectSettingsHandler.RuntimeLoggerSourceDriversConfigured = dlg.RuntimeLoggerSourceDriversConfigured;

                SetChanged("SourceAll");

                // The logger is refreshed only when something changed, so confirming without edits
                // leaves it as it was.
                var changedFilter = updateRuntimeLogger;
                if (changedFilter == null)
                {
                    return;
                }
                changedFilter();
            }
        }

    }
}
