using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;

namespace DriverEditor.Util
{
    /// <summary>
    /// The names the pieces call and no piece declared: the folder of each editor's documents (by kind, as
    /// DriverEditors is) and the small classes their lambdas were compiled to.
    /// </summary>
    public abstract partial class DriverUtil
    {
        /// <summary>
        /// The documents folder of each editor of DriverEditors, by the same kind, with a closing separator.
        /// </summary>
        private static Dictionary<ServerType, string> DriverEditorFolders => DriverEditors.ToDictionary(editor => editor.Key, editor => editor.Value.Path + Path.DirectorySeparatorChar);

        /// <summary>
        /// A file found below a driver's folder, as the tags' group names it: the path from the driver's folder
        /// (marker) on, without the extension ("...\Driver\Modbus\Ch1\Sheet1.drv" gives "Modbus\Ch1\Sheet1"); null
        /// when the path has no such folder.
        /// </summary>
        private sealed class PathBuilder
        {
            public string marker;

            internal string GetBaseFilePath(string file)
            {
                string folder = Path.DirectorySeparatorChar + marker + Path.DirectorySeparatorChar;
                int index = file.IndexOf(folder, StringComparison.OrdinalIgnoreCase);
                if (index < 0)
                    return null;
                string name = file.Substring(index + 1);
                return Path.Combine(Path.GetDirectoryName(name), Path.GetFileNameWithoutExtension(name));
            }
        }

        /// <summary>The filters of the driver lists.</summary>
        private sealed class PredicateCache
        {
            public static readonly PredicateCache Instance = new PredicateCache();

            internal bool IsPathSet(string path) => !string.IsNullOrEmpty(path);

            internal bool IsWorksheetItem(ConfigurationItem item) => item.IsWorksheet;

            internal string GetItemName(ConfigurationItem item) => item.Name;
        }

        /// <summary>A document of an editor's list that is the document looked for (case ignored).</summary>
        private sealed class GroupMatcher
        {
            public string fullName;

            public string groupPrefix;

            internal bool MatchesGroup(string document) => string.Equals(document, fullName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A path segment that is the name looked for (case ignored).</summary>
        private sealed class NameMatcher
        {
            public string expectedName;

            internal bool MatchesName(string segment) => string.Equals(segment, expectedName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A path segment that is the driver's name (case ignored).</summary>
        private sealed class ValueMatcher
        {
            public string expectedValue;

            internal bool MatchesValue(string segment) => string.Equals(segment, expectedValue, StringComparison.OrdinalIgnoreCase);
        }
    }
}
