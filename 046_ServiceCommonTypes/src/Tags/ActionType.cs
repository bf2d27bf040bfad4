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
        TagMemberRemoved
    }
}
