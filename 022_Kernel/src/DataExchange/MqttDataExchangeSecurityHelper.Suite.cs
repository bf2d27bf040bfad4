using System;
using System.IO;
using Kernel.Helpers;

namespace Kernel.DataExchange
{
    /// <summary>
    /// Certificate paths of an MQTT connection (custom CA, client certificate), as the studio's MQTT security
    /// window stores them: relative to the project folder, else to the install folder, else absolute.
    /// </summary>
    public static class MqttDataExchangeSecurityHelper
    {
        /// <summary>
        /// The full path of a stored certificate path. A relative path is taken under the project folder
        /// where the file is there, else under the install folder where it is there, else under the project
        /// folder. Null or blank gives "".
        /// </summary>
        public static string ResolveCertificatePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return "";
            string trimmed = path.Trim();
            if (Path.IsPathRooted(trimmed))
                return trimmed;

            string underProject = Combine(Paths.ProjectPath, trimmed);
            if (underProject != null && File.Exists(underProject))
                return underProject;
            string underInstall = Combine(Paths.InstallPath, trimmed);
            if (underInstall != null && File.Exists(underInstall))
                return underInstall;
            return underProject ?? underInstall ?? trimmed;
        }

        /// <summary>
        /// True for an absolute path that lies neither under the project folder nor under the install
        /// folder: such a file is not found when the project runs on another machine. Relative and blank
        /// paths give false.
        /// </summary>
        public static bool IsAbsolutePathOutsideProjectOrInstall(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            string trimmed = path.Trim();
            if (!Path.IsPathRooted(trimmed))
                return false;
            return !IsUnder(trimmed, Paths.ProjectPath) && !IsUnder(trimmed, Paths.InstallPath);
        }

        private static string Combine(string root, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(root))
                return null;
            return Path.GetFullPath(Path.Combine(root, relativePath));
        }

        private static bool IsUnder(string path, string root)
        {
            if (string.IsNullOrWhiteSpace(root))
                return false;
            try
            {
                string fullRoot = Path.GetFullPath(root);
                if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    fullRoot += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
