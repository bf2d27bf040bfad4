/*
 * Pairs an alarm item wrapper with an integer position, which is -1 when only a wrapper is given.
 * Equality looks only at the wrapper reference, so two instances with different indexes but the
 * same wrapper compare equal.
 */
using AlarmsEditor.Controls;
using System;

namespace AlarmsEditor
{
    public class IndexAlarmWrapper
    {
        private int _nIndex;


        public Int32 Index
        {
            get { return _nIndex; }
            set { _nIndex = value; }
        }

        AlarmItemWrapper _oWrapper;
        public AlarmItemWrapper Wrapper
        {
            get { return _oWrapper; }
            set { _oWrapper = value; }
        }


        public IndexAlarmWrapper(Int32 nIndex)
        {
            Wrapper = null;
            Index = nIndex;
        }
        public IndexAlarmWrapper(AlarmItemWrapper oWrapper)
        {
            Index = -1;
            Wrapper = oWrapper;
        }
        public IndexAlarmWrapper(Int32 nIndex, AlarmItemWrapper oWrapper)
        {
            Index = nIndex;
            Wrapper = oWrapper;
        }
        public override bool Equals(object obj)
        {
            var e = (obj as IndexAlarmWrapper);
            // Anything that is not an IndexAlarmWrapper, null included, is unequal.
            if (e != null )
            return (e.Wrapper == this.Wrapper);
            return false;
        }
        public override int GetHashCode()
        {
            // The hash follows the wrapped alarm, matching Equals.
            return Wrapper == null ? 0 : Wrapper.GetHashCode();
        }
    }
}
