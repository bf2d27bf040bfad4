using System.Runtime.CompilerServices;
using Kernel.Tag;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// GPropBrush's members its pieces use under other names and declare nowhere: where a piece
    /// declares the same thing (same type and role), the other name is a ref property over it.
    /// </summary>
    public partial class GPropBrush
    {
        // The event of the fill tag's low limit (its property 9, or the tag named as the minimum).
        private ref IEvent dynamicFillMinChanged => ref _eventDTColorLowLimit;

        // The fill tag's name as it was subscribed, so the unsubscription reaches the same tag.
        private string dynamicFillTagName;

        /// <summary>
        /// Raises the change of the calling property (the visibility flags name no property).
        /// </summary>
        protected new void SetChanged([CallerMemberName] string name = null)
        {
            base.SetChanged(name);
        }
    }
}
