using System.ComponentModel;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    /// <summary>
    /// GGrouping members the core slice calls (the mementos that find a grouped object by name, the
    /// resize and point thumbs, the group undo steps) and no piece declares, written from those callers:
    /// the grouped objects, the group's background and lock, and the switch that keeps the
    /// group's box still while its members are moved one by one.
    /// </summary>
    public partial class GGrouping
    {
        [DataMember(Name = "Children")]
        private PHIObservableCollectionWpf<IGraphicObject> childObjects = new PHIObservableCollectionWpf<IGraphicObject>();

        [DataMember(Name = "Background")]
        private GPropBrush backgroundBrush = new GPropBrush();

        [DataMember(Name = "IsLocked")]
        private GPropBool isLocked = new GPropBool();

        [Browsable(false)]
        public PHIObservableCollectionWpf<IGraphicObject> Children
        {
            get { return childObjects; }
        }

        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set { backgroundBrush = value; }
        }

        /// <summary>
        /// A locked group is moved and selected as one object: its members can't be picked alone.
        /// </summary>
        public GPropBool IsLocked
        {
            get { return isLocked; }
            set { isLocked = value; }
        }

        /// <summary>
        /// While false, changes of the members' size or place leave the group's own size and place as
        /// they are (set around a point drag, an undo of it, grouping and ungrouping).
        /// </summary>
        [Browsable(false)]
        public bool CanChangeSizeLocation { get; set; } = true;

        /// <summary>
        /// The object of this group, or of a group inside it, that has the name; null when none has.
        /// </summary>
        public IGraphicObject FindChildByName(string name)
        {
            if (childObjects == null || string.IsNullOrEmpty(name))
                return null;

            foreach (IGraphicObject child in childObjects)
            {
                if (child == null)
                    continue;
                if (child.Name != null && child.Name.Text == name)
                    return child;
                if (child is GGrouping group)
                {
                    IGraphicObject found = group.FindChildByName(name);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Puts an object back into the group (the undo of its removal) and makes the group its parent.
        /// </summary>
        public void AddChild(IGraphicObject child)
        {
            if (child == null || childObjects == null || childObjects.Contains(child))
                return;

            childObjects.Add(child);
            if (child is AbstractGObject member)
                member.ParentGroup = this;
        }

        /// <summary>
        /// Takes an object out of the group (ungrouping, the undo of its addition); it no longer has
        /// this group as parent.
        /// </summary>
        public void RemoveChild(IGraphicObject child)
        {
            if (child == null || childObjects == null || !childObjects.Remove(child))
                return;

            if (child is AbstractGObject member && member.ParentGroup == this)
                member.ParentGroup = null;
        }
    }
}
