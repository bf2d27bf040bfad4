/*
 * Records whether a numeric tag's enumeration alarm is enabled, and its name. Restore writes these
 * to both the kernel tag object and the row's alarm view item. It finds the tag by a dot-separated
 * path resolved from the row's tag object. The returned memento captures the values that were
 * present before the write.
 */
using System.Linq;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagEnumerationAlarms
{
    class TagEnumerationAlarmMemento : TagMemento
    {
        private int m_iIndex, m_iAlarmIndex;
        private string m_sTag;
        private bool m_bIsEnabled;
        private string m_sName;

        public TagEnumerationAlarmMemento(int iIndex, int iAlarmIndex, string sTag, bool bIsEnabled, string sName)
        {
            m_sTag = "";
            m_bIsEnabled = bIsEnabled;
            m_sName = sName;
            m_iAlarmIndex = iAlarmIndex;
            m_iIndex = iIndex;
            m_sTag = sTag;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            TagWrapper tw = tagList[m_iIndex].Data;
            // m_sTag is split on '.' into path segments, which GetTagFromTagObject resolves inside
            // the row's tag object.
            Kernel.Tag.ITagNumeric rNumericTag = tw.GetTagFromTagObject(tw.TagObject, m_sTag.Split('.').ToList()) as Kernel.Tag.ITagNumeric;
            bool bIsEnabled = rNumericTag.IsEnumerationAlarmEnabled;
            string sName = rNumericTag.EnumerationAlarm?.NameString ?? "";
            // The reverse memento's path is the second '/'-separated segment of the tag's name;
            // for example, "A/B" gives "B".
            TagEnumerationAlarmMemento memento = new TagEnumerationAlarmMemento(m_iIndex, m_iAlarmIndex, rNumericTag.Name.ValueString.Split('/')[1], bIsEnabled, sName);
            tw.Index = m_iIndex;
            // When the enumeration alarm has no name, the tag's enumeration flag is switched on
            // only if the stored state is enabled or named; this branch never switches it off.
            if (rNumericTag.EnumerationAlarm?.Name == null)
            {
                if (this.m_bIsEnabled || !string.IsNullOrEmpty(m_sName))
                    rNumericTag.IsEnumerationAlarmEnabled = true;
            }

            if (rNumericTag.EnumerationAlarm != null)
            {
                rNumericTag.EnumerationAlarm.IsEnabled.Value = this.m_bIsEnabled;
                if (rNumericTag.EnumerationAlarm.Name != null)
                    rNumericTag.EnumerationAlarm.Name.Value = m_sName;
                rNumericTag.IsAlarmEnabled = this.m_bIsEnabled;
            }

            // The alarm view item is updated only when the row's view exists and holds an item at
            // m_iAlarmIndex.
            if (m_iAlarmIndex >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > m_iAlarmIndex)
            {
                TagAlarmItem taItem = tw.View.AlarmView.Items[m_iAlarmIndex];
                taItem.EnumerationIsEnabled = this.m_bIsEnabled;
                taItem.EnumerationName = this.m_sName;
            }

            return memento;
        }
    }
}
