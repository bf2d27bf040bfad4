/*
 * Reads and changes the border thickness of the button element, both for its idle look and for its
 * pressed look. Getters look inside the base style that the current Style is based on, taking the
 * idle value from its setters and the pressed value from its IsPressed trigger. The per-side
 * setter reads the current four values that way, replaces one side, and rebuilds the whole style
 * through ChangeBorderThickness or ChangeBorderThicknessPressed. All values pass through int, so
 * fractional thicknesses are truncated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Concurrent;
using Kernel.Tag;
using Kernel.Helpers;
using System.Windows.Threading;
using Graphics.Objects.Properties;
using ConfigSuite.AttributeHelper;
using Kernel;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable,
            INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Sets the idle border by rebuilding the button's style rather than editing it in place,
        /// passing only the thickness to BuildButtonStyle and null for its other three arguments.
        /// </summary>
        public void ChangeBorderThickness(int left, int top, int right, int bottom)
        {
            Thickness border = new Thickness(left, top, right, bottom);
            buttonElement.Style = BuildButtonStyle(border, null, null, null);
            // Any local value is cleared, because it would take precedence over the style's idle
            // setter and its pressed and checked triggers.
            if (buttonElement is ButtonBase button)
                button.ClearValue(Control.BorderThicknessProperty);
        }

        /// <summary>
        /// Returns a uniform thickness of 1 when the element has no Style. When several matching
        /// setters exist, the last one found wins.
        /// </summary>
        public Thickness GetBorderThickness(bool pressed)
        {
            Thickness thickness = new Thickness(1);
            Style style = buttonElement?.Style;
            if (style != null)
            {
                if (pressed)
                {
                    // The pressed thickness lives in the base style's IsPressed trigger, not in
                    // the outer style, so the search starts from BasedOn.
                    foreach (Trigger t in ((Style)style.BasedOn).Triggers)
                    {
                        if (t.Property.Name == nameof(ButtonBase.IsPressed))
                        {
                            foreach (Setter setter in t.Setters)
                            {
                                if (setter.Property.Name == nameof(BorderThickness))
                                    thickness = (Thickness)setter.Value;
                            }
                        }
                    }
                }
                else
                {
                    // The idle thickness is the plain BorderThickness setter of the same base
                    // style.
                    foreach (Setter setter in ((Style)style.BasedOn).Setters)
                    {
                        if (setter.Property.Name == nameof(BorderThickness))
                            thickness = (Thickness)setter.Value;
                    }
                }
            }
            return thickness;
        }

        /// <summary>
        /// Picks one side of the thickness by name. Both "Right" and "Rigth" return the right side,
        /// and any other name returns 1 without reading the style.
        /// </summary>
        public double GetBorderThickness(string border, bool pressed)
        {
            Thickness thickness = GetBorderThickness(pressed);
            if (border == "Left")
                return thickness.Left;
            else if (border == "Right" || border == "Rigth")
                return thickness.Right;
            else if (border == "Top")
                return thickness.Top;
            else if (border == "Bottom")
                return thickness.Bottom;
            else
                return 1;
        }

        /// <summary>
        /// Updates one side and keeps the other three by writing all four back. For example, with a
        /// current idle thickness of 1,1,1,1, calling this with "Top", 3.9 and false calls
        /// ChangeBorderThickness(1, 3, 1, 1).
        /// </summary>
        public void SetBorderThickness(string border, double value, bool pressed)
        {
            // Default used when no Style is set yet, so the untouched sides become 1.
            Thickness thickness = new Thickness(1);
            // This lookup matches GetBorderThickness(pressed), so the sides that are kept equal
            // what the getter reports.
            Style style = buttonElement.Style;
            if (style != null)
            {
                if (pressed)
                {
                    foreach (Trigger t in ((Style)style.BasedOn).Triggers)
                    {
                        if (t.Property.Name == nameof(ButtonBase.IsPressed))
                        {
                            foreach (Setter setter in t.Setters)
                            {
                                if (setter.Property.Name == nameof(BorderThickness))
                                    thickness = (Thickness)setter.Value;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Setter setter in ((Style)style.BasedOn).Setters)
                    {
                        if (setter.Property.Name == nameof(BorderThickness))
                            thickness = (Thickness)setter.Value;
                    }
                }
            }
            // Only "Left", "Right", "Top" and "Bottom" are handled. Any other name leaves the
            // style unchanged.
            if (border == "Left")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)value, (int)thickness.Top,
                        (int)thickness.Right, (int)thickness.Bottom);
                }
                else
                    ChangeBorderThickness((int)value, (int)thickness.Top,
                        (int)thickness.Right, (int)thickness.Bottom);
            }
            else if (border == "Right")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)thickness.Left, (int)thickness.Top,
                        (int)value, (int)thickness.Bottom);
                }
                else
                    ChangeBorderThickness((int)thickness.Left, (int)thickness.Top,
                        (int)value, (int)thickness.Bottom);
            }
            else if (border == "Top")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)thickness.Left, (int)value,
                        (int)thickness.Right, (int)thickness.Bottom);
                }
                else
                    ChangeBorderThickness((int)thickness.Left, (int)value,
                        (int)thickness.Right, (int)thickness.Bottom);
            }
            else if (border == "Bottom")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)thickness.Left, (int)thickness.Top,
                        (int)thickness.Right, (int)value);
                }
                else
                    ChangeBorderThickness((int)thickness.Left, (int)thickness.Top,
                        (int)thickness.Right, (int)value);
            }
        }
    }
}
