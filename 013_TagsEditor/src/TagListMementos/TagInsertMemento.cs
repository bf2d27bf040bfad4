/*
 * Inserts a stored tag row wrapper into the view's tag list at a recorded index. Restore returns
 * another insert memento that carries the same wrapper and the index the wrapper reported before
 * the insert.
 */
using Memento;
using TagsEditor;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagListMementos
{
    class TagInsertMemento : TagMemento
    {
        private DataWrapper<TagWrapper> m_rDataWrapper;
        private TView m_oTView;
        private int m_iOriginalIndex;

        public TagInsertMemento(TView oTView, DataWrapper<TagWrapper> rDataWrapper, int iOriginalIndex)
        {
            m_oTView = oTView;
            m_rDataWrapper = rDataWrapper;
            m_iOriginalIndex = iOriginalIndex;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            IMemento<VirtualizingCollection<TagWrapper>> rMemento = null;

            // A recorded index of -1 means there is no position to insert at, so the list is left
            // unchanged and null is returned.
            if (m_oTView == null ||  m_rDataWrapper == null || m_iOriginalIndex == -1)
                return rMemento;

            int iIndex = m_rDataWrapper.Data.Index;
            m_oTView.TagList.InsertItem(m_rDataWrapper, m_iOriginalIndex);
            rMemento = new TagInsertMemento(m_oTView, m_rDataWrapper, iIndex);

            return rMemento;
        }
    }
}
