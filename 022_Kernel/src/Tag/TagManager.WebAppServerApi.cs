using System.Collections.Generic;
using System.Linq;
using ServiceCommonTypes.Tags;

namespace Kernel.Tag
{
    /// <summary>
    /// What the web API (086) asks of the tag list: word when tags are removed (WebApiServer drops the
    /// pages' subscriptions of them) and the names of the tags a tag holds (TagController.GetITagsNames,
    /// the web combo box's list of tags).
    /// </summary>
    public partial class TagManager
    {
        public delegate void OnTagRemovedHandler(string[] removedTags, ActionType action);

        private static OnTagRemovedHandler onTagRemoved;

        public static void RegisterOnTagRemoved(OnTagRemovedHandler handler)
        {
            onTagRemoved += handler;
        }

        public static void UnregisterOnTagRemoved(OnTagRemovedHandler handler)
        {
            onTagRemoved -= handler;
        }

        private static void OnTagRemoved(string[] removedTags, ActionType action)
        {
            OnTagRemovedHandler h = onTagRemoved;
            if (h != null)
                h(removedTags, action);
        }

        /// <summary>
        /// The full names of the tags the named tag holds (itself for a plain tag); none for an unknown name.
        /// </summary>
        public static List<string> GetITagsNames(string tagName)
        {
            ITypeString tag = GetRuntimeTagFromTagName(StripAt(tagName));
            if (tag == null)
                return new List<string>();
            return GetAllITags(tag).Select(t => t.Name.ValueString).ToList();
        }
    }
}
