/*
 * Exposes the runtime logger's source filters as bindable properties whose values live only in
 * ProjectSettingsHandler, so the window keeps no copy of its own. Each boolean setter writes its
 * setting and reads it back. If the source is now on, it also signals "SourceAll" before
 * signalling its own name. It then calls updateRuntimeLogger when one is assigned.
 * SourceRuleBasedSystemAll is a three-state summary built from both rule-based flags, the per-file
 * tag dictionary and a count of .rbs files on disk, and its setter changes all three settings at
 * once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfigSuite.ProjectSettings;

namespace OutputTabs
{
    /// <summary>
    ///     Interaction logic for LogWindow.xaml
    /// </summary>
    public partial class LogWindow : WPFHelpers.Controls.DataGridFix, INotifyPropertyChanged
    {
        #region Sources

        /// <summary>
        /// The getter reads the setting directly, so any other code that writes
        /// ProjectSettingsHandler is reflected here on the next read.
        /// </summary>
        public bool SourceSystem
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceSystem;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceSystem = value;

                // The check uses the stored setting rather than value. Turning a source on raises
                // "SourceAll" too, while turning it off raises only the property's own name.
                if (ProjectSettingsHandler.RuntimeLoggerSourceSystem)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceSystem");
                // The null-conditional call means nothing is refreshed when no callback has been
                // assigned.
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourceService
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceService;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceService = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceService)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceService");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourceOPCHDA
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceOPCHDA;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceOPCHDA = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceOPCHDA)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceOPCHDA");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourceReport
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceReport;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceReport = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceReport)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceReport");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourceRuleBasedSystem
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceRuleBasedSystem");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourceRuleBasedSystemAdvanced
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceRuleBasedSystemAdvanced");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        /// <summary>
        /// Returns false for "none", true for "everything" and null for a partial rule-based
        /// selection, which suits a three-state check box.
        /// </summary>
        public bool? SourceRuleBasedSystemAll
        {
            get
            {
                // While the overall all-sources setting is on, this summary reports false whatever
                // the rule-based flags are.
                if (ProjectSettingsHandler.RuntimeLoggerSourceAll)
                {
                    return false;
                }
                bool bRbs = ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem;
                bool bAdvanced = ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced;

                // The flag stays true only when the dictionary exists and every list in it is null
                // or empty. A null dictionary clears the flag, so it cannot take the early false
                // exit below.
                bool bRbsAllNotOn = true;
                if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured == null)
                {
                    bRbsAllNotOn = false;
                }
                else
                {
                    foreach (KeyValuePair<string, List<string>> kvp in ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured)
                    {
                        if (kvp.Value != null && kvp.Value.Count > 0)
                        {
                            bRbsAllNotOn = false;
                            break;
                        }
                    }
                }

                // The result is false only if both flags are off and no file has a configured tag.
                if (!bRbs && !bAdvanced && bRbsAllNotOn)
                {
                    return false;
                }

                // A null dictionary stands for "all configured" and yields true. For example, with
                // both flags off and a null dictionary, the first test fails and this line returns
                // true.
                if (ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured == null)
                {
                    return true;
                }

                // Each tag counts once, and each non-empty list adds one more. For example, {"a":
                // [t1, t2], "b": []} gives 2 + 1 + 0 = 3.
                int numTagsConfigured = 0;
                foreach (KeyValuePair<string, List<string>> kvp in ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured)
                {
                    if (kvp.Value != null)
                    {
                        numTagsConfigured += kvp.Value.Count;
                        if (kvp.Value.Count > 0)
                        {
                            numTagsConfigured++;
                        }
                    }
                }

                // The search is recursive below the rule-based path. An exception from GetFiles,
                // such as for a missing directory, leaves this getter unhandled, so each read
                // touches the disk.
                string[] files = System.IO.Directory.GetFiles(Kernel.Helpers.Paths.RuleBasedSystemPath, "*.rbs", System.IO.SearchOption.AllDirectories);
                if (files != null)
                {
                    int numFilesRbs = files.Count(filePath => System.IO.File.Exists(filePath));
                    // True needs the tag count to equal the number of .rbs files still on disk and
                    // both flags on. With three files, the dictionary above and both flags set,
                    // this returns true.
                    if (numTagsConfigured == numFilesRbs && bRbs && bAdvanced)
                    {
                        return true;
                    }
                }

                // Any other mix, including equal counts with only one flag on, is reported as a
                // partial selection.
                return null;
            }
            set
            {
                // A null value acts as a toggle read from the current summary. False becomes true,
                // while true or null becomes false, and reading the getter scans the disk as well.
                bool bEnable = value ?? (SourceRuleBasedSystemAll.HasValue && !SourceRuleBasedSystemAll.Value);

                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem = bEnable;
                ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystemAdvanced = bEnable;

                // Enabling stores null, which the getter treats as fully configured. Disabling
                // stores an empty dictionary, which together with both flags off reads back as
                // false.
                if (bEnable)
                {
                    ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured = null;
                }else
                {
                    ProjectSettingsHandler.RuntimeLoggerSourceRbsConfigured = new Dictionary<string, List<string>>();
                }

                // As with the single-source setters, "SourceAll" is raised only when the
                // rule-based flag ends up on.
                if (ProjectSettingsHandler.RuntimeLoggerSourceRuleBasedSystem)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceRuleBasedSystemAll");
                updateRuntimeLogger?.Invoke();
            }
        }

        /// <summary>
        /// Follows the same write, read-back and notify order as the other single-source setters.
        /// </summary>
        public bool SourceHistory
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceHistory;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceHistory = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceHistory)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceHistory");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        /// <summary>
        /// The recipe source only writes its own setting and leaves every other source flag as it
        /// is.
        /// </summary>
        public bool SourceRecipe
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourceRecipe;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourceRecipe = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourceRecipe)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourceRecipe");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        /// <summary>
        /// SourcePI, SourcePIRead and SourcePIWrite are three independent settings. Setting one
        /// never changes the other two, so a caller must set each one it needs.
        /// </summary>
        public bool SourcePI
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourcePI;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourcePI = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourcePI)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourcePI");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        public bool SourcePIRead
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourcePIRead;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourcePIRead = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourcePIRead)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourcePIRead");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        /// <summary>
        /// The write source refreshes the logger once per assignment, even when the stored value
        /// does not change.
        /// </summary>
        public bool SourcePIWrite
        {
            get => ProjectSettingsHandler.RuntimeLoggerSourcePIWrite;
            set
            {
                ProjectSettingsHandler.RuntimeLoggerSourcePIWrite = value;

                if (ProjectSettingsHandler.RuntimeLoggerSourcePIWrite)
                {
                    SetChanged("SourceAll");
                }

                SetChanged("SourcePIWrite");
                updateRuntimeLogger?.Invoke();

                return;
            }
        }

        #endregion

    }
}
