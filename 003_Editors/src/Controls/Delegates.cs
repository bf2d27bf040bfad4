using Kernel.Tag;

namespace Editors.Controls
{
    /// <summary>
    /// Answers whether the picker may create a new tag.
    /// </summary>
    public delegate bool CanCreateNewTagHandler();

    /// <summary>
    /// The screen tags known to the pickers changed.
    /// </summary>
    public delegate void UpdateScreenTagsDicHandler();

    /// <summary>
    /// The picker accepted the tag typed or chosen in it (its OnValidateTagEvent).
    /// </summary>
    public delegate void OnValidateTag();

    public partial class TagsGrid
    {
        /// <summary>
        /// The grids are to reload their rows.
        /// </summary>
        public delegate void Refresh();

        /// <summary>
        /// A new tag is to be inserted in the grids.
        /// </summary>
        public delegate void InsertNewTag(object oTag);
    }

    public abstract partial class ViewUpdater
    {
        /// <summary>
        /// A tag changed; oldGroup is the group it was in.
        /// </summary>
        public delegate void UpdateView(ITypeString tag, string oldGroup);

        /// <summary>
        /// The tag was removed from the document; opened grids drop its rows.
        /// </summary>
        public delegate void UpdateOpenedViewGrid(string tag, string document);
    }
}
