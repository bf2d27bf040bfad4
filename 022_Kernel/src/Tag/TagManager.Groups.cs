using System;
using System.Collections.Generic;
using System.IO;
using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// The tags groups of the project (the group documents under Paths.TagsGroupPath) and the
    /// one-step member lookup the tag path walkers use.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// Names of the tags group documents, relative to the tags group folder, with '/' as the
        /// separator and without extension. Only names starting with tagGroup (ignoring case) are
        /// returned; an empty tagGroup returns them all.
        /// </summary>
        public static List<string> GetTagsGroup(string tagGroup)
        {
            List<string> groups = new List<string>();
            string folder = Paths.TagsGroupPath;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return groups;

            foreach (string file in Directory.GetFiles(folder, "*." + Paths.FILE_EXTENSION_TAGSGROUP, SearchOption.AllDirectories))
            {
                string name = Path.GetRelativePath(folder, file).Replace("\\", "/");
                name = name.Substring(0, name.Length - Paths.FILE_EXTENSION_TAGSGROUP.Length - 1);
                if (string.IsNullOrEmpty(tagGroup) || name.StartsWith(tagGroup.Replace("\\", "/"), StringComparison.OrdinalIgnoreCase))
                    groups.Add(name);
            }
            groups.Sort(StringComparer.OrdinalIgnoreCase);
            return groups;
        }

        /// <summary>
        /// The member memberName of tag (a structure, or a vector of structures), the path
        /// position index being the position of memberName in the tag path. Null when tag has no
        /// such member; tag itself when it holds no members.
        /// </summary>
        public static ITypeString FindMember(ITypeString tag, string memberName, int index)
        {
            string[] members = new string[index + 1];
            members[index] = memberName;
            return ScreenTagEnumerator.FindMember(tag, members, index);
        }
    }
}
