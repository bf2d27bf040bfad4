using System.Collections.Generic;

namespace AlarmsEditor.Controls
{
    /// <summary>
    /// The view's part of AlarmWrapperItemProvider: a page of wrappers, a page given back, and the
    /// wrapper list kept in step with an added, inserted or removed alarm.
    /// </summary>
    public delegate IList<AlarmItemWrapper> FetchRangeDelegate(int startIndex, int pageCount);

    public delegate void UnloadPageDelegate(int startIndex, IList<AlarmItemWrapper> page);

    public delegate void AddChangedAlarmDelegate(AlarmItemWrapper wrapper);

    public delegate void InsertChangedAlarmDelegate(int index, AlarmItemWrapper wrapper);

    public delegate void RemoveChangedAlarmDelegate(int index, AlarmItemWrapper wrapper);

    /// <summary>
    /// Raised by a wrapper that cloned its alarm: the wrapper and the original object.
    /// </summary>
    public delegate void CloneAlarmDelegate(AlarmItemWrapper alarm, object original);
}
