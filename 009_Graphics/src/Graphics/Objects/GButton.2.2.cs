/*
 * Reads and writes the button's border thickness through the style that buttonElement's style is
 * based on. Normal thickness comes from that base style's setters, and pressed thickness from the
 * setters of its IsPressed trigger. The string-keyed overloads pick one side by name.
 * SetBorderThickness reads all four current sides, replaces one, and passes the result to
 * ChangeBorderThickness or ChangeBorderThicknessPressed. The mouse-over and mouse-leave handlers
 * reapply the button's appearance, passing the checked state when the element is a toggle.
 */
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Graphics.Objects
{
    public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
    {
        /// <summary>
        /// Se o botão estiver apertado copia o valor das configuracoes de Pressed.
        /// </summary>
        public Thickness GetBorderThickness(bool pressed)
        {
            // Stays at a uniform 1 when there is no style, no matching setter, or (when pressed)
            // no IsPressed trigger holding a BorderThickness setter.
            Thickness g = new Thickness(1); //default
            Style currentStyle = buttonElement != null ? buttonElement.Style : null;
            Style baseStyle = null;

            if(currentStyle != null)
            {
                baseStyle = currentStyle;
                // The pressed branch returns on its own and never falls back to the base setters,
                // so a pressed query with no trigger value yields 1 even if the base style sets a
                // thickness.
                if (pressed)
                {
                    foreach (TriggerBase tb in baseStyle.BasedOn.Triggers)
                    {
                        if (((Trigger)tb).Property.Name == "IsPressed")
                        {
                            foreach (Setter setter in ((Trigger)tb).Setters)
                            {
                                if (setter.Property.Name == "BorderThickness")
                                {
                                    // If several setters match, the last one seen wins, because
                                    // each match overwrites g.
                                    g = (Thickness)setter.Value;
                                }
                            }
                        }
                    }

                    return g;
                }

                // Only the BasedOn style is searched; setters placed directly on the current style
                // are not read.
                foreach (SetterBase tb in baseStyle.BasedOn.Setters)
                {
                    if (((Setter)tb).Property.Name == "BorderThickness")
                    {
                        g = (Thickness)((Setter)tb).Value;
                    }
                }
            }

            return g;
        }

        public double GetBorderThickness(string border, bool pressed)
        {
            Thickness t = new Thickness(1);

            // For example, a pressed trigger thickness of 2,3,2,3 makes a "Top" query return 3.
            t = GetBorderThickness(pressed);

            if (border == "Left")
                return t.Left;
            if (border == "Top")
                return t.Top;
            // Both spellings of the right side are accepted here.
            if (border == "Right" || border == "Rigth")
                return t.Right;
            if (border == "Bottom")
                return t.Bottom;

            // Any other side name yields 1 rather than an error.
            return 1;
        }

        public void SetBorderThickness(string border, double value, bool pressed)
        {
            Style currentStyle = buttonElement.Style;
            Style baseStyle = null;
            // Reads the current four sides the same way GetBorderThickness does, so the untouched
            // sides are written back unchanged.
            Thickness t = new Thickness(1);

            if (currentStyle != null)
            {
                baseStyle = currentStyle;
                if (pressed)
                {
                    foreach (TriggerBase tb in baseStyle.BasedOn.Triggers)
                    {
                        if (((Trigger)tb).Property.Name == "IsPressed")
                        {
                            foreach (SetterBase setter in ((Trigger)tb).Setters)
                            {
                                if (((Setter)setter).Property.Name == "BorderThickness")
                                {
                                    t = (Thickness)((Setter)setter).Value;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (SetterBase tb in baseStyle.BasedOn.Setters)
                    {
                        if (((Setter)tb).Property.Name == "BorderThickness")
                        {
                            t = (Thickness)((Setter)tb).Value;
                        }
                    }
                }
            }

            // Values are cast to int, which truncates toward zero: with base 1,2,1,2, setting
            // "Left" to 4.7 calls ChangeBorderThickness(4,2,1,2). A side name that matches no
            // branch changes nothing.
            if (border == "Left")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)value, (int)t.Top, (int)t.Right, (int)t.Bottom);
                    return;
                }
                ChangeBorderThickness((int)value, (int)t.Top, (int)t.Right, (int)t.Bottom);
                return;
            }

            if(border == "Right")
            {
                if(pressed)
                {
                    ChangeBorderThicknessPressed((int)t.Left, (int)t.Top, (int)value, (int)t.Bottom);
                    return;
                }
                ChangeBorderThickness((int)t.Left, (int)t.Top, (int)value, (int)t.Bottom);
                return;
            }

            if (border == "Top")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)t.Left, (int)value, (int)t.Right, (int)t.Bottom);
                    return;
                }
                ChangeBorderThickness((int)t.Left, (int)value, (int)t.Right, (int)t.Bottom);
                return;
            }

            if (border == "Bottom")
            {
                if (pressed)
                {
                    ChangeBorderThicknessPressed((int)t.Left, (int)t.Top, (int)t.Right, (int)value);
                    return;
                }
                ChangeBorderThickness((int)t.Left, (int)t.Top, (int)t.Right, (int)value);
                return;
            }
        }

        private void HandleMouseOverUpdate(object a, MouseEventArgs b)
        {
            // When a mouse-over brush is set and its text contains "#00", the appearance is left
            // as it is.
            if (MouseOverBrush != null && MouseOverBrush.SelectedBrush.ToString().Contains("#00"))
                return;

            // A toggle button passes its checked state so a checked toggle keeps its checked look;
            // other buttons always pass false.
            if (buttonElement is ToggleButton)
                ApplyButtonAppearance(((ToggleButton)buttonElement).IsChecked.Value);
            else
                ApplyButtonAppearance(false);
        }

        private void HandleMouseLeaveUpdate(object a, MouseEventArgs b)
        {
            // Runs before the brush check, so the hover visual is updated on every mouse leave,
            // even when the appearance reapply is skipped.
            UpdateHoverVisual(a, null);

            if (MouseOverBrush != null && MouseOverBrush.SelectedBrush.ToString().Contains("#00"))
                return;

            if (buttonElement is ToggleButton)
                ApplyButtonAppearance(((ToggleButton)buttonElement).IsChecked.Value);
            else
                ApplyButtonAppearance(false);
        }
    }
}
