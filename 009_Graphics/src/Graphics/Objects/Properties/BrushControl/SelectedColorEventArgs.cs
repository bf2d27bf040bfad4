/*
 * Event data carrying one chosen Color, set once through the constructor and exposed as a readonly
 * field.
 */
using System;
using System.Windows.Media;

namespace Graphics.Objects.Properties.BrushControl
{
    public class SelectedColorEventArgs : EventArgs
    {
        public readonly Color SelectedColor;

        public SelectedColorEventArgs(Color color)
        {
            SelectedColor = color;
        }
    }
}
