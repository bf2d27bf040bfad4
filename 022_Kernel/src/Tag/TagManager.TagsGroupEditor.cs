using System;
using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// The tags groups by id: each group document keeps a fixed id (TagsGroupDocument.Id), which
    /// screens store in place of the group's name; this map gives the document's full name for an
    /// id. The program fills it from the group documents at start (TagsGroupUtil.PopulateTagsGroupDic)
    /// and updates it when a group is saved or renamed.
    /// </summary>
    public partial class TagManager
    {
        private static readonly Dictionary<string, string> tagsGroupDic = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the whole map with the given pairs (id, full name of the group document).
        /// </summary>
        public static void PopulateTagsGroupDic(Dictionary<string, string> dic)
        {
            lock (tagsGroupDic)
            {
                tagsGroupDic.Clear();
                foreach (KeyValuePair<string, string> pair in dic)
                    tagsGroupDic[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Gives the group of this id its (new) full name.
        /// </summary>
        public static void UpdateTagsGroupDic(string id, string fullNameDocument)
        {
            if (string.IsNullOrEmpty(id))
                return;
            lock (tagsGroupDic)
                tagsGroupDic[id] = fullNameDocument;
        }

        /// <summary>
        /// The full name of the group document with this id; null when no group has it.
        /// </summary>
        public static string GetTagsGroupName(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            lock (tagsGroupDic)
                return tagsGroupDic.TryGetValue(id, out string name) ? name : null;
        }

        /// <summary>
        /// True when the group name, a name or a relative path ('/' or '\' between folders), has
        /// the syntax of a tag name in each of its parts.
        /// </summary>
        public static bool CheckPathName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            foreach (string part in name.Split('/', '\\'))
            {
                if (!ValidSintax.IsMatch(part))
                    return false;
            }
            return true;
        }
    }
}
