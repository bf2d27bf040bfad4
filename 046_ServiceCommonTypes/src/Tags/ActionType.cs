namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// Kind of change a tag notification carries. Values follow declaration order from zero.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Keep this order; new values go at the end.
        /// </summary>
        TagChanged,
        TagRemoved,
        TagMemberRemoved,
        // Every tag of a vector was removed.
        RemoveAll,

        // Other spellings the callers use.
        POINT_ACTION_TYPE = TagChanged,
        Remove = TagRemoved,
        Clear = RemoveAll
    }
}
