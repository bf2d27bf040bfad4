using System.Collections.Generic;

namespace OPCHDAClientEditor.Controls
{
    /// <summary>
    /// Builds the rows of one page of the view's list (OPCHDAView.GetItemRange).
    /// </summary>
    public delegate IList<OPCHDAItemWrapper> FetchRangeDelegate(int startIndex, int itemsCount);

    /// <summary>
    /// Takes back the rows of a page the list dropped (OPCHDAView.ReleaseWrappers).
    /// </summary>
    public delegate void UnloadPageDelegate(int startIndex, IList<OPCHDAItemWrapper> page);

    /// <summary>
    /// A row was added at the end of the list (OPCHDAView.AddItemIndex).
    /// </summary>
    public delegate void AddChangedHDAItemDelegate(OPCHDAItemWrapper item);

    /// <summary>
    /// A row was put back at index (OPCHDAView.RestoreWrapperAt).
    /// </summary>
    public delegate void InsertChangedHDAItemDelegate(int index, OPCHDAItemWrapper item);

    /// <summary>
    /// The row at index was removed (OPCHDAView.DetachWrapperAt).
    /// </summary>
    public delegate void RemoveChangedHDAItemDelegate(int index, OPCHDAItemWrapper item);
}
