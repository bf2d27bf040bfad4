namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// Keys of a downloaded item and of an alarm signal of a tag.
    /// </summary>
    public partial class TagKey
    {
        public TagKey(ChangedItemDownload item)
            : this(item.Key, item.PropertyIndex)
        {
        }

        public TagKey(string name, EnumSignalType signal)
            : this(name, (byte)signal)
        {
        }
    }
}
