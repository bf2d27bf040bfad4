/*
 * Exposes per-project HTTPS, certificate, port, dump-file, log-retention and resolution settings
 * as static properties that read and write the shared CurrentProjectSetting object. Every getter
 * falls back to a fixed default when no current setting is loaded, so reads work before a project
 * is chosen. Every setter compares the incoming value with the stored one, and only on a change
 * assigns it and calls saveProjectSettings, so assigning the same value again causes no save. All
 * setters except the resolution one read CurrentProjectSetting without a null check, so a project
 * setting must be loaded before those are assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {

        /// <summary>
        /// "list" of scripts that can be converted from https to http
        /// </summary>
        public static Dictionary<string, string> ScriptReferences
        {
            get
            {
                // With no project loaded, each call returns a new empty dictionary, so entries
                // added to it are not kept anywhere.
                if (CurrentProjectSetting == null)
                    return new Dictionary<string, string>();

                return CurrentProjectSetting.ScriptReferences;
            }
            set
            {
                // Dictionary inequality compares references, so editing a dictionary in place and
                // assigning the same instance back does not save; only a different instance
                // triggers saveProjectSettings.
                if (value != CurrentProjectSetting.ScriptReferences)
                {
                    CurrentProjectSetting.ScriptReferences = value;
                    // Each changed property triggers its own save call, so assigning several
                    // properties in a row saves several times.
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Set to true if this project is https, false if this project is http
        /// </summary>
        public static bool IsHttps
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.IsHttps;

                // False is the fallback, so a project that is not loaded reads as http.
                return false;
            }
            set
            {
                if (value != CurrentProjectSetting.IsHttps)
                {
                    CurrentProjectSetting.IsHttps = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// When manipulating tlv, this is the desired cert type
        /// </summary>
        public static int CertType
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.CertType;

                // Zero is the cert type reported when no project is loaded.
                return 0;
            }
            set
            {
                if (value != CurrentProjectSetting.CertType)
                {
                    CurrentProjectSetting.CertType = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// path to *.pfx file
        /// </summary>
        public static string PathPfx
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.PathPfx;

                // An empty string is reported when no project is loaded, so callers see the same
                // value as an unset path.
                return "";
            }
            set
            {
                // String inequality compares text, so assigning an equal string from another
                // source does not save.
                if (value != CurrentProjectSetting.PathPfx)
                {
                    CurrentProjectSetting.PathPfx = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// "password" to unencrypt the trickle.pfx file
        /// </summary>
        public static string PathPfxPassword
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.PathPfxPassword;

                return "";
            }
            set
            {
                // The password is compared and stored as the given string, and a save happens only
                // when the text differs from the stored one.
                if (value != CurrentProjectSetting.PathPfxPassword)
                {
                    CurrentProjectSetting.PathPfxPassword = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Certificate copied from the *.pfx file
        /// </summary>
        public static string PathCrt
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.PathCrt;

                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.PathCrt)
                {
                    CurrentProjectSetting.PathCrt = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Private key copied from the *.pfx file
        /// </summary>
        public static string PathKey
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.PathKey;

                // As with the other paths, an empty string is the fallback when no project is
                // loaded.
                return "";
            }
            set
            {
                if (value != CurrentProjectSetting.PathKey)
                {
                    CurrentProjectSetting.PathKey = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Web port used by tlv only. Javascript must use the default port because of browser restrictions
        /// </summary>
        public static int WebPort
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.WebPort;

                // 9003 is the fallback port reported when no project is loaded.
                return 9003;
            }
            set
            {
                if (value != CurrentProjectSetting.WebPort)
                {
                    CurrentProjectSetting.WebPort = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// If not using ios and auto build device model/OS version. All API calls
        /// will save a dump file to be read later to help debug what has happened.
        /// </summary>
        public static bool SaveDumpFiles
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.SaveDumpFiles;

                // Dump saving reads as on when no project is loaded.
                return true;
            }
            set
            {
                if (value != CurrentProjectSetting.SaveDumpFiles)
                {
                    CurrentProjectSetting.SaveDumpFiles = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Days dump files should be saved before removing them from the folder.
        /// </summary>
        public static int DaysToKeepDumpFiles
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.DaysToKeepDumpFiles;

                // One day is the retention fallback when no project is loaded.
                return 1;
            }
            set
            {
                if (value != CurrentProjectSetting.DaysToKeepDumpFiles)
                {
                    CurrentProjectSetting.DaysToKeepDumpFiles = value;
                    saveProjectSettings();
                }
            }
        }


        /// <summary>
        /// Save Engineering Log Files to read offline
        /// </summary>
        public static bool SaveEngineeringLogFiles
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.SaveEngineeringLogFiles;

                // Engineering log saving reads as on when no project is loaded.
                return true;
            }
            set
            {
                if (value != CurrentProjectSetting.SaveEngineeringLogFiles)
                {
                    CurrentProjectSetting.SaveEngineeringLogFiles = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Number of Engineering Log Files to Keep while building, creating, writing.
        /// </summary>
        public static int NumberOfEngineeringLogFilesToKeep
        {
            get
            {
                if (CurrentProjectSetting != null)
                {
                    // Stored counts of zero or below are not passed on: a stored 0 or -2 makes the
                    // getter report 1, while a stored 5 reports 5, so callers always get a count
                    // of at least one.
                    if (CurrentProjectSetting.NumberOfEngineeringLogFilesToKeep > 0)
                        return CurrentProjectSetting.NumberOfEngineeringLogFilesToKeep;
                }

                return 1;
            }
            set
            {
                // The comparison uses the raw stored value, not the clamped one the getter
                // reports: with 0 stored, reading gives 1, but assigning 1 still counts as a
                // change and saves.
                if (value != CurrentProjectSetting.NumberOfEngineeringLogFilesToKeep)
                {
                    CurrentProjectSetting.NumberOfEngineeringLogFilesToKeep = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Save runtime logs
        /// </summary>
        public static bool SaveRuntimeLogFiles
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.SaveRuntimeLogFiles;

                // Runtime log saving reads as on when no project is loaded.
                return true;
            }
            set
            {
                if (value != CurrentProjectSetting.SaveRuntimeLogFiles)
                {
                    CurrentProjectSetting.SaveRuntimeLogFiles = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Number of Runtime log files to save
        /// </summary>
        public static int NumberOfRuntimeLogFilesToKeep
        {
            get
            {
                if (CurrentProjectSetting != null)
                {
                    // This uses the same clamping as the engineering count: the stored value must
                    // exceed zero, otherwise 1 is reported.
                    if (CurrentProjectSetting.NumberOfRuntimeLogFilesToKeep > 0)
                        return CurrentProjectSetting.NumberOfRuntimeLogFilesToKeep;
                }

                return 1;
            }
            set
            {
                // As with the engineering count, a stored 0 reads as 1, yet assigning 1 is treated
                // as a change and saved.
                if (value != CurrentProjectSetting.NumberOfRuntimeLogFilesToKeep)
                {
                    CurrentProjectSetting.NumberOfRuntimeLogFilesToKeep = value;
                    saveProjectSettings();
                }
            }
        }

        /// <summary>
        /// Boolean - true for default res, false for custom res
        /// </summary>
        public static bool IsDefaultResolution
        {
            get
            {
                if (CurrentProjectSetting != null)
                    return CurrentProjectSetting.IsDefaultResolution;

                // True is the fallback, so a project that is not loaded reads as using the default
                // resolution.
                return true;
            }
            set
            {
                // Unlike the other setters, this one checks for a loaded setting first, so with
                // none loaded the assignment is dropped without error and the getter keeps
                // reporting true.
                if (CurrentProjectSetting != null && value != CurrentProjectSetting.IsDefaultResolution)
                {
                    CurrentProjectSetting.IsDefaultResolution = value;
                    saveProjectSettings();
                }
            }
        }
    }
}
