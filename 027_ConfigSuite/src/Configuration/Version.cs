/*
 * Tracks the application's own version string and a stored older version, and compares both
 * against assembly, project and file versions. Any version string can go through treatBetaVersion
 * first, which maps pre-release tags onto plain four-part numbers that System.Version can parse.
 * GetJalleTixOldVersion also handles letter prefixes on the stored old version before it is
 * compared. CompareVersion drives the project-settings checks and upgrades, so JalleTixOldVersion
 * should be set before those are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using System.Reflection;
using System.Linq;
namespace ConfigSuite.Configuration
{
    /// <summary>
    /// Summary description for Version.
    /// </summary>
    public class Version
    {
        /// <summary>
        /// Set only by the static constructor; this is the application version that project and
        /// file versions are compared against.
        /// </summary>
        public static readonly string JalleTixVersion;
        public static string JalleTixOldVersion;
        public static bool MigrationConfirmed;
        public static bool VersionError;
        public static bool MigratingProject;

        /// <summary>
        /// Runs once, before first use, so every flag starts false and the old version starts
        /// empty.
        /// </summary>
        static Version()
        {
            JalleTixVersion = "4.1.5.0";
            JalleTixOldVersion = "";
            MigratingProject = false;
            MigrationConfirmed = false;
            VersionError = false;
        }
        public static int CompareVersion(string sAssemblyVersion)
        {
            System.Version version;
            if (string.IsNullOrEmpty(JalleTixOldVersion))
                JalleTixOldVersion = "0.0.0.0";
            // System.Version throws on strings it cannot parse, so callers must pass a plain
            // numeric version.
            version = new System.Version(sAssemblyVersion);
            return new System.Version(treatBetaVersion(GetJalleTixOldVersion())).CompareTo(version);
        }
        /// <summary>
        /// Negative means the application version is lower than the project version; the result is
        /// always -1 when the application version is empty.
        /// </summary>
        public static int CompareProjectVersion(string sProjectVersion)
        {
            System.Version version;
            if (string.IsNullOrEmpty(JalleTixVersion))
                return (-1);
            version = new System.Version(sProjectVersion);
            return new System.Version(treatBetaVersion(JalleTixVersion)).CompareTo(version);
        }
        public static string GetJalleTixOldVersion()
        {
            System.Version version;
            while (JalleTixOldVersion.Split('.').Length < 4)
                JalleTixOldVersion += ".0";
            if (JalleTixOldVersion.StartsWith("b"))
                return JalleTixOldVersion.Substring(1);
            if (JalleTixOldVersion.StartsWith("v"))
                return JalleTixOldVersion.Substring(1);
            // Only a "t" prefix is rewritten numerically. Any string without one of the three
            // prefixes is returned as padded.
            if (JalleTixOldVersion.StartsWith("t"))
                version = new System.Version(JalleTixOldVersion.Substring(1));
            else
                return JalleTixOldVersion;
            if (version.Major > 0)
                return FormatVersion(((version.Major - 1)), (version.Minor + 100), version.Build, (version.Revision < 0 ? 0 : version.Revision));
            else if (version.Minor > 0)
                return FormatVersion(version.Major, ((version.Minor - 1)), (version.Minor + 100), (version.Revision < 0 ? 0 : version.Revision));
            else if (version.Build > 0)
                return FormatVersion(version.Major, version.Minor, ((version.Build - 1)), (version.Revision + 100));
            else
                return JalleTixOldVersion;
        }
        private static string FormatVersion(int major, int minor, int bui, int rev)
        {
            return (major).ToString() + "." + (minor).ToString() + "." + (bui).ToString() + "." + (rev).ToString();
        }
        public bool CanImportFile(string fileVersion)
        {
            string sJalleTixVersion;
            sJalleTixVersion = treatBetaVersion(JalleTixVersion);
            fileVersion = treatBetaVersion(fileVersion);
            System.Version meVersion = new System.Version(fileVersion);
            System.Version hisVersion = new System.Version(sJalleTixVersion);
            if (meVersion.Major > hisVersion.Major)
                return false;
            return true;
        }
        public static string treatBetaVersion(string version)
        {
            if (version.Contains("-beta"))
            {
                if (version.StartsWith("4.0.1-beta"))
                {
                    version = "4.0.0" + version.Substring(version.LastIndexOf("."));
                }
                else if (version.StartsWith("4.0.1.1-beta"))
                {
                    version = "4.0.1.0";
                }
                else if (version.StartsWith("4.0.1.2-beta"))
                {
                    version = "4.0.1.1";
                }
                else if (version.StartsWith("4.0.2-beta"))
                {
                    version = "4.0.1.4";
                }
                else if (version.StartsWith("4.0.2.3-beta"))
                {
                    version = "4.0.2.2";
                }
                else if (version.StartsWith("4.0.4.0-beta.4"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.0.4.0-beta.5"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.0.4.0-beta.6"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.0.4.0-beta."))
                {
                    if (!int.TryParse(version.Substring(version.LastIndexOf(".") + 1), out int id))
                        id = 0;
                    version = "4.0.2." + (id + 100).ToString();
                }
                else if (version.StartsWith("4.0.4.0-beta"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.0.3.1-beta"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.0.3.0-beta"))
                {
                    version = "4.0.4.0";
                }
                else if (version.StartsWith("4.1.0.0-beta"))
                {
                    if (version == @"4.1.0.0-beta.3")
                        version = @"4.1.0.0";
                    else
                        version = @"4.0.4.1";
                }
                else if (version.StartsWith("4.1.2.0-beta."))
                {
                    version = "4.1.1.100";
                }
                else if (version.StartsWith("4.1.3.0-beta"))
                {
                    if (version.Equals(@"4.1.3.0-beta.0"))
                        version = @"4.1.2.50";
                    else
                        version = "4.1.3.0";
                }
                else if (version.StartsWith("4.1.4.0-beta"))
                {
                    if (version.Equals(@"4.1.4.0-beta.0"))
                        version = @"4.1.3.0";
                }
                else if (version.StartsWith("4.1.4.1-beta"))
                {
                    if (version.Equals(@"4.1.4.1-beta.0"))
                        version = @"4.1.4.0";
                }
            }
            else if (version.Contains("-fr"))
            {
                if (version.StartsWith("4.0.2.5-fr"))
                    version = "4.0.2.5";
            }
            else if (version.Contains(@"4.0.4.0-RC"))
            {
                version = @"4.0.4.0";
            }
            if (version.Contains("-"))
                version = version.Substring(0, version.IndexOf(@"-"));
            return version;
        }
        public static bool CheckVersionProjectSettings()
        {
            // True when the stored old version is lower than the file version of the running
            // assembly.
            return CompareVersion(FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0;
        }
        public static void UpgradeVersionProjectSettings(List<string> logs)
        {
            if (CompareVersion(@"4.0.2.100") < 0 && ProjectSettingsHandler.CurrentProjectSetting != null && ProjectSettingsHandler.WebPort == 80)
            {
                ProjectSettingsHandler.WebPort = 9003;
                string str = string.Format(StringTable.Migrate_WebPort, 9003);
                logs.Add(str);
            }
        }

        /// Check if the file currently opened is a higher version than the application.
        public static bool Checklargerversion(string projectVersion)
        {
            string newProjectVersion;
            // Any parse failure is swallowed, so malformed input reports "not larger" instead of
            // throwing.
            try
            {
                if (!string.IsNullOrEmpty(projectVersion))
                {
                    projectVersion = Version.treatBetaVersion(projectVersion);
                    newProjectVersion = treatBetaVersion(JalleTixVersion);
                    System.Version file = new System.Version(projectVersion);
                    System.Version app = new System.Version(newProjectVersion);
                    // Returns true only when the project version is strictly newer than the
                    // application version; an equal version returns false.
                    if (file.CompareTo(app) > 0)
                        return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
