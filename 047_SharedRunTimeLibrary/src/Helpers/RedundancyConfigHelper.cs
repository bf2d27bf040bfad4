/*
 * Supplies the redundancy port, logger path and projects path from RedundancyHelper first, then
 * from static fields that ReadConfigFile loads, then from built-in defaults. ReadConfigFile reads
 * a JSON file beside the executing assembly and stores what it finds in the shared static fields.
 * The static getters check the helper and fall back to those fields. Until ReadConfigFile runs,
 * the fallbacks are 9002 and "".
 */
using System;
using System.IO;
using System.Reflection;
using Kernel.Helpers;
using Newtonsoft.Json.Linq;

namespace SharedRunTimeLibrary.Helpers
{
    public class RedundancyConfigHelper
    {
        /// <summary>
        /// Default port, kept when the file or its Port key is absent.
        /// </summary>
        private static int _port = 9002;

        /// <summary>
        /// The getter returns the port from RedundancyHelper when it is numeric, otherwise the
        /// value held in the field (loaded from the file or the default).
        /// </summary>
        public static int Port
        {
            get
            {
                int helperPort;
                // A null or non-numeric helper value fails TryParse, so "abc" falls through to the
                // field.
                if (int.TryParse(RedundancyHelper.RedundancyPort, out helperPort)) return helperPort;
                return _port;
            }
        }

        private static string _redundancyLoggerPath = "";

        public static string RedundancyLoggerPath
        {
            get
            {
                // Only null defers to the field; an empty helper string is returned as is, whereas
                // RedundancyProjectsPath treats empty as unset too.
                if (RedundancyHelper.RedundancyLoggerPath == null) return string.IsNullOrEmpty(_redundancyLoggerPath) ? "" : _redundancyLoggerPath;
                else
                    return RedundancyHelper.RedundancyLoggerPath;
            }
        }
        /// <summary>
        /// Getter returns the helper's path unless that path is null or empty, in which case it
        /// yields this field, or "" when the field is also empty.
        /// </summary>
        private static string _redundancyProjectsPath = "";

        public static string RedundancyProjectsPath
        {
            get
            {
                if (string.IsNullOrEmpty(RedundancyHelper.RedundancyProjectsPath)) return string.IsNullOrEmpty(_redundancyProjectsPath) ? "" : _redundancyProjectsPath;
                return RedundancyHelper.RedundancyProjectsPath;
            }
        }

        public static void ReadConfigFile()
        {

            string currentJsonDir = null;
            // Any exception, such as malformed JSON or an unreadable file, is swallowed and the
            // getters keep their current fallbacks.
            try
            {
           
                var assembly = Assembly.GetExecutingAssembly();
                if(assembly != null)
                    currentJsonDir = Path.GetDirectoryName(assembly.Location);;
                // With no assembly directory, loading is skipped.
                if (string.IsNullOrEmpty(currentJsonDir)) return;
                var configFilePath = Path.Combine(currentJsonDir, "RedundancyConfig.json");

                if (!File.Exists(configFilePath)) return;
                var redundancyElement = JObject.Parse(File.ReadAllText(configFilePath));
                if (redundancyElement == null) return;
                // Keys match case-insensitively, so "port" is accepted.
                var portVal = redundancyElement.GetValue("Port", StringComparison.CurrentCultureIgnoreCase);
                var redundancyLoggerPathValue = redundancyElement.GetValue("RedundancyLoggerPath", StringComparison.CurrentCultureIgnoreCase);
                var redundancyProjectsPath = redundancyElement.GetValue("RedundancyProjectsPath", StringComparison.CurrentCultureIgnoreCase);

                if (null != portVal)
                {
                    // TryParse writes 0 on failure, so the default is restored: "abc" gives 9002,
                    // while 9010 gives 9010.
                    if (!int.TryParse(portVal.ToString(), out _port))
                        _port = 9002;
                }

                // Each field changes only when its key is present.
                if (null != redundancyLoggerPathValue)
                {
                    _redundancyLoggerPath = redundancyLoggerPathValue.ToString();
                }

                if (null != redundancyProjectsPath)
                {
                    _redundancyProjectsPath = redundancyProjectsPath.ToString();
                }

            }
            catch
            {
            }
        }
    }
}
