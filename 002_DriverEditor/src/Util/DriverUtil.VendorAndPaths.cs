/*
 * Reads driver metadata and works out document paths for the editors. A driver type's vendor name
 * comes from its JSON document. A configuration item's display value comes from a dictionary of
 * user values. Folder and driver-file names are checked against the path-syntax regex, the
 * reserved words and a no-leading-digit rule. A document's path is taken relative to its project
 * and, on Windows, given a group folder prefix found by matching it against the editor's document
 * list (DBDocs, DriverDocs, OPCDADocs or OPCUADocs).
 */
using Kernel.Helpers.Drivers;
using Editors;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json.Linq;
using DatabaseEditor;
using System.Text.RegularExpressions;
using OPCUAClientEditor;
using OPCDAClientEditor;
using System.Runtime.InteropServices;

namespace DriverEditor.Util
{
    /// <summary>
    /// Class for common operations
    /// </summary>
    public abstract partial class DriverUtil
    {
        #region Methods        

        /// <summary>
        /// Returns the manufacturer name
        /// </summary>
        /// <param name="typeName">Type name</param>
        /// <param name="jObj">Json document of the type</param>
        /// <returns>manufacturer name</returns>
        static string GetVendorName(object typeName, out JObject jObj)
        {
            // When no JSON document exists for the type, jObj stays null and the vendor name is
            // empty.
            jObj = JsonHelper.GetJsonDocByType((string)typeName);

            if (jObj == null)
                return string.Empty;

            // The "name" property is looked up ignoring case, and a missing or empty value gives
            // an empty string.
            string manufacturer = (string)jObj.Property("name", StringComparison.OrdinalIgnoreCase);

            if (string.IsNullOrEmpty(manufacturer))
                return string.Empty;

            // Only this exact spelling is rewritten with a hyphen; every other name is returned
            // unchanged.
            if (manufacturer == "AllenBradley")
                manufacturer = "Allen-Bradley";

            return manufacturer;
        }

        /// <summary>
        /// Returns the value defined on config item
        /// </summary>
        /// <param name="items">Dictionary with name and value items</param>
        /// <param name="oItem">Config item to get default value</param>
        /// <returns>Config item value</returns>
        static string ResolveConfigValue(Dictionary<string, string> items, object oItem)
        {
            ConfigurationItem item = (ConfigurationItem)oItem;

            // The dictionary must be keyed by upper-case, trimmed names; when the key is absent
            // the item's DefaultValue is used.
            string itemName = item.Name.ToUpper().Trim();

            string comp = item.Component;

            string value = items.ContainsKey(itemName) ? items[itemName] : item.DefaultValue;

            if (comp == "combobox")
            {
                var list = item.Items;

                if (string.IsNullOrEmpty(value))
                {
                    // An empty value takes the first list entry, so an empty value with list
                    // ["A","B"] gives "A".
                    value = list != null && list.Count > 0 ? list[0] : value;
                }
                else if (list != null && !list.Contains(value) && int.TryParse(value, out int i))
                {
                    // A numeric value not found in the list is treated as an index: "1" with
                    // ["A","B"] gives "B", while "5" fails the count test and stays "5".
                    value = list != null && list.Count > i ? list[i] : value;
                }

            }
            else if (comp == "passwordbox")
            {
                // The value is masked with one asterisk per character, keeping its length: "abc"
                // becomes "***".
                int len = value.Length;
                value = "";
                for (int i = 0; i < len; i++)
                {
                    value += "*";
                }
            }

            string upperValue = value.ToUpper().Trim();
            // Booleans in any case are lowercased and trimmed ("True " becomes "true"); other
            // values keep their case and spaces.
            value = upperValue == "TRUE" || upperValue == "FALSE" ? value.ToLower().Trim() : value;

            return value;
        }

        /// <summary>
        /// Returns the full path of the document
        /// </summary>
        /// <param name="oDoc">Document</param>
        /// <returns>Full path</returns>
        static string GetDocumentFullPath(object oDoc)
        {
            // The matcher carries fullName and groupPrefix for its MatchesGroup predicate, which
            // the list search below uses.
            GroupMatcher matcher = new GroupMatcher();
            matcher.fullName = GetDocumentRelativePath(oDoc);

            // Off Windows the relative path is returned without any group lookup.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return matcher.fullName;

            matcher.groupPrefix = string.Empty;
            IList<string> docs = new List<string>();

            // The editor type picks the document list and the prefix. Driver documents get no
            // prefix, and any other editor leaves the list empty, so the relative path is
            // returned.
            IEditor editor = ((AbstractDocument)oDoc).Editor;

            if (editor is DatabaseEditor.DBEditor)
            {
                docs = DBDocs;
                matcher.groupPrefix = string.Concat("Database", Path.DirectorySeparatorChar);
            }
            else if (editor is DriverEditor)
                docs = DriverDocs;
            else if (editor is OPCDAClientEditor.OPCDAEditor)
            {
                docs = OPCDADocs;
                matcher.groupPrefix = string.Concat("OPC DA Client", Path.DirectorySeparatorChar);
            }
            else if (editor is OPCUAClientEditor.OPCUAEditor)
            {
                docs = OPCUADocs;
                matcher.groupPrefix = string.Concat("OPC UA Client", Path.DirectorySeparatorChar);
            }

            // The first list entry accepted by MatchesGroup becomes the name, with the group
            // prefix in front.
            var folderItem = docs.FirstOrDefault(matcher.MatchesGroup);
            if (folderItem != null)
                matcher.fullName = matcher.groupPrefix + folderItem;

            return matcher.fullName;
        }

        /// <summary>
        /// Returns the path of the document relative to its project
        /// </summary>
        /// <param name="oc">Document</param>
        /// <returns>Relative path</returns>
        static string GetDocumentRelativePath(object oc)
        {
            if (oc == null)
                return null;

            AbstractDocument doc = (AbstractDocument)oc;

            var path = doc.FullName;
            const char sep = '/';
            char dirSep = Path.DirectorySeparatorChar;
            // Everything up to and including the first '/' is dropped: "Proj/Folder/Doc" becomes
            // "Folder\Doc" on Windows. A name with no '/' is kept whole.
            int index = path.IndexOf(sep);

            var ret1 = index < 0 ? path : path.Substring(index + 1, path.Length - (index + 1));

            return ret1.Replace(sep, dirSep);
        }

        /// <summary>
        /// Returns the path segment that follows the given name
        /// </summary>
        /// <param name="oPath">Path</param>
        /// <param name="oName">Name to search</param>
        /// <returns>Following segment or null</returns>
        static string GetPathSegmentAfter(object oPath, object oName)
        {
            NameMatcher matcher = new NameMatcher();
            matcher.expectedName = (string)oName;

            // Splitting on both separator characters handles paths that mix '/' and '\'.
            string[] segments = ((string)oPath).Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            int index = Array.FindIndex(segments, matcher.MatchesName);

            // For "A\Driver\X" and the name "Driver" this returns "X"; if the name is absent or is
            // the last segment, the result is null.
            if (index >= 0 && index + 1 < segments.Length)
                return segments[index + 1];

            return null;
        }

        /// <summary>
        /// Accepts a folder name only if it has no trailing separator, every segment matches the
        /// path syntax, and no segment starts with a digit. For a multi-segment folder, the
        /// reserved-word check applies to the last segment alone.
        /// </summary>
        static bool ValidateFolder(object o)
        {
            string folder = (string)o;

            ReservedWords res = new ReservedWords();

            char sep = Path.DirectorySeparatorChar;

            if (folder.EndsWith(sep))
                return false;

            if (folder.Contains(sep))
            {
                string[] folders = folder.Split(sep);

                int fsCount = folders.Length;
                int fsCount2 = 0;
                foreach (string f2 in folders)
                {
                    fsCount2++;

                    if (!RegularExpressions.ValidPathSintax.IsMatch(f2))
                        return false;

                    // Only the final segment is checked against the reserved words.
                    if (fsCount2 == fsCount && !res.IsValid(f2, false))
                        return false;

                    // A segment that begins with a digit rejects the whole folder.
                    if (int.TryParse(f2.AsSpan(0, 1), out int i))
                        return false;
                }
            }
            else
            {
                if (!RegularExpressions.ValidPathSintax.IsMatch(folder))
                    return false;

                if (!res.IsValid(folder, false))
                    return false;

                return !int.TryParse(folder.AsSpan(0, 1), out int i);
            }

            return true;

        }

        /// <summary>
        /// A bare name gets the same single-segment checks as ValidateFolder. A path must contain
        /// the project path followed by "Driver" and the driver name, must not end with a
        /// separator, and every segment must be a valid name.
        /// </summary>
        static bool IsDriverFileInProject(object o, object oDriverName)
        {
            ValueMatcher matcher = new ValueMatcher();
            matcher.expectedValue = (string)oDriverName;

            string name = (string)o;

            ReservedWords res = new ReservedWords();

            char sep = Path.DirectorySeparatorChar;

            if (!name.Contains(sep))
            {
                if (!RegularExpressions.ValidPathSintax.IsMatch(name))
                    return false;

                if (!res.IsValid(name, false))
                    return false;

                return !int.TryParse(name.AsSpan(0, 1), out int i);
            }

            if (name.EndsWith(sep)) return false;

            var asz2 = "Driver" + sep + matcher.expectedValue;
            // This is a substring test, so the driver folder may sit anywhere inside the name.
            if (!name.Contains(Paths.ProjectPath + asz2)) return false;

            // Middle segments are checked with this pattern, which rejects characters Windows
            // forbids in file names as well as control characters.
            Regex regName = new Regex("^[^<>:\"/\\\\|?*\\x00-\\x1F]+$");

            string[] files = name.Split(sep);

            int fc = files.Length;

            int index = Array.FindIndex(files, matcher.MatchesValue);

            if (index != -1)
            {
                // The driver folder must be followed by at least one folder and a file. For
                // "...\Driver\Modbus\file.json" with the driver name Modbus, the index is fc-2 and
                // the path is rejected.
                if (index == fc - 2)
                    return false;

                if (index == fc - 1)
                    return false;
            }

            int count = 0;
            foreach (string f in files)
            {
                count++;

                // Segments equal to the driver name, ignoring case, skip the name checks.
                if (f.Equals(matcher.expectedValue, StringComparison.OrdinalIgnoreCase))
                    continue;

                // The last segment is checked without its extension against the path syntax; the
                // other segments use regName. Every checked segment must also pass the
                // reserved-word and leading-digit tests.
                string file = count == fc ? Path.GetFileNameWithoutExtension(f) : f;

                bool valid = count == fc ? RegularExpressions.ValidPathSintax.IsMatch(file) : regName.IsMatch(file);
                valid = valid && res.IsValid(file, false) && !int.TryParse(file.AsSpan(0, 1), out int i);

                // A failing first segment of two characters ending in ':', such as a drive "C:",
                // is allowed.
                if (!valid && !(count == 1 && file.EndsWith(":") && file.Length == 2))
                    return false;
            }

            return true;
        }
        #endregion
    }
}
