/*
 * Exposes each logger source flag of the current project setting as a static boolean property that
 * reads and writes through CurrentProjectSetting. Every getter returns false while no project
 * setting is loaded and otherwise returns the setting's stored flag. Every setter follows the same
 * sequence: return early when the value is unchanged, store the new flag, clear
 * RuntimeLoggerSourceAll when the flag is being turned on, then persist through
 * saveProjectSettings. Turning one source on therefore moves logging away from the catch-all mode,
 * while turning one off leaves RuntimeLoggerSourceAll as it is.
 */
namespace ConfigSuite.ProjectSettings;

public abstract partial class ProjectSettingsHandler
{
    public static bool RuntimeLoggerSourceOPCHDA
    {
        // Example: with no project setting loaded this reads false; with a loaded setting whose
        // OPCHDA flag is true it reads true.
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceOPCHDA();
        set
        {
            // The early return skips the store, the change to RuntimeLoggerSourceAll and the save,
            // so assigning true over an already true flag does nothing.
            if (value == CurrentProjectSetting.LoggerSourceOPCHDA()) return;

            CurrentProjectSetting.LoggerSourceOPCHDASet(value);
            // Only a true value clears RuntimeLoggerSourceAll, and it runs before
            // saveProjectSettings, so any change it makes to the current setting is already in
            // place when the save runs.
            if (value) RuntimeLoggerSourceAll = false;
            // A save runs on each effective change, so switching three sources on saves three
            // times.
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceReport
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceReport();
        set
        {
            // Same sequence as the other sources: compare, store, clear RuntimeLoggerSourceAll on
            // true, save.
            if (value == CurrentProjectSetting.LoggerSourceReport()) return;

            CurrentProjectSetting.LoggerSourceReportSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceRuleBasedSystem
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceRuleBasedSystem();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceRuleBasedSystem()) return;

            CurrentProjectSetting.LoggerSourceRuleBasedSystemSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceRuleBasedSystemAdvanced
    {
        // The null check comes first, so the setting's method is only called when a project
        // setting is loaded.
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceRuleBasedSystemAdvanced();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceRuleBasedSystemAdvanced()) return;

            CurrentProjectSetting.LoggerSourceRuleBasedSystemAdvancedSet(value);
            // Turning the advanced flag on clears RuntimeLoggerSourceAll just as the plain
            // RuleBasedSystem flag does; the two flags are stored and saved independently.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceHistory
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceHistory();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceHistory()) return;

            CurrentProjectSetting.LoggerSourceHistorySet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }
    public static bool RuntimeLoggerSourceRecipe
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceRecipe();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceRecipe()) return;

            CurrentProjectSetting.LoggerSourceRecipeSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourcePI
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourcePI();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourcePI()) return;

            CurrentProjectSetting.LoggerSourcePISet(value);
            // Setting PI does not touch PIRead or PIWrite; each of the three is a separate stored
            // flag.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourcePIRead
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourcePIRead();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourcePIRead()) return;

            CurrentProjectSetting.LoggerSourcePIReadSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourcePIWrite
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourcePIWrite();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourcePIWrite()) return;

            CurrentProjectSetting.LoggerSourcePIWriteSet(value);
            // Switching PIWrite off leaves RuntimeLoggerSourceAll unchanged; only a true value
            // clears it.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceDriver
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceDriver();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceDriver()) return;

            CurrentProjectSetting.LoggerSourceDriverSet(value);
            // Driver, DriverRead, DriverWrite and DriverProtocolAnalyzer each hold their own flag,
            // and setting one never changes the others.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceDriverRead
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceDriverRead();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceDriverRead()) return;

            CurrentProjectSetting.LoggerSourceDriverReadSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceDriverWrite
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceDriverWrite();
        set
        {
            // A repeated assignment of the stored value returns here before any store or save.
            if (value == CurrentProjectSetting.LoggerSourceDriverWrite()) return;
            CurrentProjectSetting.LoggerSourceDriverWriteSet(value);
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }

    public static bool RuntimeLoggerSourceDriverProtocolAnalyzer
    {
        get => CurrentProjectSetting is not null && CurrentProjectSetting.LoggerSourceDriverProtocolAnalyzer();
        set
        {
            if (value == CurrentProjectSetting.LoggerSourceDriverProtocolAnalyzer()) return;

            CurrentProjectSetting.LoggerSourceDriverProtocolAnalyzerSet(value);
            // As with every source here, enabling the protocol analyzer flag clears
            // RuntimeLoggerSourceAll before the settings are saved.
            if (value) RuntimeLoggerSourceAll = false;
            saveProjectSettings();
        }
    }
}
