namespace ConfigSuite.ProjectSettings
{
    /// <summary>
    /// Access point to one or more ConfigSuite projects stored in different XML files.
    /// </summary>
    public abstract partial class ProjectSettingsHandler
    {
        /// <summary>
        /// Gets or sets the name of default main server for the PULS client.
        /// </summary>
        public static string DefaultMainServer
        {
            get
            {
                // Only DefaultMainServer guards the setter against a missing project; the getters
                // below all fall back to a fixed default instead of throwing.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.DefaultMainServer;

                // With no open project the getter returns an empty string rather than null, so
                // callers can use the result without a null check.
                return "";
            }
            set
            {
                if (CurrentProjectSetting != null)
                {
                    if (CurrentProjectSetting.DefaultMainServer != value)
                    {
                        CurrentProjectSetting.DefaultMainServer = value;
                        // Saving happens only when the value actually changed, so assigning the
                        // same value again never rewrites the project file.
                        saveProjectSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to the image used as background for all Pxxxxx3d and 2d screens in the PHI project.
        /// </summary>
        public static string Background
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.Background;

                return "";
            }
            set
            {
                // Unlike DefaultMainServer, this setter dereferences CurrentProjectSetting without
                // a null check, so it needs an open project.
                if (value != CurrentProjectSetting.Background)
                {
                    CurrentProjectSetting.Background = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets vertical resolution of standard screens.
        /// </summary>
        public static double ResolutionHeight
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.ResolutionHeight;

                // 768 by 1024 is what callers see for the resolution when no project is open; the
                // value is not stored anywhere.
                return 768;
            }
            set
            {
                if (value != CurrentProjectSetting.ResolutionHeight)
                {
                    CurrentProjectSetting.ResolutionHeight = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets horizontal resolution of standard screens.
        /// </summary>
        public static double ResolutionWidth
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.ResolutionWidth;

                return 1024;
            }
            set
            {
                if (value != CurrentProjectSetting.ResolutionWidth)
                {
                    CurrentProjectSetting.ResolutionWidth = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the save type: <see cref="ConfigSuite.ProjectSettings.ProjectSettings.SaveTypes"/>.
        /// </summary>
        public static int SaveType
        {
            get
            {
                if (CurrentProjectSetting != null)

                    return CurrentProjectSetting.SaveType;
                // With no project open the save type reads as 0, whichever entry of
                // ProjectSettings.SaveTypes that is.
                return 0;
            }
            set
            {
                if (value != CurrentProjectSetting.SaveType)
                {
                    CurrentProjectSetting.SaveType = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection path for a connected database (not used by current PHI versions).
        /// </summary>
        public static string DatabaseConnection
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.DatabaseConnection;

                // Unlike the other string settings, this getter returns null rather than an empty
                // string when no project is open.
                return null;
            }
            set
            {
                if (value != CurrentProjectSetting.DatabaseConnection)
                {
                    CurrentProjectSetting.DatabaseConnection = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the flag indicating if the grid lines are displayed in PHI screen editor.
        /// </summary>
        public static bool ShowGrid
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.ShowGrid;

                // Grid lines are shown by default when no project is open.
                return true;
            }
            set
            {
                if (value != CurrentProjectSetting.ShowGrid)
                {
                    CurrentProjectSetting.ShowGrid = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum number of days to keep the events history. Set to <see langword="null"/> to not define a minimum (and thus not a limit).
        /// </summary>
        public static int? DaysToKeepEvents
        {
            get
            {
                // With no project open this returns 0, not null, so callers cannot tell "no
                // project" apart from a stored value of 0 days.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.DaysToKeepEvents;
                else
                    return 0;
            }
            set
            {
                // Comparing nullable ints counts null and 0 as different values, so switching
                // between them triggers a save.
                if (value != CurrentProjectSetting.DaysToKeepEvents)
                {
                    CurrentProjectSetting.DaysToKeepEvents = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the history events database forever (<see langword="true"/>) or allow deleting it (<see langword="false"/>).
        /// </summary>
        public static bool NeverDeleteEventsHistory
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.NeverDeleteEventsHistory;
                else
                    return false;
            }
            set
            {
                if (value != CurrentProjectSetting.NeverDeleteEventsHistory)
                {
                    CurrentProjectSetting.NeverDeleteEventsHistory = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of all 3<sup>rd</sup> party .Net controls used in the project.
        /// </summary>
        public static System.Collections.Generic.List<string> ImportedNetControls
        {
            get
            {
                // The list returned is the one held by the project, so changes made to it go into
                // the settings without calling the setter and without saving. The empty list
                // returned when no project is open is a new instance each time and is not kept.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.ImportedNetControls;
                else
                    return new System.Collections.Generic.List<string>();
            }
            set
            {
                // This compares references, not contents: assigning the same list instance after
                // changing it does not save, while any other instance always saves, even with
                // equal contents.
                if (value != CurrentProjectSetting.ImportedNetControls)
                {
                    CurrentProjectSetting.ImportedNetControls = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating if the events are fall through others dynamic objects.
        /// </summary>
        public static bool EventFallThroughObjects
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.EventFallThroughObjects;

                // Events fall through objects by default when no project is open.
                return true;
            }
            set
            {
                if (value != CurrentProjectSetting.EventFallThroughObjects)
                {
                    CurrentProjectSetting.EventFallThroughObjects = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the save HTML with document flag. If this flag is set, then HTML files are created when saving some documents even if they have not been recently modified.
        /// </summary>
        public static bool SaveHTMLWithDocument
        {
            get
            {
                // The public name uses "HTML" while the stored field is SaveHtmlWithDocument; both
                // refer to the same setting.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.SaveHtmlWithDocument;
                else
                    return false;
            }
            set
            {
                if (value != CurrentProjectSetting.SaveHtmlWithDocument)
                {
                    CurrentProjectSetting.SaveHtmlWithDocument = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the kiosk mode flag. If this flag is set, the PHI runtime can not be closed by the user. 
        /// </summary>
        public static bool KioskMode
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.KioskMode;
                else
                    return false;
            }
            set
            {
                if (value != CurrentProjectSetting.KioskMode)
                {
                    CurrentProjectSetting.KioskMode = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the kiosk language name. If this flag is set, the PHI application always starts with this language. The server variable <see cref="ServerVariablesList.Current.LanguageFileName"/> is ignored.
        /// </summary>
        public static string KioskLanguage
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.KioskLanguage;

                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.KioskLanguage)
                {
                    CurrentProjectSetting.KioskLanguage = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the JalleTix version. The first time ConfigSuite is started, this will be set to the PHI version.
        /// </summary>
        public static string JalleTixVersion
        {
            get
            {
                // An empty string here means no project is open; it is not the value recorded on
                // first start.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.JalleTixVersion;

                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.JalleTixVersion)
                {
                    CurrentProjectSetting.JalleTixVersion = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the redundancy standard <see cref="ConfigSuite.ProjectSettings.ProjectSettings"/> file path. 
        /// </summary>
        public static string RedundancyProjectPath
        {
            get
            {
                // An empty path is returned when no project is open, in the same way as
                // RedundancyLoggerPath.
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.RedundancyProjectPath;

                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.RedundancyProjectPath)
                {
                    CurrentProjectSetting.RedundancyProjectPath = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Gets or sets the redundancy standard <see cref="ConfigSuite.Loggers.Logger"/> file path. 
        /// </summary>
        public static string RedundancyLoggerPath
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.RedundancyLoggerPath;

                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.RedundancyLoggerPath)
                {
                    CurrentProjectSetting.RedundancyLoggerPath = value;
                    saveProjectSettings();
                }
            }
        }


    }
}
