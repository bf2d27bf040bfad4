/*
 * Exposes the current project's settings as static properties with fallback defaults, reading from
 * and writing to CurrentProjectSetting, mostly through paired getter and setter methods on that
 * object. Each getter returns a fixed default when no project is loaded. Otherwise it returns the
 * stored value, substituting a default where the stored value is nullable. Most setters write only
 * when the new value differs from the stored one and then call saveProjectSettings, so assigning
 * the current value causes no save.
 */
using System.Globalization;

namespace ConfigSuite.ProjectSettings;

public abstract partial class ProjectSettingsHandler
{
    /// <summary>
    /// Reads as false when no project is loaded.
    /// </summary>
    public static bool SaveEventsToDisk
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.SaveEventsToDisk();
            }
            return false;
        }
        set
        {
            if (value != CurrentProjectSetting.SaveEventsToDisk())
            {
                CurrentProjectSetting.SaveEventsToDisk(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Falls back to 2 decimals when no project is loaded.
    /// </summary>
    public static int Decimals
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.Decimals();
            }
            return 2;
        }
        set
        {
            if (value != CurrentProjectSetting.Decimals())
            {
                CurrentProjectSetting.Decimals(value);
                // This is the only setter here that passes an argument, false, to
                // saveProjectSettings.
                saveProjectSettings(false);
            }
        }
    }

    public static bool UseNumericDll
    {
        get
        {
            return false;
        }
        set
        {
            if (value != CurrentProjectSetting.UseNumericDll())
            {
                CurrentProjectSetting.UseNumericDll(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Reads as an empty string when no project is loaded.
    /// </summary>
    public static string SecurityOff
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return "";
            }
            return CurrentProjectSetting.SecurityOff();
        }
        set
        {
            // The double negation means the setter returns when the new value equals the stored
            // one.
            if (!(value != CurrentProjectSetting.SecurityOff()))
            {
                return;
            }
            CurrentProjectSetting.SecurityOff(value);
            // Any change to SecurityOff also clears the archivable password before saving, so both
            // changes are written in one save.
            CurrentProjectSetting.ArchivablePassword(null);
            saveProjectSettings();
        }
    }

    public static string ExportSeparator
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return "";
            }
            // A null or empty stored separator is replaced by the culture's list separator (for
            // example "," under en-US) and saved, so reading this property can trigger a save.
            if (string.IsNullOrEmpty(CurrentProjectSetting.ExportSeparator()))
            {
                CurrentProjectSetting.ExportSeparator(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                saveProjectSettings();
            }
            return CurrentProjectSetting.ExportSeparator();
        }
        set
        {
            // Null is ignored. Assigning "" is stored if it differs, but the next read replaces it
            // with the culture separator and saves again.
            if (value == null || !(value != CurrentProjectSetting.ExportSeparator()))
            {
                return;
            }
            CurrentProjectSetting.ExportSeparator(value);
            saveProjectSettings();
        }
    }

    /// <summary>
    /// Defaults to 80 only when no project is loaded; a null stored port is returned unchanged.
    /// </summary>
    public static int? Port
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return 80;
            }
            return CurrentProjectSetting.Port();
        }
        set
        {
            // The nullable comparison treats null and null as equal, so no save happens, while
            // null and 80 count as different.
            if (value != CurrentProjectSetting.Port())
            {
                CurrentProjectSetting.Port(value);
                saveProjectSettings();
            }
        }
    }

    public static int RefreshRate
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                // A null stored rate reads as 100, the same default used when no project is
                // loaded.
                return CurrentProjectSetting.RefreshRate() ?? 100;
            }
            return 100;
        }
        set
        {
            // The setter does nothing without a loaded project. If the stored rate is null,
            // assigning 100 still writes and saves, because null differs from 100 even though the
            // getter already reported 100.
            if (CurrentProjectSetting != null && value != CurrentProjectSetting.RefreshRate())
            {
                CurrentProjectSetting.RefreshRate(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Uses 500 as the default both with no project loaded and for a null stored value.
    /// </summary>
    public static int RefreshRateWeb
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return 500;
            }
            return CurrentProjectSetting.RefreshRateWeb() ?? 500;
        }
        set
        {
            if (CurrentProjectSetting != null && value != CurrentProjectSetting.RefreshRateWeb())
            {
                CurrentProjectSetting.RefreshRateWeb(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Uses 60 as the default both with no project loaded and for a null stored value.
    /// </summary>
    public static int TimeoutWebViewer
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return 60;
            }
            return CurrentProjectSetting.TimeoutWebViewer() ?? 60;
        }
        set
        {
            if (CurrentProjectSetting != null && value != CurrentProjectSetting.TimeoutWebViewer())
            {
                CurrentProjectSetting.TimeoutWebViewer(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Defaults to 0 only when no project is loaded; a null stored service type is returned as
    /// null.
    /// </summary>
    public static int? ServiceType
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return 0;
            }
            return CurrentProjectSetting.ServiceType();
        }
        set
        {
            if (value != CurrentProjectSetting.ServiceType())
            {
                CurrentProjectSetting.ServiceType(value);
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Defaults to true with no project loaded. It uses a property on the settings object rather
    /// than getter and setter methods.
    /// </summary>
    public static bool? IsLocalTagServer
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return true;
            }
            return CurrentProjectSetting.IsLocalTagServer;
        }
        set
        {
            if (value != CurrentProjectSetting.IsLocalTagServer)
            {
                CurrentProjectSetting.IsLocalTagServer = value;
                saveProjectSettings();
            }
        }
    }

    public static bool IsAppRedundant
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.IsAppRedundant;
            }
            return false;
        }
        set
        {
            if (value != CurrentProjectSetting.IsAppRedundant)
            {
                CurrentProjectSetting.IsAppRedundant = value;
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Reads as false when no project is loaded.
    /// </summary>
    public static bool RedundancyWrongIps
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.RedundancyWrongIps;
            }
            return false;
        }
        set
        {
            // The setter updates the value without calling saveProjectSettings, so the change
            // reaches disk only when a later save runs.
            if (CurrentProjectSetting.RedundancyWrongIps != value)
            {
                CurrentProjectSetting.RedundancyWrongIps = value;
            }
        }
    }

    /// <summary>
    /// Reads as an empty string when no project is loaded; Server2 follows the same pattern.
    /// </summary>
    public static string Server1
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return "";
            }
            return CurrentProjectSetting.Server1;
        }
        set
        {
            if (value != CurrentProjectSetting.Server1)
            {
                CurrentProjectSetting.Server1 = value;
                saveProjectSettings();
            }
        }
    }

    public static string Server2
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return "";
            }
            return CurrentProjectSetting.Server2;
        }
        set
        {
            if (value != CurrentProjectSetting.Server2)
            {
                CurrentProjectSetting.Server2 = value;
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// Defaults to 90 when no project is loaded. Unlike Port, the stored redundancy port is a plain
    /// int.
    /// </summary>
    public static int RedundancyPort
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return 90;
            }
            return CurrentProjectSetting.RedundancyPort();
        }
        set
        {
            if (value != CurrentProjectSetting.RedundancyPort())
            {
                CurrentProjectSetting.RedundancyPort(value);
                saveProjectSettings();
            }
        }
    }
}
