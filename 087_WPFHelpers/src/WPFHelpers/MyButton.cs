using System.Drawing;
using System.Windows.Forms;

namespace WPFHelpers
{
    /// <summary>
    /// Makes the buttons of a PhiMessageBoxHelper (their text is what the box reads back).
    /// </summary>
    internal static class MyButton
    {
        /// <summary>A button of the given size with the given text.</summary>
        public static Button Set(string text, int width, int height)
        {
            return new Button
            {
                Text = text,
                Size = new Size(width, height)
            };
        }
    }
}
