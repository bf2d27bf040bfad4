/*
 * Declares callback signatures for a tag list: cloning or retyping a tag, fetching and unloading
 * pages of tag wrappers, and reporting inserted, removed or added changed tags.
 */
using System.Collections.Generic;
using TagsWrapper = System.Collections.Generic.IList<TagsEditor.Controls.TagsList.TagWrapper>;

namespace TagsEditor.Controls.TagsList
{
    public delegate void CloneTagDelegate(TagWrapper sender, object original);
    public delegate void SelectTagTypeDelegate(TagWrapper sender, string type);

    /// <summary>
    /// Returns the TagsWrapper alias declared above, so callers receive an IList of TagWrapper.
    /// </summary>
    public delegate TagsWrapper FetchRangeDelegate(int startIndex, int pageCount);

    public delegate void InsertChangedTagDelegate(int index, TagWrapper oWrapper);
    public delegate void RemoveChangedTagDelegate(int index, TagWrapper oWrapper);
    public delegate void AddChangedTagDelegate(TagWrapper oWrapper);

    public delegate void UnloadPageDelegate(int startIndex, TagsWrapper pageElements);
}
