using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Kernel.Helpers;

namespace Kernel.Security.FR3
{
    /// <summary>
    /// The manifest of the project's saved files: one line a file, its path relative to the
    /// project folder and the SHA-256 of its content, kept up to date as the editors save their
    /// documents (the tags editor after writing a tags document).
    /// </summary>
    public static partial class ManifestHelper
    {
        public const string ManifestFileName = "Manifest.sha256";

        private static readonly object manifestLock = new object();

        /// <summary>
        /// Records the hash of the file just saved. The manifest is the one given, or the project
        /// folder's; a file that does not exist (nothing was written) leaves it unchanged.
        /// </summary>
        public static void RefreshManifestAfterFileSave(string path, string manifestPath)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            string root = Paths.ProjectPath;
            if (string.IsNullOrEmpty(manifestPath))
            {
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                    return;
                manifestPath = Path.Combine(root, ManifestFileName);
            }
            string key = string.IsNullOrEmpty(root) ? path : Path.GetRelativePath(root, path);
            string hash;
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
                hash = Convert.ToHexString(sha.ComputeHash(stream));

            lock (manifestLock)
            {
                SortedDictionary<string, string> entries = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (File.Exists(manifestPath))
                {
                    foreach (string line in File.ReadAllLines(manifestPath))
                    {
                        int tab = line.LastIndexOf('\t');
                        if (tab > 0)
                            entries[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
                entries[key.Replace('\\', '/')] = hash;
                File.WriteAllLines(manifestPath, entries.Select(e => e.Key + "\t" + e.Value));
            }
        }
    }
}
