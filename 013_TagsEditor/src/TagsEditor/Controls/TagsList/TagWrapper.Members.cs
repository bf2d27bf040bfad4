namespace TagsEditor.Controls.TagsList
{
    public partial class TagWrapper
    {
        /// <summary>
        /// Builds the tag again under its type, as after a change of its data type's definition
        /// (TView.UpdateTagTypes); without force only when its type is no longer offered.
        /// </summary>
        public void ResetTagType(bool force)
        {
            string type = Type;
            if (string.IsNullOrEmpty(type))
                return;
            if (force || TagTypes == null || !TagTypes.Contains(type))
                ReAllocTagType(type);
        }

        /// <summary>
        /// Makes the wrapper work on a copy of its tag, as the first edit of a row does.
        /// </summary>
        public void CloneTagObject()
        {
            if (!IsCloned)
                CloneTag(TagObject);
        }
    }
}
