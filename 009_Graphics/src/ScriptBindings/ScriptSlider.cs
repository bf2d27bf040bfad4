/*
 * Exposes a GSlider to scripts as an ISlider. Value, Min and Max map onto a WPF Slider expected as
 * the first child of the object's UniformGrid Component. Getters read that Slider. They return 0.0
 * if the Component is not a UniformGrid, it has no children, its first child is not a Slider, or
 * any exception is thrown. Setters first try the matching GSlider member (Value, Minimum or
 * Maximum) and store the number there as Expression text. Only when that member is null do they
 * write the Slider directly, and they do nothing if the same lookup fails.
 */
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ScriptBindings
{
    internal class ScriptSlider : RotatableScriptObject, ISlider
    {
        /// <summary>
        /// Refers to the same object passed to the base constructor, so that slider members such as
        /// Value, Minimum and Maximum are reachable without casting.
        /// </summary>
        private GSlider Gslider;

        public ScriptSlider(GSlider gObj) : base(gObj)
        {
            Gslider = gObj;
        }

        public double Value
        {
            get
            {
                try
                {
                    UniformGrid res = Gslider.Component as UniformGrid;
                    // Only the first child is checked, so a grid whose Slider sits at a later
                    // index reads as 0.0.
                    if (res != null && res.Children.Count > 0)
                    {
                        Slider sliderElement = res.Children[0] as Slider;
                        if (sliderElement != null) return sliderElement.Value;
                    }
                }
                catch (Exception ex)
                {
                }

                return 0.0;
            }
            set
            {
                if (Gslider.Value != null)
                {
                    // Returning here leaves the Slider control unchanged by this setter; the
                    // number goes only into the expression text, for example 2.5 becomes its
                    // ToString form.
                    Gslider.Value.Expression = value.ToString(); 
                    return;
                }

                UniformGrid res = Gslider.Component as UniformGrid;
                if (res == null) return;
                if (res.Children.Count <= 0) return;
                Slider sliderElement = res.Children[0] as Slider;
                if (sliderElement == null) return;
                // WPF coerces Value into the range from Minimum to Maximum, so setting 150 with
                // Maximum 100 gives 100.
                sliderElement.Value = value;
            }
        }

        public double Min
        {
            get
            {
                try
                {
                    UniformGrid res = Gslider.Component as UniformGrid;
                    if (res != null && res.Children.Count > 0)
                    {
                        Slider sliderElement = res.Children[0] as Slider;
                        if (sliderElement != null) return sliderElement.Minimum;
                    }
                }
                catch (Exception ex)
                {
                }

                return 0.0;
            }
            set
            {
                if (Gslider.Minimum != null)
                {
                    Gslider.Minimum.Expression = value.ToString();
                    return;
                }

                UniformGrid res = Gslider.Component as UniformGrid;
                if (res == null) return;
                if (res.Children.Count <= 0) return;
                Slider sliderElement = res.Children[0] as Slider;
                if (sliderElement == null) return;
                // WPF coerces Maximum and Value against the new Minimum, so raising Minimum to 20
                // while Value is 10 makes Value 20.
                sliderElement.Minimum = value;
            }
        }

        public double Max
        {
            get
            {
                try
                {
                    UniformGrid res = Gslider.Component as UniformGrid;
                    if (res != null && res.Children.Count > 0)
                    {
                        Slider sliderElement = res.Children[0] as Slider;
                        if (sliderElement != null)
                            return sliderElement.Maximum;
                    }
                }
                catch (Exception ex)
                {
                }

                return 0.0;
            }
            set
            {
                if (Gslider.Maximum != null)
                {
                    Gslider.Maximum.Expression = value.ToString();
                    return;
                }

                UniformGrid res = Gslider.Component as UniformGrid;
                if (res == null) return;
                if (res.Children.Count <= 0) return;
                Slider sliderElement = res.Children[0] as Slider;
                if (sliderElement == null) return;
                // WPF never lets Maximum fall below Minimum: with Minimum 10, setting 5 gives an
                // effective Maximum of 10.
                sliderElement.Maximum = value;
            }   
        }
    }
}
