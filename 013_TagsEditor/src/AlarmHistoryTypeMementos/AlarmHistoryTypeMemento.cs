/*
 * Stores the alarm history save type, connection name and formatted timestamp choice of a TView's
 * alarm history property. Restore applies them and returns a memento of the values it replaced. It
 * works on the view directly and never reads the tag list passed in.
 */
using Memento;
using TagsEditor;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace AlarmHistoryTypeMementos
{
    class AlarmHistoryTypeMemento : TagMemento
    {
        private int m_iIndex, m_iAlarmIndex;
        private string m_sAlarmHistoryConnection;
        private TView m_oTView;

        /// <summary>
        /// iAlarmIndex is later applied as the SaveType selection, and iIndex as the FormattedTs
        /// selection.
        /// </summary>
        public AlarmHistoryTypeMemento(TView oTView, int iAlarmIndex, string sAlarmHistoryConnection, int iIndex)
        {
            m_oTView = oTView;
            m_iIndex = iIndex;
            m_iAlarmIndex = iAlarmIndex;
            m_sAlarmHistoryConnection = sAlarmHistoryConnection;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            IMemento<VirtualizingCollection<TagWrapper>> rMemento = null;

            if (m_oTView != null && m_oTView.m_oAlarmHistoryProperty != null)
            {
                // The connection is kept by name rather than by position; when nothing is selected
                // it is stored as an empty string.
                string sConnection = m_oTView.m_oAlarmHistoryProperty.ConnectionItem.SelectedIndex >= 0 ?
                    m_oTView.m_oAlarmHistoryProperty.ConnectionItem.Options[m_oTView.m_oAlarmHistoryProperty.ConnectionItem.SelectedIndex] : "";
                rMemento = new AlarmHistoryTypeMemento(m_oTView, m_oTView.m_oAlarmHistoryProperty.SaveType.SelectedIndex, sConnection, m_oTView.m_oAlarmHistoryProperty.FormattedTs.SelectedIndex);
                m_oTView.m_oAlarmHistoryProperty.SaveType.SelectedIndex = m_iAlarmIndex;
                // Looking the stored name up again maps it to its current position among the
                // options. If the name is not there, IndexOf yields -1, and that value is assigned
                // as the selected index.
                int iConnectionIndex = m_oTView.m_oAlarmHistoryProperty.ConnectionItem.Options.IndexOf(m_sAlarmHistoryConnection);
                m_oTView.m_oAlarmHistoryProperty.SaveType.SelectedIndex = m_iAlarmIndex;
                m_oTView.m_oAlarmHistoryProperty.ConnectionItem.SelectedIndex = iConnectionIndex;
                m_oTView.m_oAlarmHistoryProperty.FormattedTs.SelectedIndex = m_iIndex;
            }

            return rMemento;
        }
    }
}
