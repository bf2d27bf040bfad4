/*
 * Computes sizes and bounding boxes for a user object that hosts child graphic items.
 * ForceUpdateSize sets stretchCombo to index 0 while forcing property-change processing, then
 * hands off to UpdateSize. UpdateSize writes width and/or height depending on the Stretch index
 * and then calls SetCanvasSize. GetSize measures either the live canvas elements or the
 * template/child items. The item path goes through GetObjectsBoundingBox, which merges each item's
 * rotated bounds from CalculateRotatedBoundingBox, and it may first load the template document
 * from disk.
 */
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Types;
using System;
using System.Linq;
using System.Windows;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        public void ForceUpdateSize(double width, double height)
        {
            // The previous flag value is saved and put back right after the index change, so the
            // forced value applies only to that one assignment.
            var forceProcessPropertyChanged = ForceProcessPropertyChanged;

            ForceProcessPropertyChanged = true;
            stretchCombo.SelectedIndex = 0;
            ForceProcessPropertyChanged = forceProcessPropertyChanged;

            UpdateSize(width, height);
        }

        public void UpdateSize(double width, double height, bool prioritizeWidthChange = true)
        {
            // Index 2 leaves the size untouched and also skips SetCanvasSize.
            if (Stretch.SelectedIndex == 2)
                return;

            // Index 1 writes only one dimension, chosen by prioritizeWidthChange; the other keeps
            // its current value.
            if (Stretch.SelectedIndex == 1)
            {
                if (prioritizeWidthChange)
                {
                    if (Size._Width != width)
                        this.Size._Width = width;
                }
                else
                {
                    if (Size._Height != height)
                        this.Size._Height = height;
                }
            }
            else
            {
                // Any other index, including 0, writes both dimensions.
                if (Size._Width != width)
                    this.Size._Width = width;

                if (Size._Height != height)
                    this.Size._Height = height;
            }

            // Runs for every index except 2, even when neither dimension actually changed.
            this.SetCanvasSize();
        }

        /// <summary>
        /// Rotates the four corners about the object's centre by its render-transform angle and
        /// returns their axis-aligned extent. For example, a 10x20 object at (0,0) turned 90
        /// degrees about (5,10) yields x from -5 to 15 and y from 5 to 15.
        /// </summary>
        private static (double minX, double minY, double maxX, double maxY) CalculateRotatedBoundingBox(IGraphicObject obj)
        {
            // Calculate the center of the object
            Point center = new Point(
                obj.Location._Left + obj.Size._Width / 2,
                obj.Location._Top + obj.Size._Height / 2
            );

            // Create the corners of the rectangle before rotation
            Point topLeft = new Point(obj.Location._Left, obj.Location._Top);
            Point topRight = new Point(obj.Location._Left + obj.Size._Width, obj.Location._Top);
            Point bottomLeft = new Point(obj.Location._Left, obj.Location._Top + obj.Size._Height);
            Point bottomRight = new Point(obj.Location._Left + obj.Size._Width, obj.Location._Top + obj.Size._Height);

            // Take the rotation of the object's component
            var rotationTransform = ((UIElement)obj.Component).RenderTransform is System.Windows.Media.TransformGroup transformGroup
                ? transformGroup.Children[0]
                : ((UIElement)obj.Component).RenderTransform ?? System.Windows.Media.Transform.Identity;

            // Only the first child of a TransformGroup is read. If that child, or a lone render
            // transform, is not a RotateTransform, the angle becomes 0. The transform's own centre
            // is ignored, because the rotation is rebuilt around the object's centre.
            var rotatedTransform = (rotationTransform as System.Windows.Media.RotateTransform);

            // Create a rotated transform with the same angle
            var rotation = new System.Windows.Media.RotateTransform(rotatedTransform != null ? rotatedTransform.Angle : 0, center.X, center.Y);

            // Rotate each corner
            topLeft = rotation.Transform(topLeft);
            topRight = rotation.Transform(topRight);
            bottomLeft = rotation.Transform(bottomLeft);
            bottomRight = rotation.Transform(bottomRight);

            // Find the bounds of the rotated rectangle
            double minX = new[] { topLeft.X, topRight.X, bottomLeft.X, bottomRight.X }.Min();
            double minY = new[] { topLeft.Y, topRight.Y, bottomLeft.Y, bottomRight.Y }.Min();
            double maxX = new[] { topLeft.X, topRight.X, bottomLeft.X, bottomRight.X }.Max();
            double maxY = new[] { topLeft.Y, topRight.Y, bottomLeft.Y, bottomRight.Y }.Max();

            return (minX, minY, maxX, maxY);
        }

        public static (double minX, double minY, double maxX, double maxY) GetObjectsBoundingBox(System.Collections.ObjectModel.ReadOnlyCollection<IGraphicObject> items)
        {
            // With fewer than two items the unit box (0,0,1,1) is returned, so GetSize then
            // reports 1x1.
            if (items.Count < 2)
                return (0, 0, 1, 1);

            // Starting at the infinities lets the first measured item set all four bounds.
            double minX = double.PositiveInfinity;
            double minY = double.PositiveInfinity;
            double maxX = double.NegativeInfinity;
            double maxY = double.NegativeInfinity;

            // The first item in the collection is left out of the bounds.
            foreach (IGraphicObject obj in items.Skip(1))
            {
                // Items lacking a location or size are ignored. If every remaining item is
                // ignored, the infinities come back unchanged.
                if (obj.Location != null && obj.Size != null)
                {
                    var rotatedBbox = CalculateRotatedBoundingBox(obj);

                    minX = Math.Min(rotatedBbox.minX, minX);
                    minY = Math.Min(rotatedBbox.minY, minY);
                    maxX = Math.Max(rotatedBbox.maxX, maxX);
                    maxY = Math.Max(rotatedBbox.maxY, maxY);
                }
            }

            return (minX, minY, maxX, maxY);
        }
        /// <summary>
        /// Uses the loaded template's items if there is one, otherwise a snapshot of childItems.
        /// </summary>
        private (double minX, double minY, double maxX, double maxY) GetChildrenBoundingBox()
        {
            return GetObjectsBoundingBox(TemplateDocument != null ? TemplateDocument.Items : childItems.ToList().AsReadOnly());
        }
        /// <summary>
        /// With canvasChildren true, measures the panel's elements from their Canvas.Left/Top plus
        /// their extents; otherwise measures the template or child items.
        /// </summary>
        public GSize GetSize(bool canvasChildren = false)
        {
            double? minX = null, minY = null, maxX = null, maxY = null;

            if (canvasChildren)
            {
                foreach (System.Windows.FrameworkElement child in ((System.Windows.Controls.Panel)canvas).Children)
                {
                    // Point-based objects stored in Tag report their extent through
                    // getWidth/getHeight instead of the element's Width and Height.
                    var xOffset = child.Tag is AbstractGObjectWithPoints
                        ? ((AbstractGObjectWithPoints)child.Tag).getWidth()
                        : child.Width;

                    var yOffset = child.Tag is AbstractGObjectWithPoints
                        ? ((AbstractGObjectWithPoints)child.Tag).getHeight()
                        : child.Height;

                    double left = System.Windows.Controls.Canvas.GetLeft(child);
                    double top = System.Windows.Controls.Canvas.GetTop(child);

                    if (!minX.HasValue || left < minX.Value)
                        minX = left;

                    if (!maxX.HasValue || left + xOffset > maxX.Value)
                        maxX = left + xOffset;

                    if (!minY.HasValue || top < minY.Value)
                        minY = top;

                    if (!maxY.HasValue || top + yOffset > maxY.Value)
                        maxY = top + yOffset;
                }
            }
            else
            {
                // The template is opened from TemplatesPath + ParentName + ".tplt" on first need
                // and cached in TemplateDocument, so later calls reuse it.
                if (TemplateDocument == null && templateParentInfo != null && !string.IsNullOrEmpty(templateParentInfo.ParentName))
                    TemplateDocument = new GDocument(true).Open(Paths.TemplatesPath + templateParentInfo.ParentName + ".tplt") as GDocument;

                var ch = TemplateDocument != null ? TemplateDocument.Items.ToList() : childItems.ToList();
                if (IncludeBackground && TemplateDocument != null)
                {
                    // A rectangle sized to the template's window is added so the window area takes
                    // part in the bounds.
                    var rectangle = new GRectangle();
                    rectangle.Size._Width = TemplateDocument.WindowSize._Width;
                    rectangle.Size._Height = TemplateDocument.WindowSize._Height;

                    ch.Add(rectangle);
                }

                var bbox = GetObjectsBoundingBox(ch.AsReadOnly());
                minX = bbox.minX;
                minY = bbox.minY;
                maxX = bbox.maxX;
                maxY = bbox.maxY;
            }


            // Only the canvas path can leave these unset, namely when the panel has no children;
            // the item path always assigns all four.
            if (!minX.HasValue || !maxX.HasValue || !minY.HasValue || !maxY.HasValue)
                return new GSize() { _Width = 100, _Height = 100 };

            // The int cast truncates, so a span of 20.9 becomes 20.
            return new GSize() { _Width = (int)(maxX.Value - minX.Value), _Height = (int)(maxY.Value - minY.Value) };
        }
    }
}
