using System;
using System.Globalization;
using System.Linq;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObjectWithPoints members GPolygon calls and no piece declares: the component
    /// data of a shape drawn through points, the points of the web export's SVG shape, and the redraw of a
    /// dynamic fill bound to a screen tag.
    /// </summary>
    public abstract partial class AbstractGObjectWithPoints
    {
        /// <summary>
        /// AbstractGObject's component data (size, place, name, tooltip, state), with the canvas holding
        /// the shape at least minimumSize pixels on each side, so a shape whose points lie on one line
        /// still shows and can be picked.
        /// </summary>
        protected void LoadComponentDataEx(int minimumSize)
        {
            base.LoadComponentData();
            if (Component == null)
                return;
            if (double.IsNaN(Component.Width) || Component.Width < minimumSize)
                Component.Width = minimumSize;
            if (double.IsNaN(Component.Height) || Component.Height < minimumSize)
                Component.Height = minimumSize;
        }

        /// <summary>
        /// The points as the SVG "points" attribute takes them: "x,y" pairs separated by spaces.
        /// </summary>
        protected string GetHTMLPoints()
        {
            return string.Join(" ", Points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1}", p._X, p._Y)));
        }

        /// <summary>
        /// A dynamic fill reading a screen tag is subscribed again (DynamicFill_ScreenTagChanged) each
        /// time the screen logic changes a screen tag.
        /// </summary>
        protected void CheckScreenTagFill(GPropBrush fill)
        {
            if (fill == null || !fill.IsFillDynamic || CompiledObject == null || string.IsNullOrEmpty(fill.DynamicFillTag))
                return;
            if (fill.DynamicFillTag.TrimStart('@').StartsWith("#", StringComparison.Ordinal))
            {
                CompiledObject.UnregisterOnScreenTagChanged(DynamicFill_ScreenTagChanged);
                CompiledObject.RegisterOnScreenTagChanged(DynamicFill_ScreenTagChanged);
            }
        }

        /// <summary>
        /// A screen tag changed: a shape with a dynamic fill over it follows the new tag.
        /// </summary>
        public virtual void DynamicFill_ScreenTagChanged(string screenTagName)
        {
        }
    }
}
