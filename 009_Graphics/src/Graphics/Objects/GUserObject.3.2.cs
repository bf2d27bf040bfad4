using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using WPFHelpers;
using WPFHelpers.Collections;
using ContentControl = System.Windows.Controls.ContentControl;
using IEventHandler = Kernel.Tag.IEventHandler;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        /// <summary>
        /// Children are handled before the object itself, so the whole nested tree stops resolving
        /// styles through this object.
        /// </summary>
        private void UnregisterStylesRecursive(IGraphicObject cur)
        {
            if (cur == null) return;
            if (cur is GUserObject obj && obj.Children != null)
            {
                foreach (IGraphicObject item in obj.Children)
                {
                    UnregisterStylesRecursive(item);
                }
            }
            else if (cur is GGrouping group && group.Children != null)
            {
                foreach (IGraphicObject item in group.Children)
                {
                    UnregisterStylesRecursive(item);
                }
            }
            cur.UnregisterGetObjectStyle(Gobj_GetObjectStyleEvent);
        }

#if false // repeat of GUserObject.2.cs
        public Style Gobj_GetObjectStyleEvent(string styleName)
        {
            return GetObjectStyle(styleName);
        }

        public void SetCanvasSize()
        {
            GSize gLineRect = GetSize(withOffsets: false);
            canvas.Width = gLineRect._Width;
            canvas.Height = gLineRect._Height;
            // The canvas takes the content size without offsets, while a hosting ContentControl
            // takes this object's own Size, so the two can differ.
            if (canvas.Parent is ContentControl parent)
            {
                parent.Width = Size._Width;
                parent.Height = Size._Height;
            }
        }

        public FrameworkElement GetCanvasObject()
        {
            if (canvas == null)
            {
                return null;
            }

            SetCanvasSize();
            return canvas;
        }

        public static (double leftOffset, double topOffset) GetItemsLocationOffsets(ReadOnlyCollection<IGraphicObject> items)
        {
            if (items.Count == 0)
            {
                return (0, 0);
            }
            else if (items.Count == 1)
            {
                IGraphicObject firstItem = items[0];
                var newLeftOffset = firstItem.Location._Left;
                var newTopOffset = firstItem.Location._Top;
                return (Math.Round(newLeftOffset, 2), Math.Round(newTopOffset, 2));
            }
            double topLeftX = double.MaxValue;
            double topLeftY = double.MaxValue;
            // Every item contributes to the offset when there are two or more items, except
            // GViewElement items, which are skipped. If every item is skipped, both values stay
            // double.MaxValue.
            for (int i = 0; i < items.Count; i++)
            {
                IGraphicObject item = items[i];
                if (!(item is GViewElement))
                {
                    var (left, top, _, _) = GetRotatedBoundingBox(item);
                    topLeftX = Math.Min(topLeftX, left);
                    topLeftY = Math.Min(topLeftY, top);
                }
            }
            return (Math.Round(topLeftX, 2), Math.Round(topLeftY, 2));
        }

        public static (double leftOffset, double topOffset, double rightOffset, double bottomOffset) GetItemsSizeLocationsOffsets(ReadOnlyCollection<IGraphicObject> items)
        {
            if (items.Count == 0)
            {
                return (0, 0, 0, 0);
            }
            else if (items.Count == 1)
            {
                IGraphicObject firstItem = items[0];
                var newLeftOffset = firstItem.Location._Left;
                var newTopOffset = firstItem.Location._Top;
                var newRigthOffset = newLeftOffset + firstItem.Size._Width;
                var newButtomOffset = newTopOffset + firstItem.Size._Height;
                return (Math.Round(newLeftOffset, 2), Math.Round(newTopOffset, 2),
                    Math.Round(newRigthOffset, 2), Math.Round(newButtomOffset, 2));
            }
            // The bounds start empty and every item except GViewElement items widens them.
            double leftOffset = double.MaxValue;
            double topOffset = double.MaxValue;
            double rightOffset = double.MinValue;
            double buttomOffset = double.MinValue;
            for (int i = 0; i < items.Count; i++)
            {
                IGraphicObject item = items[i];
                if (!(item is GViewElement))
                {
                    leftOffset = Math.Min(leftOffset, item.Location._Left);
                    topOffset = Math.Min(topOffset, item.Location._Top);
                    rightOffset = Math.Max(rightOffset, item.Location._Left +
                        item.Size._Width);
                    buttomOffset = Math.Max(buttomOffset, item.Location._Top +
                        item.Size._Height);
                }
            }
            return (Math.Round(leftOffset, 2), Math.Round(topOffset, 2),
                Math.Round(rightOffset, 2), Math.Round(buttomOffset, 2));
        }

        public void GetSizeLocationOffsets(ref double? leftMod, ref double? topMod, ref double widthScale, ref double heightScale)
        {
            // With no template or with the background included, the ref values are left exactly as
            // the caller passed them.
            if (TemplateDocument == null || IncludeBackground)
            {
                return;
            }

            var (newLeftOffset, newTopOffset) = GetItemsLocationOffsets(TemplateDocument.Items);
            leftMod = newLeftOffset;
            topMod = newTopOffset;

            GSize size = GetSize(withOffsets: false);

            // With stretch index 2 the object takes the content size, so the check below never
            // finds it smaller and the scales keep their incoming values.
            if (stretch.SelectedIndex == 2)
            {
                Size._Width = size._Width;
                Size._Height = size._Height;
            }
            // Scaling only shrinks: it applies when the object is smaller than its content in
            // either direction, and both ratios are set together. Example: Size 100x50 against
            // content 200x50 gives widthScale 0.5 and heightScale 1.0.
            if (Size._Width < size._Width || Size._Height < size._Height)
            {
                widthScale = Size._Width / size._Width;
                heightScale = Size._Height / size._Height;
            }
        }
#endif

        private void AddObjectToCanvas(IGraphicObject graphicObject, double? leftMod, double? topMod, double widthScale, double heightScale)
        {
            // Missing offsets count as zero, and both are rounded to two decimals like the offsets
            // computed above.
            leftMod = Math.Round(leftMod ?? 0.0, 2);
            topMod = Math.Round(topMod ?? 0.0, 2);

            if (graphicObject is AbstractGObjectWithAction withAction)
            {
                withAction.HasParentWithLogic = hasCode();
            }
            RegisterObjectStyles(graphicObject);
            // Objects without a component get their styles registered but are neither positioned
            // nor added to the canvas or childObjects.
            if (graphicObject?.Component != null)
            {
                if (graphicObject is GSymbol sym)
                {
                    // Nested symbols are forced to stretch index 0 before being placed on this
                    // canvas.
                    sym.Stretch.SelectedIndex = 0;
                }
                UpdateLocation(graphicObject, leftMod, topMod, widthScale, heightScale);
                canvas.Children.Add(graphicObject.Component);
                childObjects.Add(graphicObject);
            }
        }

#if false // repeat of GUserObject.2.cs
        public static void UpdateObjectLocation(IGraphicObject obj, double leftOffset, double topOffset)
        {
            // A zero offset in both directions leaves the object untouched, including its points.
            if (leftOffset == 0 && topOffset == 0) return;
            if (obj is AbstractGObjectWithPoints abstractGObjectWithPoints)
            {
                foreach (GPosition point in abstractGObjectWithPoints.Points)
                {
                    point._X -= leftOffset;
                    point._Y -= topOffset;
                }
                // Lines keep their shifted points and refresh their initial points, then fall
                // through to move Location as well; every other point-based object recalculates
                // its points and returns without touching Location here.
                if (!(obj is GLine))
                {
                    abstractGObjectWithPoints.RecalculatePoints();
                    return;
                }
                abstractGObjectWithPoints.UpdateInitialPoints();
            }
            obj.Location._Left = obj.Location._Left - leftOffset;
            obj.Location._Top = obj.Location._Top - topOffset;
        }

        /// <summary>
        /// Updates the Left and Top coordinates of the GraphicObject
        /// </summary>
        public void UpdateLocation(IGraphicObject obj, double? leftMod, double? topMod, double widthDifference, double heightDifference)
        {
            // With the background included, items keep their original coordinates; the scale
            // arguments are not used here.
            if (IncludeBackground)
            {
                return;
            }
            UpdateObjectLocation(obj, leftMod ?? 0.0, topMod ?? 0.0);
        }
#endif
    }
}
