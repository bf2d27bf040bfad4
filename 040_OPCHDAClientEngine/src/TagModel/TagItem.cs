/*
 * Pairs a tag with a string key, both stored as plain objects.
 */
namespace TagModel
{
    using Kernel.Tag;
    internal class TagItem
    {
        public object Tag;
        public object Key;
        public TagItem(ITag tag, string key)
        {
            Tag = tag;

            Key = key;
        }
    }
}
