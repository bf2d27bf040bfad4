/*
 * Binds the elements of the log grid's markup layout to fields and event handlers, one element per
 * call, keyed by the connection id the layout assigns. Each id selects a fixed cast and a fixed
 * set of subscriptions, so these numbers must stay in step with the layout's numbering. Elements
 * kept in fields, such as the filter menu, the log-level radio buttons and the dump and
 * runtime-log controls, can be read by other parts of LogWindow; the remaining elements only get
 * handlers attached.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace OutputTabs
{
    public partial class LogWindow : WPFHelpers.Controls.DataGridFix, INotifyPropertyChanged, IComponentConnector
    {
        /// <summary>
        /// Attaches the named elements and the event handlers of the layout.
        /// </summary>
        /// <param name="connectionId">The connection identifier.</param>
        /// <param name="target">The target element.</param>
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Every case from 1 to 20 returns, so the flag at the end is set only when the id
            // matches none of them, for example 0 or 21. A target of the wrong type makes its cast
            // throw InvalidCastException.
            switch (connectionId)
            {
                case 1:
                    // Id 1 is cast to LogWindow, so Grid refers to the root element itself.
                    Grid = (LogWindow)target;
                    return;
                case 2:
                    ((ContextMenu)target).Opened += OnProjectChanged;
                    return;
                case 3:
                    ((MenuItem)target).Click += ClearLog;
                    return;
                case 4:
                    ((MenuItem)target).Click += CopySelectedRows;
                    return;
                case 5:
                    menuItemFilter = (MenuItem)target;
                    // The filter menu item reacts to its visibility changing rather than to a
                    // click.
                    menuItemFilter.IsVisibleChanged += OnSourceDriverAllChanged;
                    return;
                case 6:
                    ((Button)target).Click += OnOpenDriverFilterClicked;
                    return;
                case 7:
                    ((Button)target).Click += OnConfigureFilterClick;
                    return;
                case 8:
                    ((Button)target).Click += OnOpenTagsFilterClicked;
                    return;
                case 9:
                    menuItemLogLevel = (MenuItem)target;
                    return;
                case 10:
                    // All five log-level radio buttons (ids 10 to 14) share the same Checked and
                    // Loaded handlers, so those handlers have to tell the buttons apart by sender.
                    RatioLevelCritialError = (RadioButton)target;
                    RatioLevelCritialError.Checked += OnLogLevelChecked;
                    RatioLevelCritialError.Loaded += OnLogLevelRadioLoaded;
                    return;
                case 11:
                    RatioLevelError = (RadioButton)target;
                    RatioLevelError.Checked += OnLogLevelChecked;
                    RatioLevelError.Loaded += OnLogLevelRadioLoaded;
                    return;
                case 12:
                    RatioLevelWarning = (RadioButton)target;
                    RatioLevelWarning.Checked += OnLogLevelChecked;
                    RatioLevelWarning.Loaded += OnLogLevelRadioLoaded;
                    return;
                case 13:
                    RatioLevelInfo = (RadioButton)target;
                    RatioLevelInfo.Checked += OnLogLevelChecked;
                    RatioLevelInfo.Loaded += OnLogLevelRadioLoaded;
                    return;
                case 14:
                    RatioLevelDebug = (RadioButton)target;
                    RatioLevelDebug.Checked += OnLogLevelChecked;
                    RatioLevelDebug.Loaded += OnLogLevelRadioLoaded;
                    return;
                case 15:
                    ((CheckBox)target).PreviewMouseLeftButtonUp += CloseMenu;
                    return;
                case 16:
                    chkSaveDumpFiles = (CheckBox)target;
                    chkSaveDumpFiles.Click += OnSaveDumpFilesChanged;
                    chkSaveDumpFiles.PreviewMouseLeftButtonUp += CloseMenu;
                    return;
                case 17:
                    // Both text boxes (ids 17 and 19) get a LostFocus handler and a PreviewKeyDown
                    // handler each.
                    txtDaysToKeepDumpFiles = (TextBox)target;
                    txtDaysToKeepDumpFiles.LostFocus += LoadDaysToKeepSetting;
                    txtDaysToKeepDumpFiles.PreviewKeyDown += DaysToKeepPreviewKeyDown;
                    return;
                case 18:
                    chkSaveRuntimeLogFiles = (CheckBox)target;
                    chkSaveRuntimeLogFiles.Click += SaveRuntimeLogFilesClick;
                    chkSaveRuntimeLogFiles.PreviewMouseLeftButtonUp += CloseMenu;
                    return;
                case 19:
                    txtNumberOfRuntimeLogFilesToKeep = (TextBox)target;
                    txtNumberOfRuntimeLogFilesToKeep.LostFocus += txtNumberOfRuntimeLogFilesToKeep_LostFocus;
                    txtNumberOfRuntimeLogFilesToKeep.PreviewKeyDown += txtNumberOfRuntimeLogFilesToKeep_PreviewKeyDown;
                    return;
                case 20:
                    ((Button)target).Click += ExportLogToFile;
                    return;
            }

            // Reached only for an id outside 1 to 20.
            isContentLoaded = true;
        }
    }
}
