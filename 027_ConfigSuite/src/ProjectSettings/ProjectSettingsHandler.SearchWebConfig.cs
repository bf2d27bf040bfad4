/*
 * Exposes parts of the current project setting as static properties that fall back to defaults
 * when no project is loaded. It also refreshes a stored MD5 hash of the app entry and writes a
 * config script for the web client. GenerateWebInfoJson checks that the web directory exists, then
 * hands it to SaveConfigJs, which writes the HTTPS flag and web port as JavaScript variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using ConfigSuite.ProjectSettings.Classes;

namespace ConfigSuite.ProjectSettings
{
    public abstract partial class ProjectSettingsHandler
    {
        public static List<string> DriverStructureConfig
        {
            get
            {
                // With no project loaded, each call returns a new empty list, so edits to it are
                // not kept.
                if (CurrentProjectSetting == null) return new List<string>();
                return CurrentProjectSetting.DriverStructureHelper;
            }
            set
            {
                CurrentProjectSetting.DriverStructureHelper = value;
                // Unlike the setters below, this one saves the settings right after assigning.
                saveProjectSettings();
            }
        }

        public static void UpdateEPHC()
        {
            if (CurrentProjectSetting != null)
            {
                // Replaces EPHC with the hash GetMd5Hash computes over AppEntry.
                CurrentProjectSetting.EPHC = GetMd5Hash(MD5.Create(), CurrentProjectSetting.AppEntry);
            }
        }

        public static Dictionary<string, List<string>> SearchHelper
        {
            get
            {
                if (CurrentProjectSetting == null) return new Dictionary<string, List<string>>();
                // A null stored dictionary is also swapped for an empty one, so this getter never
                // returns null.
                return CurrentProjectSetting.SearchHelper ?? new Dictionary<string, List<string>>();
            }
            set
            {
                if (CurrentProjectSetting == null) return;
                CurrentProjectSetting.SearchHelper = value;
            }
        }

        public static bool SetTagsOnReadAsync
        {
            get
            {
                // With no project loaded, this reports true.
                if (CurrentProjectSetting == null)
                    return true;
                return CurrentProjectSetting.SetTagsOnReadAsync;
            }
            set
            {
                if (CurrentProjectSetting == null)
                    return;
                CurrentProjectSetting.SetTagsOnReadAsync = value;
            }
        }

        public static void GenerateWebInfoJson(string webPath)
        {
            if (string.IsNullOrEmpty(webPath) || !Directory.Exists(webPath)) return;
            SaveConfigJs(webPath);
        }

        public static void SaveConfigJs(string webPath)
        {
            // Backslashes become forward slashes, so C:\web gives C:/web/SVConfig.js. A null path
            // throws here, outside the try.
            var targetFile = webPath.Replace("\\", "/") + "/SVConfig.js";
            StreamWriter sw = null;
            try
            {
                // Creates the file or overwrites an existing one.
                sw = new StreamWriter(targetFile);
                // Write the https to track
                var newLine = "var isHttps = " + IsHttps.ToString().ToLower() + ";\n";

                // Write the port to track
                newLine += "var webPort = " + WebPort.ToString() + ";\n";
                // With HTTPS on and port 8080, this writes var isHttps = true; and var webPort =
                // 8080; on separate lines.
                sw.WriteLine(newLine);
            }
            catch
            {
                // ignored
            }
            finally
            {
                // The empty catch swallows write errors, so the writer is closed here whether or
                // not writing succeeded.
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                    sw = null;
                }
            }
        }
    }
}
