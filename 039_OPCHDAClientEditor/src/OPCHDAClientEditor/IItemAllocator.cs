using System.ComponentModel;

namespace OPCHDAClientEditor
{
    /// <summary>
    /// Holds the item object a row of the view edits (ItemAllocator): Selected is that object.
    /// </summary>
    public interface IItemAllocator : INotifyPropertyChanged
    {
        object Selected { get; }
    }
}
