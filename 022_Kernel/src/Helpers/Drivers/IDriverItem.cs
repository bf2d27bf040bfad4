using System.ComponentModel;

namespace Kernel.Helpers.Drivers
{
    /// <summary>
    /// A row of a driver's tags grid (TagsGridDriverItem and the per-driver rows of 003's
    /// Controls.Driver): the tag it is bound to, the tag it was bound to before the last edit,
    /// and the change notifications the driver view listens to.
    /// </summary>
    public partial interface IDriverItem
    {
        string Tag { get; set; }

        string OldTag { get; set; }

        void RegisterOnPropertyChanging(PropertyChangingEventHandler handler);

        void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler);

        void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

        void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);
    }
}
