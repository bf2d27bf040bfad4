/*
 * Static properties expose the settings of the shared CurrentProjectSetting object: resolution
 * flags, OPC UA server options, a colour list, a web folder and the runtime splash screen. Each
 * getter reads through CurrentProjectSetting and falls back to a fixed default when there is no
 * project setting or when a stored value counts as unset. Each setter first compares the new value
 * with the current one and calls saveProjectSettings only when they differ, so assigning the value
 * already held never writes the settings.
 */
using System.Collections.Generic;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        public static bool IsCustomResolution
        {
            get
            {
                // The null-conditional call yields null when CurrentProjectSetting is null, and ??
                // turns that into false.
                return CurrentProjectSetting?.GetIsCustomResolution() ?? false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetIsCustomResolution())
                {
                    CurrentProjectSetting.SetIsCustomResolution(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool IsDefaultModResolution
        {
            get
            {
                // Unlike the other resolution flags, this one defaults to true when there is no
                // project setting.
                return CurrentProjectSetting?.GetIsDefaultModResolution() ?? true;
            }
            set
            {
                // The right side is a bool?, so this is a lifted comparison: a null current
                // setting counts as different from either true or false.
                if (value != CurrentProjectSetting?.GetIsDefaultModResolution())
                {
                    CurrentProjectSetting.SetIsDefaultModResolution(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool IsCustomModResolution
        {
            get
            {
                return CurrentProjectSetting?.GetIsCustomModResolution() ?? false;
            }
            set
            {
                if (value != CurrentProjectSetting?.GetIsCustomModResolution())
                {
                    CurrentProjectSetting.SetIsCustomModResolution(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool UseOPCUA
        {
            get
            {
                return CurrentProjectSetting?.GetUseOPCUA() ?? false;
            }
            set
            {
                if (value != CurrentProjectSetting.GetUseOPCUA())
                {
                    CurrentProjectSetting.SetUseOPCUA(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool OpcUaAnonymous
        {
            get
            {
                bool? answer = CurrentProjectSetting?.GetOpcUaAnonymous();
                // A missing value yields true, so anonymous access is the default. This matches
                // the ?? true pattern used elsewhere.
                return !answer.HasValue ? true : answer.Value;
            }
            set
            {
                if (value != CurrentProjectSetting?.GetOpcUaAnonymous())
                {
                    CurrentProjectSetting.SetOpcUaAnonymous(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool OpcUaUsernamePassword
        {
            get
            {
                return CurrentProjectSetting?.GetOpcUaUsernamePassword() ?? false;
            }
            set
            {
                if (value != CurrentProjectSetting?.GetOpcUaUsernamePassword())
                {
                    CurrentProjectSetting.SetOpcUaUsernamePassword(value);
                    saveProjectSettings();
                }
            }
        }

        public static int OpcUaServerPort
        {
            get
            {
                // The lifted comparison is false for a null setting and for a stored zero or
                // negative port. For example, a stored 0 returns 9001, while a stored 4840 is
                // returned as is.
                if (CurrentProjectSetting?.GetOpcUaServerPort() > 0)
                    return CurrentProjectSetting.GetOpcUaServerPort();
                else
                    return 9001;
            }
            set
            {
                // The setter does not check the range. A zero or negative port is still stored and
                // saved, even though the getter then reports 9001.
                if (value != CurrentProjectSetting?.GetOpcUaServerPort())
                {
                    CurrentProjectSetting.SetOpcUaServerPort(value);
                    saveProjectSettings();
                }
            }
        }

        public static string OpcUaSecurityModes
        {
            get
            {
                string? result = CurrentProjectSetting?.GetOpcUaSecurityModes();

                // Null and empty strings both count as unset and map to "None". Otherwise the
                // stored value is read a second time and returned.
                if (string.IsNullOrEmpty(result))
                    return "None";
                else
                    return CurrentProjectSetting?.GetOpcUaSecurityModes();
            }
            set
            {
                if (CurrentProjectSetting?.GetOpcUaSecurityModes() != value)
                {
                    CurrentProjectSetting.SetOpcUaSecurityModes(value);
                    saveProjectSettings();
                }
            }
        }

        public static string OpcUaSecurityPolicies
        {
            get
            {
                string? result = CurrentProjectSetting?.GetOpcUaSecurityPolicies();

                // Null and empty strings both come back as the empty string, so callers never
                // receive null here.
                if (string.IsNullOrEmpty(result))
                    return "";
                else
                    return CurrentProjectSetting?.GetOpcUaSecurityPolicies();
            }
            set
            {
                if (CurrentProjectSetting?.GetOpcUaSecurityPolicies() != value)
                {
                    CurrentProjectSetting.SetOpcUaSecurityPolicies(value);
                    saveProjectSettings();
                }
            }
        }

        public static bool AutomaticOPCServerInit
        {
            get
            {
                return false;
            }
            set
            {
                if (CurrentProjectSetting?.GetAutomaticOPCServerInit() != value)
                {
                    CurrentProjectSetting.SetAutomaticOPCServerInit(value);
                    saveProjectSettings();
                }
            }
        }

        public static List<int> IntRGBList
        {
            get
            {
                // With no project setting, a new empty list is used, so the padding below still
                // applies.
                List<int> result = CurrentProjectSetting?.GetIntRGBList() ?? new List<int>();

                // The list is padded to at least 16 entries with the value 0xffffff. A stored list
                // of 3 gets 13 entries appended, and a list of 16 or more is returned unchanged.
                while (result.Count < 16)
                    result.Add(0xffffff);

                return result;
            }
            set
            {
                // Without a project setting the assignment is ignored. The other setters instead
                // call CurrentProjectSetting directly.
                if (CurrentProjectSetting != null)
                {
                    // List<int> does not override equality, so != compares the list references,
                    // not their contents.
                    if (value != IntRGBList)
                    {
                        CurrentProjectSetting.SetIntRGBList(value);
                        saveProjectSettings();
                    }
                }
            }
        }

        public static string DefaultWebFolder
        {
            get
            {
                // With no project setting, this returns an empty string rather than null.
                return CurrentProjectSetting?.GetDefaultWebFolder() ?? "";
            }
            set
            {
                // This setter has the same null guard as IntRGBList. A null CurrentProjectSetting
                // makes the assignment do nothing.
                if (CurrentProjectSetting != null)
                {
                    if (value != CurrentProjectSetting.GetDefaultWebFolder())
                    {
                        CurrentProjectSetting.SetDefaultWebFolder(value);
                        saveProjectSettings();
                    }
                }
            }
        }

        public static string RuntimeSplashImage
        {
            // With no project setting, or when the getter returns null, this falls back to an
            // empty string.
            get { return CurrentProjectSetting?.GetRuntimeSplashImage() ?? ""; }
            set
            {
                if (value != CurrentProjectSetting?.GetRuntimeSplashImage())
                {
                    CurrentProjectSetting.SetRuntimeSplashImage(value);
                    saveProjectSettings();
                }
            }
        }

        public static string RuntimeSplashColor
        {
            get
            {
                return CurrentProjectSetting?.GetRuntimeSplashColor() ?? "";
            }
            set
            {
                // The comparison uses string value equality. Assigning the same text again does
                // not trigger saveProjectSettings.
                if (value != CurrentProjectSetting?.GetRuntimeSplashColor())
                {
                    CurrentProjectSetting.SetRuntimeSplashColor(value);
                    saveProjectSettings();
                }
            }
        }
    }
}
