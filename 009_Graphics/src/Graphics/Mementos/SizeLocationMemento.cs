using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace SizeActions
{
    /// <summary>
    /// The undo step of an object moved or resized in the designer (GView.CreateThumbUndoRedo for the
    /// resize thumbs, the arrow-key move, the drop of a dragged selection), written from its callers:
    /// the object at index in the view's list (inside a group: its child of that name) gets back the
    /// remembered size and location, and the step that puts the present ones back is returned. The
    /// values are copied, so later edits of the live size and location do not reach the step.
    /// </summary>
    public class SizeLocationMemento : GraphicsMemento
    {
        private readonly int index;
        private readonly string childName = "";
        private readonly double width;
        private readonly double height;
        private readonly double left;
        private readonly double top;

        public SizeLocationMemento(int index, GSize size, GLocation location)
        {
            this.index = index;
            width = size?._Width ?? 0;
            height = size?._Height ?? 0;
            left = location?._Left ?? 0;
            top = location?._Top ?? 0;
        }

        /// <summary>For a child of the group at index, found again by its name.</summary>
        public SizeLocationMemento(int index, string childName, GSize size, GLocation location)
            : this(index, size, location)
        {
            this.childName = childName ?? "";
        }

        public override IMemento<List<object>> Restore(List<object> list)
        {
            if (index < 0 || index >= list.Count || list[index] is not IGraphicObject target)
                return null;
            if (target is GGrouping grouping && !string.IsNullOrEmpty(childName))
                target = grouping.FindChildByName(childName);
            if (target == null)
                return null;

            var presentSize = new GSize { _Width = target.Size._Width, _Height = target.Size._Height };
            var presentLocation = new GLocation { _Left = target.Location._Left, _Top = target.Location._Top };
            IMemento<List<object>> inverse = string.IsNullOrEmpty(childName)
                ? new SizeLocationMemento(index, presentSize, presentLocation)
                : new SizeLocationMemento(index, childName, presentSize, presentLocation);

            SetInUndoRedo(target, true);
            // The groups around the object (and the object itself when a group) keep their own
            // bounds while the step is put back, as the point steps do.
            SetGroupsLocked(target, true);
            target.Size._Width = width;
            target.Size._Height = height;
            target.Location._Left = left;
            target.Location._Top = top;
            if (target is not AbstractGObjectWithPoints && target.Component is FrameworkElement element)
            {
                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);
                element.Width = width;
                element.Height = height;
            }
            if (target is AbstractGObjectWithActionRotatable rotatable && rotatable.CenterMarker.PositionCenter)
            {
                // A centred marker follows the new size (the marker is 8 wide).
                rotatable.CenterMarker.InUndoRedo = true;
                rotatable.CenterMarker._Left = width / 2 - 4;
                rotatable.CenterMarker._Top = height / 2 - 4;
                rotatable.CenterMarker.InUndoRedo = false;
            }
            SetGroupsLocked(target, false);
            SetInUndoRedo(target, false);
            return inverse;
        }

        private static void SetInUndoRedo(IGraphicObject target, bool value)
        {
            target.Location.Top.InUndoRedo = value;
            target.Location.Left.InUndoRedo = value;
            target.Size.Width.InUndoRedo = value;
            target.Size.Height.InUndoRedo = value;
        }

        private static void SetGroupsLocked(IGraphicObject target, bool locked)
        {
            if (target is GGrouping grouping)
                grouping.CanChangeSizeLocation = !locked;
            for (GGrouping parent = target.ParentGroup; parent != null; parent = parent.ParentGroup)
                parent.CanChangeSizeLocation = !locked;
        }
    }
}
