/*
 * Reverts a numeric tag's low limit alarm to a stored enabled flag, message, priority, limit and
 * hysteresis. The values are applied to the tag reached through the virtualized list and to the
 * matching alarm grid row. Each Restore returns a new memento holding the state it overwrote, so
 * repeated restores swap between two snapshots.
 */
using System.Linq;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace AlarmLoMementos
{
    class LimitAlarmLoMemento : TagMemento
    {
        /// <summary>
        /// Position in the collection given to Restore, also copied into the wrapper's Index.
        /// </summary>
        private int _n;

        // Row index
        private int _rIdx;

        private string _tPath = "";

        // Old is enabled value
        private bool _bOld;

        // Old priority value
        private int _pOld;

        private string _m;

        private string _l;

        private string _h;

        public LimitAlarmLoMemento(int n, int rIdx, string tPath, bool bOld, string m, int pOld, string l, string h)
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
            // Get TagWrapper
            TagWrapper tw = v[_n].Data;

            // Get tag object.
            ITagNumeric tA =
                tw.GetTagFromTagObject(tw.TagObject, _tPath.Split('.').ToList()) as ITagNumeric;

            IMemento<VirtualizingCollection<TagWrapper>> memento;
            // The counter-memento is taken before the tag is changed. It reads live fields only
            // when the alarm is enabled; otherwise it stores false, "", 0, "0", "0". Its path is
            // the tag name's second '/'-part, so "X/Y/Z" yields "Y".
            if (tA.IsLimitAlarmLoEnabled)
                memento = new LimitAlarmLoMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1],
                    tA.LimitAlarmLo.IsEnabled.ValueBool, tA.LimitAlarmLo.Message.ValueString,
                    tA.LimitAlarmLo.Priority.ValueInt, tA.LimitAlarmLo.Limit.ValueString,
                    tA.LimitAlarmLo.Hysteresis.ValueString);
            else
                memento = new LimitAlarmLoMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1], false, "", 0, "0", "0");

            tw.Index = _n;
            // The tag-level flag is set even when the LimitAlarmLo object is null; only the nested
            // fields depend on it existing.
            tA.IsLimitAlarmLoEnabled = _bOld;
            if (tA.LimitAlarmLo != null)
            {
                tA.LimitAlarmLo.IsEnabled.Value = _bOld;

                // Field values are restored only for an enabled snapshot; restoring a disabled one
                // keeps whatever message, limit and hysteresis the tag had.
                if (_bOld)
                {
                    tA.LimitAlarmLo.Message.Value = _m;
                    tA.LimitAlarmLo.Priority.Value = _pOld;
                    tA.LimitAlarmLo.Limit.Value = _l;
                    tA.LimitAlarmLo.Hysteresis.Value = _h;
                }
            }

            // A negative or too-large row index, or a missing view, leaves the grid alone; a valid
            // row receives all stored values regardless of _bOld.
            if (_rIdx >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > _rIdx)
            {
                TagAlarmItem tT = tw.View.AlarmView.Items[_rIdx];

                tT.LoIsEnabled = _bOld;
                tT.LoLimit = _l;
                tT.LoMessage = _m;
                tT.LoPriority = _pOld.ToString();
                tT.LoHysteresis = _h;
            }

            return memento;
        }
    }
}
