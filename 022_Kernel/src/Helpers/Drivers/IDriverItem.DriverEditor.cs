using System;
using Kernel.Tag;

namespace Kernel.Helpers.Drivers
{
    /// <summary>
    /// The members of a grid row the driver view (002) calls through IDriverItem; every row class
    /// (TagsGridDriverItem, 003's Controls.Driver rows) has them.
    /// </summary>
    public partial interface IDriverItem : ICloneable, IDisposable
    {
        /// <summary>
        /// Set while an undo step or the view itself changes the row, so the change is not recorded again.
        /// </summary>
        bool InUndoRedo { get; set; }

        /// <summary>
        /// Whether the tag's address differs from this row's.
        /// </summary>
        bool hasChangeConfig(ITag tag);
    }
}
