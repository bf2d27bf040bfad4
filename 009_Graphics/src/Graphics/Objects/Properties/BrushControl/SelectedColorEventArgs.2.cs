/*
 * Wraps one System.Windows.Media Color as event data for handlers to read.
 */
using System;
using System.Windows.Media;

namespace Graphics.Objects.Properties.BrushControl
{
    public class SelectedColorEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so the color cannot change after the constructor sets it.
        /// </summary>
        public readonly Color SelectedColor;

        public SelectedColorEventArgs(Color color)
        {
            SelectedColor = color;
        }
    }
}
