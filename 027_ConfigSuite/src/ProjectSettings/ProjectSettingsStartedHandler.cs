namespace ConfigSuite.ProjectSettings
{
    /// <summary>
    /// Raised after a project settings file has been loaded.
    /// </summary>
    public delegate void ProjectSettingsStartedHandler();
}
