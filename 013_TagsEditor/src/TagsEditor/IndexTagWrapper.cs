/*
 * Pairs a tag wrapper with a position. An index of -1 marks a wrapper given without an index, and
 * a null Wrapper marks an index given without one.
 */
using TagsEditor.Controls.TagsList;

namespace TagsEditor
{
    public class IndexTagWrapper
    {
        private int m_index = 0;
        private TagWrapper m_oWrapper = null;

        public int Index { get { return m_index; } set { m_index = value; } }
        public TagWrapper Wrapper { get { return m_oWrapper; } set { m_oWrapper = value; } }

        public IndexTagWrapper(int nIndex)
        {
            Index = nIndex;
            Wrapper = null;
        }
        public IndexTagWrapper(TagWrapper oWrapper)
        {
            Index = -1;
            Wrapper = oWrapper;
        }
        public IndexTagWrapper(int nIndex, TagWrapper oWrapper)
        {
            Index = nIndex;
            Wrapper = oWrapper;
        }

        /// <summary>
        /// Equality looks only at Wrapper via ==, ignoring Index, so two entries for one wrapper at
        /// different positions count as equal; anything that is not an IndexTagWrapper is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            IndexTagWrapper b = obj as IndexTagWrapper;
            if (null != b)
                return b.Wrapper == Wrapper;

            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
