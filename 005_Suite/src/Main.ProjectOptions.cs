using ConfigSuite.ProjectSettings;

namespace Suite
{
    /// <summary>
    /// The project's options the ribbon's project settings tab shows when a project opens (InitializeProject,
    /// Main.InitializeProject.cs) and the tag server choice (Main.Ribbon.cs), read under the names the pieces use from the project's
    /// settings that hold them.
    /// </summary>
    public partial class Main
    {
        private bool IsFullScreen { get { return ProjectSettingsHandler.IsFullScreen; } }

        private bool ShowScreensInTrayIcon { get { return ProjectSettingsHandler.ShowScreensInTrayIcon; } }

        private bool ShowLanguagesInTrayIcon { get { return ProjectSettingsHandler.ShowLanguagesInTrayIcon; } }

        private bool EventFallThroughObjects { get { return ProjectSettingsHandler.EventFallThroughObjects; } }

        private bool SaveHTMLWithDocument { get { return ProjectSettingsHandler.SaveHTMLWithDocument; } }

        private int RefreshRate { get { return ProjectSettingsHandler.RefreshRate; } }

        private int RefreshRateWeb { get { return ProjectSettingsHandler.RefreshRateWeb; } }

        private int TimeoutWebViewer { get { return ProjectSettingsHandler.TimeoutWebViewer; } }

        private bool HasEngineeringAccess { get { return ProjectSettingsHandler.HasEngineeringAccess; } }

        /// <summary>The viewer's port as the port box shows it ("" when the project sets none).</summary>
        private string Port { get { return ProjectSettingsHandler.Port.HasValue ? ProjectSettingsHandler.Port.Value.ToString() : ""; } }

        private bool? IsLocalTagServer
        {
            get { return ProjectSettingsHandler.IsLocalTagServer; }
            set { ProjectSettingsHandler.IsLocalTagServer = value; }
        }
    }
}
