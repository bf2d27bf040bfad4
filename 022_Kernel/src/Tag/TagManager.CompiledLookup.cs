namespace Kernel.Tag
{
    public partial class TagManager
    {
        /// <summary>
        /// The lookup the compiled custom logic makes (LogicalUnit.GetTagCall writes
        /// <c>.Get("T", index, version)</c>): the index found at compile time while this manager is
        /// still at that version, else the child looked up by name.
        /// </summary>
        public object Get(string name, int index, int dictionaryVersion)
        {
            if (dictionaryVersion == version && index >= 0 && index < tags.Count)
                return tags[index];
            return Get(name);
        }
    }
}
