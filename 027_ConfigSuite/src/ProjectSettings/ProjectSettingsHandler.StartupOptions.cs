using ConfigSuite.ProjectSettings.LogLevel;

namespace ConfigSuite.ProjectSettings;

/// <summary>
/// Handler for project settings.
/// </summary>
public abstract partial class ProjectSettingsHandler
    {

    /// <summary>
    /// Gets the date time historics format with milliseconds.
    /// </summary>
    /// <value>
    /// The date time historics format with separator.
    /// </value>
    public static string DateTimeHistoricsFormatWithSeparator
        {
        get
            {
            // This default applies only when no setting is loaded; otherwise the stored time
            // format is used as given.
            string timeFormat = "hh:mm:ss";
            if (CurrentProjectSetting != null)
                timeFormat = CurrentProjectSetting.TimeFormat;

            string dateTimeHistoricsFormat = timeFormat;
            // ReSharper disable once StringIndexOfIsCultureSpecific.1
            int indexOfSeconds = dateTimeHistoricsFormat.IndexOf("ss");

            // Greater than zero rather than not -1, so a format that begins with "ss" gets no
            // milliseconds, just like a format without seconds. Example: "hh:mm:ss" finds "ss" at
            // 6, and ".fff" goes in at 8, giving "hh:mm:ss.fff".
            if (indexOfSeconds > 0)
                {
                // Only the first "ss" is extended, so a format with two second fields gets
                // milliseconds after the first one only.
                dateTimeHistoricsFormat = dateTimeHistoricsFormat.Insert(indexOfSeconds + 2, ".fff");
                }

            // The result is the date part, one space, then the time part.
            return DateFormatWithSeparator + " " + dateTimeHistoricsFormat;
            }
        }

    /// <summary>
    /// Gets or sets the startup screen.
    /// </summary>
    /// <value>
    /// The startup screen.
    /// </value>
    public static string StartupScreen
        {
        get
            {
            // An empty string means no startup screen is known yet.
            if (CurrentProjectSetting == null)
                return "";

            return CurrentProjectSetting.StartupScreen;
            }
        set
            {
            // Setters require a loaded setting and would throw if it is null. A null value is
            // ignored, and an unchanged value is not written again, so saving happens only on a
            // real change.
            if (value != null && value != CurrentProjectSetting!.StartupScreen)
                {
                CurrentProjectSetting.StartupScreen = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets or sets the initial user.
    /// </summary>
    /// <value>
    /// The initial user.
    /// </value>
    public static string InitialUser
        {
        get
            {
            if (CurrentProjectSetting == null)
                return "Guest";

            // When no setting is loaded, "Guest" is returned. A loaded setting with a null user is
            // passed through despite the null-forgiving operator.
            return CurrentProjectSetting.InitialUser!;
            }
        set
            {
            if (value != null && value != CurrentProjectSetting!.InitialUser)
                {
                CurrentProjectSetting.InitialUser = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets or sets the trend points multipliers.
    /// </summary>
    /// <value>
    /// The trend points multipliers.
    /// </value>
    public static string TrendPointsMultipliers
        {
        get
            {
            // The text is returned as stored. Use TrendPointsMultipliersDouble to get the number,
            // where unknown text falls back to 1.
            if (CurrentProjectSetting == null)
                return "1";

            return CurrentProjectSetting.TrendPointsMultipliers;
            }
        set
            {
            if (value != null && value != CurrentProjectSetting!.TrendPointsMultipliers)
                {
                CurrentProjectSetting.TrendPointsMultipliers = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets the trend points multipliers as a double. Accepted values are 0.1, 0.25, 0.5 and 0.7 (with either a dot
    /// or a comma as decimal separator) and 1, 2, 3, 5 and 10. The value 4 and any other value are taken as 1.
    /// </summary>
    public static double TrendPointsMultipliersDouble =>
        (CurrentProjectSetting?.TrendPointsMultipliers ?? "1") switch
            {
            "0.1" or "0,1" => 0.1,
            "0.25" or "0,25" => 0.25,
            "0.5" or "0,5" => 0.5,
            "0.7" or "0,7" => 0.7,
            "1" or "4" => 1,
            "2" => 2,
            "3" => 3,
            "5" => 5,
            "10" => 10,
            _ => 1
            };

    /// <summary>
    /// Gets or sets user login.
    /// </summary>
    /// <value>
    /// The user login.
    /// </value>
    public static string UserLogin
        {
        get
            {
            if (CurrentProjectSetting == null)
                return "";

            return CurrentProjectSetting.UserLogin!;
            }
        set
            {
            if (value != null && value != CurrentProjectSetting!.UserLogin)
                {
                // Unlike the other setters, this does not call saveProjectSettings, so a new login
                // lasts only in memory until some other change saves the settings.
                CurrentProjectSetting.UserLogin = value;
                }
            }
        }

    /// <summary>
    /// Gets or sets show screens in the tray icon.
    /// </summary>
    /// <value>
    /// The show screens in the tray icon.
    /// </value>
    public static bool ShowScreensInTrayIcon
        {
        get
            {
            // Screens are shown in the tray by default when no setting is loaded.
            if (CurrentProjectSetting == null)
                return true;

            return CurrentProjectSetting.ShowScreensInTrayIcon;
            }
        set
            {
            // Booleans have no null case, so only the change check guards the save.
            if (value != CurrentProjectSetting!.ShowScreensInTrayIcon)
                {
                CurrentProjectSetting.ShowScreensInTrayIcon = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets or sets show languages in the tray icon.
    /// </summary>
    /// <value>
    /// The show languages in the tray icon.
    /// </value>
    public static bool ShowLanguagesInTrayIcon
        {
        get
            {
            if (CurrentProjectSetting == null)
                return true;

            return CurrentProjectSetting.ShowLanguagesInTrayIcon;
            }
        set
            {
            if (value != CurrentProjectSetting!.ShowLanguagesInTrayIcon)
                {
                CurrentProjectSetting.ShowLanguagesInTrayIcon = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets or sets is full screen.
    /// </summary>
    /// <value>
    /// Is full screen.
    /// </value>
    public static bool IsFullScreen
        {
        get
            {
            // Full screen is the default when no setting is loaded.
            if (CurrentProjectSetting == null)
                return true;

            return CurrentProjectSetting.IsFullScreen;
            }
        set
            {
            if (value != CurrentProjectSetting!.IsFullScreen)
                {
                CurrentProjectSetting.IsFullScreen = value;
                saveProjectSettings();
                }
            }
        }

    /// <summary>
    /// Gets or sets the log level.
    /// </summary>
    /// <value>
    /// The log level.
    /// </value>
    public static MessageSeverity LogLevel
        {
        get
            {
            // With no setting loaded, Info is returned.
            if (CurrentProjectSetting == null)
                return MessageSeverity.Info;

            return CurrentProjectSetting.LogLevel;
            }
        set
            {
            if (value != CurrentProjectSetting!.LogLevel)
                {
                CurrentProjectSetting.LogLevel = value;
                saveProjectSettings();
                }
            }
        }
    }
