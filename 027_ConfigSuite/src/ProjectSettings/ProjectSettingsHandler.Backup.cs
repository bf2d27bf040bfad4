namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Whether the project is backed up when it is opened. True when no project is loaded.
        /// </summary>
        public static bool BackupProjectOnLoad
        {
            get
            {
                if (CurrentProjectSetting is null)
                {
                    return true;
                }
                return CurrentProjectSetting.BackupProjectOnLoad;
            }
            set
            {
                if (CurrentProjectSetting is null)
                {
                    return;
                }
                if (value != CurrentProjectSetting.BackupProjectOnLoad)
                {
                    CurrentProjectSetting.BackupProjectOnLoad = value;
                    saveProjectSettings();
                }
            }
        }
    }
}
