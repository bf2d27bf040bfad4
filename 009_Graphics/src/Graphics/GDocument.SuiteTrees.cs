using System.Collections.Generic;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// GDocument members that the studio's project tree (005 StudioController, StudioTreeNode) calls and no piece
    /// declares, written from those callers.
    /// </summary>
    public partial class GDocument
    {
        /// <summary>
        /// A user object (template) can be edited unless it is locked and its licence record (LoadTemplateSecurityItem)
        /// does not grant editing; the tree shows it locked otherwise.
        /// </summary>
        public bool CanEditTemplate()
        {
            if (!Locked)
                return true;
            Objects.Properties.GTemplateSecurityItem item = LoadTemplateSecurityItem();
            return item != null && item.CanEdit;
        }

        /// <summary>
        /// A user object was renamed (or moved) from oldName to newName ("folder\name"): the user objects of this
        /// screen, groups and user objects included, that name it as their template parent take the new name, and
        /// the screen is saved when one did.
        /// </summary>
        public void UpdateUserObjectsParentsName(string oldName, string newName)
        {
            bool changed = false;
            foreach (IGraphicObject item in Items)
                changed |= UpdateUserObjectsParentsName(item, oldName, newName);
            if (changed)
                Save();
        }

        private static bool UpdateUserObjectsParentsName(IGraphicObject item, string oldName, string newName)
        {
            bool changed = false;
            IEnumerable<IGraphicObject> children = null;
            if (item is GUserObject userObject)
            {
                if (userObject.TemplateParentInfo != null
                    && string.Equals(userObject.TemplateParentInfo.ParentName, oldName, System.StringComparison.OrdinalIgnoreCase))
                {
                    userObject.TemplateParentInfo.ParentName = newName;
                    changed = true;
                }
                children = userObject.Children;
            }
            else if (item is GGrouping grouping)
                children = grouping.Children;

            if (children != null)
                foreach (IGraphicObject child in children)
                    changed |= UpdateUserObjectsParentsName(child, oldName, newName);
            return changed;
        }
    }
}
