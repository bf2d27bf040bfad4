using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace OutputTabs
{
    /// <summary>
    /// What LogWindow.Connect.cs's Connect fills and the pieces read: the elements of LogWindow.xaml, the loading of
    /// that view, and the two fields the pieces use under other names.
    /// </summary>
    public partial class LogWindow
    {
        internal LogWindow Grid;
        internal MenuItem menuItemFilter;
        internal MenuItem menuItemLogLevel;
        internal RadioButton RatioLevelCritialError;
        internal RadioButton RatioLevelError;
        internal RadioButton RatioLevelWarning;
        internal RadioButton RatioLevelInfo;
        internal RadioButton RatioLevelDebug;
        internal CheckBox chkSaveDumpFiles;
        internal TextBox txtDaysToKeepDumpFiles;
        internal CheckBox chkSaveRuntimeLogFiles;
        internal TextBox txtNumberOfRuntimeLogFilesToKeep;

        /// <summary>The handlers of PropertyChanged (LogWindow.LevelAndFilters.cs), raised by SetChanged.</summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The handlers told that the runtime logger's settings changed: those registered through
        /// RegisterUpdateRuntimeLoggerEvent, which the LogLevel setter calls the same way.
        /// </summary>
        private static UpdateRuntimeLoggerDelegate updateRuntimeLogger => UpdateRuntimeLoggerEvent;

        /// <summary>Loads LogWindow.xaml (compiled without its generated code: Connect is LogWindow.Connect.cs).</summary>
        public void InitializeComponent()
        {
            if (isContentLoaded)
            {
                return;
            }

            isContentLoaded = true;
            Application.LoadComponent(this, new Uri("/OutputTabs;component/logwindow.xaml", UriKind.Relative));
        }
    }
}
