/*
 * Static access to the loaded project's settings (CurrentProjectSetting), with defaults when no
 * project is loaded. ValidateHashCode reads the saved settings file as plain text, cuts out the
 * engineering access flag, the engineering access password and the EPHC value, and hashes them
 * with MD5 into hex. RegenerateHashCode builds the same string (lowercase flag, then password,
 * then EPHC) from the in-memory settings and stores its hash, so the two only agree when the file
 * holds the values last hashed. The date and time properties derive hour, year, separator and
 * millisecond formats from the stored formats.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Collections.Generic;
using System.Linq;
using ConfigSuite.Security;
using System.IO;
using ConfigSuite.Configuration;
using ConfigSuite.Configuration.Environment;
using System.Threading;

namespace ConfigSuite.ProjectSettings;

public abstract partial class ProjectSettingsHandler
{
    // validates the hash code of a Project setting
    // @returns Boolean, true if hash code is valid, otherwise false
    public static bool ValidateHashCode()
    {
        string settingsPath = "";

        try
        {
            settingsPath = _ProjectSettingsPath;

            if (string.IsNullOrEmpty(settingsPath))
                return false;

            if (File.Exists(settingsPath))
            {
                if (CurrentProjectSetting == null)
                    return false;

                var lines = File.ReadAllText(settingsPath);
                int hasAccessStart, hasAccessEnd, passStart, passEnd, ehcStart, ehcEnd;
                string access, password = "", EHC, tempEHC, hashCode = "";
                bool valid = false;
                MD5 md5Hash;

                // Every double quote becomes a single quote before the tags are cut out, so the
                // text hashed below has single quotes wherever the file has double ones.
                lines = lines.Replace("\"", "'");

                // A file with no closing EPHC tag is accepted as valid without any hash being
                // compared.
                if (lines.IndexOf("</EPHC>") < 0)
                    return true;

                // The offsets are the lengths of the opening tags (22, 27 and 6 characters), so
                // each Substring starts just after its tag; when a Substring throws on a missing
                // tag, the catch below returns false.
                hasAccessStart = lines.IndexOf("<HasEngineeringAccess>") + 22;
                hasAccessEnd = lines.IndexOf("</HasEngineeringAccess>");
                access = lines.Substring(hasAccessStart, hasAccessEnd - hasAccessStart);

                passStart = lines.IndexOf("<EngineeringAccessPassword>") + 27;
                passEnd = lines.IndexOf("</EngineeringAccessPassword>");
                password = lines.Substring(passStart, passEnd - passStart);

                ehcStart = lines.IndexOf("<EPHC>") + 6;
                ehcEnd = lines.IndexOf("</EPHC>");
                EHC = lines.Substring(ehcStart, ehcEnd - ehcStart);

                // The flag is lowercased to match has_access.ToString().ToLower() in
                // RegenerateHashCode; for example "True", "abc" and "X1" are hashed as
                // "trueabcX1".
                tempEHC = access.ToLower() + password + EHC;
                md5Hash = MD5.Create();
                hashCode = GetHashCode(md5Hash, tempEHC);

                // Ordinal, case-sensitive comparison; both sides come from getBytesToStringHEX, so
                // their hex letters match. A null stored HashCode throws here and ends as false.
                if (CurrentProjectSetting.HashCode.Equals(hashCode))
                    valid = true;

                return valid;
            }
            return false;
        }
        catch
        { 
        }

        // Any failure while reading or parsing the file ends here as false.
        return false;
    }

    /// <summary>
    /// Hashes only in-memory values; the next ValidateHashCode succeeds only once the file holds
    /// these same access flag, password and EPHC values.
    /// </summary>
    public static void RegenerateHashCode()
    {
        string temp;
        bool has_access;
        string hashCode;

        if (CurrentProjectSetting == null)
            return;

        //set users/system access flag
        has_access = CurrentProjectSetting.GetEngineeringAccess();

        //set the flag combination
        temp = has_access.ToString().ToLower();

        //append all users profiles and screens to the temp string to set the temporary hash code
        temp += CurrentProjectSetting.AllProfilesScreens();

        //add project hashcode container
        temp += CurrentProjectSetting.EPHC;

        hashCode = GetHashCode(MD5.Create(), temp);
        CurrentProjectSetting.HashCode = hashCode;
    }

    /// <summary>
    /// Null with no project loaded; setting it then is ignored.
    /// </summary>
    public static string? HashCode
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.HashCode;
            else return null;
        }
        set
        {
            if (CurrentProjectSetting != null)
                CurrentProjectSetting.HashCode = value;
        }
    }

    public static string? Guid
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.Guid;

            return null;
        }
        set
        {
            if (CurrentProjectSetting != null)
                CurrentProjectSetting.Guid = value;
        }
    }

    /// <summary>
    /// Never null; the setter saves the settings file only when the value really changes.
    /// </summary>
    public static string? UsersDomain
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.UsersDomain ?? "";

            return "";
        }
        set
        {
            if (CurrentProjectSetting != null)
            {
                if (CurrentProjectSetting.UsersDomain != value)
                {
                    CurrentProjectSetting.UsersDomain = value;
                    saveProjectSettings();
                }
            }
        }
    }

    public static ReadOnlyCollection<User>? Users
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.Users;
            return null;
        }
    }

    public static ReadOnlyCollection<Profile>? UserProfiles
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.UserProfiles;
            return null;
        }
    }

    /// <summary>
    /// Unlike Users and UserProfiles, this returns an empty list, not null, when no project is
    /// loaded.
    /// </summary>
    public static List<Profile>? CopyProfiles
    {
        get
        {
            if (CurrentProjectSetting != null)
                return CurrentProjectSetting.CopyProfiles;
            return new List<Profile>();
        }
    }

    /// <summary>
    /// Date format property. If not specified in project settings, the system short date pattern is returned
    /// when supported, otherwise "MM/dd/yyyy".
    /// </summary>
    public static string DateFormat
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.DateFormat;
            }

            // With no project, the culture's short date pattern is used only when it is in the
            // supported list; any other pattern falls back to "MM/dd/yyyy".
            var dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
            var list = DateTimeSetting.SupportedDateFormatValues;

            if (list == null || !(list.Contains(dateFormat)))
            {
                return "MM/dd/yyyy";
            }

            return dateFormat;
        }
        set
        {
            // Needs a loaded project; null, empty or unchanged values are ignored. Nothing is
            // saved here: the settings' own setter marks them Changed and records the format's
            // separator.
            if (!string.IsNullOrEmpty(value) && value != CurrentProjectSetting!.DateFormat)
            {
                CurrentProjectSetting.DateFormat = value;
            }
        }
    }

    /// <summary>
    /// Date seperator property. If not specified in project settins, "/" is returned.
    /// </summary>
    public static string DateSeparator
    {
        get
        {
            if (CurrentProjectSetting != null)
            {
                return CurrentProjectSetting.DateSeparator;
            }
            else
            {
                return "/";
            }
        }
        set
        {
            // Same rules as DateFormat; the settings keep the previous separator so
            // DateFormatWithSeparator can replace it.
            if (!string.IsNullOrEmpty(value) && value != CurrentProjectSetting!.DateSeparator)
            {
                CurrentProjectSetting.DateSeparator = value;
            }
        }
    }

    /// <summary>
    /// Hour format property.
    /// </summary>
    public static string HourFormat
    {
        get
        {
            // hour format is not editable and will be programtically set based on TimeFormat.
            if (TimeFormat.Contains("h"))
            {
                return "hh";
            }
            else
            {
                return "HH";
            }
        }
    }

    /// <summary>
    /// Year format property, if there are two characters in DateFormat field, return "yy", if not, return "yyyy".
    /// </summary>
    public static string YearFormat
    {
        get
        {
            // Exactly two y characters give "yy"; "dd/MM/yyyy" (four) or a single y give "yyyy".
            if (DateFormat.Count(_ => _ == 'y') == 2)
                return "yy";
            else
                return "yyyy";
        }
    }

    /// <summary>
    /// Date format property with seperator.
    /// </summary>
    public static string DateFormatWithSeparator
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                // This default differs from DateFormat's "MM/dd/yyyy" default.
                return "dd/MM/yyyy";
            }

            if (CurrentProjectSetting.LastDateSeparator == null)
            {
                return CurrentProjectSetting.DateFormat;
            }

            // Every occurrence of the separator the format was written with is swapped for the
            // chosen one: "dd/MM/yyyy" with "/" recorded and "-" chosen gives "dd-MM-yyyy".
            return CurrentProjectSetting.DateFormat.Replace(CurrentProjectSetting.LastDateSeparator, CurrentProjectSetting.DateSeparator);
        }
    }

    /// <summary>
    /// Time format property. If not specified in project settings, system TimeFormat is returned.
    /// </summary>
    public static string? TimeFormat
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern;
            }

            return CurrentProjectSetting.TimeFormat;
        }
        set
        {
            // Needs a loaded project; after a change, the update event lets listeners pick up the
            // new format. The file is not saved here.
            if (!string.IsNullOrEmpty(value) && value != CurrentProjectSetting.TimeFormat)
            {
                CurrentProjectSetting.TimeFormat = value;
                ConfigHelper.RaiseUpdateTimeFormatEvent();
            }
        }
    }

    /// <summary>
    /// Local time display.
    /// </summary>
    public static bool ShowLocalTime
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return true;
            }

            return CurrentProjectSetting.ShowLocalTime;
        }
        set
        {
            // Needs a loaded project; the file is saved only when the flag changes.
            if (CurrentProjectSetting!.ShowLocalTime == value)
            {
                return;
            }

            CurrentProjectSetting.ShowLocalTime = value;

            saveProjectSettings();
        }
    }

    /// <summary>
    /// time zone setting.
    /// </summary>
    public static TimeZoneInfo? LocalTimeZone
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                return null;
            }

            return CurrentProjectSetting.LocalTimeZone;
        }
        set
        {
            // Needs a loaded project; the time zone is stored by its id and the file is saved only
            // when the value differs.
            if (CurrentProjectSetting!.LocalTimeZone != value)
            {
                CurrentProjectSetting.LocalTimeZone = value;
                saveProjectSettings();
            }
        }
    }

    /// <summary>
    /// The time format with millisecond.
    /// </summary>
    public static string TimeFormatWithMillisecond
    {
        get
        {
            if (CurrentProjectSetting == null)
            {
                // ".fff" goes right after the last 's': "HH:mm:ss" gives "HH:mm:ss.fff". With no
                // 's', LastIndexOf gives -1, so it goes at the start: "h:mm tt" gives ".fffh:mm
                // tt".
                return TimeFormat!.Insert(TimeFormat!.LastIndexOf('s') + 1, ".fff");
            }

            return CurrentProjectSetting.TimeFormat!.Insert(CurrentProjectSetting.TimeFormat.LastIndexOf('s') + 1, ".fff");
        }
    }

    /// <summary>
    /// The date time format with separator.
    /// </summary>
    public static string DateTimeFormatWithSeparator => 
        DateFormatWithSeparator + " " + (CurrentProjectSetting != null ? CurrentProjectSetting.TimeFormat : "hh:mm:ss");
}
