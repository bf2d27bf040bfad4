/*
 * Reverts a numeric tag's high-high limit alarm to a stored snapshot of its enabled flag, message,
 * priority, limit and hysteresis. The snapshot is written both to the tag inside the virtualized
 * list and to its alarm grid row. Restore first captures the current values into a new memento of
 * the same type and returns it, so restoring that one reapplies the change.
 */
using System.Linq;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace AlarmHiHiMementos
{
    class LimitAlarmHiHiMemento : TagMemento
    {
        private int _n;

        // Row index
        private int _rIdx;

        /// <summary>
        /// Restore splits this on '.', so "A.B" reaches GetTagFromTagObject as the list ["A","B"].
        /// </summary>
        private string _tPath = "";

        // Old is enabled value
        private bool _bOld;

        // Old priority value
        private int _pOld;

        private string _m;

        private string _l;

        private string _h;

        public LimitAlarmHiHiMemento(int n, int rIdx, string tPath, bool bOld, string m, int pOld, string l, string h)
        {
            _n = n;
            _rIdx = rIdx;
            _tPath = tPath;
            _bOld = bOld;
            _m = m;
            _pOld = pOld;
            _l = l;
            _h = h;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> v)
        {
            TagWrapper tw = v[_n].Data;
            ITagNumeric tA = tw.GetTagFromTagObject(tw.TagObject, _tPath.Split('.').ToList()) as ITagNumeric;
            // Captured before any write so it holds the values about to be replaced; a disabled
            // alarm is saved as false, "", 0, "0", "0" without reading its fields. Its path is the
            // second '/'-separated part of the tag name, e.g. "X/Y/Z" gives "Y".
            IMemento<VirtualizingCollection<TagWrapper>> memento;
            if (tA.IsLimitAlarmHiHiEnabled)
                memento = new LimitAlarmHiHiMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1],
                    tA.LimitAlarmHiHi.IsEnabled.ValueBool, tA.LimitAlarmHiHi.Message.ValueString,
                    tA.LimitAlarmHiHi.Priority.ValueInt, tA.LimitAlarmHiHi.Limit.ValueString,
                    tA.LimitAlarmHiHi.Hysteresis.ValueString);
            else
                memento = new LimitAlarmHiHiMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");

            tw.Index = _n;
            tA.IsLimitAlarmHiHiEnabled = _bOld;
            if (tA.LimitAlarmHiHi != null)
            {
                tA.LimitAlarmHiHi.IsEnabled.Value = _bOld;

                // A disabled restore leaves the message, priority, limit and hysteresis on the tag
                // as they were.
                if (_bOld)
                {
                    tA.LimitAlarmHiHi.Message.Value = _m;
                    tA.LimitAlarmHiHi.Priority.Value = _pOld;
                    tA.LimitAlarmHiHi.Limit.Value = _l;
                    tA.LimitAlarmHiHi.Hysteresis.Value = _h;
                }
            }

            // Skipped when the row is out of range, e.g. _rIdx 3 with 3 items; otherwise the row
            // gets every stored value even when _bOld is false.
            if (_rIdx >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > _rIdx)
            {
                TagAlarmItem tT = tw.View.AlarmView.Items[_rIdx];

                tT.HiHiIsEnabled = _bOld;
                tT.HiHiLimit = _l;
                tT.HiHiMessage = _m;
                tT.HiHiPriority = _pOld.ToString();
                tT.HiHiHysteresis = _h;
            }


            return memento;
        }
    }
}
