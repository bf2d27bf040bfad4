namespace Suite.Properties
{
    /// <summary>
    /// The studio's user settings, saved when it exits (Main.DocksAndCommands.cs); the settings file of the project
    /// (Settings.settings and its generated class) is not among the files, so it declares no setting of its own.
    /// </summary>
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());
    }
}
