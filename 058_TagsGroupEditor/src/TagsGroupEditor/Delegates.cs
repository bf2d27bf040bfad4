namespace TagsGroupEditor
{
    /// <summary>
    /// Asks the owner of a notification list whether an alias may be given to one of its items
    /// (AlarmNotificationItem.Alias); false keeps the old alias.
    /// </summary>
    public delegate bool CheckAlias(string alias);

    /// <summary>
    /// Raised by a tag row whose name is cleared: its owner removes the row (TagsGroupItem.TagName).
    /// </summary>
    public delegate void RemoveItemHandler(TagsGroupItem item);

    /// <summary>
    /// Asks the owner of a tag row whether a new name may be taken; false keeps the old name
    /// (TagsGroupItem.TagName).
    /// </summary>
    public delegate bool ValidateTagNameHandler(string tagName);
}
