/*
 * Keeps a mutable list of tag items, identified by a string label or a document.
 */
namespace TagManagement
{
    using Kernel.Logic;
    using OPCHDAClientEditor;
    using System.Collections.Generic;
    using TagModel;

    internal class TagGroup
    {
        private IList<TagItem> _tags;
        public object Label;
        private object _document;
        private static object _logicalFactory = new LogicalFactory();

        public TagGroup(string label)
        {
            _tags = new List<TagItem>();

            Label = label;
        }

        /// <summary>
        /// Leaves Label null; only the string constructor sets it.
        /// </summary>
        public TagGroup(OPCHDADocument document)
        {
            _tags = new List<TagItem>();

            _document = document;
        }

        /// <summary>
        /// Duplicates are allowed.
        /// </summary>
        public void AddItem(TagItem item)
        {
            _tags.Add(item);
        }

        /// <summary>
        /// Removes only the first match; an absent item is ignored.
        /// </summary>
        public void RemoveItem(TagItem item)
        {
            _tags.Remove(item);
        }
    }
}
