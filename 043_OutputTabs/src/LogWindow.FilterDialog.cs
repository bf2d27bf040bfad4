/*
 * Links the log window to the project's runtime logger source filter settings. Driver-all and
 * project changes are passed on to the window's own change handling. The filter button prefills a
 * dialog from ProjectSettingsHandler and compares its result with the stored settings. Only when
 * something differs does it write the result back, raise the "SourceAll" notification and call the
 * updateRuntimeLogger callback.
 */
using Kernel.Helpers;
using OutputTabs.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Controls;
using ConfigSuite.ProjectSettings;
using System.IO;

namespace OutputTabs {
    /// <summary>
    /// Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : DataGridFix, INotifyPropertyChanged {                                                     
        private void OnSourceDriverAllChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only raises the "SourceDriverAll" property notification; it does not touch project
            // settings.
            SetChanged("SourceDriverAll");
        }

        private void OnProjectChanged(object sender, RoutedEventArgs e) {
            ProjectChanged();
        }

        /// <summary>
        /// Settings are written only when the dialog is confirmed and its result differs from what
        /// is stored.
        /// </summary>
        private void OnConfigureFilterClick(object sender, RoutedEventArgs e)
        {
            RbsLoggerFilterDlg dlg;
            bool? installed;
            bool runtimeLoggerSourceRuleBasedSystem;
            bool runtimeLoggerSourceRuleBasedSystemAdvanced;
            Dictionary<string, List<string>> runtimeLoggerSourceRbsConfigured;
            bool changed = false;
            int num = 0;

            // With "all sources" on, the dialog opens with both the basic and advanced flags
            // ticked, whatever their own stored values are.
            if (ProjectSettingsHandler.RuntimeLoggerSourceAll) runtimeLoggerSourceRuleBasedSystem = true;
            else if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem) runtimeLoggerSourceRuleBasedSystem = true;
            else runtimeLoggerSourceRuleBasedSystem = false;

            if (ProjectSettingsHandler.RuntimeLoggerSourceAll) runtimeLoggerSourceRuleBasedSystemAdvanced = true;
            else if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced) runtimeLoggerSourceRuleBasedSystemAdvanced = true;
            else runtimeLoggerSourceRuleBasedSystemAdvanced = false;

            // Null means no per-file selection is passed to the dialog while "all sources" is on.
            runtimeLoggerSourceRbsConfigured = ProjectSettingsHandler.RuntimeLoggerSourceAll ? null : ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured;
            dlg = new RbsLoggerFilterDlg(runtimeLoggerSourceRuleBasedSystem, runtimeLoggerSourceRuleBasedSystemAdvanced, runtimeLoggerSourceRbsConfigured);
            installed = dlg.ShowDialog();
            // Cancelling or closing the dialog leaves every setting untouched.
            if (installed is null || installed == false) return;

            if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem != dlg.SourceBasic) changed = true;
            if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced != dlg.SourceAdvanced) changed = true;

            if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured is not null)
            {
                foreach (var c in dlg.RuntimeLoggerSourceRbsConfigured)
                {
                    // A dialog key missing from the stored map counts as a change; a null list in
                    // the dialog is skipped rather than compared.
                    if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured.TryGetValue(c.Key, out List<string> list))
                    {
                        if (c.Value is not null)
                        {
                            if (!c.Value.SequenceEqual(list))
                            {
                                changed = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        changed = true;
                        break;
                    }
                }
            }
            else
            {
                // With no stored map, the test is only whether the number of non-empty selections
                // matches the number of .rbs files found.
                foreach (var c in dlg.RuntimeLoggerSourceRbsConfigured)
                {
                    if (c.Value is not null && c.Value.Count > 0) ++num;
                }

                string[] rbsFiles = Directory.GetFiles(Paths.RuleBasedSystemPath, "*.rbs", SearchOption.AllDirectories);
                if (rbsFiles is not null)
                {
                    // Files whose path contains "RuleBasedSystem" are not counted; for example, 3
                    // files with 1 such path gives 2, so 2 non-empty selections count as no
                    // change.
                    int numberOfConfigured = rbsFiles.Count(rbsFile => !rbsFile.Contains("RuleBasedSystem"));
                    if (num != numberOfConfigured) changed = true;
                }
            }

            if (changed)
            {
                // Any change turns off "all sources", so the explicit flags and map take over.
                ProjectSettingsHandler.RuntimeLoggerSourceAll = false;
                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem = dlg.SourceBasic;
                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced = dlg.SourceAdvanced;
                ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured = dlg.RuntimeLoggerSourceRbsConfigured;

                SetChanged("SourceAll");
                // The updateRuntimeLogger callback is optional and is called only when it has been
                // set.
                if (updateRuntimeLogger is not null) updateRuntimeLogger();
            }
        }
    }
}
