namespace ConfigSuite.ProjectSettings.LogLevel
{
    /// <summary>
    /// Ordered from most to least severe, so a lower numeric value means a more serious message.
    /// </summary>
    public enum MessageSeverity
    {
        CriticalError,
        Error,
        Warning,
        Info,
        Debug
    }
}
