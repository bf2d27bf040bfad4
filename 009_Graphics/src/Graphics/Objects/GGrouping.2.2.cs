/*
 * Keeps a group's own position and size in step with the children it contains on the canvas.
 * UpdateLocationAndHelpers places the group canvas at the rounded-up bounds from
 * ComputeGroupBounds and sizes it to the larger of those bounds and GetSize's child bounding box.
 * It then makes every child's location relative to the group canvas, refreshes the helpers and
 * subscribes OnChildPropertyChanged on the edge items. UpdateSize recomputes the size, and when
 * the first member or left item is no longer at zero, it shifts all children back and moves the
 * group by the same amount, so nothing moves on screen.
 */
using System;
using System.Windows.Controls;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GGrouping : AbstractGObjectWithActionRotatable
    {
        #region methods
        public void UpdateLocationAndHelpers()
        {
            // With no children these zeros are kept, so the group is placed at 0,0 and takes its
            // size from GetSize, which is 0 when the group is empty.
            double top = 0.0;
            double left = 0.0;
            double height = 0.0;
            double width = 0.0;

            if (childObjects.Count > 0)
            {
                this.ComputeGroupBounds(ref top, ref left, ref height, ref width);
            }

            //il top del gruppo è uguale a quello del figlio più alto
            this.Location._Top = Math.Ceiling(top);
            // Ceiling rounds up, so a left of 10.2 becomes 11, and the location and its tag
            // expression hold the same whole number.
            this.Location._Left = Math.Ceiling(left);

            this.Location._TopTag.Expression = Math.Ceiling(top).ToString();
            this.Location._LeftTag.Expression = Math.Ceiling(left).ToString();

            // The group canvas must be placed before SyncChildCanvasPositions, which reads these
            // values back to rebase the children.
            Canvas.SetLeft(this.canvas, this.Location._Left);
            Canvas.SetTop(this.canvas, this.Location._Top);

            GSize groupSize = GetSize();

            //il figlio ha una dim. assoluta maggiore di quella calcolata per il gruppo, uso la sua dimensione assoluta
            this.Size._Height = groupSize._Height > height
                ? groupSize._Height
                : Math.Ceiling(height);
            this.Size._Width = groupSize._Width > width
                ? groupSize._Width
                : Math.Ceiling(width);

            //updto le espressioni
            this.Size._HeightTag.Expression = groupSize.Height.Value.ToString();
            this.Size._WidthTag.Expression = groupSize.Width.Value.ToString();

            // Each child's location changes from canvas-absolute to an offset inside the group, so
            // running this a second time would subtract the group position twice.
            SyncChildCanvasPositions();
            UpdateHelpers();

            // Only the edge items get subscriptions, so a move or resize of any of them raises
            // OnChildPropertyChanged.
            if (leftItem != null)
            {
                ((AbstractGObject)leftItem).Location.RegisterOnPropertyChanged(OnChildPropertyChanged);
                ((AbstractGObject)leftItem).Size.RegisterOnPropertyChanged(OnChildPropertyChanged);
            }

            if (firstMember != null)
            {
                ((AbstractGObject)firstMember).Location.RegisterOnPropertyChanged(OnChildPropertyChanged);
                ((AbstractGObject)firstMember).Size.RegisterOnPropertyChanged(OnChildPropertyChanged);
            }

            if (rightItem != null)
            {
                ((AbstractGObject)rightItem).Location.RegisterOnPropertyChanged(OnChildPropertyChanged);
                ((AbstractGObject)rightItem).Size.RegisterOnPropertyChanged(OnChildPropertyChanged);
            }

            if (bottomItem != null)
            {
                ((AbstractGObject)bottomItem).Location.RegisterOnPropertyChanged(OnChildPropertyChanged);
                ((AbstractGObject)bottomItem).Size.RegisterOnPropertyChanged(OnChildPropertyChanged);
            }
        }

        public void UpdateSize()
        {
            double top = 0.0;
            double left = 0.0;
            double height = 0.0;
            double width = 0.0;

            if (childObjects.Count > 0)
            {
                this.ComputeGroupBounds(ref top, ref left, ref height, ref width);
            }

            GSize groupSize = GetSize();

            //il figlio ha una dim. assoluta maggiore di quella calcolata per il padre, uso la sua dimensione assoluta
            this.Size._Height = groupSize._Height > height
                ? groupSize._Height
                : Math.Ceiling(height);
            this.Size._Width = groupSize._Width > width
                ? groupSize._Width
                : Math.Ceiling(width);

            this.Size._HeightTag.Expression = groupSize.Height.Value.ToString();
            this.Size._WidthTag.Expression = groupSize.Width.Value.ToString();

            // Example: if firstMember's top is 5 and the children sit at 5 and 12 with the group
            // at 100, the children move to 0 and 7 and the group moves to 105, so their absolute
            // positions do not change.
            if (firstMember.Location._Top != 0)
            {
                double offsetTop = firstMember.Location._Top;
                foreach (IGraphicObject child in childObjects)
                {
                    child.Location._Top -= offsetTop;
                    Canvas.SetTop(child.Component, child.Location._Top);
                }

                this.Location._Top += offsetTop;
                Canvas.SetTop(this.canvas, this.Location._Top);
            }

            // This does the same rebasing horizontally, taking the offset from leftItem's left
            // edge.
            if (leftItem.Location._Left != 0)
            {
                double offsetLeft = leftItem.Location._Left;
                foreach (IGraphicObject child in childObjects)
                {
                    child.Location._Left -= offsetLeft;
                    Canvas.SetLeft(child.Component, child.Location._Left);
                }

                this.Location._Left += offsetLeft;
                Canvas.SetLeft(this.canvas, this.Location._Left);
            }
        }

        /// <summary>
        /// Subtracts the group canvas position from each child, so a child at left 130 in a group
        /// at 100 ends at 30.
        /// </summary>
        private void SyncChildCanvasPositions()
        {
            foreach (IGraphicObject child in childObjects)
            {
                child.Location._Left -= Canvas.GetLeft(this.canvas);
                Canvas.SetLeft(child.Component, child.Location._Left);

                child.Location._Top -= Canvas.GetTop(this.canvas);
                Canvas.SetTop(child.Component, child.Location._Top);
            }
        }
        #endregion
        public GSize GetSize()
        {
            GSize result = new();

            double minLeft, maxRight, maxBottom, minTop, totalWidth, totalHeight;

            // Starting from the extremes lets the first child set every bound. With no children,
            // the width becomes MinValue minus MaxValue, which is negative and is clamped to 0
            // below.
            minLeft = double.MaxValue;
            maxRight = double.MinValue;
            minTop = double.MaxValue;
            maxBottom = double.MinValue;

            foreach (IGraphicObject child in this.childObjects)
            {
                minLeft = Math.Min(minLeft, child.Location._Left);
                maxRight = Math.Max(maxRight, child.Location._Left + child.Size._Width);
                minTop = Math.Min(minTop, child.Location._Top);
                maxBottom = Math.Max(maxBottom, child.Location._Top + child.Size._Height);
            }

            // Example: children at left 10 with width 20 and at left 40 with width 5 span from 10
            // to 45, giving a width of 35.
            totalWidth = maxRight - minLeft;
            totalHeight = maxBottom - minTop;

            result._Width = totalWidth > 0 ? totalWidth : 0.0;
            result._Height = totalHeight > 0 ? totalHeight : 0.0;

            return result;
        }
    }
}
