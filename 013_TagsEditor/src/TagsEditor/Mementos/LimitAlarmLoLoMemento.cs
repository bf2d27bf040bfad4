/*
 * Reverts a numeric tag's low-low limit alarm to a stored enabled flag, message, priority, limit
 * and hysteresis. The values are applied to the tag reached through the virtualized list and to
 * its alarm grid row. Restore returns a memento of the values it overwrote, so restoring that
 * memento reapplies them and the two alternate as undo and redo.
 */
using System.Linq;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace TagsEditor.Mementos
{
    class LimitAlarmLoLoMemento : TagMemento
    {
        private int _n;

        // Row index
        private int _rIdx;

        /// <summary>
        /// Restore splits this on '.', so "A.B" becomes ["A","B"] for GetTagFromTagObject.
        /// </summary>
        private string _tPath = "";

        // Old is enabled value
        private bool _bOld;

        // Old priority value
        private int _pOld;

        private string _m;

        private string _l;

        private string _h;

        public LimitAlarmLoLoMemento(int n, int rIdx, string tPath, bool bOld, string m, int pOld, string l, string h)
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
            IMemento<VirtualizingCollection<TagWrapper>> memento;
            // Captured before any write so it describes the state being replaced. It reads live
            // fields only if the alarm is enabled; otherwise it stores false, "", 0, "0", "0". The
            // path saved is the second '/'-part of the tag name, e.g. "X/Y/Z" gives "Y".
            if (tA.IsLimitAlarmLoLoEnabled)
                memento = new LimitAlarmLoLoMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1],
                    tA.LimitAlarmLoLo.IsEnabled.ValueBool, tA.LimitAlarmLoLo.Message.ValueString,
                    tA.LimitAlarmLoLo.Priority.ValueInt, tA.LimitAlarmLoLo.Limit.ValueString,
                    tA.LimitAlarmLoLo.Hysteresis.ValueString);
            else
                memento = new LimitAlarmLoLoMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");

            tw.Index = _n;
            tA.IsLimitAlarmLoLoEnabled = _bOld;
            if (tA.LimitAlarmLoLo != null)
            {
                tA.LimitAlarmLoLo.IsEnabled.Value = _bOld;

                // Only an enabled snapshot overwrites message, priority, limit and hysteresis; a
                // disabled one just clears the flags.
                if (_bOld)
                {
                    tA.LimitAlarmLoLo.Message.Value = _m;
                    tA.LimitAlarmLoLo.Priority.Value = _pOld;
                    tA.LimitAlarmLoLo.Limit.Value = _l;
                    tA.LimitAlarmLoLo.Hysteresis.Value = _h;
                }
            }

            // The row update needs a non-negative index below Items.Count, e.g. _rIdx 5 with 5
            // items is skipped. A valid row gets all stored values whatever _bOld is.
            if (_rIdx >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > _rIdx)
            {
                TagAlarmItem tT = tw.View.AlarmView.Items[_rIdx];

                tT.LoLoIsEnabled = _bOld;
                tT.LoLoLimit = _l;
                tT.LoLoMessage = _m;
                tT.LoLoPriority = _pOld.ToString();
                tT.LoLoHysteresis = _h;
            }

            return memento;
        }

    }
}
