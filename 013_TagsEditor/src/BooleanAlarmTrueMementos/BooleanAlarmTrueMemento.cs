/*
 * Reverts a boolean tag's true-state alarm, the BooleanAlarm object, to a stored enabled flag,
 * message and priority. The values go both onto the tag found in the virtualized list and onto its
 * alarm grid row. Restore hands back a memento of the state it replaced, so the pair of mementos
 * alternates undo and redo.
 */
using System.Linq;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace BooleanAlarmTrueMementos
{
    class BooleanAlarmTrueMemento : TagMemento
    {
        private int _n;

        // Row index
        private int _rIdx;

        private string _tPath = "";

        // Old is enabled value
        private bool _bOld;

        // Old priority value
        private int _pOld;

        private string _m;

        public BooleanAlarmTrueMemento(int n, int rIdx, string tPath, bool bOld, string m, int pOld)
        {
            _n = n;
            _rIdx = rIdx;
            _tPath = tPath;
            _bOld = bOld;
            _m = m;
            _pOld = pOld;
        }

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> v)
        {
            TagWrapper tw = v[_n].Data;
            ITagBool tA = tw.GetTagFromTagObject(tw.TagObject, _tPath.Split('.').ToList()) as ITagBool;
            IMemento<VirtualizingCollection<TagWrapper>> memento;
            // Snapshot taken before writing, chosen by whether BooleanAlarm exists; without it
            // false, "", 0 are stored. The saved path is the tag name's second '/'-part.
            if (tA.BooleanAlarm != null)
                memento = new BooleanAlarmTrueMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1],
                    tA.BooleanAlarm.IsEnabled.ValueBool, tA.BooleanAlarm.Message.ValueString,
                    tA.BooleanAlarm.Priority.ValueInt);
            else
                memento = new BooleanAlarmTrueMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1], false, "", 0);

            tw.Index = _n;
            // The tag's true-alarm flag is set even when BooleanAlarm is null.
            tA.IsBooleanAlarmTrueEnabled = _bOld;
            if (tA.BooleanAlarm != null)
            {
                tA.BooleanAlarm.IsEnabled.Value = _bOld;

                // A disabled snapshot leaves the tag's message and priority unchanged.
                if (_bOld)
                {
                    tA.BooleanAlarm.Message.Value = _m;
                    tA.BooleanAlarm.Priority.Value = _pOld;
                }
            }

            // Out-of-range rows, e.g. _rIdx 4 with 4 items, are skipped. Otherwise the row always
            // gets the stored flag, message and priority text.
            if (_rIdx >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > _rIdx)
            {
                TagAlarmItem tT = tw.View.AlarmView.Items[_rIdx];

                tT.TrueIsEnabled = _bOld;
                tT.TrueMessage = _m;
                tT.TruePriority = _pOld.ToString();
            }

            return memento;
        }
    }
}
