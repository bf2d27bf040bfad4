using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
    /// <summary>
    /// The GGrouping member the screen designer (GView) calls and no piece declares, written from its
    /// caller (GView's share). The group's other members GView calls (AddChildren,
    /// GetAllChildren, getLogicalObjects, UpdateChildrenNames, UpdateChildrenTabsOwner,
    /// Register/UnregisterIsLockedChanged, LoadGroupChildren) come with the objects slice.
    /// </summary>
    public partial class GGrouping
    {
        /// <summary>
        /// Takes the selection marks off the members (and off the members of the groups inside it).
        /// </summary>
        public void HideMarkers()
        {
            if (childObjects == null)
                return;
            foreach (IGraphicObject child in childObjects)
            {
                if (child?.Component is Control control && Selector.GetIsSelected(control))
                    Selector.SetIsSelected(control, false);
                if (child is GGrouping group)
                    group.HideMarkers();
            }
        }
    }
}
