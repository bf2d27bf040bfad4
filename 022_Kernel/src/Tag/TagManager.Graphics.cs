namespace Kernel.Tag
{
    /// <summary>
    /// The reverse of the tags-group map (TagManager.TagsGroupEditor.cs): a screen's alarm viewer item stores
    /// the id of the group the user picked by name (009 GAlarmItem).
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The type (EnumTagType's name, as ITypeString.StringType gives it) of the tag properties whose
        /// type is their own rather than the tag's: a screen object asks it for "@Tag.Quality" and the like
        /// (009 AbstractGObject). Value, InitialValue, MinValue, MaxValue and SetPoint have the tag's type.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlyDictionary<string, string> PropertiesType =
            new System.Collections.Generic.Dictionary<string, string>
            {
                { nameof(PropArrayNames.Name), nameof(EnumTagType.String) },
                { nameof(PropArrayNames.Description), nameof(EnumTagType.String) },
                { nameof(PropArrayNames.TimeStamp), nameof(EnumTagType.DateTime) },
                { nameof(PropArrayNames.Quality), nameof(EnumTagType.Integer) },
                { nameof(PropArrayNames.RetentiveValue), nameof(EnumTagType.Boolean) },
                { nameof(PropArrayNames.Comm), nameof(EnumTagType.String) },
                { nameof(PropArrayNames.OpcAccess), nameof(EnumTagType.Integer) },
                { nameof(PropArrayNames.EngUnits), nameof(EnumTagType.String) },
                { nameof(PropArrayNames.ValueOnBadQuality), nameof(EnumTagType.Boolean) },
            };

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
