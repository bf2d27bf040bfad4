/*
 * Stores an alarm item's history-saving flag and days-to-keep text for one tag row. Restore writes
 * them back and returns a new memento holding the values it overwrote, so each restore can be
 * reversed by the next.
 */
using Memento;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace AlarmHistoryMementos
{
    class AlarmHistoryMemento : TagMemento
    {
        /// <summary>
        /// m_iIndex selects the row in the tag list, and m_iAlarmIndex selects the item in that
        /// row's alarm view.
        /// </summary>
        private int m_iIndex, m_iAlarmIndex;
        private bool m_bIsEnabled;
        private string m_sDaysToKeep;

        public AlarmHistoryMemento(int iIndex, int iAlarmIndex, bool bIsEnabled, string sDaysToKeep)
        {
            m_iIndex = iIndex;
            m_iAlarmIndex = iAlarmIndex;
            m_bIsEnabled = bIsEnabled;
            m_sDaysToKeep = sDaysToKeep;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            TagWrapper tw = tagList[m_iIndex].Data;
            IMemento<VirtualizingCollection<TagWrapper>> memento = null;
            // When the alarm index is negative, the row has no alarm view, or the index is past
            // the item count, nothing is changed and null is returned.
            if (m_iAlarmIndex >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > m_iAlarmIndex)
            {
                TagAlarmItem taItem = tw.View.AlarmView.Items[m_iAlarmIndex];
                memento = new AlarmHistoryMemento(m_iIndex, m_iAlarmIndex, taItem.SaveAlarmHistory, taItem.DaysToKeep);
                taItem.SaveAlarmHistory = this.m_bIsEnabled;
                taItem.DaysToKeep = m_sDaysToKeep.ToString();
            }

            return memento;
        }
    }
}
