/*
 * Reverts a boolean tag's false-state alarm to a stored enabled flag, message and priority. The
 * values are applied to the tag resolved from the virtualized list and to its alarm grid row.
 * Restore returns a new memento capturing the overwritten state, so calling Restore on it undoes
 * this restore.
 */
using System.Linq;
using Kernel.Tag;
using Memento;
using TagsEditor.Controls;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;

namespace BooleanAlarmFalseMementos
{
    class BooleanAlarmFalseMemento : TagMemento
    {
        private int _n;

        // Row index
        private int _rIdx;

        /// <summary>
        /// Split on '.' into the path list used to find the tag under the wrapper's TagObject.
        /// </summary>
        private string _tPath = "";

        // Old is enabled value
        private bool _bOld;

        // Old priority value
        private int _pOld;

        private string _m;

        public BooleanAlarmFalseMemento(int n, int rIdx, string tPath, bool bOld, string m, int pOld)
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
            // Unlike the limit-alarm mementos, the snapshot choice depends on whether the alarm
            // object exists, not on its enabled flag. A missing message becomes string.Empty and a
            // missing priority 0. The path saved is the tag name's second '/'-part, e.g. "X/Y/Z"
            // gives "Y".
            if (tA.BooleanAlarmFalse != null)
            {
                string m = tA.BooleanAlarmFalse.Message == null ? string.Empty : tA.BooleanAlarmFalse.Message.ValueString;
                int p = tA.BooleanAlarmFalse.Priority == null ? 0 : tA.BooleanAlarmFalse.Priority.ValueInt;
                memento = new BooleanAlarmFalseMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1],
                    tA.BooleanAlarmFalse.IsEnabled.ValueBool,
                    m,
                    p);
            }
            else
                memento = new BooleanAlarmFalseMemento(_n, _rIdx, tA.Name.ValueString.Split('/')[1], false, "", 0);

            tw.Index = _n;
            tA.IsBooleanAlarmFalseEnabled = _bOld;
            if (tA.BooleanAlarmFalse != null)
            {
                tA.BooleanAlarmFalse.IsEnabled.Value = _bOld;

                // Message and priority are written only for an enabled snapshot, and each is
                // skipped if its own object is null.
                if (_bOld)
                {
                    if (tA.BooleanAlarmFalse.Message != null)
                        tA.BooleanAlarmFalse.Message.Value = _m;
                    if (tA.BooleanAlarmFalse.Priority != null)
                        tA.BooleanAlarmFalse.Priority.Value = _pOld;
                }
            }

            // The grid row is touched only when _rIdx is within Items, e.g. index 2 needs at least
            // 3 items. It then receives the stored values even when _bOld is false.
            if (_rIdx >= 0 && tw.View != null && tw.View.AlarmView != null && tw.View.AlarmView.Items.Count > _rIdx)
            {
                TagAlarmItem tT = tw.View.AlarmView.Items[_rIdx];

                tT.FalseIsEnabled = _bOld;
                tT.FalseMessage = _m;
                tT.FalsePriority = _pOld.ToString();
            }

            return memento;
        }
    }
}
