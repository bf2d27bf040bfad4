using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ConfigSuite.AttributeHelper;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    #region Object Grouping Class

    /// <summary>
    ///     This class defines properties and methodes of support in gui for grouping graphical object that
    ///     are derived from abstractGObject.
    /// </summary>
    public partial class GGrouping : AbstractGObjectWithActionRotatable
    {
        /// <summary>
        ///     Finds the parent by child name.
        /// </summary>
        /// <param name="childName">Name of the child.</param>
        /// <returns>GGrouping.</returns>
        public GGrouping FindParentByChildName(string childName)
        {
            var iec = childObjects.GetEnumerator(); // take a handle of the enumerator

            IGraphicObject _currObj = null;
            GGrouping _retVal = null;
            try
            {
                // Stops at the first match in enumeration order; if the same name appears more
                // than once, only the first hit counts. Returns null for an empty group or no
                // match.
                while (iec.MoveNext())
                {
                    _currObj = iec.Current;
                    if (_currObj is GGrouping)
                    {
                        // Nested groups are searched before this child's own name is compared, so
                        // when a nested group holds a match, the deepest group holding it is
                        // returned.
                        _retVal = ((GGrouping) _currObj).FindParentByChildName(childName);
                        if (_retVal != null) break;
                    }

                    // A group child whose own name matches also makes this group the parent, once
                    // its contents gave no match.
                    if (_currObj.Name.Text != childName) continue;

                    _retVal = this;
                    break;
                }
            }
            finally
            {
                iec.Dispose();
            }

            return _retVal;
        }

        /// <summary>
        ///     Finds the top most parent by child name.
        /// </summary>
        /// <param name="childName">Name of the child.</param>
        /// <returns>GGrouping.</returns>
        public GGrouping FindTopMostParentByChildName(string childName)
        {
            var iec = childObjects.GetEnumerator(); // take a handle of the enumerator

            IGraphicObject currObj = null;
            GGrouping retVal = null;

            try
            {
                while (iec.MoveNext())
                {
                    currObj = iec.Current;
                    if (currObj is GGrouping)
                    {
                        // Only the direct parent's result matters here; if any nested group,
                        // however deep, holds the child, this group is returned instead, so a
                        // search started from the outermost group yields the outermost group.
                        retVal = ((GGrouping) currObj).FindParentByChildName(childName);
                        if (retVal != null)
                        {
                            retVal = this;
                            break;
                        }
                    }

                    if (currObj.Name.Text != childName) continue;

                    retVal = this;
                    break;
                }
            }
            finally
            {
                iec?.Dispose();
            }

            return retVal;
        }

        
        /// <summary>
        ///     Disables the display tags of all children, nested groups included.
        /// </summary>
        private void DisableDisplayTagsRecursive()
        {
            var iec = childObjects.GetEnumerator(); // take a handle of the enumerator

            while (iec.MoveNext())
            {
                var currChild = iec.Current;
                // Tags are cleared on the nested group itself as well as on everything inside it.
                DisableDisplayTags(currChild);
                if (currChild is GGrouping)
                {
                    ((GGrouping) currChild).DisableDisplayTagsRecursive();
                }
            }

            iec.Dispose();
        }

        /// <summary>
        ///     Disables the display tags.
        /// </summary>
        /// <param name="child">The child.</param>
        private void DisableDisplayTags(IGraphicObject child)
        {
            // All four size and position tags are switched off for children so that only the
            // group's own tags are shown.
            child.Location.DisplayTopTag.IsEnabled = false;
            child.Location.DisplayLeftTag.IsEnabled = false;
            child.Size.DisplayHeightTag.IsEnabled = false;
            child.Size.DisplayWidthTag.IsEnabled = false;
        }

        /// <summary>
        ///     Registers the child with points change this will tell the user if the given object with points have points
        ///     changed.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterChildWithPointsCanChanging(canChanging handler)
        {
            var iec = Children.GetEnumerator(); // take a handle of the enumerator
            while (iec.MoveNext())
            {
                var currChild = iec.Current;
                switch (currChild)
                {
                    // Only objects with points get the size and position hooks; a plain child that
                    // is neither type is skipped.
                    case AbstractGObjectWithPoints _:
                        currChild.Size.Height.RegisterCanChanging(handler);
                        currChild.Size.Width.RegisterCanChanging(handler);
                        currChild.Location.Left.RegisterCanChanging(handler);
                        currChild.Location.Top.RegisterCanChanging(handler);
                        break;
                    // Nested groups are walked so that point objects at any depth receive the same
                    // handler.
                    case GGrouping _:
                        ((GGrouping) currChild).RegisterChildWithPointsCanChanging(handler);
                        break;
                }
            }

            iec.Dispose();
        }


        /// <summary>
        ///     Unregisters the child with points can changing.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterChildWithPointsCanChanging(canChanging handler)
        {
            var iec = Children.GetEnumerator(); // take a handle of the enumerator
            while (iec.MoveNext())
            {
                var currChild = iec.Current;
                switch (currChild)
                {
                    // Must mirror the registration exactly, type by type and property by property,
                    // or handlers would stay attached to children.
                    case AbstractGObjectWithPoints _:
                        currChild.Size.Height.UnregisterCanChanging(handler);
                        currChild.Size.Width.UnregisterCanChanging(handler);
                        currChild.Location.Left.UnregisterCanChanging(handler);
                        currChild.Location.Top.UnregisterCanChanging(handler);
                        break;
                    case GGrouping _:
                        ((GGrouping) currChild).UnregisterChildWithPointsCanChanging(handler);
                        break;
                }
            }
            iec?.Dispose();
        }

        /// <summary>
        ///     Sets the children notification change.
        /// </summary>
        protected void SetChildrenNotificationChange()
        {
            var iec = childObjects.GetEnumerator(); // take a handle of the enumerator

            while (iec.MoveNext())
            {
                var child = iec.Current;
                // Each call adds handlers again; calling this twice on the same children registers
                // every handler twice, and each child change would then mark the group twice.
                child.RegisterOnPropertyChanged(OnChildPropertyChanged);
                ((AbstractGObject) child).RegisterOnPropertyChanging(OnChildPropertyChanging);
                // Nested groups hook their own children to their own handlers, so a deep edit
                // reaches this group through the nested group's own change notification.
                if (child is GGrouping)
                {
                    ((GGrouping) child).SetChildrenNotificationChange();
                }
            }

            iec.Dispose();
        }

        /// <summary>
        /// Marks the group as changed when a child property changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A lock toggle on a child is not an edit of the group's content, so it does not mark
            // the group as changed.
            if(e.PropertyName==nameof(IsLocked)) return;
            SetChanged("ChildProperty");
        }

        /// <summary>
        /// Forwards a child property changing notification to the group
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChildPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Plain changing events from children are wrapped with the child as sender, so the
            // group always passes a PHIPropertyChangingEventArgs up; events already of that type
            // are passed through unchanged.
            var x = e is PHIPropertyChangingEventArgs ? e : new PHIPropertyChangingEventArgs(e.PropertyName, "", sender, "Changed");
            SetChildChanging((PHIPropertyChangingEventArgs) x);
        }
    }
    #endregion
}
