using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Helpers;

namespace Kernel.Security.FR3
{
    /// <summary>
    /// The manifest kept in step when the studio's project tree renames or deletes a file or a folder (005
    /// StudioTreeNode.RenameNode, StudioTreeView's drag and drop and folder removal): the entries of the file, or of
    /// every file under the folder, move to the new path or are dropped.
    /// </summary>
    public static partial class ManifestHelper
    {
        public static void RefreshManifestAfterFileRename(string oldPath, string newPath, string manifestPath = null)
        {
            UpdateEntries(oldPath, manifestPath, key => Key(newPath) + key.Substring(Key(oldPath).Length));
        }

        public static void RefreshManifestAfterFileDelete(string path, string manifestPath = null)
        {
            UpdateEntries(path, manifestPath, key => null);
        }

        private static string Key(string path)
        {
            string root = Paths.ProjectPath;
            return (string.IsNullOrEmpty(root) ? path : Path.GetRelativePath(root, path)).Replace('\\', '/');
        }

        /// <summary>Gives each entry of the path (the file, or the files under the folder) the key newKey returns; null drops it.</summary>
        private static void UpdateEntries(string path, string manifestPath, Func<string, string> newKey)
        {
            if (string.IsNullOrEmpty(path))
                return;
            if (string.IsNullOrEmpty(manifestPath))
            {
                if (string.IsNullOrEmpty(Paths.ProjectPath))
                    return;
                manifestPath = Path.Combine(Paths.ProjectPath, ManifestFileName);
            }
            if (!File.Exists(manifestPath))
                return;

            string prefix = Key(path);
            lock (manifestLock)
            {
                SortedDictionary<string, string> entries = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string line in File.ReadAllLines(manifestPath))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab <= 0)
                        continue;
                    string key = line.Substring(0, tab);
                    if (string.Equals(key, prefix, StringComparison.OrdinalIgnoreCase) || key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
                        key = newKey(key);
                    if (key != null)
                        entries[key] = line.Substring(tab + 1);
                }
                File.WriteAllLines(manifestPath, entries.Select(e => e.Key + "\t" + e.Value));
            }
        }
    }
}
