namespace Kernel.Tag
{
    /// <summary>
    /// The reverse of the tags-group map (TagManager.TagsGroupEditor.cs): a screen's alarm viewer item stores
    /// the id of the group the user picked by name (009 GAlarmItem).
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The id of the group document with this full name (names compared ignoring case, as paths are);
        /// null when no group has it.
        /// </summary>
        public static string GetTagsGroupId(string fullNameDocument)
        {
            if (string.IsNullOrEmpty(fullNameDocument))
                return null;
            lock (tagsGroupDic)
            {
                foreach (var pair in tagsGroupDic)
                {
                    if (string.Equals(pair.Value, fullNameDocument, System.StringComparison.OrdinalIgnoreCase))
                        return pair.Key;
                }
            }
            return null;
        }
    }
}
